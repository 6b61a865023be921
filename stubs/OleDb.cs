// ZASTĘPNIK dostawcy Visual FoxPro OLE DB (Provider=VFPOLEDB.1), który działa tylko pod Windows.
// Klasy mają nazwy i przestrzeń System.Data.OleDb, więc kod programu kompiluje się bez zmian.
// Czytają tabele .dbf (i pamięć .fpt) z folderu bazy .DBC, w stronie kodowej z nagłówka tabeli,
// i wykonują podzbiór SQL, który wysyła program:
//   SELECT * | kol, kol | MAX(kol) FROM tabela [WHERE warunek] [ORDER BY kol, kol]
// Warunek to porównania = <> < <= > >= kolumn z kolumną, liczbą, 'tekstem', {^rrrr-MM-dd} albo
// {^rrrr-MM-dd GG:mm:ss}, łączone AND / OR i nawiasami. Wiersze oznaczone jako usunięte są pomijane
// (SET DELETED ON), puste daty to 1899-12-30, puste liczby to 0, tekst porównuje się bez końcowych
// spacji. Tylko składowe, których używa program.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        string zrodlo = "";

        /// <summary>
        /// Only the Data Source part is read and Provider is ignored, while the real
        /// OleDbConnection hands the whole string to the named OLE DB provider, which must be
        /// installed.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            foreach (string czesc in connectionString.Split(';'))
            {
                int r = czesc.IndexOf('=');
                if (r > 0 && czesc.Substring(0, r).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    zrodlo = czesc.Substring(r + 1).Trim().Replace('\\', Path.DirectorySeparatorChar);
            }
        }

        public ConnectionState State { get; private set; }

        /// <summary>
        /// Open only checks that the folder or file exists and sets State; no provider session is
        /// created. A missing source raises InvalidOperationException here, where the real class
        /// throws OleDbException.
        /// </summary>
        public void Open()
        {
            Folder();
            State = ConnectionState.Open;
        }

        /// <summary>
        /// Close only resets State. The files are read again by each query, so nothing stays open
        /// between calls, unlike a real provider connection.
        /// </summary>
        public void Close() { State = ConnectionState.Closed; }

        public void Dispose() { Close(); }

        // Folder z tabelami: katalog pliku .DBC albo podany folder.
        internal string Folder()
        {
            if (Directory.Exists(zrodlo))
                return zrodlo;
            if (File.Exists(zrodlo))
                return Path.GetDirectoryName(Path.GetFullPath(zrodlo));
            throw new InvalidOperationException("Nie ma bazy danych: " + zrodlo);
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }

        /// <summary>
        /// An empty result gives DBNull.Value in this stub, while the real ExecuteScalar returns
        /// null when there is no row.
        /// </summary>
        public object ExecuteScalar()
        {
            DataTable t = VfpZapytanie.Wykonaj(CommandText, Connection.Folder());
            return t.Rows.Count > 0 && t.Columns.Count > 0 ? t.Rows[0][0] : DBNull.Value;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        public OleDbDataAdapter() { }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// With no SelectCommand set, this stub fails with NullReferenceException, while the real
        /// adapter throws InvalidOperationException. Fill also reads the files whatever State the
        /// connection is in.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            DataTable wynik = VfpZapytanie.Wykonaj(SelectCommand.CommandText, SelectCommand.Connection.Folder());
            foreach (DataColumn k in wynik.Columns)
                if (!dataTable.Columns.Contains(k.ColumnName))
                    dataTable.Columns.Add(k.ColumnName, k.DataType);
            foreach (DataRow w in wynik.Rows)
            {
                DataRow n = dataTable.NewRow();
                foreach (DataColumn k in wynik.Columns)
                    n[k.ColumnName] = w[k];
                dataTable.Rows.Add(n);
            }
            return wynik.Rows.Count;
        }

        public void Dispose() { }
    }

    /// <summary>Czyta jedną tabelę .dbf Visual FoxPro / dBase do DataTable.</summary>
    static class VfpTabela
    {
        static readonly DateTime PustaData = new DateTime(1899, 12, 30);

        public static DataTable Czytaj(string folder, string nazwa)
        {
            string plik = Znajdz(folder, nazwa + ".dbf");
            if (plik == null)
                throw new InvalidOperationException("Nie ma tabeli: " + nazwa);
            byte[] b = File.ReadAllBytes(plik);
            byte wersja = b[0];
            int ile = BitConverter.ToInt32(b, 4);
            int dlNaglowka = BitConverter.ToUInt16(b, 8);
            int dlRekordu = BitConverter.ToUInt16(b, 10);
            Encoding kod = StronaKodowa(b[29]);

            var pola = new List<Tuple<string, char, int, int>>(); // nazwa, typ, przesunięcie, długość
            int przes = 1;
            for (int p = 32; p + 32 <= dlNaglowka && b[p] != 0x0D; p += 32)
            {
                string n = Encoding.ASCII.GetString(b, p, 11).TrimEnd('\0', ' ').ToLowerInvariant();
                char typ = (char)b[p + 11];
                int dl = b[p + 16];
                if (typ == 'C' && wersja != 0x30 && wersja != 0x31 && wersja != 0x32)
                    dl += b[p + 17] * 256;
                pola.Add(Tuple.Create(n, typ, przes, dl));
                przes += dl;
            }

            byte[] memo = null;
            string fpt = Znajdz(folder, nazwa + ".fpt");
            if (fpt != null)
                memo = File.ReadAllBytes(fpt);

            var t = new DataTable(nazwa.ToLowerInvariant());
            foreach (var f in pola)
                if (f.Item2 != '0')
                    t.Columns.Add(f.Item1, TypKolumny(f.Item2));

            for (int r = 0; r < ile; r++)
            {
                int start = dlNaglowka + r * dlRekordu;
                if (start + dlRekordu > b.Length)
                    break;
                if (b[start] == (byte)'*')
                    continue;
                DataRow w = t.NewRow();
                foreach (var f in pola)
                    if (f.Item2 != '0')
                        w[f.Item1] = Wartosc(f.Item2, b, start + f.Item3, f.Item4, kod, memo, wersja);
                t.Rows.Add(w);
            }
            return t;
        }

        static string Znajdz(string folder, string plik)
        {
            foreach (string f in Directory.GetFiles(folder))
                if (string.Equals(Path.GetFileName(f), plik, StringComparison.OrdinalIgnoreCase))
                    return f;
            return null;
        }

        static Encoding StronaKodowa(byte znacznik)
        {
            switch (znacznik)
            {
                case 0xC8: return Encoding.GetEncoding(1250);
                case 0x64: return Encoding.GetEncoding(852);
                default: return Encoding.GetEncoding(1252);
            }
        }

        static Type TypKolumny(char typ)
        {
            switch (typ)
            {
                case 'N': case 'F': case 'Y': return typeof(decimal);
                case 'I': return typeof(int);
                case 'B': return typeof(double);
                case 'L': return typeof(bool);
                case 'D': case 'T': return typeof(DateTime);
                default: return typeof(string);
            }
        }

        static object Wartosc(char typ, byte[] b, int p, int dl, Encoding kod, byte[] memo, byte wersja)
        {
            string tekst;
            switch (typ)
            {
                case 'N':
                case 'F':
                    tekst = Encoding.ASCII.GetString(b, p, dl).Trim();
                    decimal d;
                    return decimal.TryParse(tekst, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0m;
                case 'Y':
                    return BitConverter.ToInt64(b, p) / 10000m;
                case 'I':
                    return BitConverter.ToInt32(b, p);
                case 'B':
                    return BitConverter.ToDouble(b, p);
                case 'L':
                    return "TtYy".IndexOf((char)b[p]) >= 0;
                case 'D':
                    tekst = Encoding.ASCII.GetString(b, p, 8).Trim();
                    DateTime dt;
                    return DateTime.TryParseExact(tekst, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : PustaData;
                case 'T':
                    int dzien = BitConverter.ToInt32(b, p);
                    int ms = BitConverter.ToInt32(b, p + 4);
                    if (dzien == 0)
                        return PustaData;
                    return new DateTime(1970, 1, 1).AddDays(dzien - 2440588).AddMilliseconds(ms);
                case 'M':
                    long blok;
                    if (dl == 4)
                        blok = BitConverter.ToInt32(b, p);
                    else if (!long.TryParse(Encoding.ASCII.GetString(b, p, dl).Trim(), out blok))
                        blok = 0;
                    if (blok <= 0 || memo == null)
                        return "";
                    int rozmiar = memo[6] * 256 + memo[7];
                    int o = (int)(blok * rozmiar);
                    int dlugosc = (memo[o + 4] << 24) | (memo[o + 5] << 16) | (memo[o + 6] << 8) | memo[o + 7];
                    return kod.GetString(memo, o + 8, dlugosc);
                default:
                    return kod.GetString(b, p, dl);
            }
        }
    }

    /// <summary>Wykonuje na tabelach .dbf podzbiór SQL, który wysyła program.</summary>
    class VfpZapytanie
    {
        readonly List<string> tokeny = new List<string>();
        int poz;

        VfpZapytanie(string sql)
        {
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int j = i + 1;
                if (c == '\'' || c == '"')
                {
                    j = sql.IndexOf(c, i + 1);
                    if (j < 0) throw new InvalidOperationException("Niezamknięty tekst: " + sql);
                    j++;
                }
                else if (c == '{')
                {
                    j = sql.IndexOf('}', i) + 1;
                    if (j <= 0) throw new InvalidOperationException("Niezamknięta data: " + sql);
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-' && i + 1 < sql.Length && char.IsDigit(sql[i + 1]))
                {
                    while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '.')) j++;
                }
                else if ((c == '<' || c == '>') && i + 1 < sql.Length && (sql[i + 1] == '=' || c == '<' && sql[i + 1] == '>'))
                    j = i + 2;
                tokeny.Add(sql.Substring(i, j - i));
                i = j;
            }
        }

        string Biezacy { get { return poz < tokeny.Count ? tokeny[poz] : ""; } }

        bool Jest(string slowo)
        {
            if (!Biezacy.Equals(slowo, StringComparison.OrdinalIgnoreCase)) return false;
            poz++;
            return true;
        }

        void Oczekuj(string slowo)
        {
            if (!Jest(slowo)) throw new InvalidOperationException("Oczekiwano " + slowo + " zamiast '" + Biezacy + "'");
        }

        public static DataTable Wykonaj(string sql, string folder)
        {
            var z = new VfpZapytanie(sql);
            z.Oczekuj("SELECT");
            var kolumny = new List<string>();
            string max = null;
            if (!z.Jest("*"))
            {
                do
                {
                    if (z.Jest("MAX"))
                    {
                        z.Oczekuj("(");
                        max = z.Biezacy.ToLowerInvariant();
                        z.poz++;
                        z.Oczekuj(")");
                    }
                    else
                    {
                        kolumny.Add(z.Biezacy.ToLowerInvariant());
                        z.poz++;
                    }
                } while (z.Jest(","));
            }
            z.Oczekuj("FROM");
            DataTable t = VfpTabela.Czytaj(folder, z.Biezacy);
            z.poz++;

            Func<DataRow, bool> warunek = w => true;
            if (z.Jest("WHERE"))
                warunek = z.Lub(t);
            var sortuj = new List<string>();
            if (z.Jest("ORDER"))
            {
                z.Oczekuj("BY");
                do
                {
                    string k = z.Biezacy.ToLowerInvariant();
                    if (!t.Columns.Contains(k)) throw new InvalidOperationException("Nie ma kolumny: " + k);
                    sortuj.Add(k);
                    z.poz++;
                } while (z.Jest(","));
            }
            if (z.poz < z.tokeny.Count)
                throw new InvalidOperationException("Nieznana składnia: " + sql);

            var wiersze = new List<DataRow>();
            foreach (DataRow w in t.Rows)
                if (warunek(w)) wiersze.Add(w);
            if (sortuj.Count > 0)
            {
                var kolejnosc = new List<KeyValuePair<int, DataRow>>();
                for (int i = 0; i < wiersze.Count; i++) kolejnosc.Add(new KeyValuePair<int, DataRow>(i, wiersze[i]));
                kolejnosc.Sort((a, b) =>
                {
                    foreach (string k in sortuj)
                    {
                        int r = Porownaj(a.Value[k], b.Value[k]);
                        if (r != 0) return r;
                    }
                    return a.Key.CompareTo(b.Key);
                });
                wiersze = kolejnosc.ConvertAll(p => p.Value);
            }

            var wynik = new DataTable(t.TableName);
            if (max != null)
            {
                if (!t.Columns.Contains(max)) throw new InvalidOperationException("Nie ma kolumny: " + max);
                wynik.Columns.Add("max_" + max, t.Columns[max].DataType);
                object m = DBNull.Value;
                foreach (DataRow w in wiersze)
                    if (m == DBNull.Value || Porownaj(w[max], m) > 0) m = w[max];
                wynik.Rows.Add(m);
                return wynik;
            }
            if (kolumny.Count == 0)
                foreach (DataColumn k in t.Columns) kolumny.Add(k.ColumnName);
            foreach (string k in kolumny)
            {
                if (!t.Columns.Contains(k)) throw new InvalidOperationException("Nie ma kolumny: " + k);
                wynik.Columns.Add(k, t.Columns[k].DataType);
            }
            foreach (DataRow w in wiersze)
            {
                DataRow n = wynik.NewRow();
                foreach (string k in kolumny) n[k] = w[k];
                wynik.Rows.Add(n);
            }
            return wynik;
        }

        Func<DataRow, bool> Lub(DataTable t)
        {
            Func<DataRow, bool> l = I(t);
            while (Jest("OR"))
            {
                Func<DataRow, bool> a = l, b = I(t);
                l = w => a(w) || b(w);
            }
            return l;
        }

        Func<DataRow, bool> I(DataTable t)
        {
            Func<DataRow, bool> l = Czynnik(t);
            while (Jest("AND"))
            {
                Func<DataRow, bool> a = l, b = Czynnik(t);
                l = w => a(w) && b(w);
            }
            return l;
        }

        Func<DataRow, bool> Czynnik(DataTable t)
        {
            if (Jest("("))
            {
                Func<DataRow, bool> e = Lub(t);
                Oczekuj(")");
                return e;
            }
            Func<DataRow, object> lewy = Argument(t);
            string op = Biezacy;
            poz++;
            Func<DataRow, object> prawy = Argument(t);
            switch (op)
            {
                case "=": return w => Porownaj(lewy(w), prawy(w)) == 0;
                case "<>": return w => Porownaj(lewy(w), prawy(w)) != 0;
                case "<": return w => Porownaj(lewy(w), prawy(w)) < 0;
                case "<=": return w => Porownaj(lewy(w), prawy(w)) <= 0;
                case ">": return w => Porownaj(lewy(w), prawy(w)) > 0;
                case ">=": return w => Porownaj(lewy(w), prawy(w)) >= 0;
            }
            throw new InvalidOperationException("Nieznany operator: " + op);
        }

        Func<DataRow, object> Argument(DataTable t)
        {
            string s = Biezacy;
            poz++;
            if (s.StartsWith("'") || s.StartsWith("\""))
            {
                string v = s.Substring(1, s.Length - 2);
                return w => v;
            }
            if (s.StartsWith("{"))
            {
                string v = s.Trim('{', '}', ' ').TrimStart('^').Trim();
                DateTime d;
                if (!DateTime.TryParseExact(v, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss" },
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                    throw new InvalidOperationException("Zła data: " + s);
                return w => d;
            }
            decimal n;
            if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                return w => n;
            string k = s.ToLowerInvariant();
            if (!t.Columns.Contains(k)) throw new InvalidOperationException("Nie ma kolumny: " + s);
            return w => w[k];
        }

        static int Porownaj(object a, object b)
        {
            if (a is DateTime || b is DateTime)
                return Convert.ToDateTime(a).CompareTo(Convert.ToDateTime(b));
            if (a is string || b is string)
                return string.CompareOrdinal(Convert.ToString(a).TrimEnd(' '), Convert.ToString(b).TrimEnd(' '));
            if (a is bool || b is bool)
                return Convert.ToBoolean(a).CompareTo(Convert.ToBoolean(b));
            return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
        }
    }
}
