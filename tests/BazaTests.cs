using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace cvtransfer.Tests
{
    public class BazaTests
    {
        static string Szyfruj(string tekst)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            using (var tdes = new TripleDESCryptoServiceProvider())
            {
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes("1234"));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                byte[] b = Encoding.UTF8.GetBytes(tekst);
                return Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(b, 0, b.Length));
            }
        }

        // Kopia programu w osobnym folderze, z cv_opc.xml obok exe.
        static string ProgramZUstawieniami(string baza, string haslo)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cv_opc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(Cv.ExeDir))
                if (f.EndsWith(".dll") || f.EndsWith("cvtransfer.exe"))
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(dir, "cv_opc.xml"),
                "<CV_SYSTEM><c_opc>" +
                "<line_adr1>" + Szyfruj("Firma") + "</line_adr1>" +
                "<sq_name>" + Szyfruj(Cv.Host) + "</sq_name>" +
                "<sq_baza>" + Szyfruj(baza) + "</sq_baza>" +
                "<sq_user>" + Szyfruj(Cv.User) + "</sq_user>" +
                "<sq_pass>" + Szyfruj(haslo) + "</sq_pass>" +
                "</c_opc></CV_SYSTEM>");
            return dir;
        }

        [Fact]
        public void EkranUstawienCzytaZaszyfrowanyPlikIBaze()
        {
            string db = Cv.NewDatabase("cvt_ustawienia");
            Cv.Exec(db, "INSERT INTO CV_VER (wersja) VALUES ('7.15'); INSERT INTO CV_PARAMS (klucz, wartosc, kod) VALUES ('SQ_NAME0', 'centrala', 0), ('FTP_SERVER', 'ftp.lokalny', 0)");

            string o = Cv.RunIn(ProgramZUstawieniami(db, Cv.Pass), "0\n");
            Assert.Contains("CV_SYSTEM: 7.15\n", o);
            Assert.Contains("Serwer: " + Cv.Host + "\n", o);
            Assert.Contains("Baza: " + db + "\n", o);
            Assert.Contains("User: " + Cv.User + "\n", o);
            Assert.Contains("0 - nic nie kasuj, zamknij program", o);
            Assert.Contains("Wybrano '0', zamykam program...", o);

            o = Cv.RunIn(ProgramZUstawieniami(db, "zle_haslo"), "\n");
            Assert.Contains("CV_SYSTEM: \n", o);
            Assert.Contains("Baza: " + db + "\n", o);
            Assert.Contains("Zamykam program...", o);
        }

        [Fact]
        public void WeryfikacjaBazyIPolaczenie()
        {
            string db = Cv.NewDatabase("cvt_weryfikacja");
            string o = Cv.Run("", Cv.Host, db, Cv.User, Cv.Pass, "XYZ", "/tmp", "30", "T", "23");
            Assert.Contains("Status połączenia: Open", o);
            Assert.Contains("Weryfikacja bazy (1)... ok...", o);
            Assert.Contains("Transfer XYZ nieudany(!)", o);

            // host:port łączy się na podany port
            o = Cv.Run("", Cv.Host + ":3306", db, Cv.User, Cv.Pass, "XYZ", "/tmp", "30", "T", "23");
            Assert.Contains("Status połączenia: Open", o);
            o = Cv.Run("", Cv.Host + ":1", db, Cv.User, Cv.Pass, "XYZ", "/tmp", "30", "T", "23");
            Assert.Contains("Status połączenia: Closed", o);

            o = Cv.Run("", Cv.Host, db, Cv.User, "zle_haslo", "XYZ", "/tmp", "30", "T", "23");
            Assert.Contains("Status połączenia: Closed", o);
            Assert.DoesNotContain("Weryfikacja bazy", o);

            Cv.Exec(db, "DROP TABLE KAS_WB");
            o = Cv.Run("", Cv.Host, db, Cv.User, Cv.Pass, "XYZ", "/tmp", "30", "T", "23");
            Assert.Contains("KAS_WB - baza niekompletna", o);
            Assert.DoesNotContain("Transfer XYZ", o);
        }

        [Fact]
        public void SkasujUsuwaTabelePozaChronionymi()
        {
            string db = Cv.NewDatabase("cvt_skasuj");
            string o = Cv.Run("", Cv.Host, db, Cv.User, Cv.Pass, "FTR", "/tmp", "30", "T", "23SKASUJ");
            Assert.Contains("Czyszczenie bazy - usuwanie tabel", o);
            Assert.Contains("Transfer FTR zakończony", o);
            Assert.Equal(0L, Convert.ToInt64(Cv.Scalar(db, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='" + db + "' AND table_name='FTR_FAKTURY'")));
            Assert.Equal(1L, Convert.ToInt64(Cv.Scalar(db, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='" + db + "' AND table_name='CV_PRA'")));
            // tabele EST_* nie należą do tablice(), więc zostają
            Assert.Equal(1L, Convert.ToInt64(Cv.Scalar(db, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='" + db + "' AND table_name='EST_BAZA'")));
        }
    }
}
