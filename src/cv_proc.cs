using System;
using System.Security.Cryptography;
using System.Text;

namespace elronex
{
    /// <summary>
    /// Odczyt pól pliku cv_opc.xml zaszyfrowanych przez system centralny.
    /// </summary>
    class cv_proc
    {
        /// <summary>
        /// Tekst Base64 szyfru TripleDES (ECB, PKCS7) zamienia na tekst UTF-8. Przy useHashing klucz
        /// to skrót MD5 tekstu klucza, inaczej jego bajty UTF-8. Tekst, który nie jest szyfrem
        /// (np. wiersz zastępczy albo puste pole), wraca bez zmian.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing, string key)
        {
            try
            {
                byte[] toDecrypt = Convert.FromBase64String(cipherString);
                byte[] keyArray;
                if (useHashing)
                {
                    using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                        keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
                else
                    keyArray = Encoding.UTF8.GetBytes(key);

                using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
                {
                    tdes.Key = keyArray;
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;
                    byte[] result = tdes.CreateDecryptor().TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);
                    return Encoding.UTF8.GetString(result);
                }
            }
            catch
            {
                return cipherString;
            }
        }
    }
}
