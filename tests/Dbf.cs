using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace cvtransfer.Tests
{
    /// <summary>
    /// Zapisuje dane testowe w formacie Visual FoxPro: tabele .dbf (strona kodowa 1250) z pamięcią .fpt
    /// i pusty plik bazy XXX.DBC.
    /// </summary>
    static class Dbf
    {
        public static readonly object Usuniety = new object();
        static readonly Encoding Cp1250 = Encoding.GetEncoding(1250);

        /// <summary>Nowy folder z pustym plikiem bazy (np. "EST.DBC").</summary>
        public static string Folder(string dbc)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cvdbf_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Baza(dir, dbc);
            return dir;
        }

        public static void Baza(string dir, string dbc)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, dbc), new byte[0]);
        }

        /// <summary>Wiersz z par nazwa, wartość; pola pominięte są puste, para "*", true usuwa wiersz.</summary>
        public static Dictionary<string, object> W(params object[] pary)
        {
            var w = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < pary.Length; i += 2)
                w[(string)pary[i]] = pary[i + 1];
            return w;
        }

        /// <summary>Tabela z wierszami podanymi jako pary nazwa, wartość (zob. W).</summary>
        public static void TabelaW(string dir, string nazwa, string pola, params Dictionary<string, object>[] wiersze)
        {
            var nazwy = new List<string>();
            foreach (string p in pola.Split(';'))
                nazwy.Add(p.Trim().Split(' ')[0]);
            var w = new List<object[]>();
            foreach (var d in wiersze)
            {
                foreach (string k in d.Keys)
                    if (k != "*" && !nazwy.Exists(n => string.Equals(n, k, StringComparison.OrdinalIgnoreCase)))
                        throw new ArgumentException("Pole " + k + " nie należy do " + nazwa);
                var r = new List<object>();
                if (d.ContainsKey("*")) r.Add(Usuniety);
                foreach (string n in nazwy)
                {
                    object v;
                    r.Add(d.TryGetValue(n, out v) ? v : null);
                }
                w.Add(r.ToArray());
            }
            Tabela(dir, nazwa, pola, w.ToArray());
        }

        /// <summary>
        /// Pola w postaci "nazwa C(20); kwota N(12,2); data D; czas T; opis M; flaga L; ile I".
        /// Wiersz zaczynający się od Usuniety jest zapisany jako usunięty. null to pusta wartość.
        /// </summary>
        public static void Tabela(string dir, string nazwa, string pola, params object[][] wiersze)
        {
            var def = new List<Tuple<string, char, int, int>>();
            foreach (string p in pola.Split(';'))
            {
                string[] s = p.Trim().Split(new[] { ' ' }, 2);
                string t = s[1].Trim();
                char typ = t[0];
                int dl = 0, dz = 0;
                if (t.Contains("("))
                {
                    string[] w = t.Substring(2, t.Length - 3).Split(',');
                    dl = int.Parse(w[0]);
                    if (w.Length > 1) dz = int.Parse(w[1]);
                }
                else
                    dl = typ == 'D' || typ == 'T' || typ == 'B' || typ == 'Y' ? 8 : typ == 'L' ? 1 : 4;
                def.Add(Tuple.Create(s[0], typ, dl, dz));
            }

            int dlNaglowka = 32 + 32 * def.Count + 1 + 263;
            int dlRekordu = 1;
            foreach (var d in def) dlRekordu += d.Item3;

            var memo = new MemoryStream();
            memo.Write(new byte[512], 0, 512);
            var plik = new MemoryStream();
            var naglowek = new byte[dlNaglowka];
            naglowek[0] = 0x30;
            naglowek[1] = 124; naglowek[2] = 1; naglowek[3] = 1;
            BitConverter.GetBytes(wiersze.Length).CopyTo(naglowek, 4);
            BitConverter.GetBytes((ushort)dlNaglowka).CopyTo(naglowek, 8);
            BitConverter.GetBytes((ushort)dlRekordu).CopyTo(naglowek, 10);
            naglowek[28] = (byte)(def.Exists(d => d.Item2 == 'M') ? 0x02 : 0);
            naglowek[29] = 0xC8;
            int przes = 1;
            for (int i = 0; i < def.Count; i++)
            {
                int p = 32 + 32 * i;
                Encoding.ASCII.GetBytes(def[i].Item1.ToUpperInvariant()).CopyTo(naglowek, p);
                naglowek[p + 11] = (byte)def[i].Item2;
                BitConverter.GetBytes(przes).CopyTo(naglowek, p + 12);
                naglowek[p + 16] = (byte)def[i].Item3;
                naglowek[p + 17] = (byte)def[i].Item4;
                przes += def[i].Item3;
            }
            naglowek[32 + 32 * def.Count] = 0x0D;
            plik.Write(naglowek, 0, naglowek.Length);

            foreach (object[] w0 in wiersze)
            {
                bool usun = w0.Length > 0 && w0[0] == Usuniety;
                object[] w = usun ? new List<object>(w0).GetRange(1, w0.Length - 1).ToArray() : w0;
                var rek = new byte[dlRekordu];
                rek[0] = (byte)(usun ? '*' : ' ');
                int p = 1;
                for (int i = 0; i < def.Count; i++)
                {
                    Pole(rek, p, def[i], i < w.Length ? w[i] : null, memo);
                    p += def[i].Item3;
                }
                plik.Write(rek, 0, rek.Length);
            }
            plik.WriteByte(0x1A);
            File.WriteAllBytes(Path.Combine(dir, nazwa + ".dbf"), plik.ToArray());

            if (def.Exists(d => d.Item2 == 'M'))
            {
                byte[] m = memo.ToArray();
                int wolny = (m.Length + 63) / 64;
                m[0] = (byte)(wolny >> 24); m[1] = (byte)(wolny >> 16); m[2] = (byte)(wolny >> 8); m[3] = (byte)wolny;
                m[6] = 0; m[7] = 64;
                File.WriteAllBytes(Path.Combine(dir, nazwa + ".fpt"), m);
            }
        }

        static void Pole(byte[] rek, int p, Tuple<string, char, int, int> d, object v, MemoryStream memo)
        {
            int dl = d.Item3;
            switch (d.Item2)
            {
                case 'C':
                    byte[] t = Cp1250.GetBytes(Convert.ToString(v ?? "").PadRight(dl));
                    Array.Copy(t, 0, rek, p, dl);
                    break;
                case 'N':
                case 'F':
                    string n = v == null ? "" : Convert.ToDecimal(v).ToString("F" + d.Item4, CultureInfo.InvariantCulture);
                    Encoding.ASCII.GetBytes(n.PadLeft(dl)).CopyTo(rek, p);
                    break;
                case 'I':
                    BitConverter.GetBytes(Convert.ToInt32(v ?? 0)).CopyTo(rek, p);
                    break;
                case 'L':
                    rek[p] = (byte)(v != null && Convert.ToBoolean(v) ? 'T' : 'F');
                    break;
                case 'D':
                    Encoding.ASCII.GetBytes(v == null ? "        " : Data(v).ToString("yyyyMMdd")).CopyTo(rek, p);
                    break;
                case 'T':
                    if (v != null)
                    {
                        DateTime dt = Data(v);
                        BitConverter.GetBytes((int)(dt.Date - new DateTime(1970, 1, 1)).TotalDays + 2440588).CopyTo(rek, p);
                        BitConverter.GetBytes((int)dt.TimeOfDay.TotalMilliseconds).CopyTo(rek, p + 4);
                    }
                    break;
                case 'M':
                    string s = Convert.ToString(v ?? "");
                    if (s.Length > 0)
                    {
                        int blok = (int)(memo.Length / 64);
                        byte[] b = Cp1250.GetBytes(s);
                        memo.Write(new byte[] { 0, 0, 0, 1, (byte)(b.Length >> 24), (byte)(b.Length >> 16), (byte)(b.Length >> 8), (byte)b.Length }, 0, 8);
                        memo.Write(b, 0, b.Length);
                        while (memo.Length % 64 != 0) memo.WriteByte(0);
                        BitConverter.GetBytes(blok).CopyTo(rek, p);
                    }
                    break;
                default:
                    throw new ArgumentException("Typ pola: " + d.Item2);
            }
        }

        static DateTime Data(object v)
        {
            return v is DateTime ? (DateTime)v : DateTime.ParseExact(Convert.ToString(v), new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
    }
}
