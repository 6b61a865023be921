/*
 * Copies a Visual FoxPro database, read through the VFPOLEDB provider, into MySQL tables stage by
 * stage. Each stage fills a DataTable from FoxPro, converts each row field by field and sends
 * INSERT statements built as text, mostly up to 100 rows per statement; a failing INSERT prints an
 * error marker, goes to trace.zap_linia, and the run continues. Customers, vehicles, price lists,
 * categories, the service catalogue and orders come first, then invoices, VAT, turnover, schedule,
 * CRM and time-clock records year by year. Order items reuse tables loaded earlier, and a closing
 * UPDATE join ties VAT and turnover rows to invoices, so stage order matters.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace elronex
{
    partial class Program
    {
        /// <summary>
        /// pth is the folder holding SRV.DBC and con_s the MySQL connection string; every
        /// MySqlConnection made here is built from it. When id_only is set, m_evb is false and no
        /// stage runs, so the method only opens and closes the FoxPro connection; when EvbMode is
        /// set, the stages after the order transfer are skipped. The only return statement yields
        /// true: row and statement errors are reported on the console rather than through the
        /// result, while exceptions from unguarded calls such as con.Open, some Fill calls and most
        /// Convert calls leave the method.
        /// </summary>
        private static bool trans_SRV(string pth, string con_s)
        {
            // Reused for every statement text, FoxPro queries and MySQL inserts alike; each stage
            // overwrites it, and after a failed ExecuteNonQuery it still holds the exact text that
            // is handed to trace.zap_linia.
            string sql = "";
            string src = "";

            // dta is refilled by nearly every stage; in each invoice year its rows are read twice,
            // first by the F pass and then by the V pass, before turnover rows are read into dtb.
            DataTable dta = null;
            DataTable dtb = null;
            // lista is an alias of whichever DataTable the current stage reads, so lista.Rows[i]
            // and the stage's own table name index the same rows.
            DataTable lista;
            OleDbConnection con;
            OleDbCommand cmda;
            // One adapter variable for all FoxPro reads: the early stages replace it with a new
            // adapter per query, while the yearly stages keep the current instance and only swap
            // its SelectCommand.
            OleDbDataAdapter da = new OleDbDataAdapter();
            // The single MySQL connection is opened and closed repeatedly as stages go by; after
            // the invoice linking it is replaced by fresh instances built from the same string.
            MySqlConnection mycon = new MySqlConnection(con_s);
            MySqlCommand mycmd = null;
            MySqlDataAdapter myda = null;

            // n holds the row count of the table the current stage reads; m_max is the number of
            // source rows packed into one multi-row INSERT.
            int n, m_max;
            // Taken once from id_only at entry; it gates every stage, and EvbMode can later clear
            // it to skip the invoice and following stages.
            bool m_evb = !id_only;

            // Batch size of 100 rows per INSERT statement; each batched stage sets it again before
            // use, so a change here alone does not alter those stages.
            m_max = 100;

            // The FoxPro database container file is always expected under the name SRV.DBC inside
            // pth, joined with a backslash.
            src = pth + "\\SRV.DBC";

            dta = new DataTable();
            dtb = new DataTable();
            // Visual FoxPro OLE DB provider opened on the database container; the table names in
            // the later SELECTs, such as odbiorcy, main and jednost, are resolved through it.
            con = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + src);
            con.Open();

            // con.Open above raises an exception rather than returning when it fails, so this test
            // only checks the state after a successful call; every stage and the final closing of
            // both connections sit inside it.
            if (con.State == ConnectionState.Open)
            {
                m_max = 100;
                // All non-invoice stages up to and including the order transfer run under this
                // flag; EvbMode is not consulted until they have finished.
                if (m_evb)
                {
                    // odbiorcy
                    Console.Write("\nTransfer listy odbiorców");
                    // The highest customer code sets how many 1000-code chunks are read below,
                    // which keeps each DataTable to at most 1000 codes.
                    sql = "SELECT MAX(kod) FROM odbiorcy";
                    cmda = new OleDbCommand(sql, con);
                    // If the MAX query fails or returns NULL, Convert raises and the empty catch
                    // leaves max_kod at 0, so the chunk loop does not run and no customer is
                    // copied.
                    int max_kod = 0;
                    try
                    {
                        max_kod = Convert.ToInt32(cmda.ExecuteScalar());
                    }
                    catch
                    { }
                    Console.WriteLine("  " + max_kod.ToString());

                    // Chunks are open below and closed above: with max_kod 2500 the loop runs for
                    // z_beg 0, 1000 and 2000, reading codes 1-1000, 1001-2000 and 2001-3000, the
                    // same bounds the console shows.
                    for (int z_beg = 0; z_beg < max_kod; z_beg += 1000)
                    {
                        Console.Write("\nod: " + (z_beg + 1).ToString() + " do: " + (z_beg + 1000).ToString());
                        sql = "SELECT * FROM odbiorcy WHERE kod>" + z_beg.ToString() + " AND kod<=" + (z_beg + 1000).ToString() + " ORDER BY kod";
                        da = new OleDbDataAdapter(sql, con);
                        dta = new DataTable();
                        // A failed Fill is swallowed without any marker; the chunk then works on
                        // whatever rows dta holds.
                        try
                        {
                            da.Fill(dta);
                        }
                        catch
                        { }
                        da.Dispose();
                        lista = dta;
                        n = dta.Rows.Count;
                        // transfer do MySQL
                        try
                        {
                            // The MySQL connection is opened per chunk and closed after the row
                            // loop; if Open fails, the chunk is read but its rows are not written,
                            // and the empty catch hides the reason.
                            mycon.Open();
                        }
                        catch
                        { }
                        if (mycon.State == ConnectionState.Open)
                        {
                            // Customers are written one statement at a time, not batched, because
                            // each one first needs its own existence check in CV_ODB.
                            for (int i = 0; i < n; i++)
                            {
                                // Progress dot at row 0, 100, 200 and so on within each chunk.
                                if (i % 100 == 0) Console.Write(".");
                                // These Convert calls have no guard: a value Convert.ToInt32
                                // cannot handle, such as DBNull, raises an exception that leaves
                                // the method.
                                int z_ktr = Convert.ToInt32(lista.Rows[i]["kod"]);
                                int z_gup = Convert.ToInt32(lista.Rows[i]["platnik"]);
                                int z_tel = Convert.ToInt32(lista.Rows[i]["strefa"]);
                                int z_zdb = Convert.ToInt32(lista.Rows[i]["przydzial"]);
                                string archiw = "";

                                // Text fields are trimmed, single quotes become backticks and
                                // backslashes become forward slashes before the value is placed
                                // between single quotes in the statement text; most text columns
                                // in this method get this same treatment.
                                string sspl = lista.Rows[i]["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string skat = lista.Rows[i]["nazwa_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string sdot = lista.Rows[i]["nazwa_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string sosd = lista.Rows[i]["nazwa_3"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string spos = lista.Rows[i]["nazwa_4"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string swrt = lista.Rows[i]["nip"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string sman = lista.Rows[i]["nip_0"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string nrs = lista.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string spul = lista.Rows[i]["kod_lit"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                int vip = Convert.ToInt32(lista.Rows[i]["vip"]);
                                string status = lista.Rows[i]["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string kraj = lista.Rows[i]["kraj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string ext_id = lista.Rows[i]["ext_id"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string sins = lista.Rows[i]["bank_3"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string systm = lista.Rows[i]["system"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                // A date that Convert.ToDateTime rejects keeps DateTime.MinValue,
                                // which is then written as text like any other date; every guarded
                                // date read in this method follows this pattern.
                                DateTime data_rej = DateTime.MinValue;
                                try
                                {
                                    data_rej = Convert.ToDateTime(lista.Rows[i]["time_rej"]);
                                }
                                catch
                                { }
                                DateTime dnia = DateTime.MinValue;
                                try
                                {
                                    dnia = Convert.ToDateTime(lista.Rows[i]["time_upd"]);
                                }
                                catch
                                { }
                                int z_sys = Convert.ToInt32(lista.Rows[i]["termin"]);
                                decimal r_sr = Convert.ToDecimal(lista.Rows[i]["kredyt_1"]);
                                decimal cap = Convert.ToDecimal(lista.Rows[i]["kredyt_2"]);
                                decimal r_krd = Convert.ToDecimal(lista.Rows[i]["rabat"]);
                                decimal r_rab = Convert.ToDecimal(lista.Rows[i]["rabat_2"]);
                                // The consent fields use MySqlHelper.EscapeString instead of the
                                // quote replacement, so their quotes and backslashes are escaped
                                // rather than swapped, and they are not trimmed.
                                string sdty = MySqlHelper.EscapeString(lista.Rows[i]["zgoda"].ToString());
                                string spcn = MySqlHelper.EscapeString(lista.Rows[i]["zgoda_2"].ToString());
                                string zgoda_c = "";
                                // Appending a space makes Substring(0, 1) work on an empty forma:
                                // the result is a space, which is not in "GPTK", so sta_kli
                                // becomes empty. A forma starting with G keeps "G".
                                string sta_kli = (lista.Rows[i]["forma"].ToString() + " ").Substring(0, 1);
                                if (!"GPTK".Contains(sta_kli)) sta_kli = "";
                                // kod_ceny gets the quote and backslash replacement but no Trim,
                                // so any trailing padding from the FoxPro field is written into
                                // kod_cen_t as it is.
                                string kod_cen = lista.Rows[i]["kod_ceny"].ToString().Replace("'", "`").Replace("\\", "/");
                                // system_opr gets both the quote replacement and EscapeString; its
                                // backslashes are escaped rather than turned into slashes.
                                string sys_opr = MySqlHelper.EscapeString(lista.Rows[i]["system_opr"].ToString().Trim().Replace("'", "`"));
                                DateTime t_data = DateTime.MinValue;
                                try
                                {
                                    t_data = Convert.ToDateTime(lista.Rows[i]["data_opr"]);
                                }
                                catch
                                { }
                                string dost_spos = "";
                                string dost_plat = "";
                                string dost_gwar = "";

                                // tel_1 and tel_2 are joined with no separator, so two 9-digit
                                // numbers give one 18-digit string; this joined value is stored as
                                // komorka and passed to dig9_only for komorka_0.
                                string tel = lista.Rows[i]["tel_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/") +
                                    lista.Rows[i]["tel_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string scel = lista.Rows[i]["e_mail"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string kom = lista.Rows[i]["odbiera"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string zlecil = lista.Rows[i]["kontakt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                // A customer code already present in CV_ODB is skipped entirely,
                                // including its contact row, so running the transfer twice over
                                // the same database does not duplicate customers.
                                sql = "SELECT COUNT(*) FROM CV_ODB WHERE kod=" + z_ktr.ToString();
                                mycmd = new MySqlCommand(sql, mycon);
                                // ile starts at -1 so that a failed COUNT query does not look like
                                // a missing customer; only an actual count of 0 leads to an
                                // insert.
                                int ile = -1;
                                try
                                {
                                    ile = Convert.ToInt32(mycmd.ExecuteScalar());
                                }
                                catch
                                { }
                                // Code 0 is never inserted, even when CV_ODB has no such row.
                                if ((ile == 0) && (z_ktr != 0))
                                {
                                    // The column list and the values appended below must stay in
                                    // the same order and count; archiw, zgoda_C and the three
                                    // dost_ columns are written as empty strings.
                                    sql = "INSERT INTO CV_ODB (kod, archiw, platnik, nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_0, kod_bis, vip, time_rej, time_upd, status, kraj, konto_ban, ext_id, system, forma, termin, kredyt_1, kredyt_2, rabat_t, rabat_u, zgoda_A, zgoda_B, zgoda_C, strefa, przydzial, kod_lit, kod_cen_t, system_opr, data_opr, dost_spos, dost_plat, dost_gwar) VALUES (";
                                    sql += z_ktr.ToString() + ", '" + archiw + "', " + z_gup.ToString() + ", '" + sspl + "', '" + skat + "', '" + sdot + "', '" + sosd + "', '" + spos + "', '" + swrt + "', '" + sman + "', '" + nrs + "', ";
                                    // DateTime.ToString() follows the current culture, so the date
                                    // text MySQL receives depends on the machine's regional
                                    // settings; unreadable dates arrive as DateTime.MinValue.
                                    sql += vip.ToString() + ", '" + data_rej.ToString() + "', '" + dnia.ToString() + "', '" + status + "', '" + kraj + "', '" + sins + "', '" + ext_id + "', '" + systm + "', ";
                                    // decimal.ToString() uses the culture's decimal separator;
                                    // replacing a comma with a dot gives the form SQL numeric
                                    // literals use, so 12,50 becomes 12.50. The same Replace
                                    // follows almost every decimal written in this method.
                                    sql += "'" + sta_kli + "', " + z_sys.ToString() + ", " + r_sr.ToString().Replace(",", ".") + ", " + cap.ToString().Replace(",", ".") + ", " + r_krd.ToString().Replace(",", ".") + ", " + r_rab.ToString().Replace(",", ".") + ", '" + sdty + "', '" + spcn + "', '" + zgoda_c + "', " + z_tel.ToString() + ", " + z_zdb.ToString() + ", '" + spul + "', '" + kod_cen + "', ";
                                    sql += "'" + sys_opr + "', '" + t_data.ToString() + "', '" + dost_spos + "', '" + dost_plat + "', '" + dost_gwar + "')";
                                    mycmd = new MySqlCommand(sql, mycon);
                                    try
                                    {
                                        mycmd.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                        // A rejected insert prints ERR and hands the whole
                                        // statement to trace.zap_linia; the loop continues, and
                                        // the contact insert below still runs for this customer.
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }

                                    // A contact row in CV_KTK is added only for customers inserted
                                    // just now that have a phone number or an e-mail address.
                                    if (tel.Length > 0 || scel.Length > 0)
                                    {
                                        string sk9 = dig9_only(tel);
                                        // The contact name prefers kontakt and falls back to
                                        // odbiera; padding to 30 and cutting at 30 caps it at 30
                                        // characters without failing on short values, and Trim
                                        // removes the padding again.
                                        string snaz = (zlecil.Length > 0 ? zlecil : kom).PadRight(30).Substring(0, 30).Trim();
                                        sql = "INSERT INTO CV_KTK (kod, rodzaj, nazwisko, komorka, komorka_0, email) VALUES (";
                                        // Every contact row is written with rodzaj 'O' and keyed
                                        // by the customer code.
                                        sql += z_ktr.ToString() + ", 'O', '" + snaz + "', '" + tel + "', '" + sk9 + "', '" + scel + "')";
                                        mycmd = new MySqlCommand(sql, mycon);
                                        try
                                        {
                                            mycmd.ExecuteNonQuery();
                                        }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }
                                }
                            }
                        }
                        // Closing here means every chunk reopens the connection at its own Open
                        // call.
                        mycon.Close();
                    }

                    // main
                    Console.Write("\nTransfer listy pojazdów SRV");
                    // The vehicle table is read in one piece, ordered by pozycja; this Fill has no
                    // try, so a failing query raises out of the method.
                    dta = new DataTable();
                    sql = "SELECT * FROM main ORDER BY pozycja";
                    da = new OleDbDataAdapter(sql, con);
                    da.Fill(dta);
                    da.Dispose();
                    lista = dta;
                    n = dta.Rows.Count;
                    Console.Write("  " + n.ToString());
                    // transfer do MySQL
                    try
                    {
                        // Reopens the connection closed at the end of the customer stage; a
                        // failure leaves it closed and the vehicle rows unwritten.
                        mycon.Open();
                    }
                    catch
                    { }
                    if (mycon.State == ConnectionState.Open)
                    {
                        // m is the index of the first row of the current batch. Each pass builds
                        // one INSERT holding up to m_max value tuples: with 250 rows and m_max
                        // 100, passes start at 0, 100 and 200 and carry 100, 100 and 50 tuples.
                        int m = 0;
                        while (m < dta.Rows.Count)
                        {
                            // The header is rebuilt for every batch; its column order must match
                            // the tuple built below field for field.
                            sql = "INSERT INTO SRV_POJAZDY (pozycja, marka, model, wersja, model_typ, nr_nadwoz, nr_silnika, nr_skrzyni, nr_kabiny, nr_komis, ";
                            sql += "pojemnosc, rok_prod, paliwo, olej, opony, kluczyk, radio, nr_rej, dat_rej, next_rej, kod_bis, data_prz, wlasciciel, uzytkownik, rodzaj, rodz_poj, ";
                            sql += "kod_cen_u, kod_cen_t, rabat_t, rabat_u, zgoda_T, karta_kli, karta_dat, klasa, info, um_ser, um_ser_dat, ";
                            sql += "data_wn, data_pd, data_oc, data_ak, data_op, data_tc, nast_olej, licencja, kierowca, car_src, ubezp_oc, ubezp_ac, ";
                            sql += "c_model, c_version, c_serie, ";
                            sql += "time_rej, prac_rej, user_rej, system, time_upd, prac_upd, user_upd, osoba, tel_osoba, gwar_start, wlasny) VALUES ";
                            // Indices past the last row are skipped, so the final batch simply
                            // carries fewer tuples.
                            for (int m_ = 0; m_ < m_max; m_++)
                            {
                                int i = m + m_;
                                if (i < dta.Rows.Count)
                                {
                                    int poz = Convert.ToInt32(lista.Rows[i]["pozycja"]);
                                    string marka = lista.Rows[i]["marka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string model = lista.Rows[i]["model"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string wersja = lista.Rows[i]["wersja"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string model_typ = lista.Rows[i]["model_typ"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // Identification numbers lose all spaces and are upper-cased,
                                    // so "ab 12 cd" is stored as "AB12CD".
                                    string nr_nadwoz = lista.Rows[i]["nr_nadwoz"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper();
                                    string nr_silnika = lista.Rows[i]["nr_silnika"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper();
                                    string nr_skrzyni = lista.Rows[i]["nr_skrzyni"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper();
                                    string nr_kabiny = lista.Rows[i]["nr_kabiny"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper();
                                    // Values above 9999999999 are capped there, keeping the
                                    // ten-digit format used for nr_komis at ten digits.
                                    long rec_l = Convert.ToInt64(lista.Rows[i]["nr_komis"]);
                                    if (rec_l > 9999999999) rec_l = 9999999999;
                                    string zlecil = lista.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // With CommissionMode on, a commission number from 1 to 999 is
                                    // taken as a code instead: 42 becomes "042" in kod_bis,
                                    // replacing the row's own kod_bis, and nr_komis is written as
                                    // 0000000000. Zero, negatives and values of 1000 or more stay
                                    // numbers.
                                    if ((CommissionMode == true) && (rec_l < 1000) && (rec_l > 0))
                                    {
                                        zlecil = rec_l.ToString("000");
                                        rec_l = 0;
                                    }
                                    int pojemnosc = Convert.ToInt32(lista.Rows[i]["pojemnosc"]);
                                    int rec_i = Convert.ToInt32(lista.Rows[i]["rok_prod"]);
                                    string sdty = lista.Rows[i]["paliwo"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string olej = lista.Rows[i]["olej"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string opony = lista.Rows[i]["opony"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string kluczyk = lista.Rows[i]["kluczyk"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string ncs = lista.Rows[i]["radio"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // Registration numbers also lose dashes: "WA-12 345" becomes
                                    // "WA12345".
                                    string sspl = lista.Rows[i]["nr_rej_pl"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").Replace("-", "").ToUpper();
                                    DateTime rej1 = DateTime.MinValue;
                                    try
                                    {
                                        rej1 = Convert.ToDateTime(lista.Rows[i]["dat_rej_pl"]);
                                    }
                                    catch
                                    { }
                                    DateTime rej2 = DateTime.MinValue;
                                    try
                                    {
                                        rej2 = Convert.ToDateTime(lista.Rows[i]["nast_przeg"]);
                                    }
                                    catch
                                    { }
                                    DateTime przeg = DateTime.MinValue;
                                    try
                                    {
                                        przeg = Convert.ToDateTime(lista.Rows[i]["data_prz"]);
                                    }
                                    catch
                                    { }
                                    int z_gup = Convert.ToInt32(lista.Rows[i]["wlasciciel"]);
                                    int z_typ = Convert.ToInt32(lista.Rows[i]["uzytkownik"]);
                                    string rodzaj = lista.Rows[i]["rodzaj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string rodz_poj = lista.Rows[i]["rodz_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string kod_cen_u = lista.Rows[i]["kod_cen_u"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    decimal r_krd = Convert.ToDecimal(lista.Rows[i]["rabat_t"]);
                                    decimal r_sr = Convert.ToDecimal(lista.Rows[i]["rabat_u"]);
                                    string zgoda_2 = lista.Rows[i]["zgoda_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string karta_kli = lista.Rows[i]["karta_kli"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime karta_dat = DateTime.MinValue;
                                    try
                                    {
                                        karta_dat = Convert.ToDateTime(lista.Rows[i]["karta_dat"]);
                                    }
                                    catch
                                    { }
                                    string klasa = lista.Rows[i]["klasa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string info = lista.Rows[i]["info"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string um_ser = lista.Rows[i]["um_ser"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime um_ser_dat = DateTime.MinValue;
                                    try
                                    {
                                        um_ser_dat = Convert.ToDateTime(lista.Rows[i]["um_ser_dat"]);
                                    }
                                    catch
                                    { }
                                    DateTime wynika = DateTime.MinValue;
                                    try
                                    {
                                        wynika = Convert.ToDateTime(lista.Rows[i]["data_wn"]);
                                    }
                                    catch
                                    { }
                                    DateTime data_pd = DateTime.MinValue;
                                    try
                                    {
                                        data_pd = Convert.ToDateTime(lista.Rows[i]["data_pd"]);
                                    }
                                    catch
                                    { }
                                    DateTime data_oc = DateTime.MinValue;
                                    try
                                    {
                                        data_oc = Convert.ToDateTime(lista.Rows[i]["data_oc"]);
                                    }
                                    catch
                                    { }
                                    DateTime data_ak = DateTime.MinValue;
                                    try
                                    {
                                        data_ak = Convert.ToDateTime(lista.Rows[i]["data_ak"]);
                                    }
                                    catch
                                    { }
                                    DateTime data_op = DateTime.MinValue;
                                    try
                                    {
                                        data_op = Convert.ToDateTime(lista.Rows[i]["data_op"]);
                                    }
                                    catch
                                    { }
                                    DateTime data_tc = DateTime.MinValue;
                                    try
                                    {
                                        data_tc = Convert.ToDateTime(lista.Rows[i]["data_tc"]);
                                    }
                                    catch
                                    { }
                                    DateTime nast_olej = DateTime.MinValue;
                                    try
                                    {
                                        nast_olej = Convert.ToDateTime(lista.Rows[i]["nast_olej"]);
                                    }
                                    catch
                                    { }
                                    string licencja = lista.Rows[i]["licencja"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    int kierowca = Convert.ToInt32(lista.Rows[i]["kierowca"]);
                                    string car_src = lista.Rows[i]["car_src"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string ubezp_oc = lista.Rows[i]["ubezp_oc"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string ubezp_ac = lista.Rows[i]["ubezp_ac"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string scna = lista.Rows[i]["user_rej"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime data_rej = DateTime.MinValue;
                                    try
                                    {
                                        data_rej = Convert.ToDateTime(lista.Rows[i]["time_rej"]);
                                    }
                                    catch
                                    { }
                                    string sppr = lista.Rows[i]["user_upd"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime w_data = DateTime.MinValue;
                                    try
                                    {
                                        w_data = Convert.ToDateTime(lista.Rows[i]["time_upd"]);
                                    }
                                    catch
                                    { }
                                    string systm = lista.Rows[i]["system"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string c_model = lista.Rows[i]["c_model"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string c_version = lista.Rows[i]["c_version"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string c_serie = lista.Rows[i]["c_serie"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string osd = lista.Rows[i]["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string srk = lista.Rows[i]["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime gwar = DateTime.MinValue;
                                    try
                                    {
                                        gwar = Convert.ToDateTime(lista.Rows[i]["start_gwar"]);
                                    }
                                    catch
                                    { }
                                    string wlasny = lista.Rows[i]["wlasny"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                    // One tuple per vehicle; nr_komis is written with ten digits,
                                    // so 12345 is sent as '0000012345'.
                                    sql += "(" + poz.ToString() + ", '" + marka + "', '" + model + "', '" + wersja + "', '" + model_typ + "', '" + nr_nadwoz + "', '" + nr_silnika + "', '" + nr_skrzyni + "', '" + nr_kabiny + "', '" + rec_l.ToString("0000000000") + "', ";
                                    // Date columns go in as ToShortDateString text in the current
                                    // culture; an unreadable source date is written as
                                    // DateTime.MinValue's short date rather than left out.
                                    sql += pojemnosc.ToString() + ", " + rec_i.ToString() + ", '" + sdty + "', '" + olej + "', '" + opony + "', '" + kluczyk + "', '" + ncs + "', '" + sspl + "', '" + rej1.ToShortDateString() + "', '" + rej2.ToShortDateString() + "', '" + zlecil + "', '" + przeg.ToShortDateString() + "', " + z_gup.ToString() + ", " + z_typ.ToString() + ", '" + rodzaj + "', '" + rodz_poj + "', ";
                                    // The single source field kod_cen_u fills both kod_cen_u and
                                    // kod_cen_t in SRV_POJAZDY.
                                    sql += "'" + kod_cen_u + "', '" + kod_cen_u + "', " + r_krd.ToString().Replace(",", ".") + ", " + r_sr.ToString().Replace(",", ".") + ", '" + zgoda_2 + "', '" + karta_kli + "', '" + karta_dat.ToShortDateString() + "', '" + klasa + "', '" + info + "', '" + um_ser + "', '" + um_ser_dat.ToShortDateString() + "', ";
                                    sql += "'" + wynika.ToShortDateString() + "', '" + data_pd.ToShortDateString() + "', '" + data_oc.ToShortDateString() + "', '" + data_ak.ToShortDateString() + "', '" + data_op.ToShortDateString() + "', '" + data_tc.ToShortDateString() + "', '" + nast_olej.ToShortDateString() + "', '" + licencja + "', " + kierowca.ToString() + ", '" + car_src + "', '" + ubezp_oc + "', '" + ubezp_ac + "', ";
                                    // prac_rej and prac_upd are fixed at 0, while the user names
                                    // go to user_rej and user_upd.
                                    sql += "'" + c_model + "', '" + c_version + "', '" + c_serie + "', '" + data_rej.ToString() + "', 0, '" + scna + "', '" + systm + "', '" + w_data.ToString() + "', 0, '" + sppr + "', '" + osd + "', '" + srk + "', '" + gwar.ToShortDateString() + "', '" + wlasny + "')";
                                    // A comma follows a tuple unless it fills the last slot of the
                                    // batch or is the last row of the table, so each statement
                                    // ends with a closed tuple. With 250 rows, rows 99 and 199 end
                                    // their batches and row 249 ends the table.
                                    if (m_ < m_max - 1) if (i < (dta.Rows.Count - 1)) sql += ", ";
                                }
                            }
                            // m advances by 100, so m % 1000 is 0 on the first batch and every
                            // tenth one after: one dot per 1000 rows.
                            if (m % 1000 == 0) Console.Write(".");
                            mycmd = new MySqlCommand(sql, mycon);
                            try
                            {
                                // One statement per batch, so an error is reported once for the
                                // whole batch of up to 100 rows, and the statement text goes to
                                // trace.zap_linia.
                                mycmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                            m = m + m_max;
                        }
                    }
                    // Closes the connection before the price-list stage; from here on the stages
                    // share one open connection until the invoices.
                    mycon.Close();

                    // jednost
                    Console.Write("\nTransfer wycen dla modeli");
                    // Only the six listed columns are read, ordered by model_typ and then
                    // operacja; operacja is stored as kod in SRV_JEDNOST.
                    DataTable jtab = new DataTable();
                    sql = "SELECT model_typ, operacja, jednostki, kwota, stawka, stawka_m FROM jednost ORDER BY model_typ, operacja";
                    da = new OleDbDataAdapter(sql, con);
                    da.Fill(jtab);
                    da.Dispose();
                    lista = jtab;
                    n = jtab.Rows.Count;
                    Console.Write("  " + n.ToString());
                    // transfer do MySQL
                    try
                    {
                        // This Open starts a connection that stays open through the category,
                        // catalogue and order stages; those stages call Open again anyway.
                        mycon.Open();
                    }
                    catch
                    { }
                    if (mycon.State == ConnectionState.Open)
                    {
                        int m = 0;
                        while (m < jtab.Rows.Count)
                        {
                            sql = "INSERT INTO SRV_JEDNOST (model_typ, kod, jednostki, kwota, waluta, stawka, stawka_m) VALUES ";
                            for (int m_ = 0; m_ < m_max; m_++)
                            {
                                int i = m + m_;
                                if (i < jtab.Rows.Count)
                                {
                                    string spos = lista.Rows[i]["model_typ"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string sosd = lista.Rows[i]["operacja"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    decimal r_krd = Convert.ToDecimal(lista.Rows[i]["jednostki"]);
                                    decimal sys_n = Convert.ToDecimal(lista.Rows[i]["kwota"]);
                                    string spcn = lista.Rows[i]["stawka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string skun = lista.Rows[i]["stawka_m"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                    // Every price row is written with waluta 'PLN'; jednostki and
                                    // kwota go in as decimals, stawka and stawka_m as text.
                                    sql += "('" + spos + "', '" + sosd + "', " + r_krd.ToString().Replace(",", ".") + ", " + sys_n.ToString().Replace(",", ".") + ", 'PLN', '" + spcn + "', '" + skun + "')";
                                    if (m_ < m_max - 1) if (i < (jtab.Rows.Count - 1)) sql += ", ";
                                }
                            }
                            if (m % 1000 == 0) Console.Write(".");
                            mycmd = new MySqlCommand(sql, mycon);
                            try
                            {
                                mycmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                            m = m + m_max;
                        }
                    }

                    // deks
                    Console.Write("\nTransfer kategorii zleceń");
                    DataTable dkat = new DataTable();
                    // Category rows are read whole, ordered by kod, and inserted one statement per
                    // row below.
                    sql = "SELECT * FROM deks ORDER BY kod";
                    da = new OleDbDataAdapter(sql, con);
                    da.Fill(dkat);
                    da.Dispose();
                    lista = dkat;
                    n = dkat.Rows.Count;
                    Console.Write("  " + n.ToString());
                    // transfer do MySQL
                    try
                    {
                        // When the connection is still open from the stage before, Open does not
                        // reopen it: the empty catch swallows any error it raises and the State
                        // test below still passes.
                        mycon.Open();
                    }
                    catch
                    { }
                    if (mycon.State == ConnectionState.Open)
                    {
                        // Each category is a separate INSERT, so a failure affects only that
                        // category.
                        for (int j_ = 0; j_ < dkat.Rows.Count; j_++)
                        {
                            int z_typ = Convert.ToInt32(lista.Rows[j_]["kod"]);
                            string opis = lista.Rows[j_]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto = lista.Rows[j_]["konto"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_c = lista.Rows[j_]["konto_c"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_o = lista.Rows[j_]["konto_o"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_rw1 = lista.Rows[j_]["konto_rw1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_rw2 = lista.Rows[j_]["konto_rw2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_prt = lista.Rows[j_]["konto_prt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_kuo = lista.Rows[j_]["konto_kuo"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string konto_brt = lista.Rows[j_]["konto_brt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string spul = lista.Rows[j_]["dopisek"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string sosd = lista.Rows[j_]["typy_zl"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string lista_sr = lista.Rows[j_]["lista_sr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            decimal r_krd = Convert.ToDecimal(lista.Rows[j_]["rabat"]);
                            string rejestr = lista.Rows[j_]["sys_kst"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string spcn = lista.Rows[j_]["gwr_aks"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            // kod_rw is converted with no guard, like kod above; a non-numeric
                            // value ends the method with an exception.
                            int z_gup = Convert.ToInt32(lista.Rows[j_]["kod_rw"]);
                            string sksn = lista.Rows[j_]["to_koszt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                            string wzorzec = lista.Rows[j_]["archiw"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                            // typy_zl holds type letters; each of P, S, G, C and B present becomes
                            // 'T' in typ_p, typ_s, typ_g, typ_c or typ_b, so "PSC" sets typ_p,
                            // typ_s and typ_c and leaves typ_g and typ_b empty. The test is
                            // case-sensitive.
                            string swrt = (sosd.Contains("P") ? "T" : "");
                            string sspl = (sosd.Contains("S") ? "T" : "");
                            string systm = (sosd.Contains("G") ? "T" : "");
                            string sta_kli = (sosd.Contains("C") ? "T" : "");
                            string skat = (sosd.Contains("B") ? "T" : "");

                            // The FoxPro column konto is stored as konto_u, and typy_zl itself is
                            // not copied, only the five flags derived from it.
                            sql = "INSERT INTO SRV_DEKS (kod, opis, konto_u, konto_c, konto_o, konto_rw1, konto_rw2, konto_prt, konto_kuo, konto_brt, dopisek, ";
                            sql += "typ_p, typ_s, typ_g, typ_c, typ_b, lista_sr, rabat, sys_kst, gwr_aks, kod_rw, to_koszt, archiw) VALUES (";
                            sql += z_typ.ToString() + ", '" + opis + "', '" + konto + "', '" + konto_c + "', '" + konto_o + "', '" + konto_rw1 + "', '" + konto_rw2 + "', '" + konto_prt + "', '" + konto_kuo + "', '" + konto_brt + "', '" + spul + "', ";
                            sql += "'" + swrt + "', '" + sspl + "', '" + systm + "', '" + sta_kli + "', '" + skat + "', '" + lista_sr + "', " + r_krd.ToString().Replace(",", ".") + ", '" + rejestr + "', '" + spcn + "', " + z_gup.ToString() + ", '" + sksn + "', '" + wzorzec + "')";
                            mycmd = new MySqlCommand(sql, mycon);
                            try
                            {
                                mycmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                            // One progress dot per category row, unlike the per-1000 dots of the
                            // batched stages.
                            Console.Write(".");
                        }
                    }

                    // operacje
                    Console.Write("\nTransfer katalogu usług");
                    DataTable oper = new DataTable();
                    // The table read here, oper, is kept: the order-item transfer below looks up
                    // each item's code in it to build descriptions, so this stage must run before
                    // the order stage.
                    sql = "SELECT kod, opis_1, opis_2, status, max_rab, stawka, stawka_m, ryczalt FROM operacje ORDER BY kod";
                    da = new OleDbDataAdapter(sql, con);
                    da.Fill(oper);
                    da.Dispose();
                    lista = oper;
                    n = oper.Rows.Count;
                    Console.Write("  " + n.ToString());
                    // transfer do MySQL
                    try
                    {
                        mycon.Open();
                    }
                    catch
                    { }
                    if (mycon.State == ConnectionState.Open)
                    {
                        int m = 0;
                        while (m < oper.Rows.Count)
                        {
                            sql = "INSERT INTO SRV_KATALOG (kod, opis, status, max_rab, stawka, stawka_m, ryczalt) VALUES ";
                            for (int m_ = 0; m_ < m_max; m_++)
                            {
                                int i = m + m_;
                                if (i < oper.Rows.Count)
                                {
                                    string spos = lista.Rows[i]["kod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string sosd = lista.Rows[i]["opis_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string sdot = lista.Rows[i]["opis_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string systm = lista.Rows[i]["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    decimal r_krd = Convert.ToDecimal(lista.Rows[i]["max_rab"]);
                                    string spcn = lista.Rows[i]["stawka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string skun = lista.Rows[i]["stawka_m"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string skat = lista.Rows[i]["ryczalt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // The catalogue description joins the two parts with one
                                    // space, e.g. "Oil" and "change" give "Oil change"; an empty
                                    // opis_2 adds nothing.
                                    string opis = sosd + (sdot.Length > 0 ? " " + sdot : "");

                                    // Each catalogue tuple carries seven values matching the
                                    // header: code, joined description, status, max discount as a
                                    // number, and the three rate and flat-rate fields as text.
                                    sql += "('" + spos + "', '" + opis + "', '" + systm + "', " + r_krd.ToString().Replace(",", ".") + ", '" + spcn + "', '" + skun + "', '" + skat + "')";
                                    if (m_ < m_max - 1) if (i < (oper.Rows.Count - 1)) sql += ", ";
                                }
                            }
                            if (m % 1000 == 0) Console.Write(".");
                            mycmd = new MySqlCommand(sql, mycon);
                            try
                            {
                                mycmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                            m = m + m_max;
                        }
                    }

                    // zlecenia
                    Console.Write("\nTransfer listy zleceń");
                    // The highest order number bounds the chunk loop over orders and their three
                    // item tables.
                    sql = "SELECT MAX(zlecenie) FROM zlecenia";
                    cmda = new OleDbCommand(sql, con);
                    // max_zl starts at -1 so a failed MAX query makes the chunk loop (z_beg <=
                    // max_zl) run zero times instead of once.
                    int max_zl = -1;
                    try
                    {
                        max_zl = Convert.ToInt32(cmda.ExecuteScalar());
                    }
                    catch
                    { }
                    Console.Write(" " + max_zl.ToString());

                    // connect to MySQL
                    try
                    {
                        // The connection is normally still open from the catalogue stage; the
                        // empty catch covers the Open call either way.
                        mycon.Open();
                    }
                    catch
                    { }

                    m_max = 100;
                    // Chunk width in order numbers; each chunk reads orders and items in the range
                    // (z_beg, z_beg + zakres].
                    int zakres = 1000;

                    // SrvStawki
                    DataTable dsta = new DataTable();
                    // SRV_STAWKI is read back from MySQL once, before any order chunk, into dsta;
                    // the item pricing below looks up rate codes there. If the connection is not
                    // open, dsta stays empty.
                    if (mycon.State == ConnectionState.Open)
                    {
                        sql = "SELECT * FROM SRV_STAWKI";
                        myda = new MySqlDataAdapter(sql, mycon);
                        myda.Fill(dsta);
                        myda.Dispose();
                    }

                    zakres = 1000;
                    // The loop bound is inclusive: with max_zl 2500 it reads orders 1-1000,
                    // 1001-2000 and 2001-3000. Each chunk runs zlecenia, zlec_op, zlec_dod and
                    // rezerw for the same order range before moving on.
                    for (int z_beg = 0; z_beg <= max_zl; z_beg += zakres)
                    {
                        Console.Write(".");
                        dta = new DataTable();
                        sql = "SELECT * FROM zlecenia WHERE zlecenie>" + z_beg.ToString() + " AND zlecenie<=" + (z_beg + zakres).ToString() + " ORDER BY zlecenie ";
                        da = new OleDbDataAdapter(sql, con);
                        // A failed Fill here prints ERR and traces the query; the chunk then
                        // continues with whatever rows dta holds.
                        try
                        {
                            da.Fill(dta);
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                        da.Dispose();
                        lista = dta;
                        n = dta.Rows.Count;
                        // Without an open connection the orders of this chunk are read but not
                        // written, and the item stages of the chunk behave the same way.
                        if (mycon.State == ConnectionState.Open)
                        {
                            m_max = 100;
                            int m = 0;
                            while (m < n)
                            {
                                // The header lists every SRV_ZLECENIA column filled below; several
                                // of them receive fixed values rather than source fields.
                                sql = "INSERT INTO SRV_ZLECENIA (zlecenie, zlec_main, pozycja, nr_rej, serwis, data, licznik, status, stat_obs, typ_zlec, sub_zlec, doradca_1, doradca_2, mistrz, ";
                                sql += "kod_cen_u, kod_cen_t, rabat_u, rabat_t, rabat_m, zgoda_T, zgoda_S, zgoda_E, wlasciciel, nabywca, platnik, ";
                                sql += "time_start, user_start, prac_start, time_stop, user_stop, prac_stop, time_przyj, termin, time_wydan, time_myj, prac_myj, osoba, tel_osoba, em_osoba, ";
                                sql += "uwagi, stan_opis, diagnoza, info, uste, uste_dec, paliwo, old_parts, jazd_pr, tel_po, plan_form, plan_dok, depo_kg, depo_dr, depo_oc, koszt_nap, koszt_dmax, kl_czeka, aktyw_prz, aktyw_wyd, ";
                                sql += "dtr, dtr_nr, dtr_kto, dtr_cel, dtr_n1, dtr_k1, dtr_i1, dtr_n2, dtr_k2, dtr_i2, dtr_n3, dtr_k3, dtr_i3, dtr_n4, dtr_k4, dtr_i4, dtr_dow, dtr_dok, dtr_opis, ";
                                sql += "um_ser, f_up, f_upd, wizyta, lev, lev_opis, akc_mark, time_rej, prac_rej, system, time_upd, prac_upd, time_del, user_del, prac_del, waluta, kod_sp, time_close, prac_close, szkoda, ubezp, num_zam) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int i = m + m_;
                                    if (i < dta.Rows.Count)
                                    {
                                        DataRow dr = lista.Rows[i];

                                        int zlecenie = Convert.ToInt32(dr["zlecenie"]);
                                        int zlec_main = Convert.ToInt32(dr["zlec_main"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        string sspl = dr["nr_rej_pl"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").Replace("-", "").ToUpper().Trim();
                                        int serwis = Convert.ToInt32(dr["serwis"]);
                                        // A service number of 0 is stored as 1.
                                        if (serwis == 0) serwis = 1;
                                        DateTime rej1 = DateTime.MinValue;
                                        try
                                        {
                                            rej1 = Convert.ToDateTime(dr["data"]);
                                        }
                                        catch
                                        { }
                                        int licznik = Convert.ToInt32(dr["licznik"]);
                                        string swrt = dr["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sman = dr["stat_obs"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string szl = dr["typ_zlec"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sub_zlec = dr["sub_zlec"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // doradca_1 is taken from the source column mechanik,
                                        // passed through cv_prac with code 'D' like doradca_2;
                                        // mistrz goes through cv_prac with code 'M'.
                                        int doradca_1 = cv_prac("D", Convert.ToInt32(dr["mechanik"]));
                                        int doradca_2 = cv_prac("D", Convert.ToInt32(dr["doradca_2"]));
                                        int mistrz = cv_prac("M", Convert.ToInt32(dr["mistrz"]));
                                        string typ_cen = dr["typ_cen"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kod_ceny = dr["kod_ceny"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal r_krd = Convert.ToDecimal(dr["rabat"]);
                                        // Each of the three discounts is clamped to -999..9999
                                        // before writing: 12000 is stored as 9999 and -1500 as
                                        // -999.
                                        r_krd = Math.Min(Math.Max(r_krd, -999), 9999);
                                        decimal r_sr = Convert.ToDecimal(dr["rabat_2"]);
                                        r_sr = Math.Min(Math.Max(r_sr, -999), 9999);
                                        decimal r_m = Convert.ToDecimal(dr["rabat_3"]);
                                        r_m = Math.Min(Math.Max(r_m, -999), 9999);
                                        int kod_sp = Convert.ToInt32(dr["kod_sp"]);
                                        int wlasciciel = Convert.ToInt32(dr["wlasciciel"]);
                                        int nabywca = Convert.ToInt32(dr["nabywca"]);
                                        int platnik = Convert.ToInt32(dr["platnik"]);
                                        // cv_tot is given a date column and its matching time
                                        // column; the DateTime it returns is what the time_
                                        // columns below receive.
                                        DateTime zpr = cv_tot(dr["data_start"], dr["godz_start"]);
                                        string user_start = dr["user_start"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime zpd = cv_tot(dr["data_stop"], dr["godz_stop"]);
                                        string user_stop = dr["user_stop"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime zpd1 = cv_tot(dr["data_przyj"], dr["godz_przyj"]);
                                        DateTime zpd2 = cv_tot(dr["termin"], dr["termin_g"]);
                                        DateTime zpd3 = cv_tot(dr["data_wydan"], dr["godz_wydan"]);
                                        // time_myj is a single column rather than a date and time
                                        // pair, so it is read directly and guarded like the other
                                        // plain dates.
                                        DateTime zpd4 = DateTime.MinValue;
                                        try
                                        {
                                            zpd4 = Convert.ToDateTime(dr["time_myj"]);
                                        }
                                        catch
                                        { }
                                        int prac_myj = Convert.ToInt32(dr["prac_myj"]);
                                        string osd = dr["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string srk = dr["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sin = dr["em_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string skom = dr["uwagi"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string stan_opis = dr["stan_opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string diagnoza = dr["diagnoza"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string szpr = dr["info"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sprk = dr["uste"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string spk2 = dr["uste_dec"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int paliwo = Convert.ToInt32(dr["paliwo"]);
                                        string stfa = dr["old_parts"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string jazd_pr = dr["jazd_pr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string tel_po = dr["tel_po"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string plan_form = dr["plan_form"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string plan_dok = dr["plan_dok"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string depo_kg = dr["depo_kg"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string depo_dr = dr["depo_dr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string depo_oc = dr["depo_oc"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal koszt_dmax = Convert.ToDecimal(dr["koszt_dmax"]);
                                        decimal koszt_nap = Convert.ToDecimal(dr["koszt_nap"]);
                                        string kl_czeka = dr["kl_czeka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string aktyw_prz = dr["aktyw_prz"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string aktyw_wyd = dr["aktyw_wyd"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr = dr["dtr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_nr = dr["dtr_nr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int dtr_kto = Convert.ToInt32(dr["dtr_kto"]);
                                        string dtr_cel = dr["dtr_cel"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_n1 = dr["dtr_n1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_k1 = dr["dtr_k1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int dtr_i1 = Convert.ToInt32(dr["dtr_i1"]);
                                        string dtr_n2 = dr["dtr_n2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_k2 = dr["dtr_k2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int dtr_i2 = Convert.ToInt32(dr["dtr_i2"]);
                                        string dtr_n3 = dr["dtr_n3"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_k3 = dr["dtr_k3"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int dtr_i3 = Convert.ToInt32(dr["dtr_i3"]);
                                        string dtr_n4 = dr["dtr_n4"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_k4 = dr["dtr_k4"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int dtr_i4 = Convert.ToInt32(dr["dtr_i4"]);
                                        string dtr_dow = dr["dtr_dow"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_dok = dr["dtr_dok"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dtr_opis = dr["dtr_opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string um_ser = dr["um_ser"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string f_up = dr["f_up"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime wynika = DateTime.MinValue;
                                        try
                                        {
                                            wynika = Convert.ToDateTime(dr["f_upd"]);
                                        }
                                        catch
                                        { }
                                        string wizyta = dr["wizyta"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string lev = dr["lev"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string lev_opis = dr["lev_opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string akc_mark = dr["akc_mark"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime zpd5 = cv_tot(dr["data_rej"], dr["godz_rej"]);
                                        DateTime zpd7 = cv_tot(dr["data_upd"], dr["godz_upd"]);
                                        DateTime zpd6 = DateTime.MinValue;
                                        try
                                        {
                                            zpd6 = Convert.ToDateTime(dr["time_del"]);
                                        }
                                        catch
                                        { }
                                        string user_del = dr["user_del"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // zpd8 is built from the same data_wydan and godz_wydan
                                        // pair as zpd3, so time_close always equals time_wydan.
                                        DateTime zpd8 = cv_tot(dr["data_wydan"], dr["godz_wydan"]);
                                        string spul = dr["szkoda"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string ks_w = dr["ubezp"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string ks_w2 = dr["num_zam"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        // Opens the order tuple: identifiers and licznik go in as
                                        // numbers, the registration and data as quoted text.
                                        sql += "(" + zlecenie.ToString() + ", " + zlec_main.ToString() + ", " + pozycja.ToString() + ", '" + sspl + "', " + serwis.ToString() + ", '" + rej1.ToShortDateString() + "', " + licznik.ToString() + ", ";
                                        sql += "'" + swrt + "', '" + sman + "', '" + szl + "', '" + sub_zlec + "', " + doradca_1.ToString() + ", " + doradca_2.ToString() + ", " + mistrz.ToString() + ", ";
                                        // f_up goes into zgoda_T here and again into f_up further
                                        // on; zgoda_S and zgoda_E are written empty.
                                        sql += "'" + typ_cen + "', '" + kod_ceny + "', " + r_krd.ToString().Replace(",", ".") + ", " + r_sr.ToString().Replace(",", ".") + ", " + r_m.ToString().Replace(",", ".") + ", '" + f_up + "', '', '', " + wlasciciel.ToString() + ", " + nabywca.ToString() + ", " + platnik.ToString() + ", ";
                                        // prac_start and prac_stop are fixed at 0; only the user
                                        // names and times of start and stop come from the row.
                                        sql += "'" + zpr.ToString() + "', '" + user_start + "', 0, '" + zpd.ToString() + "', '" + user_stop + "', 0, '" + zpd1.ToString() + "', '" + zpd2.ToString() + "', '" + zpd3.ToString() + "', '" + zpd4.ToString() + "', " + prac_myj.ToString() + ", '" + osd + "', '" + srk + "', '" + sin + "', ";
                                        sql += "'" + skom + "', '" + stan_opis + "', '" + diagnoza + "', '" + szpr + "', '" + sprk + "', '" + spk2 + "', " + paliwo.ToString() + ", '" + stfa + "', '" + jazd_pr + "', '" + tel_po + "', '" + plan_form + "', '" + plan_dok + "', ";
                                        sql += "'" + depo_kg + "', '" + depo_dr + "', '" + depo_oc + "', " + koszt_nap.ToString().Replace(",", ".") + ", " + koszt_dmax.ToString().Replace(",", ".") + ", '" + kl_czeka + "', '" + aktyw_prz + "', '" + aktyw_wyd + "', ";
                                        sql += "'" + dtr + "', '" + dtr_nr + "', " + dtr_kto.ToString() + ", '" + dtr_cel + "', '" + dtr_n1 + "', '" + dtr_k1 + "', " + dtr_i1.ToString() + ", '" + dtr_n2 + "', '" + dtr_k2 + "', " + dtr_i2.ToString() + ", '" + dtr_n3 + "', '" + dtr_k3 + "', " + dtr_i3.ToString() + ", '" + dtr_n4 + "', '" + dtr_k4 + "', " + dtr_i4.ToString() + ", '" + dtr_dow + "', '" + dtr_dok + "', '" + dtr_opis + "', ";
                                        sql += "'" + um_ser + "', '" + f_up + "', '" + wynika.ToShortDateString() + "', '" + wizyta + "', '" + lev + "', '" + lev_opis + "', '" + akc_mark + "', ";
                                        // The closing values are fixed: prac_rej 0, system 'SRV',
                                        // prac_upd 0, prac_del 0, waluta 'PLN', prac_close 0.
                                        sql += "'" + zpd5.ToString() + "', 0, 'SRV', '" + zpd7.ToString() + "', 0, '" + zpd6.ToString() + "', '" + user_del + "', 0, 'PLN', " + kod_sp.ToString() + ", '" + zpd8.ToString() + "', 0, '" + spul + "', '" + ks_w + "', '" + ks_w2 + "')";
                                        if (m_ < m_max - 1) if (i < dta.Rows.Count - 1) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                        }

                        // zlec_op
                        DataTable dzo = new DataTable();
                        // Service items are read with the same order range as the orders just
                        // written, so an order and its items go over in the same chunk.
                        sql = "SELECT * FROM zlec_op WHERE zlecenie>" + z_beg.ToString() + " AND zlecenie<=" + (z_beg + zakres).ToString() + " ORDER BY zlecenie ";
                        da = new OleDbDataAdapter(sql, con);
                        try
                        {
                            da.Fill(dzo);
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                        da.Dispose();
                        lista = dzo;
                        n = dzo.Rows.Count;
                        if (mycon.State == ConnectionState.Open)
                        {
                            int m = 0;
                            while (m < n)
                            {
                                // SRV_ZLEC_DET receives rows from three sources per chunk:
                                // zlec_op, zlec_dod and rezerw. Their column lists differ, so each
                                // stage must keep its own list matched to its values.
                                sql = "INSERT INTO SRV_ZLEC_DET (zlecenie, pozycja, licz_porz, indeks, kod, shdsl, opis, jedn_miary, stawka, typ_oper, ";
                                sql += "ilosc, rezerwacja, gotowe, zamowiono, realizacja, zwrot, cenas, waluta_s, rabat, cenar, waluta_r, wart_z, magazyn, ";
                                sql += "doradca, mech_1, udzial_1, mech_2, udzial_2, mech_3, udzial_3, mech_4, udzial_4, mech_5, udzial_5, time_start, prac_start, time_stop, prac_stop, ";
                                sql += "time_rej, prac_rej, system, time_upd, prac_upd, time_del, prac_del, ext_op, not_hist, stat_hd, vat, ryczalt, rbg, stawka_m, cenarm, waluta_rm, rbg_m, ";
                                sql += "komentarz) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int i = m + m_;
                                    if (i < dzo.Rows.Count)
                                    {
                                        DataRow dr = lista.Rows[i];

                                        int zlecenie = Convert.ToInt32(dr["zlecenie"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        int licz_porz = Convert.ToInt32(dr["licz_porz"]);
                                        string sspl = dr["kod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sdot = "";
                                        // The item code is looked up in the catalogue table from
                                        // the operacje stage; sspl already has quotes turned into
                                        // backticks, so the filter string keeps its quoting. With
                                        // no match the description starts empty.
                                        DataRow[] fpoz = oper.Select("kod='" + sspl + "'");
                                        if (fpoz.Length > 0)
                                        {
                                            DataRow ppoz = fpoz[0];
                                            string sos1 = ppoz["opis_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                            string sos2 = ppoz["opis_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                            sdot = sos1 + (sos2.Length > 0 ? " " + sos2 : "");
                                        }
                                        string skat = dr["opis_bis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // opis_bis is appended directly after the catalogue text,
                                        // with no space between them.
                                        sdot += (skat.Length > 0 ? skat : "");
                                        string sman = dr["ryczalt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string systm = dr["jedn_miary"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sosd = dr["typ_oper"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // A blank operation type counts as "U", which also makes
                                        // rbg_n start equal to jednostki.
                                        if (sosd.Length == 0) sosd = "U";
                                        decimal r_krd = 0;
                                        decimal r_sr = Convert.ToDecimal(dr["rabat_dod"]);
                                        decimal sys_n = Convert.ToDecimal(dr["jednostki"]);
                                        string spcn = dr["stawka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal cen_n = Convert.ToDecimal(dr["wskaznik"]);

                                        // rbg_n starts as jednostki for "U" items and 0 for every
                                        // other type. Items of type "M" skip the block below and
                                        // keep jednostki as quantity, wskaznik as price and rbg_n
                                        // at 0.
                                        decimal rbg_n = (sosd == "U" ? sys_n : 0);
                                        if (sosd != "M")
                                        {
                                            // Flat-rate items (ryczalt 'T') move jednostki into
                                            // rbg_n and are written with quantity 1, while the
                                            // price stays wskaznik: jednostki 1.5 gives ilosc 1
                                            // and rbg 1.5.
                                            if (sman == "T")
                                            {
                                                rbg_n = sys_n;
                                                sys_n = (decimal)1;
                                            }
                                            else
                                            {
                                                // Contains tests for a substring, so any piece of
                                                // the list such as "3" or "AB" passes and anything
                                                // else becomes "0"; an empty code would pass
                                                // Contains, which is why its length is checked too.
                                                if ((!"0123456789ABCDEFGHIJKLMN".Contains(spcn)) || (spcn.Length == 0))
                                                {
                                                    spcn = "0";
                                                }
                                                decimal rbg_s = 0;
                                                // The rate price cenas for the code comes from the
                                                // SRV_STAWKI copy; without a matching row rbg_s
                                                // stays 0.
                                                DataRow[] stawki = dsta.Select("kod='" + spcn + "'");
                                                if (stawki.Length > 0)
                                                {
                                                    rbg_s = Convert.ToDecimal(stawki[0]["cenas"]);
                                                }
                                                // Type "O" or unit "###" means jednostki is an
                                                // amount: it becomes the price, quantity becomes 1,
                                                // and rbg_n is amount over rate price. Jednostki 300
                                                // with cenas 150 gives cenar 300, ilosc 1, rbg 2;
                                                // with no rate found rbg_n keeps its start value.
                                                if ((sosd == "O") || (systm == "###"))
                                                {
                                                    cen_n = sys_n;
                                                    sys_n = (decimal)1;
                                                    if (rbg_s != 0) rbg_n = cen_n / rbg_s;
                                                }
                                                else
                                                {
                                                    // Otherwise jednostki is the quantity and the price
                                                    // comes from the rate table: jednostki 2.5 with
                                                    // cenas 150 gives ilosc 2.5, cenar 150 and rbg 2.5.
                                                    cen_n = rbg_s;
                                                    rbg_n = sys_n;
                                                }
                                            }
                                        }
                                        int mech_1 = cv_prac("M", Convert.ToInt32(dr["mechanik"]));
                                        int mech_2 = cv_prac("M", Convert.ToInt32(dr["mech_2"]));
                                        int mech_3 = cv_prac("M", Convert.ToInt32(dr["mech_3"]));
                                        int mech_4 = cv_prac("M", Convert.ToInt32(dr["mech_4"]));
                                        int mech_5 = cv_prac("M", Convert.ToInt32(dr["mech_5"]));
                                        int udzial_2 = Convert.ToInt32(dr["udzial_2"]);
                                        int udzial_3 = Convert.ToInt32(dr["udzial_3"]);
                                        int udzial_4 = Convert.ToInt32(dr["udzial_4"]);
                                        int udzial_5 = Convert.ToInt32(dr["udzial_5"]);
                                        // The first mechanic gets what the other four leave of
                                        // 100, kept within 0..100: shares 30, 20, 0, 0 give 50,
                                        // and shares adding up to 120 give 0.
                                        int udzial_1 = Math.Max(Math.Min(100 - (udzial_2 + udzial_3 + udzial_4 + udzial_5), 100), 0);

                                        DateTime t_data = cv_tot(dr["data_start"], dr["godz_start"]);
                                        DateTime zpd = cv_tot(dr["data_stop"], dr["godz_stop"]);
                                        DateTime zpd1 = cv_tot(dr["data_rej"], dr["godz_rej"]);
                                        DateTime zpd2 = cv_tot(dr["data_upd"], dr["godz_upd"]);
                                        string spos = "";
                                        string scna = dr["not_hist"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int zpd3 = cv_prac("D", Convert.ToInt32(dr["doradca"]));
                                        decimal rbg_m = Convert.ToDecimal(dr["jednost_m"]);
                                        // rbg_m is kept only for items whose unit is "rbg"; for
                                        // any other unit it is written as 0.
                                        if (systm != "rbg") rbg_m = 0;
                                        string skun = dr["stawka_m"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string szpr = dr["ssl"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sksn = dr["stat_hd"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime przeg = DateTime.MinValue;
                                        // VAT is written as 23 for every service item, whatever
                                        // the source holds.
                                        int vat = 23;

                                        // indeks is written as 0 for service items; ssl goes into
                                        // shdsl and the built description into opis.
                                        sql += "(" + zlecenie.ToString() + ", " + pozycja.ToString() + ", " + licz_porz.ToString() + ", 0, '" + sspl.ToString() + "', '" + szpr + "', '" + sdot + "', '" + systm + "', '" + spcn + "', '" + sosd + "', ";
                                        // rabat is r_krd plus rabat_dod with r_krd fixed at 0, so
                                        // it equals rabat_dod; the stock quantities, cenas and
                                        // wart_z are written as 0.
                                        sql += sys_n.ToString().Replace(",", ".") + ", 0, 0, 0, 0, 0, 0, 'PLN', " + (r_krd + r_sr).ToString().Replace(",", ".") + ", " + cen_n.ToString().Replace(",", ".") + ", 'PLN', 0, 0, ";
                                        sql += zpd3.ToString() + ", " + mech_1.ToString() + ", " + udzial_1.ToString() + ", " + mech_2.ToString() + ", " + udzial_2.ToString() + ", " + mech_3.ToString() + ", " + udzial_3.ToString() + ", " + mech_4.ToString() + ", " + udzial_4.ToString() + ", " + mech_5.ToString() + ", " + udzial_5.ToString() + ", ";
                                        // time_del gets przeg, which is DateTime.MinValue, and
                                        // ext_op the empty spos; all prac_ columns are 0 and
                                        // system is 'SRV'.
                                        sql += "'" + t_data.ToString() + "', 0, '" + zpd.ToString() + "', 0, '" + zpd1.ToString() + "', 0, 'SRV', '" + zpd2.ToString() + "', 0, '" + przeg.ToString() + "', 0, '" + spos + "', '" + scna + "', '" + sksn + "', " + vat.ToString() + ", ";
                                        sql += "'" + sman + "', " + rbg_n.ToString().Replace(",", ".") + ", '" + skun + "', 0, 'PLN', " + rbg_m.ToString().Replace(",", ".") + ", '')";
                                        if (m_ < m_max - 1) if (i < dzo.Rows.Count - 1) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    // E-a marks a failed service-item batch, distinct from E-b and
                                    // E-c for the two item sources that follow.
                                    Console.Write("E-a");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                        }

                        // zlec_dod
                        DataTable dzd = new DataTable();
                        // Additional items are read for the same order range and go into the same
                        // SRV_ZLEC_DET table.
                        sql = "SELECT * FROM zlec_dod WHERE zlecenie>" + z_beg.ToString() + " AND zlecenie<=" + (z_beg + zakres).ToString() + " ORDER BY zlecenie ";
                        da = new OleDbDataAdapter(sql, con);
                        try
                        {
                            da.Fill(dzd);
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                        da.Dispose();
                        lista = dzd;
                        n = dzd.Rows.Count;
                        if (mycon.State == ConnectionState.Open)
                        {
                            int m = 0;
                            while (m < n)
                            {
                                sql = "INSERT INTO SRV_ZLEC_DET (zlecenie, pozycja, licz_porz, indeks, kod, shdsl, opis, jedn_miary, stawka, typ_oper, ";
                                sql += "ilosc, rezerwacja, gotowe, zamowiono, realizacja, zwrot, cenas, waluta_s, rabat, cenar, waluta_r, cenaz, waluta_z, wart_z, magazyn, ";
                                sql += "doradca, mech_1, udzial_1, mech_2, udzial_2, mech_3, udzial_3, mech_4, udzial_4, mech_5, udzial_5, time_start, prac_start, time_stop, prac_stop, ";
                                sql += "time_rej, prac_rej, system, time_upd, prac_upd, time_del, prac_del, ext_op, not_hist, stat_hd, vat, ryczalt, rbg, stawka_m, cenarm, waluta_rm, rbg_m, ";
                                sql += "komentarz) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int i = m + m_;
                                    if (i < dzd.Rows.Count)
                                    {
                                        DataRow dr = lista.Rows[i];

                                        int zlecenie = Convert.ToInt32(dr["zlecenie"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        int licz_porz = Convert.ToInt32(dr["licz_porz"]);
                                        // These items carry their own code (oper_mb) and
                                        // description parts, so no catalogue lookup is made; the
                                        // parts are joined with one space.
                                        string sspl = dr["oper_mb"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sos1 = dr["opis_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sos2 = dr["opis_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sdot = sos1 + (sos2.Length > 0 ? " " + sos2 : "");
                                        string sman = dr["ryczalt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string systm = dr["jedn_miary"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sosd = dr["typ_oper"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        if (sosd.Length == 0) sosd = "U";
                                        decimal r_krd = 0;
                                        decimal r_sr = Convert.ToDecimal(dr["rabat_dod"]);
                                        // koszt_op is written twice, as cenaz and as wart_z, with
                                        // waluta_z 'PLN'.
                                        decimal cap = Convert.ToDecimal(dr["koszt_op"]);
                                        decimal sys_n = Convert.ToDecimal(dr["jednostki"]);
                                        string spcn = dr["stawka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal cen_n = Convert.ToDecimal(dr["wskaznik"]);

                                        // The pricing rules are those of the service items above:
                                        // type M keeps its values, flat rate turns jednostki into
                                        // rbg with quantity 1, and otherwise the rate table
                                        // supplies price or rbg.
                                        decimal rbg_n = (sosd == "U" ? sys_n : 0);
                                        if (sosd != "M")
                                        {
                                            if (sman == "T")
                                            {
                                                rbg_n = sys_n;
                                                sys_n = (decimal)1;
                                            }
                                            else
                                            {
                                                if ((!"0123456789ABCDEFGHIJKLMN".Contains(spcn)) || (spcn.Length == 0))
                                                {
                                                    spcn = "0";
                                                }
                                                decimal rbg_s = 0;
                                                DataRow[] stawki = dsta.Select("kod='" + spcn + "'");
                                                if (stawki.Length > 0)
                                                {
                                                    rbg_s = Convert.ToDecimal(stawki[0]["cenas"]);
                                                }
                                                if ((sosd == "O") || (systm == "###"))
                                                {
                                                    cen_n = sys_n;
                                                    sys_n = (decimal)1;
                                                    if (rbg_s != 0) rbg_n = cen_n / rbg_s;
                                                }
                                                else
                                                {
                                                    cen_n = rbg_s;
                                                    rbg_n = sys_n;
                                                }
                                            }
                                        }
                                        int mech_1 = cv_prac("M", Convert.ToInt32(dr["mechanik"]));
                                        int mech_2 = cv_prac("M", Convert.ToInt32(dr["mech_2"]));
                                        int mech_3 = cv_prac("M", Convert.ToInt32(dr["mech_3"]));
                                        int mech_4 = cv_prac("M", Convert.ToInt32(dr["mech_4"]));
                                        int mech_5 = cv_prac("M", Convert.ToInt32(dr["mech_5"]));
                                        int udzial_2 = Convert.ToInt32(dr["udzial_2"]);
                                        int udzial_3 = Convert.ToInt32(dr["udzial_3"]);
                                        int udzial_4 = Convert.ToInt32(dr["udzial_4"]);
                                        int udzial_5 = Convert.ToInt32(dr["udzial_5"]);
                                        // Same clamp as for service items: the first share is 100
                                        // minus the others, kept within 0..100.
                                        int udzial_1 = Math.Max(Math.Min(100 - (udzial_2 + udzial_3 + udzial_4 + udzial_5), 100), 0);

                                        DateTime t_data = cv_tot(dr["data_start"], dr["godz_start"]);
                                        DateTime zpd = cv_tot(dr["data_stop"], dr["godz_stop"]);
                                        DateTime zpd1 = cv_tot(dr["data_rej"], dr["godz_rej"]);
                                        DateTime zpd2 = cv_tot(dr["data_upd"], dr["godz_upd"]);
                                        string spos = "";
                                        string scna = dr["not_hist"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int zpd3 = cv_prac("D", Convert.ToInt32(dr["doradca"]));
                                        decimal rbg_m = Convert.ToDecimal(dr["jednost_m"]);
                                        if (systm != "rbg") rbg_m = 0;
                                        string skun = dr["stawka_m"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string szpr = dr["ssl"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sksn = dr["stat_hd"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime przeg = DateTime.MinValue;
                                        int vat = 23;

                                        sql += "(" + zlecenie.ToString() + ", " + pozycja.ToString() + ", " + licz_porz.ToString() + ", 0, '" + sspl.ToString() + "', '" + szpr + "', '" + sdot + "', '" + systm + "', '" + spcn + "', '" + sosd + "', ";
                                        // Unlike service items, this list has cenaz and waluta_z,
                                        // filled from koszt_op, between waluta_r and wart_z.
                                        sql += sys_n.ToString().Replace(",", ".") + ", 0, 0, 0, 0, 0, 0, 'PLN', " + (r_krd + r_sr).ToString().Replace(",", ".") + ", " + cen_n.ToString().Replace(",", ".") + ", 'PLN', " + cap.ToString().Replace(",", ".") + ", 'PLN', " + cap.ToString().Replace(",", ".") + ", 0, ";
                                        sql += zpd3.ToString() + ", " + mech_1.ToString() + ", " + udzial_1.ToString() + ", " + mech_2.ToString() + ", " + udzial_2.ToString() + ", " + mech_3.ToString() + ", " + udzial_3.ToString() + ", " + mech_4.ToString() + ", " + udzial_4.ToString() + ", " + mech_5.ToString() + ", " + udzial_5.ToString() + ", ";
                                        sql += "'" + t_data.ToString() + "', 0, '" + zpd.ToString() + "', 0, '" + zpd1.ToString() + "', 0, 'SRV', '" + zpd2.ToString() + "', 0, '" + przeg.ToString() + "', 0, '" + spos + "', '" + scna + "', '" + sksn + "', " + vat.ToString() + ", ";
                                        sql += "'" + sman + "', " + rbg_n.ToString().Replace(",", ".") + ", '" + skun + "', 0, 'PLN', " + rbg_m.ToString().Replace(",", ".") + ", '')";
                                        if (m_ < m_max - 1) if (i < dzd.Rows.Count - 1) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    // E-b marks a failed batch of additional items.
                                    Console.Write("E-b");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                        }

                        // rezerw
                        DataTable dte = new DataTable();
                        // Reservations for the same order range are the third source written into
                        // SRV_ZLEC_DET.
                        sql = "SELECT * FROM rezerw WHERE zlecenie>" + z_beg.ToString() + " AND zlecenie<=" + (z_beg + zakres).ToString() + " ORDER BY zlecenie ";
                        da = new OleDbDataAdapter(sql, con);
                        try
                        {
                            da.Fill(dte);
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                        da.Dispose();
                        lista = dte;
                        n = dte.Rows.Count;
                        if (mycon.State == ConnectionState.Open)
                        {
                            int m = 0;
                            while (m < n)
                            {
                                sql = "INSERT INTO SRV_ZLEC_DET (zlecenie, pozycja, licz_porz, indeks, kod, shdsl, opis, jedn_miary, stawka, typ_oper, ";
                                sql += "ilosc, rezerwacja, gotowe, zamowiono, realizacja, zwrot, cenas, waluta_s, rabat, cenar, waluta_r, cenaz, waluta_z, wart_z, magazyn, ";
                                sql += "doradca, mech_1, mech_2, udzial_2, mech_3, udzial_3, mech_4, udzial_4, mech_5, udzial_5, time_start, prac_start, time_stop, prac_stop, ";
                                sql += "time_rej, prac_rej, system, time_upd, prac_upd, time_del, prac_del, ext_op, not_hist, stat_hd, komentarz, lokal, stat_sp, vat) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int i = m + m_;
                                    if (i < dte.Rows.Count)
                                    {
                                        DataRow dr = lista.Rows[i];

                                        int zlecenie = Convert.ToInt32(dr["zlecenie"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        int licz_porz = Convert.ToInt32(dr["licz_porz"]);
                                        // Reservations keep their stock index, while the two other
                                        // item sources write indeks as 0.
                                        int indeks = Convert.ToInt32(dr["indeks"]);
                                        string sspl = dr["kod_prod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sosd = dr["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sys = dr["jedn_miary"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // Every reservation row is written with typ_oper 'C' and
                                        // an empty stawka; quantities and prices come straight
                                        // from the row, with no rate lookup.
                                        string rejestr = "C";
                                        decimal r_krd = 0;
                                        decimal r_sr = Convert.ToDecimal(dr["rabat_dod"]);
                                        decimal cap = Convert.ToDecimal(dr["wart_z"]);
                                        decimal sys_n = Convert.ToDecimal(dr["ilosc"]);
                                        decimal suppl_n = Convert.ToDecimal(dr["rezerwacja"]);
                                        decimal suppl_3 = Convert.ToDecimal(dr["gotowe"]);
                                        decimal suppl_1 = Convert.ToDecimal(dr["zamowiono"]);
                                        decimal suppl_2 = Convert.ToDecimal(dr["realizacja"]);
                                        decimal decim_4 = Convert.ToDecimal(dr["zwrot"]);
                                        decimal decim_1 = Convert.ToDecimal(dr["cenaz"]);
                                        decimal cen_n = Convert.ToDecimal(dr["cenar"]);
                                        decimal rbg_n = Convert.ToDecimal(dr["cenas"]);
                                        int vat = 23;
                                        int z_ktr = Convert.ToInt32(dr["magazyn"]);
                                        string spcn = dr["uwagi"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string skun = dr["lokal"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // time_start and time_stop are written as
                                        // DateTime.MinValue; only the registration and update
                                        // times come from the row, through cv_tot.
                                        DateTime t_data = DateTime.MinValue;
                                        DateTime data_rej = DateTime.MinValue;
                                        DateTime w_data = cv_tot(dr["data_rej"], dr["godz_rej"]);
                                        DateTime zpd = cv_tot(dr["data_upd"], dr["godz_upd"]);
                                        string sprk = dr["ext_op"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int z_typ = cv_prac("D", Convert.ToInt32(dr["doradca"]));
                                        string szpr = dr["ssl"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string scna = dr["stat_hd"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sksn = dr["stat_sp"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime przeg = DateTime.MinValue;

                                        // kod_prod becomes kod and nazwa becomes opis; the row's
                                        // own unit goes into jedn_miary.
                                        sql += "(" + zlecenie.ToString() + ", " + pozycja.ToString() + ", " + licz_porz.ToString() + ", " + indeks.ToString() + ", '" + sspl.ToString() + "', '" + szpr + "', '" + sosd + "', '" + sys + "', '', '" + rejestr + "', ";
                                        // The six stock quantities go in the order ilosc,
                                        // rezerwacja, gotowe, zamowiono, realizacja, zwrot,
                                        // followed by cenas in PLN.
                                        sql += sys_n.ToString().Replace(",", ".") + ", " + suppl_n.ToString().Replace(",", ".") + ", " + suppl_3.ToString().Replace(",", ".") + ", " + suppl_1.ToString().Replace(",", ".") + ", " + suppl_2.ToString().Replace(",", ".") + ", " + decim_4.ToString().Replace(",", ".") + ", " + rbg_n.ToString().Replace(",", ".") + ", 'PLN', ";
                                        sql += (r_krd + r_sr).ToString().Replace(",", ".") + ", " + cen_n.ToString().Replace(",", ".") + ", 'PLN', " + decim_1.ToString().Replace(",", ".") + ", 'PLN', " + cap.ToString().Replace(",", ".") + ", " + z_ktr.ToString() + ", ";
                                        // Nine zeros fill mech_1 through udzial_5; this column
                                        // list has no udzial_1.
                                        sql += z_typ.ToString() + ", 0, 0, 0, 0, 0, 0, 0, 0, 0, ";
                                        // uwagi goes to komentarz, lokal to lokal and stat_sp to
                                        // stat_sp; ext_op is copied from the row rather than left
                                        // empty as in the other two sources.
                                        sql += "'" + t_data.ToString() + "', 0, '" + data_rej.ToString() + "', 0, '" + w_data.ToString() + "', 0, 'SRV', '" + zpd.ToString() + "', 0, '" + przeg.ToString() + "', 0, '" + sprk + "', '', '" + scna + "', '" + spcn + "', '" + skun + "', '" + sksn + "', " + vat.ToString() + ")";
                                        if (m_ < m_max - 1) if (i < dte.Rows.Count - 1) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    // E-c marks a failed reservation batch.
                                    Console.Write("E-c");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                        }
                    }
                }
                // EvbMode removes the invoice, schedule, CRM and time-clock stages even when
                // id_only is off; the stages above have already run by then.
                if (EvbMode) m_evb = false;
                if (m_evb)
                {
                    // new SRV_FAKTURY
                    int rok_min = pocz_historii.Year;
                    // The upper bound is the year of the running clock, so each run reaches the
                    // current year; the lower one comes from pocz_historii.
                    int rok_max = DateTime.Now.Year;

                    // connect to MySQL
                    try
                    {
                        // The connection is normally still open from the order stage here.
                        mycon.Open();
                    }
                    catch
                    { }

                    if (mycon.State == ConnectionState.Open)
                    {
                        // Invoices, VAT and turnover are handled one calendar year at a time, from
                        // pocz_historii's year up to the current year.
                        for (int rok_f = rok_min; rok_f <= rok_max; rok_f++)
                        {
                            // new cost structure
                            List<one_koszt> inne_koszty = new List<one_koszt>();

                            // The cost list created just above is fresh for each year; invoices
                            // with a nonzero koszt_usl are added to it during the F pass and
                            // written as extra SRV_OBROTY rows at the end of the same year.
                            Console.Write("\nRok: " + rok_f.ToString() + " ");

                            // Year bounds for the date filters: 1 January to 31 December of rok_f.
                            DateTime dnia1 = new DateTime(rok_f, 1, 1);
                            DateTime dnia2 = new DateTime(rok_f, 12, 31);

                            // F
                            sql = "SELECT * FROM faktury WHERE data>={^" + dnia1.ToShortDateString() + "} AND data<={^" + dnia2.ToShortDateString() + "}";
                            // The {^...} braces form a Visual FoxPro strict date literal; its text
                            // comes from ToShortDateString, so the current culture decides what
                            // the provider is given. Both ends are inclusive on the date column.
                            cmda = new OleDbCommand(sql, con);
                            // The shared adapter keeps its instance and only takes the new
                            // command.
                            da.SelectCommand = cmda;
                            dta = new DataTable();
                            // A failed read is swallowed with no marker; the V pass for the same
                            // year works on the same rows, so it is affected as well.
                            try
                            {
                                da.Fill(dta);
                            }
                            catch
                            { }
                            n = dta.Rows.Count;
                            Console.Write("\nF:  " + n.ToString());
                            m_max = 100;
                            int m = 0;
                            // Same batching as the earlier stages: m steps by 100 and each pass
                            // sends one multi-row INSERT.
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO SRV_FAKTURY (wartosc, vat, waluta, wart_u, wart_m, wart_pom, wart_obc, wart_lak, kurs, tabela, tab_data, wartosc_pln, vat_pln, data, data_v, nabywca, odbiorca, platnik, ";
                                sql += "termin, rabat, forma, zaplacono, dnia, oddzial, rodzaj, status, faktura, rok, opis, opis_dod, num_ext, num_ewid, time_rej, prac_rej, user_rej, ";
                                sql += "logo_nr, format, lang, suma_punkt, punkty_in, punkty_out, uwagi, opis_ust, kat_1, kat_2, fisk, rejestr, dokument_k, z_dnia, komentarz, pozycja, zlecenie, typ_zlec, serwis, ";
                                sql += "kod_sp, kod_rw, platnik_2, platn_2, typ_plat, ";
                                sql += "zal_kwt, zal_vat, zal_proc, zal_kwt_pln, zal_vat_pln, stat_ue, zal_opis, zbiorcza, opis_zb, um_ser, wns_nr, wns_data, rozl_ne, rozl_id, wart_gw_r, wart_gw_o, wart_gw_m, wart_gw_a, wart_gw_wal, info) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        DataRow dr = dta.Rows[k];
                                        // time_rej is read without a guard; it is written to
                                        // SRV_FAKTURY.time_rej and later serves as one of the
                                        // three keys that attach VAT and turnover rows to this
                                        // invoice.
                                        DateTime upd = Convert.ToDateTime(dr["time_rej"]);
                                        int fak_ew = Convert.ToInt32(dr["num_ewid"]);
                                        DateTime data_rej = DateTime.MinValue;
                                        try
                                        {
                                            data_rej = Convert.ToDateTime(dr["data"]);
                                        }
                                        catch
                                        { }
                                        // data_s is the date written to data_v; when it cannot be
                                        // read, the invoice date data_rej is used instead of
                                        // MinValue.
                                        DateTime data = DateTime.MinValue;
                                        try
                                        {
                                            data = Convert.ToDateTime(dr["data_s"]);
                                        }
                                        catch
                                        {
                                            data = data_rej;
                                        }
                                        int systm = Convert.ToInt32(dr["faktura"]);
                                        // rok passes through Convert.ToInt16, so a year beyond the
                                        // Int16 range raises an exception before widening to int.
                                        int rok = Convert.ToInt16(dr["rok"]);
                                        string sdot = MySqlHelper.EscapeString(dr["opis"].ToString().Trim().Replace("'", "`"));
                                        string skat = MySqlHelper.EscapeString(dr["opis_dod"].ToString().Trim().Replace("'", "`"));
                                        string tabela = MySqlHelper.EscapeString(dr["rodzaj"].ToString().Trim());
                                        string stat = MySqlHelper.EscapeString(dr["status"].ToString());
                                        string sin = MySqlHelper.EscapeString(dr["num_dcap"].ToString().Trim().Replace("'", "`"));
                                        decimal fak_n = Convert.ToDecimal(dr["wartosc"]);

                                        // wart_u is the sum of the seven wart_r_ rate columns and
                                        // wart_m the sum of the seven wart_m_ ones; wart_r_23 100
                                        // and wart_r_8 50 with the rest 0 give wart_u 150.
                                        decimal fak_w = Convert.ToDecimal(dr["wart_r_23"]) + Convert.ToDecimal(dr["wart_r_22"]) + Convert.ToDecimal(dr["wart_r_8"]) + Convert.ToDecimal(dr["wart_r_7"]) + Convert.ToDecimal(dr["wart_r_0"]) + Convert.ToDecimal(dr["wart_r_zw"]) + Convert.ToDecimal(dr["wart_r_np"]);
                                        decimal fak_p = Convert.ToDecimal(dr["wart_m_23"]) + Convert.ToDecimal(dr["wart_m_22"]) + Convert.ToDecimal(dr["wart_m_8"]) + Convert.ToDecimal(dr["wart_m_7"]) + Convert.ToDecimal(dr["wart_m_0"]) + Convert.ToDecimal(dr["wart_m_zw"]) + Convert.ToDecimal(dr["wart_m_np"]);
                                        decimal fak_b = Convert.ToDecimal(dr["wart_r_obc"]);
                                        decimal fak_q = Convert.ToDecimal(dr["wart_m_pom"]);
                                        decimal fak_e = Convert.ToDecimal(dr["wart_m_lak"]);

                                        decimal fak_w7 = Convert.ToDecimal(dr["koszt_usl"]);

                                        decimal vat_r = Convert.ToDecimal(dr["vat_23"]);
                                        decimal vat_o = Convert.ToDecimal(dr["vat_22"]);
                                        decimal vat_t = Convert.ToDecimal(dr["vat_8"]);
                                        decimal vat_i = Convert.ToDecimal(dr["vat_7"]);
                                        // The invoice VAT is the sum of the 23, 22, 8 and 7
                                        // columns; the 0, zw and np buckets carry no VAT column.
                                        decimal vat_n = vat_r + vat_o + vat_t + vat_i;

                                        decimal rabat = Convert.ToDecimal(dr["rabat"]);
                                        // rabat is clamped to -99..999, a narrower range than the
                                        // order discounts: 1200 is stored as 999.
                                        rabat = Math.Min(Math.Max(rabat, -99), 999);
                                        int z_ktr = Convert.ToInt32(dr["nabywca"]);
                                        int z_gup = Convert.ToInt32(dr["odbiorca"]);
                                        int z_typ = Convert.ToInt32(dr["platnik"]);
                                        int z_tel = Convert.ToInt32(dr["platnik_2"]);
                                        decimal tpl2 = Convert.ToDecimal(dr["platn_2"]);
                                        int z_wyr = Convert.ToInt32(dr["typ_plat"]);
                                        // A trailing space lets Substring(0, 1) work on an empty
                                        // platnosc, in which case forma becomes a single space.
                                        string kor = dr["platnosc"].ToString() + " ";
                                        DateTime zat = Convert.ToDateTime(dr["termin"]);
                                        string sosd = MySqlHelper.EscapeString(dr["typ_zlec"].ToString());
                                        string spos = MySqlHelper.EscapeString(dr["kontr_kat"].ToString().Trim());
                                        // sksn stays empty and is written as kat_2.
                                        string sksn = "";
                                        string szpr = MySqlHelper.EscapeString(dr["rejestr"].ToString().Trim());
                                        int kp1 = Convert.ToInt32(dr["kod_sp"]);
                                        int kp2 = Convert.ToInt32(dr["kod_rw"]);
                                        int z_sys = 0;
                                        try
                                        {
                                            z_sys = Convert.ToInt32(dr["logo_nr"]);
                                        }
                                        catch
                                        { }
                                        int oddzial = 0;
                                        // zaplacono stores payment plus extra payment: 100 and 20
                                        // give 120.
                                        decimal zaplacono = Convert.ToDecimal(dr["zaplacono"]) + Convert.ToDecimal(dr["doplata"]);
                                        DateTime dplat = Convert.ToDateTime(dr["dnia"]);
                                        string ssp = MySqlHelper.EscapeString(dr["sprzedawca"].ToString().Replace("'", "`"));
                                        int f_pkt = 0;
                                        int pkt_in = Convert.ToInt32(dr["punkty_in"]);
                                        int pkt_out = Convert.ToInt32(dr["punkty_out"]);
                                        // suma_punkt is points in minus points out: 50 in and 20
                                        // out give 30.
                                        f_pkt = pkt_in - pkt_out;
                                        string krf = MySqlHelper.EscapeString(dr["format"].ToString().Replace("'", "`"));
                                        // Every invoice is written with lang 'PL'.
                                        string krs = "PL";
                                        string szk = dr["uwagi"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string opis_ust = MySqlHelper.EscapeString(dr["opis_ust"].ToString().Replace("'", "`"));
                                        string stat_fisk = MySqlHelper.EscapeString(dr["stat_fisk"].ToString().Trim());
                                        int zlecenie = Convert.ToInt32(dr["zlecenie"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        int z_zdb = Convert.ToInt32(dr["serwis"]);
                                        // stat_ue is 'U' only when unia is exactly 'T', and empty
                                        // otherwise.
                                        string unia = (dr["unia"].ToString() == "T" ? "U" : "");
                                        decimal zal_n = Convert.ToDecimal(dr["zal_kwt"]);
                                        decimal zal_v = Convert.ToDecimal(dr["zal_vat"]);
                                        int zal_proc = Convert.ToInt32(dr["zal_proc"]);
                                        string zal_opis = MySqlHelper.EscapeString(dr["zal_opis"].ToString().Replace("'", "`").Trim());
                                        string zbiorcza = dr["zbiorcza"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        // Runs of ten spaces are removed from the two summary
                                        // lines after trimming; shorter gaps stay.
                                        string sdt = dr["opis_1"].ToString().Replace("'", "`").Replace("\\", "/").Trim().Replace("          ", "");
                                        string ser = dr["opis_2"].ToString().Replace("'", "`").Replace("\\", "/").Trim().Replace("          ", "");
                                        // opis_zb puts opis_1, a space and a line break before
                                        // opis_2; with opis_1 empty only opis_2 remains.
                                        string opis_zb = (sdt.Length > 0 ? sdt + " " + Environment.NewLine : "") + (ser.Length > 0 ? ser : "");
                                        string znr = dr["um_ser"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string wns_nr = dr["wns_nr"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        DateTime wns_data = DateTime.MinValue;
                                        try
                                        {
                                            wns_data = Convert.ToDateTime(dr["wns_data"]);
                                        }
                                        catch
                                        { }
                                        int rec_i = Convert.ToInt32(dr["rozl_ne"]);
                                        decimal wart_gw_r = Convert.ToDecimal(dr["wart_gw_r"]);
                                        decimal wart_gw_o = Convert.ToDecimal(dr["wart_gw_o"]);
                                        decimal wart_gw_m = Convert.ToDecimal(dr["wart_gw_m"]);
                                        decimal wart_gw_a = Convert.ToDecimal(dr["wart_gw_a"]);
                                        string info = dr["info"].ToString().Replace("'", "`").Replace("\\", "/").Trim();

                                        // Invoices with a nonzero service cost are remembered with
                                        // the same num_ewid, date and time_rej as their
                                        // SRV_FAKTURY row, which lets the closing UPDATE give the
                                        // cost rows the invoice's fak_id.
                                        if (fak_w7 != 0)
                                        {
                                            one_koszt koszt = new one_koszt();
                                            koszt.num_ewid = fak_ew;
                                            koszt.data = data_rej;
                                            koszt.time_rej = upd;
                                            koszt.koszt_usl = fak_w7;
                                            // The cost row's rodzaj is built the same way as the
                                            // invoice's rodzaj column, "F" followed by the source
                                            // rodzaj.
                                            koszt.rodzaj = "F" + tabela;
                                            koszt.kontrahent = z_ktr;
                                            inne_koszty.Add(koszt);
                                        }

                                        // wartosc and vat go in twice: as the amounts and again as
                                        // wartosc_pln and vat_pln, with waluta 'PLN' and kurs 1.
                                        sql += "(" + fak_n.ToString().Replace(",", ".") + ", " + vat_n.ToString().Replace(",", ".") + ", 'PLN', ";
                                        sql += fak_w.ToString().Replace(",", ".") + ", " + fak_p.ToString().Replace(",", ".") + ", " + fak_q.ToString().Replace(",", ".") + ", " + fak_b.ToString().Replace(",", ".") + ", " + fak_e.ToString().Replace(",", ".") + ", ";
                                        // tabela is empty; tab_data and data both hold the invoice
                                        // date data_rej, and data_v holds the data_s date.
                                        sql += "1, '', '" + data_rej.ToShortDateString() + "', " + fak_n.ToString().Replace(",", ".") + ", " + vat_n.ToString().Replace(",", ".") + ", '" + data_rej.ToShortDateString() + "', '" + data.ToShortDateString() + "', ";
                                        sql += z_ktr.ToString() + ", " + z_gup.ToString() + ", " + z_typ.ToString() + ", ";
                                        sql += "'" + zat.ToShortDateString() + "', " + rabat.ToString().Replace(",", ".") + ", '" + MySqlHelper.EscapeString(kor.Substring(0, 1)) + "', " + zaplacono.ToString().Replace(",", ".") + ", '" + dplat.ToShortDateString() + "', " + oddzial.ToString() + ", ";
                                        // user_rej receives the seller name from sprzedawca, while
                                        // prac_rej is 0.
                                        sql += "'F" + tabela + "', '" + stat + "', " + systm.ToString() + ", " + rok.ToString() + ", '" + sdot + "', '" + skat + "', '" + sin + "', " + fak_ew.ToString() + ", '" + upd.ToString() + "', 0, '" + ssp + "', ";
                                        sql += z_sys.ToString() + ", '" + krf + "', '" + krs + "', " + f_pkt.ToString() + ", " + pkt_in.ToString() + ", " + pkt_out.ToString() + ", '" + szk.Trim() + "', '" + opis_ust.Trim() + "', '" + spos + "', '" + sksn + "', '" + stat_fisk.ToString() + "', '" + szpr + "', ";
                                        // dokument_k and komentarz are written empty and z_dnia as
                                        // DateTime.MinValue's short date.
                                        sql += "'', '" + DateTime.MinValue.ToShortDateString() + "', '', " + pozycja.ToString() + ", " + zlecenie.ToString() + ", '" + sosd + "', " + z_zdb.ToString() + ", ";
                                        sql += kp1.ToString() + ", " + kp2.ToString() + ", " + z_tel.ToString() + ", " + tpl2.ToString().Replace(",", ".") + ", " + z_wyr.ToString() + ", ";
                                        // Advance amounts use the "#.00" format, which writes zero
                                        // as ".00" and 12.5 as "12.50" after the comma swap;
                                        // zal_kwt_pln and zal_vat_pln repeat the same amounts.
                                        sql += zal_n.ToString("#.00").Replace(",", ".") + ", " + zal_v.ToString("#.00").Replace(",", ".") + ", " + zal_proc.ToString() + ", " + zal_n.ToString("#.00").Replace(",", ".") + ", " + zal_v.ToString("#.00").Replace(",", ".") + ", '" + unia + "', '" + zal_opis + "', '" + zbiorcza + "', '" + opis_zb + "', ";
                                        // rozl_id is written as 0 and wart_gw_wal as 'PLN'.
                                        sql += "'" + znr + "', '" + wns_nr + "', '" + wns_data.ToShortDateString() + "', " + rec_i.ToString() + ", 0, " + wart_gw_r.ToString().Replace(",", ".") + ", " + wart_gw_o.ToString().Replace(",", ".") + ", " + wart_gw_m.ToString().Replace(",", ".") + ", " + wart_gw_a.ToString().Replace(",", ".") + ", 'PLN', '" + info + "')";
                                        if (m_ < (m_max - 1)) if (k < (n - 1)) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }

                            // V
                            Console.Write("\nV:  " + n.ToString());
                            // The V pass walks the same invoice rows as the F pass (dta and n are
                            // unchanged) and splits each invoice into one SRV_VAT row per nonzero
                            // rate bucket.
                            m_max = 100;
                            m = 0;
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO SRV_VAT (v_rok, v_miesiac, serwis, rodzaj, fak_id, stawka, netto, vat, waluta, netto_pln, vat_pln, num_ewid, data, time_rej) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        DataRow dr = dta.Rows[k];
                                        // Here time_rej is guarded, unlike in the F pass; it is
                                        // written as SRV_VAT.time_rej for the later join.
                                        DateTime upd = DateTime.MinValue;
                                        try
                                        {
                                            upd = Convert.ToDateTime(dr["time_rej"]);
                                        }
                                        catch
                                        { }
                                        DateTime data_rej = DateTime.MinValue;
                                        try
                                        {
                                            data_rej = Convert.ToDateTime(dr["data"]);
                                        }
                                        catch
                                        { }
                                        int fak_ew = Convert.ToInt32(dr["num_ewid"]);
                                        // Every VAT row is written with rodzaj 'S' and fak_id 0,
                                        // the latter filled in by the closing UPDATE.
                                        string tabela = "S";
                                        int z_zdb = Convert.ToInt32(dr["serwis"]);
                                        // v_rok and v_miesiac come from the invoice date; an
                                        // unreadable date gives year 1 and month 1, written as
                                        // 0001 and 01.
                                        int z_sys = data_rej.Year;
                                        int z_ktr = data_rej.Month;
                                        // Each bucket adds the wart_r_ and wart_m_ values of one
                                        // rate, so wart_r_23 100 and wart_m_23 40 give a 23
                                        // percent net of 140.
                                        decimal fak_r = Convert.ToDecimal(dr["wart_r_23"]) + Convert.ToDecimal(dr["wart_m_23"]);
                                        decimal fak_m = Convert.ToDecimal(dr["wart_r_22"]) + Convert.ToDecimal(dr["wart_m_22"]);
                                        decimal fak_t = Convert.ToDecimal(dr["wart_r_8"]) + Convert.ToDecimal(dr["wart_m_8"]);
                                        decimal fak_i = Convert.ToDecimal(dr["wart_r_7"]) + Convert.ToDecimal(dr["wart_m_7"]);
                                        decimal fak_u = Convert.ToDecimal(dr["wart_r_0"]) + Convert.ToDecimal(dr["wart_m_0"]);
                                        decimal fak_o = Convert.ToDecimal(dr["wart_r_zw"]) + Convert.ToDecimal(dr["wart_m_zw"]);
                                        decimal fak_a = Convert.ToDecimal(dr["wart_r_np"]) + Convert.ToDecimal(dr["wart_m_np"]);
                                        decimal vat_r = Convert.ToDecimal(dr["vat_23"]);
                                        decimal vat_m = Convert.ToDecimal(dr["vat_22"]);
                                        decimal vat_t = Convert.ToDecimal(dr["vat_8"]);
                                        decimal vat_i = Convert.ToDecimal(dr["vat_7"]);
                                        decimal zal_n = Convert.ToDecimal(dr["zal_kwt"]);
                                        decimal zal_v = Convert.ToDecimal(dr["zal_vat"]);
                                        int zal_proc = Convert.ToInt32(dr["zal_proc"]);
                                        // wartości umniejszające sumę sprzedaży o wpłaty zaliczkowe
                                        if (zal_n != 0)
                                        {
                                            // A 23 percent advance is taken off the 23 percent
                                            // bucket: net 1000 and VAT 230 with an advance of 123
                                            // including 23 VAT become net 900 and VAT 207.
                                            if (zal_proc == 23)
                                            {
                                                fak_r = fak_r - (zal_n - zal_v);
                                                vat_r = vat_r - zal_v;
                                            }
                                            else
                                            {
                                                // An advance at any other rate is taken off the 22
                                                // percent bucket, and only when it has VAT; an
                                                // advance with zero VAT and a rate other than 23
                                                // leaves every bucket unchanged.
                                                if (zal_v != 0)
                                                {
                                                    fak_m = fak_m - (zal_n - zal_v);
                                                    vat_m = vat_m - zal_v;
                                                }
                                            }
                                        }
                                        // Only nonzero buckets produce a tuple, and every tuple
                                        // ends with ", "; the statement is tidied after the loop.
                                        if (fak_r != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, 23, " + fak_r.ToString().Replace(",", ".") + ", " + vat_r.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql += fak_r.ToString().Replace(",", ".") + ", " + vat_r.ToString().Replace(",", ".") + ", ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_m != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, 22, " + fak_m.ToString().Replace(",", ".") + ", " + vat_m.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql += fak_m.ToString().Replace(",", ".") + ", " + vat_m.ToString().Replace(",", ".") + ", ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_t != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, 8, " + fak_t.ToString().Replace(",", ".") + ", " + vat_t.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql += fak_t.ToString().Replace(",", ".") + ", " + vat_t.ToString().Replace(",", ".") + ", ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_i != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, 7, " + fak_i.ToString().Replace(",", ".") + ", " + vat_i.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql += fak_i.ToString().Replace(",", ".") + ", " + vat_i.ToString().Replace(",", ".") + ", ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_u != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, 0, " + fak_u.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql += fak_u.ToString().Replace(",", ".") + ", 0, ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_o != 0)
                                        {
                                            // The _zw bucket is stored with stawka -1 and the _np
                                            // bucket with -2; both, like the 0 percent bucket,
                                            // carry VAT 0.
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, -1, " + fak_o.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql += fak_o.ToString().Replace(",", ".") + ", 0, ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                        if (fak_a != 0)
                                        {
                                            sql += "(" + z_sys.ToString("0000") + ", " + z_ktr.ToString("00") + ", " + z_zdb.ToString() + ", '" + tabela + "', 0, -2, " + fak_a.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql += fak_a.ToString().Replace(",", ".") + ", 0, ";
                                            sql += fak_ew.ToString() + ", '" + data_rej.ToShortDateString() + "', '" + upd.ToString() + "'), ";
                                        }
                                    }
                                }
                                // Trimming removes the final space, so a trailing comma is the
                                // last character and is cut off.
                                sql = sql.Trim();
                                if (sql.Substring(sql.Length - 1, 1) == ",") sql = sql.Substring(0, sql.Length - 1);
                                // If no invoice in the batch had a nonzero bucket, the text still
                                // ends with VALUES rather than ')', and the statement is not sent.
                                if (sql.Substring(sql.Length - 1, 1) == ")")
                                {
                                    mycmd = new MySqlCommand(sql, mycon);
                                    try
                                    {
                                        mycmd.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                                m = m + m_max;
                            }

                            // O
                            sql = "SELECT * FROM obroty WHERE data>={^" + dnia1.ToShortDateString() + "} AND data<={^" + dnia2.ToShortDateString() + "}";
                            // Turnover rows of the year are selected by the same inclusive date
                            // range as the invoices.
                            cmda = new OleDbCommand(sql, con);
                            da.SelectCommand = cmda;
                            dtb = new DataTable();
                            try
                            {
                                da.Fill(dtb);
                            }
                            catch
                            { }
                            n = dtb.Rows.Count;
                            Console.Write("\nO:  " + n.ToString());
                            m_max = 100;
                            m = 0;
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO SRV_OBROTY (fak_id, typ_rek, licz_porz, num_ewid, data, time_rej, prac_rej, rodzaj, kontrahent, komentarz, indeks, kod, opis, ";
                                sql += "ilosc, cenas, waluta_s, cenar, waluta_r, kurs, cena_pln, cenaz, vat, ilosc_zw, typ_oper, kategoria, jedn_miary, seria, data_waz, kat_1, kat_2, ";
                                sql += "mech_1, mech_2, mech_3, mech_4, mech_5, udzial_1, udzial_2, udzial_3, udzial_4, udzial_5, stawka, kod_stawki, koszt_op, stat_sp, shdsl, ";
                                sql += "rabat, rabat_dod, magazyn, doradca, ilosc_m, cenar_m, stawka_m, kod_staw_m, rbg, stat_hd, ryczalt) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        DataRow dr = dtb.Rows[k];

                                        string spos = dr["kod"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string sosd = dr["opis"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string skat = dr["opis_2"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        decimal ilosc = Convert.ToDecimal(dr["ilosc"]);
                                        decimal cenar = Convert.ToDecimal(dr["cenar"]);
                                        decimal cenas = Convert.ToDecimal(dr["cenas"]);
                                        decimal cenaz = Convert.ToDecimal(dr["cenaz"]);
                                        int vat = Convert.ToInt32(dr["vat"]);
                                        decimal n_ilosc = Convert.ToDecimal(dr["n_ilosc"]);
                                        decimal n_cenar = Convert.ToDecimal(dr["n_cenar"]);
                                        decimal n_cenaz = Convert.ToDecimal(dr["n_cenaz"]);
                                        int n_vat = Convert.ToInt32(dr["n_vat"]);
                                        string spcn = MySqlHelper.EscapeString(dr["rodzaj"].ToString());
                                        int num_ewid = Convert.ToInt32(dr["num_ewid"]);
                                        DateTime t2 = DateTime.MinValue;
                                        try
                                        {
                                            t2 = Convert.ToDateTime(dr["data"]);
                                        }
                                        catch
                                        { }
                                        int kontrahent = Convert.ToInt32(dr["kontrahent"]);
                                        int kp2 = Convert.ToInt32(dr["indeks"]);
                                        string sta = dr["typ_oper"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        // A blank operation type on a row that has a stock index
                                        // above 0 is stored as 'C'.
                                        if ((sta.Length == 0) && (kp2 > 0)) sta = "C";
                                        string des = dr["kategoria"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string jedn = dr["jedn_miary"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        int mech_1 = cv_prac("M", Convert.ToInt32(dr["mechanik"]));
                                        int mech_2 = cv_prac("M", Convert.ToInt32(dr["mech_2"]));
                                        int mech_3 = cv_prac("M", Convert.ToInt32(dr["mech_3"]));
                                        int mech_4 = cv_prac("M", Convert.ToInt32(dr["mech_4"]));
                                        int mech_5 = cv_prac("M", Convert.ToInt32(dr["mech_5"]));
                                        int udzial_2 = Convert.ToInt32(dr["udzial_2"]);
                                        int udzial_3 = Convert.ToInt32(dr["udzial_3"]);
                                        int udzial_4 = Convert.ToInt32(dr["udzial_4"]);
                                        int udzial_5 = Convert.ToInt32(dr["udzial_5"]);
                                        // The first mechanic's share is again 100 minus the
                                        // others, kept within 0..100.
                                        int udzial_1 = Math.Max(Math.Min(100 - (udzial_2 + udzial_3 + udzial_4 + udzial_5), 100), 0);
                                        decimal zpr = Convert.ToDecimal(dr["stawka"]);
                                        string kod_stawki = dr["kod_stawki"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        decimal koszt_op = Convert.ToDecimal(dr["koszt_op"]);
                                        decimal rabat = Convert.ToDecimal(dr["rabat"]);
                                        decimal rabat_dod = Convert.ToDecimal(dr["rabat_dod"]);
                                        DateTime data4 = DateTime.MinValue;
                                        try
                                        {
                                            data4 = Convert.ToDateTime(dr["time_rej"]);
                                        }
                                        catch
                                        { }
                                        int magazyn = Convert.ToInt32(dr["magazyn"]);
                                        int typ_fak = Convert.ToInt32(dr["typ_rek"]);
                                        int doradca = cv_prac("D", Convert.ToInt32(dr["doradca"]));
                                        decimal ilosc_m = Convert.ToDecimal(dr["ilosc_m"]);
                                        decimal cenar_m = Convert.ToDecimal(dr["cenar_m"]);
                                        decimal n_ilosc_m = Convert.ToDecimal(dr["n_ilosc_m"]);
                                        decimal n_cenar_m = Convert.ToDecimal(dr["n_cenar_m"]);
                                        decimal stawka_m = Convert.ToDecimal(dr["stawka_m"]);
                                        string ssp = MySqlHelper.EscapeString(dr["kod_staw_m"].ToString());
                                        string szpr = dr["ryczalt"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string sksn = dr["ssl"].ToString().Replace("'", "`").Replace("\\", "/").Trim();

                                        // When rbg is 0 and the row is not flat-rate, it is
                                        // derived: unit "rbg" takes the quantity, otherwise cenar
                                        // over the rate with the quantity's sign. cenar 300,
                                        // stawka 150, ilosc -1 gives -2; with stawka 0 it stays 0.
                                        decimal rbg = Convert.ToDecimal(dr["rbg"]);
                                        // n_rbg starts from the same rbg column and is derived by
                                        // the same rule from n_ilosc and n_cenar; it is written
                                        // only in the second row made for typ_rek 2.
                                        decimal n_rbg = Convert.ToDecimal(dr["rbg"]);
                                        if ((szpr != "T") && (rbg == 0))
                                        {
                                            if (jedn == "rbg")
                                            {
                                                rbg = ilosc;
                                            }
                                            else
                                            {
                                                if (zpr != 0) rbg = (cenar / zpr) * (ilosc < 0 ? -1 : 1);
                                            }
                                        }
                                        if ((szpr != "T") && (n_rbg == 0))
                                        {
                                            if (jedn == "rbg")
                                            {
                                                n_rbg = n_ilosc;
                                            }
                                            else
                                            {
                                                if (zpr != 0) n_rbg = (n_cenar / zpr) * (n_ilosc < 0 ? -1 : 1);
                                            }
                                        }
                                        int rec_i = Convert.ToInt32(dr["licz_porz"]);
                                        string ks_w = dr["stat_hd"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string ks_w2 = dr["kontr_kat"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                        string kat_2 = "";
                                        // fak_id is written as 0 here; the closing UPDATE sets it
                                        // from SRV_FAKTURY, and rows still at 0 after that are
                                        // deleted.
                                        int rec_j = 0;
                                        string typ_rek = "";

                                        // A source row with typ_rek 2 becomes two tuples: typ_rek
                                        // '1' with ilosc, cenar, cenaz, vat and rbg, then typ_rek
                                        // '2' with their n_ counterparts. Any other value gives
                                        // one tuple with an empty typ_rek.
                                        bool obc = typ_fak == 2;
                                        if (obc == true) typ_rek = "1";
                                        sql += "(" + rec_j.ToString() + ", '" + typ_rek + "', " + rec_i.ToString() + ", " + num_ewid.ToString() + ", '" + t2.ToShortDateString() + "', '" + data4.ToString() + "', 0, ";
                                        // opis joins opis and opis_2 with a line break when opis_2
                                        // is not empty; komentarz is written empty.
                                        sql += "'" + spcn + "', " + kontrahent.ToString() + ", '', " + kp2.ToString() + ", '" + spos + "', '" + sosd + (skat.Length > 0 ? Environment.NewLine + skat : "") + "', ";
                                        // Prices are taken as PLN with kurs 1, so cena_pln repeats
                                        // cenar.
                                        sql += ilosc.ToString().Replace(",", ".") + ", " + cenas.ToString().Replace(",", ".") + ", 'PLN', " + cenar.ToString().Replace(",", ".") + ", 'PLN', 1, " + cenar.ToString().Replace(",", ".") + ", ";
                                        sql += cenaz.ToString().Replace(",", ".") + ", " + vat.ToString() + ", 0, '" + sta + "', '" + des + "', '" + jedn + "', '', '" + DateTime.MinValue.ToShortDateString() + "', '" + ks_w2 + "', '" + kat_2 + "', ";
                                        sql += mech_1.ToString() + ", " + mech_2.ToString() + ", " + mech_3.ToString() + ", " + mech_4.ToString() + ", " + mech_5.ToString() + ", ";
                                        sql += udzial_1.ToString() + ", " + udzial_2.ToString() + ", " + udzial_3.ToString() + ", " + udzial_4.ToString() + ", " + udzial_5.ToString() + ", ";
                                        sql += zpr.ToString().Replace(",", ".") + ", '" + kod_stawki + "', " + koszt_op.ToString().Replace(",", ".") + ", '', '" + sksn + "', ";
                                        sql += rabat.ToString().Replace(",", ".") + ", " + rabat_dod.ToString().Replace(",", ".") + ", " + magazyn.ToString() + ", " + doradca.ToString() + ", ";
                                        // rbg uses the "#0.000" format, so 2 is written as 2.000
                                        // and 0.5 as 0.500.
                                        sql += ilosc_m.ToString().Replace(",", ".") + ", " + cenar_m.ToString().Replace(",", ".") + ", " + stawka_m.ToString().Replace(",", ".") + ", '" + ssp + "', " + rbg.ToString("#0.000").Replace(",", ".") + ", '" + ks_w + "', '" + szpr + "')";
                                        if (obc == true)
                                        {
                                            typ_rek = "2";
                                            sql += ", (" + rec_j.ToString() + ", '" + typ_rek + "', " + rec_i.ToString() + ", " + num_ewid.ToString() + ", '" + t2.ToShortDateString() + "', '" + data4.ToString() + "', 0, ";
                                            sql += "'" + spcn + "', " + kontrahent.ToString() + ", '', " + kp2.ToString() + ", '" + spos + "', '" + sosd + (skat.Length > 0 ? Environment.NewLine + skat : "") + "', ";
                                            sql += n_ilosc.ToString().Replace(",", ".") + ", " + cenas.ToString().Replace(",", ".") + ", 'PLN', " + n_cenar.ToString().Replace(",", ".") + ", 'PLN', 1, " + n_cenar.ToString().Replace(",", ".") + ", ";
                                            sql += n_cenaz.ToString().Replace(",", ".") + ", " + n_vat.ToString() + ", 0, '" + sta + "', '" + des + "', '" + jedn + "', '', '" + DateTime.MinValue.ToShortDateString() + "', '" + ks_w2 + "', '" + kat_2 + "', ";
                                            sql += mech_1.ToString() + ", " + mech_2.ToString() + ", " + mech_3.ToString() + ", " + mech_4.ToString() + ", " + mech_5.ToString() + ", ";
                                            sql += udzial_1.ToString() + ", " + udzial_2.ToString() + ", " + udzial_3.ToString() + ", " + udzial_4.ToString() + ", " + udzial_5.ToString() + ", ";
                                            sql += zpr.ToString().Replace(",", ".") + ", '" + kod_stawki + "', " + koszt_op.ToString().Replace(",", ".") + ", '', '" + sksn + "', ";
                                            sql += rabat.ToString().Replace(",", ".") + ", " + rabat_dod.ToString().Replace(",", ".") + ", " + magazyn.ToString() + ", " + doradca.ToString() + ", ";
                                            sql += n_ilosc_m.ToString().Replace(",", ".") + ", " + n_cenar_m.ToString().Replace(",", ".") + ", " + stawka_m.ToString().Replace(",", ".") + ", '" + ssp + "', " + n_rbg.ToString("#0.000").Replace(",", ".") + ", '" + ks_w + "', '" + szpr + "')";
                                        }
                                        // The comma rule counts source rows, so the pair made for
                                        // typ_rek 2 stays within one batch and a batch can hold up
                                        // to 200 tuples.
                                        if (m_ < (m_max - 1)) if (k < (n - 1)) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }

                            // inne koszty
                            n = inne_koszty.Count;
                            // Cost rows are written only when at least one invoice of the year had
                            // a service cost, and all of them go in one statement whatever their
                            // number.
                            if (n > 0)
                            {
                                Console.Write("\nO2:  " + n.ToString());
                                sql = "INSERT INTO SRV_OBROTY (fak_id, typ_rek, licz_porz, num_ewid, data, time_rej, prac_rej, rodzaj, kontrahent, komentarz, indeks, kod, opis, ";
                                sql += "ilosc, cenas, waluta_s, cenar, waluta_r, kurs, cena_pln, cenaz, vat, ilosc_zw, typ_oper, kategoria, jedn_miary, seria, data_waz, kat_1, kat_2, ";
                                sql += "stawka, kod_stawki, koszt_op, stat_sp, shdsl, ";
                                sql += "rabat, rabat_dod, magazyn, doradca, ilosc_m, cenar_m, stawka_m, kod_staw_m, rbg, stat_hd, ryczalt) VALUES ";
                                for (int j2 = 0; j2 < inne_koszty.Count; j2++)
                                {
                                    one_koszt koszt = inne_koszty[j2];
                                    // Fixed markers identify these rows: licz_porz 999, indeks
                                    // 99999999, kod 'KOSZTY' and the description 'Części typu
                                    // koszt'; fak_id starts at 0 like the turnover rows.
                                    sql += "(0, '', 999, " + koszt.num_ewid.ToString() + ", '" + koszt.data.ToShortDateString() + "', '" + koszt.time_rej.ToString() + "', 0, ";
                                    sql += "'" + koszt.rodzaj + "', " + koszt.kontrahent.ToString() + ", '', 99999999, 'KOSZTY', 'Części typu koszt', ";
                                    sql += "1, 0, 'PLN', 0, 'PLN', 1, 0, ";
                                    // The cost appears as cenaz with quantity 1, vat 23, typ_oper
                                    // 'C' and unit 'szt.'; the sale prices are 0.
                                    sql += koszt.koszt_usl.ToString().Replace(",", ".") + ", 23, 0, 'C', '', 'szt.', '', '" + DateTime.MinValue.ToShortDateString() + "', '', '', ";
                                    // The same cost also fills stawka and koszt_op, with
                                    // kod_stawki 'D' and stat_sp 'K'.
                                    sql += koszt.koszt_usl.ToString().Replace(",", ".") + ", 'D', " + koszt.koszt_usl.ToString().Replace(",", ".") + ", 'K', '', ";
                                    sql += "0, 0, 0, 0, ";
                                    sql += "0, 0, 0, '0', 0, '', ''), ";
                                }
                                // Each tuple ended with "), "; after Trim the last character is
                                // that comma, which is removed. This relies on at least one tuple,
                                // which the n > 0 test ensures.
                                sql = sql.Trim();
                                sql = sql.Substring(0, sql.Length - 1);
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERO");
                                    trace.zap_linia(sql);
                                }
                            }

                            Console.Write("\n");
                        }

                        dta.Dispose();

                        // after SRV_FAKTURY and SRV_OBROTY
                        mycon.Close();
                        // A fresh connection is made for the linking updates once every year is
                        // inserted; the VAT linking below gets another fresh one.
                        mycon = new MySqlConnection(con_s);
                        try
                        {
                            mycon.Open();
                        }
                        catch
                        { }
                        if (mycon.State == ConnectionState.Open)
                        {
                            // fak_id for SRV_OBROTY
                            Console.Write("Weryfikacja ID... O...");
                            // Each turnover row is matched to an invoice by num_ewid, time_rej and
                            // data together, values written from the same FoxPro fields by the F
                            // pass and by the turnover and cost inserts. The LEFT JOIN keeps rows
                            // without a match.
                            sql = "UPDATE SRV_OBROTY mo LEFT JOIN SRV_FAKTURY mf ON (mo.num_ewid=mf.num_ewid AND mo.time_rej=mf.time_rej AND mo.data=mf.data) ";
                            // A row with no matching invoice has NULL for mf.fak_id; NULL > 0 is
                            // not true, so IF gives 0.
                            sql += "SET mo.fak_id=IF(mf.fak_id>0,mf.fak_id,0)";
                            mycmd = new MySqlCommand(sql, mycon);
                            // CommandTimeout 0 removes the time limit for this statement, which
                            // covers the whole table at once.
                            mycmd.CommandTimeout = 0;
                            int ile = 0;
                            try
                            {
                                ile = mycmd.ExecuteNonQuery();
                                // The number of rows affected by the UPDATE is printed before the
                                // slash, the number deleted after it.
                                Console.Write(ile.ToString() + "/");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }

                            // delete from SRV_OBROTY
                            sql = "DELETE FROM SRV_OBROTY WHERE fak_id=0";
                            // Rows still at fak_id 0 have no matching invoice and are removed;
                            // this DELETE runs outside a try, so an error here leaves the method.
                            mycmd = new MySqlCommand(sql, mycon);
                            mycmd.CommandTimeout = 0;
                            ile = mycmd.ExecuteNonQuery();
                            Console.Write(ile.ToString() + ", ");
                        }
                        mycon.Close();
                        mycon.Dispose();

                        mycon = new MySqlConnection(con_s);
                        try
                        {
                            mycon.Open();
                        }
                        catch
                        { }
                        if (mycon.State == ConnectionState.Open)
                        {
                            // VAT
                            Console.Write("V...");
                            // VAT rows are linked with the same three keys and the same NULL-to-0
                            // rule, and unmatched ones are then deleted.
                            sql = "UPDATE SRV_VAT mo LEFT JOIN SRV_FAKTURY mf ON (mo.num_ewid=mf.num_ewid AND mo.time_rej=mf.time_rej AND mo.data=mf.data) ";
                            sql += "SET mo.fak_id=IF(mf.fak_id>0,mf.fak_id,0)";
                            mycmd = new MySqlCommand(sql, mycon);
                            mycmd.CommandTimeout = 0;
                            int ile = 0;
                            try
                            {
                                ile = mycmd.ExecuteNonQuery();
                                Console.Write(ile.ToString() + "/");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }

                            // delete from SRV_VAT
                            sql = "DELETE FROM SRV_VAT WHERE fak_id=0";
                            mycmd = new MySqlCommand(sql, mycon);
                            mycmd.CommandTimeout = 0;
                            ile = mycmd.ExecuteNonQuery();
                            Console.Write(ile.ToString() + ", ");
                        }
                        mycon.Close();
                        mycon.Dispose();
                    }
                }
                if (m_evb)
                {
                    // schedul
                    Console.Write("\n\nTransfer grafika wizyt");

                    // The schedule transfer covers the same span of years as the invoices, from
                    // pocz_historii's year to the current one.
                    int rok_min = pocz_historii.Year;
                    int rok_max = DateTime.Now.Year;

                    // connect to MySQL
                    try
                    {
                        mycon.Open();
                    }
                    catch
                    { }

                    if (mycon.State == ConnectionState.Open)
                    {
                        for (int rok_g = rok_min; rok_g <= rok_max; rok_g++)
                        {
                            Console.Write("\nRok: " + rok_g.ToString() + " ");

                            DateTime dnia1 = new DateTime(rok_g, 1, 1);
                            DateTime dnia2 = new DateTime(rok_g, 12, 31);

                            // Schedule entries of the year are chosen by inclusive date bounds,
                            // like the invoices.
                            sql = "SELECT * FROM schedul WHERE data>={^" + dnia1.ToShortDateString() + "} AND data<={^" + dnia2.ToShortDateString() + "}";
                            cmda = new OleDbCommand(sql, con);
                            da.SelectCommand = cmda;
                            dta = new DataTable();
                            try
                            {
                                da.Fill(dta);
                            }
                            catch
                            { }
                            n = dta.Rows.Count;
                            Console.Write("\nG:  " + n.ToString());
                            // Schedule rows are batched 100 per INSERT with the same comma rule as
                            // the other stages.
                            m_max = 100;
                            int m = 0;
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO SRV_GRAFIK (data, czas, klient, pozycja, oznaczenie, opis, status, typ, typ_prac, pracownik, ";
                                sql += "time_rej, prac_rej, time_upd, prac_upd, time_pot, prac_pot, time_sks, prac_sks, ";
                                sql += "zlecenie, zlec_time, vip, znak, typ_zap, wizyta, crm, osoba, tel_osoba, em_osoba) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        DateTime zld_d = Convert.ToDateTime(dta.Rows[k]["data"]);
                                        string ncs = dta.Rows[k]["godzina"].ToString();
                                        // The visit start combines the date column with the
                                        // godzina text through cv_tot and goes into data; its
                                        // length in czas is written separately.
                                        DateTime cena = cv_tot(zld_d, ncs);
                                        int czas = Convert.ToInt32(dta.Rows[k]["czas"]);
                                        int ktr = Convert.ToInt32(dta.Rows[k]["klient"]);
                                        int poz = Convert.ToInt32(dta.Rows[k]["pozycja"]);
                                        string stat = MySqlHelper.EscapeString(dta.Rows[k]["status"].ToString());
                                        string ozn = dta.Rows[k]["oznaczenie"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string opis = dta.Rows[k]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int z_sys = Convert.ToInt32(dta.Rows[k]["pracownik"]);
                                        // Worker numbers from 1000 up denote 'D' workers stored
                                        // with 1000 removed; lower ones stay as 'M'. 1005 becomes
                                        // type D number 5, while 42 stays type M number 42.
                                        string typ_prac = (z_sys < 1000 ? "M" : "D");
                                        if (typ_prac == "D") z_sys -= 1000;
                                        int zlc = Convert.ToInt32(dta.Rows[k]["zlecenie"]);
                                        // zlec_time is read without a guard, unlike the four time_
                                        // columns below.
                                        DateTime przeg = Convert.ToDateTime(dta.Rows[k]["zlec_time"]);
                                        string plan = MySqlHelper.EscapeString(dta.Rows[k]["wizyta"].ToString());
                                        string osd = dta.Rows[k]["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string srk = dta.Rows[k]["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime upd = DateTime.MinValue;
                                        try
                                        {
                                            upd = Convert.ToDateTime(dta.Rows[k]["time_rej"]);
                                        }
                                        catch
                                        { }
                                        DateTime upd1 = DateTime.MinValue;
                                        try
                                        {
                                            upd1 = Convert.ToDateTime(dta.Rows[k]["time_upd"]);
                                        }
                                        catch
                                        { }
                                        DateTime upd2 = DateTime.MinValue;
                                        try
                                        {
                                            upd2 = Convert.ToDateTime(dta.Rows[k]["time_pot"]);
                                        }
                                        catch
                                        { }
                                        DateTime upd3 = DateTime.MinValue;
                                        try
                                        {
                                            upd3 = Convert.ToDateTime(dta.Rows[k]["time_sks"]);
                                        }
                                        catch
                                        { }
                                        int mld = Convert.ToInt32(dta.Rows[k]["vip"]);
                                        string sspl = MySqlHelper.EscapeString(dta.Rows[k]["typ_zap"].ToString());
                                        string sta_kli = MySqlHelper.EscapeString(dta.Rows[k]["crm"].ToString());
                                        string sin = MySqlHelper.EscapeString(dta.Rows[k]["znak"].ToString());
                                        string sdt = MySqlHelper.EscapeString(dta.Rows[k]["typ"].ToString());
                                        sql += "('" + cena.ToString() + "', " + czas.ToString() + ", " + ktr.ToString() + ", " + poz.ToString() + ", '" + ozn + "', '" + opis + "', '" + stat + "', '" + sdt + "', '" + typ_prac + "', " + z_sys.ToString() + ", ";
                                        sql += "'" + upd.ToString() + "', 0, '" + upd1.ToString() + "', 0, '" + upd2.ToString() + "', 0, '" + upd3.ToString() + "', 0, ";
                                        // em_osoba is always written empty for schedule entries.
                                        sql += zlc.ToString() + ", '" + przeg.ToString() + "', " + mld.ToString() + ", '" + sin + "', '" + sspl + "', '" + plan + "', '" + sta_kli + "', '" + osd + "', '" + srk + "', '')";
                                        if (m_ < (m_max - 1)) if (k < (n - 1)) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                            Console.Write("\n");
                        }
                        dta.Dispose();
                    }
                }
                if (m_evb)
                {
                    // crm
                    Console.Write("\n\nTransfer zapisów CRM");
                    // CRM records cover the same span of years as the other yearly stages.
                    int rok_min = pocz_historii.Year;
                    int rok_max = DateTime.Now.Year;
                    // connect to MySQL
                    try
                    {
                        mycon.Open();
                    }
                    catch
                    { }
                    if (mycon.State == ConnectionState.Open)
                    {
                        for (int rok_c = rok_min; rok_c <= rok_max; rok_c++)
                        {
                            Console.Write("\nRok: " + rok_c.ToString() + " ");
                            DateTime dnia1 = new DateTime(rok_c, 1, 1);
                            DateTime dnia2 = new DateTime(rok_c, 12, 31);
                            // CRM records are chosen by registration time with an exclusive upper
                            // bound of 1 January of the next year, so entries on 31 December are
                            // included whatever their clock time.
                            sql = "SELECT * FROM crm WHERE time_rej>={^" + dnia1.ToShortDateString() + "} AND time_rej<{^" + dnia2.AddDays(1).ToShortDateString() + "}";
                            cmda = new OleDbCommand(sql, con);
                            da.SelectCommand = cmda;
                            dta = new DataTable();
                            try
                            {
                                da.Fill(dta);
                            }
                            catch
                            { }
                            n = dta.Rows.Count;
                            Console.Write("\nC:  " + n.ToString());
                            m_max = 100;
                            int m = 0;
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO CV_CRM (status, time_rej, prac_rej, termin, czas, typ_ktr, kontrahent, ktr_sps, pracownik, kategoria, sub_kat, dotyczy, ";
                                sql += "osoba, tel_osoba, em_osoba, zgoda_A, zgoda_B, zgoda_T, zgoda_S, zgoda_E, not_flup, tresc, tresc_kon, poziom, ";
                                sql += "time_upd, prac_upd, time_akt, prac_akt, time_kon, prac_kon, time_del, prac_del, system, wizyta, zlecenie, fak_id, kat_1, kat_2, ";
                                sql += "klasa_1, klasa_2, klasa_3, klasa_4, klasa_5) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        string smet = MySqlHelper.EscapeString(dta.Rows[k]["status"].ToString());
                                        // termin is read without a guard and combined with the
                                        // termin_g text through cv_tot.
                                        DateTime zpr = Convert.ToDateTime(dta.Rows[k]["termin"]);
                                        string ses = dta.Rows[k]["termin_g"].ToString();
                                        DateTime termin = cv_tot(zpr, ses);
                                        int czas = Convert.ToInt32(dta.Rows[k]["czas"]);
                                        string spos = MySqlHelper.EscapeString(dta.Rows[k]["typ_kontr"].ToString());
                                        int kontrahent = Convert.ToInt32(dta.Rows[k]["kontrahent"]);
                                        // ktr_sps is always written as 0 and fak_id likewise
                                        // below.
                                        int ktr_sps = 0;
                                        // Every worker number in this stage passes through cv_prac
                                        // with code 'P'.
                                        int z_sys = cv_prac("P", Convert.ToInt32(dta.Rows[k]["pracownik"]));
                                        int z_gup = Convert.ToInt32(dta.Rows[k]["kategoria"]);
                                        int z_tel = Convert.ToInt32(dta.Rows[k]["sub_kat"]);
                                        string dotyczy = MySqlHelper.EscapeString(dta.Rows[k]["dotyczy"].ToString());
                                        string osd = dta.Rows[k]["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string srk = dta.Rows[k]["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string sre = dta.Rows[k]["em_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kli = MySqlHelper.EscapeString(dta.Rows[k]["zgoda"].ToString());
                                        string frm = MySqlHelper.EscapeString(dta.Rows[k]["zgoda_2"].ToString());
                                        // zgoda_T, zgoda_S and zgoda_E are all written empty
                                        // through these copies of flag.
                                        string flag = "";
                                        string ann = flag;
                                        string ser = flag;
                                        string sdt = flag;
                                        string skom = MySqlHelper.EscapeString(dta.Rows[k]["not_flup"].ToString());
                                        string sda = MySqlHelper.EscapeString(dta.Rows[k]["poziom"].ToString());
                                        string spcn = dta.Rows[k]["tresc"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string szpr = dta.Rows[k]["tresc_kon"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // Every CRM record is written with system 'SRV' and an
                                        // empty kat_2.
                                        string systm = "SRV";
                                        int zlecenie = Convert.ToInt32(dta.Rows[k]["zlecenie"]);
                                        string sspl = MySqlHelper.EscapeString(dta.Rows[k]["wizyta"].ToString());
                                        int fak_id = 0;
                                        string kat_1 = MySqlHelper.EscapeString(dta.Rows[k]["kontr_kat"].ToString());
                                        string kat_2 = "";
                                        DateTime upd = DateTime.MinValue;
                                        try
                                        {
                                            upd = Convert.ToDateTime(dta.Rows[k]["time_rej"]);
                                        }
                                        catch
                                        { }
                                        int rec_l = cv_prac("P", Convert.ToInt32(dta.Rows[k]["prac_rej"]));
                                        DateTime upd1 = DateTime.MinValue;
                                        try
                                        {
                                            upd1 = Convert.ToDateTime(dta.Rows[k]["time_upd"]);
                                        }
                                        catch
                                        { }
                                        int rec_i = cv_prac("P", Convert.ToInt32(dta.Rows[k]["prac_upd"]));
                                        DateTime upd2 = DateTime.MinValue;
                                        try
                                        {
                                            upd2 = Convert.ToDateTime(dta.Rows[k]["time_akt"]);
                                        }
                                        catch
                                        { }
                                        int prac_akt = cv_prac("P", Convert.ToInt32(dta.Rows[k]["prac_akt"]));
                                        DateTime upd3 = DateTime.MinValue;
                                        try
                                        {
                                            upd3 = Convert.ToDateTime(dta.Rows[k]["time_del"]);
                                        }
                                        catch
                                        { }
                                        int prac_del = cv_prac("P", Convert.ToInt32(dta.Rows[k]["prac_del"]));
                                        DateTime upd4 = DateTime.MinValue;
                                        try
                                        {
                                            upd4 = Convert.ToDateTime(dta.Rows[k]["time_kon"]);
                                        }
                                        catch
                                        { }
                                        int z_typ = cv_prac("P", Convert.ToInt32(dta.Rows[k]["prac_kon"]));
                                        string sin = MySqlHelper.EscapeString(dta.Rows[k]["klasa_1"].ToString());
                                        string sksn = MySqlHelper.EscapeString(dta.Rows[k]["klasa_2"].ToString());
                                        string cap = MySqlHelper.EscapeString(dta.Rows[k]["klasa_3"].ToString());
                                        string eha = MySqlHelper.EscapeString(dta.Rows[k]["klasa_4"].ToString());
                                        string scna = MySqlHelper.EscapeString(dta.Rows[k]["klasa_5"].ToString());
                                        // The first values are status, registration time and
                                        // worker, then the term built by cv_tot, its duration, the
                                        // contractor type and number.
                                        sql += "('" + smet + "', '" + upd.ToString() + "', " + rec_l.ToString() + ", '" + termin.ToString() + "', " + czas.ToString() + ", '" + spos + "', " + kontrahent.ToString() + ", ";
                                        sql += ktr_sps.ToString() + ", " + z_sys.ToString() + ", " + z_gup.ToString() + ", " + z_tel.ToString() + ", '" + dotyczy + "', ";
                                        sql += "'" + osd + "', '" + srk + "', '" + sre + "', '" + kli + "', '" + frm + "', '" + sdt + "', '" + ser + "', '" + ann + "', '" + skom + "', '" + spcn + "', '" + szpr + "', '" + sda + "', ";
                                        sql += "'" + upd1.ToString() + "', " + rec_i.ToString() + ", '" + upd2.ToString() + "', " + prac_akt.ToString() + ", '" + upd4.ToString() + "', " + z_typ.ToString() + ", '" + upd3.ToString() + "', " + prac_del.ToString() + ", ";
                                        sql += "'" + systm + "', '" + sspl + "', " + zlecenie.ToString() + ", " + fak_id.ToString() + ", '" + kat_1 + "', '" + kat_2 + "', ";
                                        sql += "'" + sin + "', '" + sksn + "', '" + cap + "', '" + eha + "', '" + scna + "')";
                                        if (m_ < (m_max - 1)) if (k < (n - 1)) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                            Console.Write("\n");
                        }
                        dta.Dispose();
                    }
                }
                if (m_evb)
                {
                    // zegar czasu pracy
                    Console.Write("\n\nTransfer zapisów zegara czasu pracy");

                    int rok_min = pocz_historii.Year;
                    int rok_max = DateTime.Now.Year;

                    // connect to MySQL
                    try
                    {
                        mycon.Open();
                    }
                    catch
                    { }

                    if (mycon.State == ConnectionState.Open)
                    {
                        for (int rok_z = rok_min; rok_z <= rok_max; rok_z++)
                        {
                            Console.Write("\nRok: " + rok_z.ToString() + " ");

                            DateTime dnia1 = new DateTime(rok_z, 1, 1);
                            DateTime dnia2 = new DateTime(rok_z, 12, 31);

                            // Time-clock entries are chosen by day with an exclusive upper bound
                            // of 1 January of the next year.
                            sql = "SELECT * FROM LISTA_ZL WHERE dnia>={^" + dnia1.ToShortDateString() + "} AND dnia<{^" + dnia2.AddDays(1).ToShortDateString() + "}";
                            cmda = new OleDbCommand(sql, con);
                            da.SelectCommand = cmda;
                            dta = new DataTable();
                            try
                            {
                                da.Fill(dta);
                            }
                            catch
                            { }
                            n = dta.Rows.Count;
                            Console.Write("\nC:  " + n.ToString());
                            m_max = 100;
                            int m = 0;
                            while (m < n)
                            {
                                if (m % 1000 == 0) Console.Write(".");
                                sql = "INSERT INTO SRV_RTC (status, zlecenie, czynnosc, mechanik, data_start, data_stop, time_rej, prac_rej, time_upd, prac_upd) VALUES ";
                                for (int m_ = 0; m_ < m_max; m_++)
                                {
                                    int k = m + m_;
                                    if (k < n)
                                    {
                                        DataRow dr = dta.Rows[k];
                                        DateTime dnia = Convert.ToDateTime(dr["dnia"]);
                                        string czas = dr["start"].ToString();
                                        string czas1 = dr["stop"].ToString();
                                        // A missing stop time is replaced by the start time,
                                        // giving a zero-length entry.
                                        if (czas1.Length == 0)
                                        {
                                            czas1 = czas;
                                        }
                                        DateTime czasd = cv_tot(dnia, czas);
                                        DateTime czasd1 = cv_tot(dnia, czas1);
                                        // A stop earlier than the start is raised to the start, so
                                        // data_stop is never before data_start: start 10:00 with
                                        // stop 09:30 gives 10:00 for both.
                                        if (czasd1 < czasd) czasd1 = czasd;
                                        int poz = Convert.ToInt32(dr["zlecenie"]);
                                        // The mechanic number goes through cv_prac with code 'M'
                                        // and is used for three columns of the entry.
                                        int zlc = cv_prac("M", Convert.ToInt32(dr["mechanik"]));
                                        int czynnosc = Convert.ToInt32(dr["czynnosc"]);
                                        // Every entry gets status 'OLD'; time_rej repeats the
                                        // start and time_upd the stop, and the mechanic number
                                        // fills mechanik, prac_rej and prac_upd.
                                        sql += "('OLD', " + poz.ToString() + ", " + czynnosc.ToString() + ", " + zlc.ToString() + ", '" + czasd.ToString() + "', '" + czasd1.ToString() + "', '" + czasd.ToString() + "', " + zlc.ToString() + ", '" + czasd1.ToString() + "', " + zlc.ToString() + ")";
                                        if (m_ < (m_max - 1)) if (k < (n - 1)) sql += ", ";
                                    }
                                }
                                mycmd = new MySqlCommand(sql, mycon);
                                try
                                {
                                    mycmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                m = m + m_max;
                            }
                            Console.Write("\n");
                        }

                        dta.Dispose();
                    }
                }

                // close connections to DBF
                con.Close();
                // The FoxPro connection is closed and disposed only here, after every stage has
                // read from it.
                con.Dispose();

                // close connection to MySQL
                mycon.Close();
            }

            // Reached on every path that does not throw; failed statements along the way do not
            // change the result.
            return true;
        }
    }
}
