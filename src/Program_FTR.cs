/*
 * Copies accounting data from a Visual FoxPro database container (FTR.DBC, opened through the
 * VFPOLEDB provider) into MySQL tables, stage by stage. Payments come first, then invoice headers,
 * their per-rate VAT rows and their invoice lines. Linking UPDATEs then give those rows the
 * invoice's fak_id and delete the rows left unmatched. After that come costs with their own VAT
 * rows, and finally the lists of suppliers, customers, services, catalogs, classifications and
 * subscription contracts. One OLE DB connection stays open for the whole run, while MySQL
 * connections are opened and closed around each stage. Data goes out as concatenated INSERT text,
 * and most failed statements only print ERR and pass their SQL to trace.zap_linia before the run
 * continues. The order matters: FTR_FAKTURY must be filled before the invoice-side links, and
 * FTR_KOSZTY before the cost-side payment link.
 */
using System;

using System.Data.OleDb;
using System.Data;

using MySql.Data.MySqlClient;




namespace elronex
{
    partial class Program
    {

        // fakturowanie
        private static bool trans_FTR(string pth, string con_s)
        {   //pth - ścieżka do bazy danych
            // pth is the directory that holds the container, and the file name is appended with a
            // backslash. For example, pth "D:\dane" gives "D:\dane\FTR.DBC". A trailing backslash
            // in pth would give a doubled separator.
            string dbname = "";
            dbname = pth + "\\FTR.DBC";
            DataTable dt;
            // dt is shared across stages. It holds invoice headers for the header and VAT loops,
            // and later gets a new instance for costs, suppliers, customers and services. From the
            // catalog stage on, its rows are cleared and refilled instead of replaced.
            dt = new DataTable();
            // połączenie dla danych zródłowych
            OleDbConnection con;
            // The Data Source is the .DBC container itself, so every table in it (wplaty, faktury,
            // OBROTY, kntr_kst, dekrety, dostawcy, odbiorcy, uslugi, katalog, typy_kl, umowy) can
            // be queried by name over this one connection.
            con = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + dbname);
            string sql;
            OleDbCommand cmd;
            OleDbDataAdapter ad;
            // ad is replaced by a fresh adapter on each pass of the yearly payment loop. After
            // that loop, every later stage reuses whatever adapter ad then holds and only swaps
            // its SelectCommand.
            ad = new OleDbDataAdapter();
            // fb holds the row count of whichever source table the current stage works on. Every
            // stage overwrites it, and the VAT stage relies on it still holding the header count.
            int fb;

            // połączenie dla MySQL - danych docelowych
            MySqlConnection con_mysql = new MySqlConnection(con_s);
            // mcmd is rebuilt for each MySQL statement. The contract stage reads LastInsertedId
            // from it right after the contract INSERT, so no other command may run in between.
            MySqlCommand mcmd = null;

            // Nothing in this method catches an exception from Open. A missing or locked container
            // therefore ends the method with that exception instead of returning.
            con.Open();
            // When the state is not Open, every transfer is skipped and the method still reaches
            // return true.
            if (con.State == ConnectionState.Open) //uruchomimy algorytm
            {
                // transfer wpłat

                // okresy roczne
                int yr_start = pocz_historii.Year;
                // Payments are pulled one calendar year at a time, from the year of pocz_historii
                // through the current year inclusive. If pocz_historii falls in year Y and the
                // current year is Y+2, three passes run. Splitting by year keeps each DataTable to
                // one year of rows.
                int yr_stop = DateTime.Now.Year;
                for (int i = yr_start; i <= yr_stop; i++)
                {
                    Console.WriteLine("\nWpłaty - rok: " + i.ToString() + " ");
                    // The bounds cover the whole year, so payments earlier in the start year than
                    // pocz_historii itself are also included. Later stages instead filter with
                    // data > pocz_historii.
                    DateTime dt_start = new DateTime(i,1, 1);
                    DateTime dt_stop = new DateTime(i,12,31);
                    DataTable dt_wplaty = new DataTable();

                    // {^...} is FoxPro strict-date syntax, and its text comes from
                    // ToShortDateString. The literal is therefore valid only when the current
                    // culture's short date pattern is year-month-day, as strict dates require.
                    // Both bounds are inclusive.
                    sql = "SELECT * FROM wplaty WHERE data>={^" + dt_start.ToShortDateString() + "} AND data<={^" + dt_stop.ToShortDateString() + "} ";
                    ad = new OleDbDataAdapter(sql, con);
                    try
                    {
                        // A failed fill is reported and the SQL is traced. The table then stays
                        // empty or partly filled, and the batching below simply writes whatever
                        // rows arrived.
                        ad.Fill(dt_wplaty);
                    }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                    ad.Dispose();
                    // fb is the row count for this year. Zero means the while loop below never
                    // runs, so no INSERT is sent for the year.
                    fb = dt_wplaty.Rows.Count;
                    Console.Write("W: "+fb.ToString() + " ");

                    // The same MySqlConnection object is opened here and closed at the end of
                    // every year, so it is reopened once per yearly pass.
                    con_mysql.Open();
                    if (con_mysql.State == ConnectionState.Open)
                    {
                        // nprc is the number of source rows packed into one multi-row INSERT.
                        // Changing it changes both the batch size and, through fk % 1000 below,
                        // how often a progress dot appears.
                        int nprc = 100;
                        int fk;
                        fk = 0;
                        // fk is the index of the first row of the current batch. For example, fb =
                        // 250 gives batches for rows 0–99, 100–199 and 200–249, which makes three
                        // INSERT statements.
                        while (fk < fb)
                        {
                            // fk grows in steps of 100, so a dot is printed once every ten
                            // batches, at fk = 0, 1000, 2000 and so on.
                            if (fk % 1000 == 0) { Console.Write("."); }
                            // The VALUES tuples appended below must supply these 19 columns in
                            // exactly this order. Adding a column means changing the tuple text as
                            // well.
                            sql = "INSERT INTO FTR_WPLATY (fak_id, magazyn, num_ewid, faktura, time_dok, kontrahent, typ_kontr, kwota, waluta, kurs, tabela, tab_data, kwota_pln, kierunek, ";
                            sql += "src_id, data, time_rej, prac_rej, opis) VALUES ";

                            for (int j = 0; j < nprc; j++)
                            {
                                int xk = fk + j;
                                // xk >= fb only happens in the last batch, when fewer than nprc
                                // rows remain. Those slots add nothing to the statement.
                                if (xk < fb)
                                {
                                    DataRow dR = dt_wplaty.Rows[xk];

                                    int magazyn = 0;
                                    int num_ewid = 0;
                                    int faktura = 0;
                                    DateTime data_dok = DateTime.MinValue;
                                    string godzina_dok = "";
                                    DateTime time_dok = DateTime.MinValue;
                                    int kontrahent = 0;
                                    string typ_kontr = "";
                                    Decimal kwota = 0;
                                    string kierunek = "";
                                    string opis = "";
                                    DateTime data_rej = DateTime.MinValue;
                                    string godzina_rej = "";
                                    DateTime time_rej = DateTime.MinValue;

                                    // Convert.ToInt32 and Convert.ToDateTime throw on DBNull or
                                    // unconvertible values. None of these calls is inside a try,
                                    // so one bad row ends the whole method with that exception.
                                    magazyn = Convert.ToInt32(dR["magazyn"]);
                                    num_ewid = Convert.ToInt32(dR["num_ewid"]);
                                    faktura = Convert.ToInt32(dR["faktura"]);
                                    data_dok = Convert.ToDateTime(dR["data_dok"]);
                                    godzina_dok = dR["godz_dok"].ToString();

                                    // The document date is turned back into short-date text and
                                    // joined with the godz_dok time text, then parsed again under
                                    // the current culture. For example, a date plus "14:30:00"
                                    // gives that day at 14:30. An empty godz_dok leaves a trailing
                                    // space and parses to midnight.
                                    time_dok = Convert.ToDateTime(data_dok.ToShortDateString() + " " + godzina_dok);
                                    kontrahent = Convert.ToInt32(dR["kontrahent"]);
                                    // EscapeString escapes quote and backslash characters so that
                                    // the value can sit inside the single-quoted literal built
                                    // below.
                                    typ_kontr = MySqlHelper.EscapeString(dR["typ_kontr"].ToString());
                                    kwota = Convert.ToDecimal(dR["kwota"]);
                                    kierunek = MySqlHelper.EscapeString(dR["kierunek"].ToString());
                                    // Unlike the escaped fields, opis is altered rather than
                                    // escaped. Apostrophes become backticks and backslashes become
                                    // slashes, so the stored text differs from the source wherever
                                    // those characters occurred.
                                    opis = dR["opis"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");   //25 apr 2023 opis w/o attack

                                    data_rej = Convert.ToDateTime(dR["data_rej"]);
                                    godzina_rej = dR["godzina"].ToString();

                                    // This builds time_rej the same way as time_dok, from the
                                    // data_rej date and the godzina text. It is also the value the
                                    // later payment-linking UPDATEs compare against invoice and
                                    // cost timestamps.
                                    time_rej = Convert.ToDateTime(data_rej.ToShortDateString() + " " + godzina_rej);

                                    // fak_id is written as 0 here. The UPDATE joins after the
                                    // invoice and cost stages replace it with the matching
                                    // document's id. Currency is fixed to PLN at rate 1 with an
                                    // empty table name. The decimal is printed in the current
                                    // culture and its comma swapped for a dot, so 1234,50 becomes
                                    // 1234.50 for MySQL.
                                    sql += "(0, " + magazyn.ToString() + ", " + num_ewid.ToString() + ", " + faktura.ToString() + ", '" + time_dok.ToString()+ "', "
                                       + kontrahent.ToString() + ", '" + typ_kontr + "', " + kwota.ToString().Replace(",", ".")
                                           + ", 'PLN', 1, '', '" + data_rej.ToShortDateString() + "', ";
                                    // kwota is written a second time as kwota_pln. src_id and
                                    // prac_rej are fixed at 0, and the data column gets the
                                    // registration date, not the document date.
                                    sql += kwota.ToString().Replace(",", ".") + ", '" + kierunek + "', 0, '"
                                        +data_rej.ToShortDateString() + "', '" + time_rej.ToString() + "', 0, '" + opis + "')";
                                    // A separator is added only between tuples. It is left out
                                    // after the last slot of a batch and after the very last
                                    // source row, so every statement ends with ")". With fb = 250,
                                    // row 249 sits at j = 49 and ends the third statement.
                                    if ((j < nprc - 1) && (xk < fb - 1))
                                    {
                                        sql += ", ";
                                    }

                                }

                            }
                            // zapis
                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                // A rejected statement drops its whole batch of up to nprc rows.
                                // It is reported and traced, and the loop goes on with the next
                                // batch without retrying.
                                mcmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                            fk = fk + nprc;
                        }

                        // The year's table is released before the next year builds its own.
                        dt_wplaty.Dispose();
                    }
                    con_mysql.Close();

                }

                // This is the invoice stage: headers, then per-rate VAT rows, then invoice lines.
                // All three run on the single MySQL connection opened here, and it stays open
                // through the linking UPDATEs that follow.
                Console.Write("\nTransfer faktur");
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {

                    // transfer faktur - nagłówki
                    sql = @"SELECT * FROM faktury WHERE data>{^" + pocz_historii.ToShortDateString() + "}";
                    cmd = new OleDbCommand(sql, con);
                    ad.SelectCommand = cmd;
                    try
                    {
                        // A failed read is swallowed without a message. fb then becomes 0, and
                        // both the header and VAT loops below run zero times.
                        ad.Fill(dt);
                    }
                    catch { }

                    fb = dt.Rows.Count;
                    Console.Write("\nF:  " + fb.ToString());

                    // Headers are also written 100 per statement, with the same batching and
                    // separator rules as the payment loop.
                    int nprcf = 100;
                    DataTable dt_vat;
                    int fk = 0;
                    while (fk < fb)
                    {
                        if (fk % 1000 == 0) {
                            Console.Write("."); 
                        }

                        // fak_id is not in this column list, so the INSERT leaves its value to the
                        // MySQL table. The linking UPDATEs below read it back as the id that VAT
                        // rows, invoice lines and payments are tied to.
                        sql = "INSERT INTO FTR_FAKTURY (wartosc, vat, waluta, kurs, tabela, tab_data, wartosc_pln, vat_pln, data, data_v, nabywca, odbiorca, platnik, ";
                        sql += "termin, forma, zaplacono, dnia, oddzial, rodzaj, faktura, rok, opis, opis_dod, num_ewid, time_rej, user_rej, ";
                        sql += "format, lang, suma_punkt, punkty_in, punkty_out, uwagi, pozycja, zlecenie, kat_1, kat_2, katalog) VALUES ";

                        for (int j = 0; j < nprcf; j++)
                        {
                            int fk_j;
                            fk_j = fk + j;
                            if (fk_j < fb)
                            {
                                DataRow r = dt.Rows[fk_j];

                                //wymagane zmienne
                                DateTime time_rej;
                                int num_ewid;
                                DateTime data;
                                DateTime data_s;
                                int faktura;
                                int rok;
                                string opis;
                                string opis_dod;
                                string rodzaj;
                                string _stat_ue;
                                decimal wartosc;

                                // These hold the per-rate net and VAT amounts of one header. Only
                                // the VAT amounts feed the header INSERT, as their sum.
                                decimal tmp_netto_23 = 0;
                                decimal tmp_netto_22 = 0;
                                decimal tmp_netto_08 = 0;
                                decimal tmp_netto_07 = 0;
                                decimal tmp_netto_06 = 0;
                                decimal tmp_netto_05 = 0;
                                decimal tmp_netto_03 = 0;
                                decimal tmp_netto_00 = 0;
                                decimal tmp_netto_zw = 0;
                                decimal tmp_netto_np = 0;

                                decimal tmp_vat_23 = 0m;
                                decimal tmp_vat_22 = 0m;
                                decimal tmp_vat_08 = 0m;
                                decimal tmp_vat_07 = 0m;
                                decimal tmp_vat_06 = 0m;
                                decimal tmp_vat_05 = 0m;
                                decimal tmp_vat_03 = 0m;

                                decimal tmp_vat = 0m;

                                int odbiorca;
                                int platnik;
                                string forma;

                                DateTime termin;
                                int katalog;
                                Decimal wart_t;
                                string waluta;
                                Decimal kurs_euro;
                                string uwaga;

                                string kor_dok;
                                string kor_pod;
                                Decimal zal_kwt;
                                Decimal zal_kwd;
                                Decimal zal_vat;

                                int zal_vpr;
                                string kontr_kat;

                                int oddzial_nr = 0;

                                Decimal zaplacono = 0;
                                DateTime dnia;
                                string sprzedawca;

                                int suma_punkt;
                                int punkty_in;
                                int punkty_out;
                                string uwagi;
                                string format;
                                string lang;

                                // do algorytmu
                                string kat_2;

                                int pozycja;
                                int zlecenie;


                                //dane w pliku FTR_Faktury

                                time_rej = Convert.ToDateTime(dt.Rows[fk_j]["time_rej"]);
                                num_ewid = Convert.ToInt32(dt.Rows[fk_j]["num_ewid"]);
                                
                                // data falls back to DateTime.MinValue when the column is null or
                                // unconvertible. Such a header is written with that minimal date,
                                // and its VAT rows get the same fallback, so they still share the
                                // data key.
                                data = DateTime.MinValue;
                                try
                                {
                                    data = Convert.ToDateTime(dt.Rows[fk_j]["data"]);
                                }
                                catch
                                { }
                                // If data_s cannot be read, the invoice date stands in for it.
                                // data_s ends up in data_v.
                                data_s = DateTime.MinValue;
                                try
                                {
                                    data_s = Convert.ToDateTime(dt.Rows[fk_j]["data_s"]);
                                }
                                catch
                                {
                                    data_s = data;
                                }

                                faktura = Convert.ToInt32(dt.Rows[fk_j]["faktura"]);
                                // Convert.ToInt16 limits rok to the short range, and a larger
                                // value throws OverflowException before the result is widened to
                                // int. katalog, zal_vpr and oddzial below go through the same
                                // narrowing.
                                rok = Convert.ToInt16(dt.Rows[fk_j]["rok"]);
                                opis = MySqlHelper.EscapeString(dt.Rows[fk_j]["opis"].ToString());
                                opis_dod = MySqlHelper.EscapeString(dt.Rows[fk_j]["opis_dod"].ToString());
                                rodzaj = MySqlHelper.EscapeString(dt.Rows[fk_j]["rodzaj"].ToString());
                                _stat_ue = dt.Rows[fk_j]["stat_ue"].ToString();

                                wartosc = Convert.ToDecimal(dt.Rows[fk_j]["wartosc"]);
                                tmp_netto_23 = Convert.ToDecimal(dt.Rows[fk_j]["netto_23"]);
                                tmp_netto_22 = Convert.ToDecimal(dt.Rows[fk_j]["netto_22"]);
                                tmp_netto_08 = Convert.ToDecimal(dt.Rows[fk_j]["netto_8"]);
                                tmp_netto_07 = Convert.ToDecimal(dt.Rows[fk_j]["netto_7"]);
                                tmp_netto_06 = Convert.ToDecimal(dt.Rows[fk_j]["netto_6"]);
                                tmp_netto_05 = Convert.ToDecimal(dt.Rows[fk_j]["netto_5"]);
                                tmp_netto_03 = Convert.ToDecimal(dt.Rows[fk_j]["netto_3"]);
                                tmp_netto_00 = Convert.ToDecimal(dt.Rows[fk_j]["netto_0"]);
                                tmp_netto_zw = Convert.ToDecimal(dt.Rows[fk_j]["netto_zw"]);
                                tmp_netto_np = Convert.ToDecimal(dt.Rows[fk_j]["netto_np"]);

                                tmp_vat_23 = Convert.ToDecimal(dt.Rows[fk_j]["vat_23"]);
                                tmp_vat_22 = Convert.ToDecimal(dt.Rows[fk_j]["vat_22"]);
                                tmp_vat_08 = Convert.ToDecimal(dt.Rows[fk_j]["vat_8"]);
                                tmp_vat_07 = Convert.ToDecimal(dt.Rows[fk_j]["vat_7"]);
                                tmp_vat_06 = Convert.ToDecimal(dt.Rows[fk_j]["vat_6"]);
                                tmp_vat_05 = Convert.ToDecimal(dt.Rows[fk_j]["vat_5"]);
                                tmp_vat_03 = Convert.ToDecimal(dt.Rows[fk_j]["vat_3"]);
                                // Only the seven taxed rates carry VAT, so 0%, exempt and
                                // not-taxable net amounts add nothing here. For example, vat_23 =
                                // 23.00 and vat_8 = 8.00 give tmp_vat = 31.00.
                                tmp_vat = tmp_vat_23 + tmp_vat_22 + tmp_vat_08 + tmp_vat_07 + tmp_vat_06 + tmp_vat_05 + tmp_vat_03;

                                odbiorca = Convert.ToInt32(dt.Rows[fk_j]["odbiorca"]);
                                platnik = Convert.ToInt32(dt.Rows[fk_j]["platnik"]);
                                // The appended space guarantees at least one character for the
                                // Substring(0, 1) in the INSERT. An empty platnosc therefore
                                // becomes a single space rather than throwing.
                                forma = dt.Rows[fk_j]["platnosc"].ToString() + " ";

                                termin = Convert.ToDateTime(dt.Rows[fk_j]["termin"]);
                                katalog = Convert.ToInt16(dt.Rows[fk_j]["katalog"]);
                                wart_t = Convert.ToDecimal(dt.Rows[fk_j]["wart_t"]);
                                waluta = dt.Rows[fk_j]["waluta"].ToString();
                                kurs_euro = Convert.ToDecimal(dt.Rows[fk_j]["kurs_euro"]);
                                uwaga = dt.Rows[fk_j]["uwaga"].ToString();
                                kor_dok = dt.Rows[fk_j]["kor_dok"].ToString();
                                kor_pod = dt.Rows[fk_j]["kor_pod"].ToString();
                                zal_kwt = Convert.ToDecimal(dt.Rows[fk_j]["zal_kwt"]);
                                zal_kwd = Convert.ToDecimal(dt.Rows[fk_j]["zal_kwd"]);
                                zal_vat = Convert.ToDecimal(dt.Rows[fk_j]["zal_vat"]);
                                zal_vpr = Convert.ToInt16(dt.Rows[fk_j]["zal_vpr"]);
                                kontr_kat = MySqlHelper.EscapeString(dt.Rows[fk_j]["kontr_kat"].ToString());

                                //dane w pliku FTR_Faktury

                                oddzial_nr = Convert.ToInt16(dt.Rows[fk_j]["oddzial"]);

                                // The amount paid is the sum of two source columns. zaplacono 100
                                // with doplata 20 is written as 120.
                                zaplacono = Convert.ToDecimal(dt.Rows[fk_j]["zaplacono"]) + Convert.ToDecimal(dt.Rows[fk_j]["doplata"]);
                                dnia = Convert.ToDateTime(dt.Rows[fk_j]["dnia"]);
                                sprzedawca = MySqlHelper.EscapeString(dt.Rows[fk_j]["sprzedawca"].ToString());

                                suma_punkt = Convert.ToInt32(dt.Rows[fk_j]["suma_punkt"]);
                                punkty_in = Convert.ToInt32(dt.Rows[fk_j]["punkty_in"]);
                                punkty_out = Convert.ToInt32(dt.Rows[fk_j]["punkty_out"]);
                                format = MySqlHelper.EscapeString(dt.Rows[fk_j]["format"].ToString());
                                // Every header is tagged with language PL. kat_2 below is always
                                // empty.
                                lang = "PL";
                                uwagi = MySqlHelper.EscapeString(dt.Rows[fk_j]["uwaga"].ToString());

                                kat_2 = "";

                                pozycja = Convert.ToInt32(dt.Rows[fk_j]["pozycja"]);
                                zlecenie = Convert.ToInt32(dt.Rows[fk_j]["zlecenie"]);

                                // The tuple follows the 37-column list above. wartosc and tmp_vat
                                // are each written twice, as document-currency and PLN values,
                                // with currency PLN at rate 1. platnik fills both nabywca and
                                // platnik, and only the first character of forma is kept. rodzaj
                                // gets an F prefix, sprzedawca goes into user_rej and kontr_kat
                                // into kat_1.
                                sql += "(" + wartosc.ToString().Replace(",", ".") + ", " + tmp_vat.ToString().Replace(",", ".")
                                    + ", 'PLN', 1, '', '" + data.ToShortDateString() + "', " + wartosc.ToString().Replace(",",".")
                                    + ", " + tmp_vat.ToString().Replace(",", ".")

                                    + ", '" + data.ToShortDateString() + "', '" + data_s.ToShortDateString() + "', "
                                    + platnik.ToString() + ", " + odbiorca.ToString() + ", " + platnik.ToString() + ", "
                                    + "'" + termin.ToShortDateString() + "', '" + MySqlHelper.EscapeString(forma.Substring(0, 1)) + "', " + zaplacono.ToString().Replace(",", ".")

                                    + ", '" + dnia.ToShortDateString() + "', " + oddzial_nr.ToString() + ", 'F" + rodzaj + "', " + faktura.ToString()
                                    + ", " + rok.ToString() + ", '" + opis + "', '" + opis_dod
                                    + "', " + num_ewid.ToString() + ", '" + time_rej.ToString() + "', '" + sprzedawca + "', " 
                                    + "'" + format + "', '" + lang + "', " + suma_punkt.ToString() + ", " + punkty_in.ToString() + ", "
                                    + punkty_out.ToString() + ", '" + uwagi + "', "
                                + pozycja.ToString() + ", " + zlecenie.ToString()
                                + ", '" + kontr_kat + "', '" + kat_2 + "', " + katalog.ToString() + ")";

                                // Same separator rule as for payments: a comma only between
                                // tuples, so the statement always ends with ")".
                                if ((j < nprcf - 1) && (fk_j < fb - 1))
                                {
                                    sql += ", ";
                                }
                            }

                        }
                        // zapis
                        mcmd = new MySqlCommand(sql, con_mysql);
                        try
                        {
                            mcmd.ExecuteNonQuery();
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);

                        }
                        fk = fk + nprcf;
                    }

                    //  3 cze 16
                    // transfer faktur - dane VAT - potrzebne do weryfikacji danych przenoszonych z ERP
                    Console.Write("\nV:  " + fb.ToString());

                    // The VAT pass walks the same header rows in dt again, with fb still holding
                    // the header count. It has to run before dt is disposed below.
                    nprcf = 100;
                    fk = 0;
                    while (fk < fb)
                    {
                        if (fk % 1000 == 0) { Console.Write("."); }
                        // Each header can produce zero to ten tuples here, one per rate with a
                        // non-zero net amount. Every tuple ends with "), ", which is why the text
                        // is trimmed after the batch.
                        sql = "INSERT INTO FTR_VAT (v_rok, v_miesiac, rodzaj, fak_id, stawka, netto, vat, waluta, netto_pln, vat_pln, num_ewid, data, time_rej) VALUES ";

                        for (int j = 0; j < nprcf; j++)
                        {
                            int fk_j;
                            fk_j = fk + j;
                            if (fk_j < fb)
                            {
                                // dane do tabel:
                                int num_ewid;
                                DateTime time_rej;
                                DateTime data;
                                
                                string rodzaj;

                                int v_rok, v_miesiac;
                                decimal netto_23, netto_22, netto_8, netto_7, netto_6, netto_5, netto_3, netto_0, netto_zw, netto_np;
                                decimal vat_23, vat_22, vat_8, vat_7, vat_6, vat_5, vat_3;

                                //dane w pliku FTR_Faktury

                                time_rej = DateTime.MinValue;
                                try
                                {
                                    // Unlike the header loop, an unreadable time_rej or data falls
                                    // back to DateTime.MinValue here instead of throwing. Such
                                    // rows keep the fallback key, which the linking UPDATE then
                                    // has to match.
                                    time_rej = Convert.ToDateTime(dt.Rows[fk_j]["time_rej"]);
                                }
                                catch
                                { }
                                data = DateTime.MinValue;
                                try
                                {
                                    data = Convert.ToDateTime(dt.Rows[fk_j]["data"]);
                                }
                                catch
                                { }
                                num_ewid = Convert.ToInt32(dt.Rows[fk_j]["num_ewid"]);
                                // S marks VAT rows that come from invoices. The cost stage writes
                                // Z, and both kinds share the FTR_VAT table.
                                rodzaj = "S";

                                // The VAT period comes from the invoice date. A MinValue fallback
                                // gives year 1, month 1, written as 0001 and 01 by the format
                                // strings.
                                v_rok = data.Year;
                                v_miesiac = data.Month;

                                netto_23 = Convert.ToDecimal(dt.Rows[fk_j]["netto_23"]);
                                netto_22 = Convert.ToDecimal(dt.Rows[fk_j]["netto_22"]);
                                netto_8 = Convert.ToDecimal(dt.Rows[fk_j]["netto_8"]);
                                netto_7 = Convert.ToDecimal(dt.Rows[fk_j]["netto_7"]);
                                netto_6 = Convert.ToDecimal(dt.Rows[fk_j]["netto_6"]);
                                netto_5 = Convert.ToDecimal(dt.Rows[fk_j]["netto_5"]);
                                netto_3 = Convert.ToDecimal(dt.Rows[fk_j]["netto_3"]);
                                netto_0 = Convert.ToDecimal(dt.Rows[fk_j]["netto_0"]);
                                netto_zw = Convert.ToDecimal(dt.Rows[fk_j]["netto_zw"]);
                                netto_np = Convert.ToDecimal(dt.Rows[fk_j]["netto_np"]);

                                vat_23 = Convert.ToDecimal(dt.Rows[fk_j]["vat_23"]);
                                vat_22 = Convert.ToDecimal(dt.Rows[fk_j]["vat_22"]);
                                vat_8 = Convert.ToDecimal(dt.Rows[fk_j]["vat_8"]);
                                vat_7 = Convert.ToDecimal(dt.Rows[fk_j]["vat_7"]);
                                vat_6 = Convert.ToDecimal(dt.Rows[fk_j]["vat_6"]);
                                vat_5 = Convert.ToDecimal(dt.Rows[fk_j]["vat_5"]);
                                vat_3 = Convert.ToDecimal(dt.Rows[fk_j]["vat_3"]);


                                // Rates are encoded as numbers, 23, 22, 8, 7, 6, 5, 3 and 0, with
                                // exempt written as -1 and not-taxable as -2. fak_id starts at 0
                                // and the net and VAT values are repeated as PLN values. For
                                // example, netto_23 = 100, vat_23 = 23 and netto_zw = 50 give two
                                // tuples, (…23, 100, 23…) and (…-1, 50, 0…). A rate with zero net
                                // is skipped even if its VAT is non-zero.
                                if (netto_23 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 23, " + netto_23.ToString().Replace(",", ".") + ", " + vat_23.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_23.ToString().Replace(",", ".") + ", " + vat_23.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_22 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 22, " + netto_22.ToString().Replace(",", ".") + ", " + vat_22.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_22.ToString().Replace(",", ".") + ", " + vat_22.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_8 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 8, " + netto_8.ToString().Replace(",", ".") + ", " + vat_8.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_8.ToString().Replace(",", ".") + ", " + vat_8.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_7 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 7, " + netto_7.ToString().Replace(",", ".") + ", " + vat_7.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_7.ToString().Replace(",", ".") + ", " + vat_7.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_6 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 6, " + netto_6.ToString().Replace(",", ".") + ", " + vat_6.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_6.ToString().Replace(",", ".") + ", " + vat_6.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_5 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 5, " + netto_5.ToString().Replace(",", ".") + ", " + vat_5.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_5.ToString().Replace(",", ".") + ", " + vat_5.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_3 != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 3, " + netto_3.ToString().Replace(",", ".") + ", " + vat_3.ToString().Replace(",", ".")
                                        + ", 'PLN', ";
                                    sql += netto_3.ToString().Replace(",", ".") + ", " + vat_3.ToString().Replace(",", ".") + ", ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_0 != 0)
                                {

                                    // The 0%, exempt and not-taxable rates carry no VAT column in
                                    // the source, so a literal 0 is written for both vat and
                                    // vat_pln.
                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, 0, " + netto_0.ToString().Replace(",", ".") + ", 0"
                                        + ", 'PLN', ";
                                    sql += netto_0.ToString().Replace(",", ".") + ", 0, ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_zw != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, -1, " + netto_zw.ToString().Replace(",", ".") + ", 0"
                                        + ", 'PLN', ";
                                    sql += netto_zw.ToString().Replace(",", ".") + ", 0, ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                                if (netto_np != 0)
                                {

                                    sql += "(" + v_rok.ToString("0000") + ", " + v_miesiac.ToString("00") + ", '" + rodzaj + "', 0, -2, " + netto_np.ToString().Replace(",", ".") + ", 0"
                                        + ", 'PLN', ";
                                    sql += netto_np.ToString().Replace(",", ".") + ", 0, ";
                                    sql += num_ewid.ToString() + ", '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";

                                }
                            }
                        }
                        // zapis
                        
                        sql = sql.Trim();
                        // Trim removes the trailing space, and this removes the last comma. If no
                        // header in the batch had any non-zero rate, the text ends in "VALUES" and
                        // passes neither check, so nothing is executed for that batch.
                        if (sql.Substring(sql.Length - 1, 1) == ",")
                        {
                            sql = sql.Substring(0, sql.Length-1);
                        }
                        if (sql.Substring(sql.Length - 1, 1) == ")")
                        {
                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }
                        fk = fk + nprcf;
                    }

                    //  3 cze 16
                    // transfer faktur - obroty w faktura -
                    dt.Dispose();
                    // The headers are no longer needed once their VAT rows are written. dt_vat,
                    // despite its name, receives the invoice lines from OBROTY.
                    dt_vat = new DataTable();
                    // This uses the same strictly-after filter as the headers, so the invoice
                    // lines cover the same date range as the invoices they belong to.
                    sql = @"SELECT * FROM OBROTY WHERE data>{^" + pocz_historii.ToShortDateString() + "}";
                    cmd = new OleDbCommand(sql, con);
                    ad.SelectCommand = cmd;
                    try
                    {
                        // A failed read is swallowed and gives zero lines, so the loop below does
                        // not run.
                        ad.Fill(dt_vat);
                    }
                    catch { }

                    fb = dt_vat.Rows.Count;
                    Console.Write("\nO:  " + fb.ToString());

                    // Lines go out 1000 per statement. Because fk now grows by 1000, the fk % 1000
                    // test prints a dot for every batch.
                    nprcf = 1000;
                    fk = 0;
                    while (fk < fb)
                    {
                        if (fk % 1000 == 0) { Console.Write("."); }
                        // The tuple below must supply these 23 columns in order. fak_id is again a
                        // placeholder 0 until the linking UPDATE.
                        sql = "INSERT INTO FTR_OBROTY (fak_id, time_rej, num_ewid, data, kod, klasa, katalog, stat_usl, rodzaj, ";
                        sql += "opis, opis_bis, ilosc, jedn_miary, cenas, waluta_s, cenar, waluta_r, kurs, cena_pln, vat, kat_1, kat_2, komentarz) VALUES ";

                        for (int j = 0; j < nprcf; j++)
                        {
                            int fk_j;
                            fk_j = fk + j;

                            if (fk_j < fb)
                            {
                                string opis;
                                string opis_1, opis_2, opis_3, opis_4;
                                string opis_1b, opis_2b, opis_3b, opis_4b;
                                //declarations 
                                DateTime time_rej;
                                int num_ewid;
                                DateTime data;
                                string kod;
                                string klasa;
                                int katalog;
                                string stat_usl;
                                string rodzaj;

                                decimal ilosc;
                                string jedn_miary;
                                decimal cenas;
                                string waluta_s;
                                decimal cenar;
                                decimal cenat;
                                decimal cenaw;
                                decimal vat;
                                string kat_1, kat_2, komentarz;

                                // time_rej and num_ewid must convert or the method throws. Only
                                // the date has a MinValue fallback in this loop.
                                time_rej = Convert.ToDateTime(dt_vat.Rows[fk_j]["time_rej"]);
                                num_ewid = Convert.ToInt32(dt_vat.Rows[fk_j]["num_ewid"]);

                                data = DateTime.MinValue;
                                try
                                {
                                    data = Convert.ToDateTime(dt_vat.Rows[fk_j]["data"]);
                                }
                                catch
                                { }                                              

                                kod = dt_vat.Rows[fk_j]["kod"].ToString();
                                klasa = dt_vat.Rows[fk_j]["klasa"].ToString();
                                katalog = Convert.ToInt32(dt_vat.Rows[fk_j]["katalog"]);
                                stat_usl = dt_vat.Rows[fk_j]["stat_usl"].ToString();
                                // The code keeps the second character of the trimmed rodzaj and
                                // later stores it behind an F prefix, so "AB" is written as "FB".
                                // A value shorter than two characters makes Substring throw and
                                // ends the method.
                                rodzaj = dt_vat.Rows[fk_j]["rodzaj"].ToString().Trim().Substring(1,1);

                                // Apostrophes become backticks before the text is joined. The
                                // joined text is escaped once more at insert time.
                                opis_1 = dt_vat.Rows[fk_j]["opis_1"].ToString().Trim().Replace("'", "`");
                                opis_2 = dt_vat.Rows[fk_j]["opis_2"].ToString().Trim().Replace("'", "`");
                                opis_3 = dt_vat.Rows[fk_j]["opis_3"].ToString().Trim().Replace("'", "`");
                                opis_4 = dt_vat.Rows[fk_j]["opis_4"].ToString().Trim().Replace("'", "`");
                                opis_1b = dt_vat.Rows[fk_j]["opis_1b"].ToString().Trim().Replace("'", "`");
                                opis_2b = dt_vat.Rows[fk_j]["opis_2b"].ToString().Trim().Replace("'", "`");
                                opis_3b = dt_vat.Rows[fk_j]["opis_3b"].ToString().Trim().Replace("'", "`");
                                opis_4b = dt_vat.Rows[fk_j]["opis_4b"].ToString().Trim().Replace("'", "`");

                                // The four description parts are joined with newlines. The first
                                // part is always followed by a newline, and each later non-empty
                                // part is added with its own. For example, "A", "", "C", "" gives
                                // A, newline, C, newline. komentarz is built the same way from the
                                // b-parts.
                                opis = opis_1.Trim() + (Environment.NewLine) + (opis_2.Length == 0 ? "" : opis_2 + Environment.NewLine)
                                        + (opis_3.Length == 0 ? "" : opis_3 + Environment.NewLine) + (opis_4.Length == 0 ? "" : opis_4);

                                komentarz = opis_1b.Trim() + (Environment.NewLine) + (opis_2b.Length == 0 ? "" : opis_2b + Environment.NewLine)
                                        + (opis_3b.Length == 0 ? "" : opis_3b + Environment.NewLine) + (opis_4b.Length == 0 ? "" : opis_4b);

                                ilosc = Convert.ToDecimal(dt_vat.Rows[fk_j]["ilosc"]);
                                jedn_miary = dt_vat.Rows[fk_j]["jedn_miary"].ToString();
                                cenas = Convert.ToDecimal(dt_vat.Rows[fk_j]["cenas"]);
                                cenar = Convert.ToDecimal(dt_vat.Rows[fk_j]["cenar"]);
                                cenat = Convert.ToDecimal(dt_vat.Rows[fk_j]["cenat"]);
                                cenaw = Convert.ToDecimal(dt_vat.Rows[fk_j]["cenaw"]);
                                waluta_s = dt_vat.Rows[fk_j]["waluta"].ToString();
                                // The source VAT rate is converted to a 16-bit integer, then
                                // widened to decimal for the vat column. A fractional rate is
                                // therefore rounded.
                                vat = Convert.ToInt16(dt_vat.Rows[fk_j]["vat"]);
                                kat_1 = dt_vat.Rows[fk_j]["kontr_kat"].ToString();
                                // kat_1 is cut to at most seven characters, so a longer kontr_kat
                                // loses its tail.
                                if(kat_1.Length >7){
                                    kat_1=kat_1.Substring(0,7);
                                }
                                kat_2 = "";

                                // kod, klasa, stat_usl and rodzaj are changed from apostrophe to
                                // backtick and then also escaped. katalog is joined as a plain
                                // number without quotes.
                                sql += "(0, '" + time_rej.ToString() + "', " + num_ewid.ToString() + ", '" 
                                    + data.ToShortDateString() + "', '" + MySqlHelper.EscapeString(kod.Trim().Replace("'", "`")) + "', '" 
                                    + MySqlHelper.EscapeString(klasa.Trim().Replace("'", "`")) + "', " + katalog + ", '" 
                                    + MySqlHelper.EscapeString(stat_usl.Trim().Replace("'", "`")) + "', 'F" + MySqlHelper.EscapeString(rodzaj.Trim().Replace("'", "`")) + "', ";
                                sql += "'" + MySqlHelper.EscapeString(opis) + "', '" + MySqlHelper.EscapeString(komentarz) + "', ";
                                // cenar fills cenas, cenar and cena_pln alike, with both
                                // currencies set to PLN and kurs to 1. vat is written as the
                                // rounded rate, and komentarz is always an empty string.
                                sql += ilosc.ToString().Replace(",", ".") + ", '"
                                    + MySqlHelper.EscapeString(jedn_miary.Trim().Replace("'", "`")) + "', " 
                                    + cenar.ToString().Replace(",", ".") + ", 'PLN', "
                                    + cenar.ToString().Replace(",", ".") + ", 'PLN', 1, " 
                                    + cenar.ToString().Replace(",", ".") + ", " 
                                    + vat.ToString().Replace(",", ".") + ", '" 
                                    + MySqlHelper.EscapeString(kat_1.Trim().Replace("'", "`")) + "', '"
                                    + kat_2.Trim().Replace("'", "`") + "', '')";

                                if ((j < nprcf - 1) && (fk_j < fb - 1))
                                {
                                    sql += ", ";
                                }
                            }
                        }                        

                        // zapis
                        mcmd = new MySqlCommand(sql, con_mysql);
                        try
                        {
                            mcmd.ExecuteNonQuery();
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                        fk = fk + nprcf;
                    }

                }

                // app 2015-02-10
                Console.Write("\nWeryfikacja danych...");
                int n_afr;
                n_afr = 0;

                // sprawdzamy wiersze VAT, wywalamy wszystkie, które nie mają pozycji w rejestrze.
                Console.Write("V...");
                // Every FTR_VAT row is matched to a header by num_ewid, time_rej and date, and
                // takes that header's fak_id. This covers rows of any rodzaj already in the table.
                // When no header matches, mr.fak_id is NULL, the comparison fails and IF gives 0.
                // The DELETE that follows removes exactly those rows.
                sql = "UPDATE FTR_VAT mv LEFT JOIN FTR_FAKTURY mr ON (mv.num_ewid=mr.num_ewid AND mv.time_rej=mr.time_rej AND mv.data=mr.data) SET mv.fak_id=IF(mr.fak_id>0,mr.fak_id,0)";
                mcmd = new MySqlCommand(sql, con_mysql);
                // A CommandTimeout of 0 lets this join run without a time limit, since it scans
                // the whole table.
                mcmd.CommandTimeout = 0;
                try
                {
                    // n_afr is the affected-row count reported by the server and is only printed.
                    n_afr=mcmd.ExecuteNonQuery();
                    Console.Write(n_afr.ToString() + "/");
                }
                catch
                {
                    Console.Write("ERR");
                    trace.zap_linia(sql);

                }

                sql = "DELETE FROM FTR_VAT WHERE fak_id=0";
                mcmd = new MySqlCommand(sql, con_mysql);
                mcmd.CommandTimeout = 0;
                // Unlike the UPDATE, this DELETE has no try, so a failure here ends the method
                // with the exception.
                n_afr = mcmd.ExecuteNonQuery();
                Console.Write(n_afr.ToString() + ", ");


                //sprawdzamy wiersze OBROTY, wywalamy wszystkie, które nie mają pozycji w rejestrze.
                Console.Write("O...");
                // Invoice lines are linked by the same three keys. Lines whose header was not
                // copied, or whose keys differ, get 0 and are deleted next.
                sql = "UPDATE FTR_OBROTY mo LEFT JOIN FTR_FAKTURY mr ON (mo.num_ewid=mr.num_ewid AND mo.time_rej=mr.time_rej AND mo.data=mr.data) SET mo.fak_id=IF(mr.fak_id>0,mr.fak_id,0)";
                mcmd = new MySqlCommand(sql, con_mysql);
                mcmd.CommandTimeout=0;
                try
                {
                    n_afr = mcmd.ExecuteNonQuery();
                    Console.Write(n_afr.ToString() + "/");
                }
                catch
                {
                    Console.Write("ERR");
                    trace.zap_linia(sql);

                }

                sql = "DELETE FROM FTR_OBROTY WHERE fak_id=0";
                mcmd = new MySqlCommand(sql, con_mysql);
                mcmd.CommandTimeout = 0;
                // This DELETE is also uncaught, and its count is printed after the slash.
                n_afr = mcmd.ExecuteNonQuery();
                Console.Write(n_afr.ToString() + " ");

                //sprawdzamy wiersze WPLATY, przypisujemy im pozycje w rejestrze.
                Console.Write("W...");
                // Only customer-side payments (typ_kontr O) are linked here, by num_ewid and the
                // payment's document time equal to the invoice's time_rej. Payments of type D are
                // linked to costs after the cost stage has filled FTR_KOSZTY.
                sql = "UPDATE FTR_WPLATY mw LEFT JOIN FTR_FAKTURY mf ON (mw.num_ewid=mf.num_ewid AND mw.time_dok=mf.time_rej) SET "
                +"mw.fak_id=IF(mf.fak_id>0,mf.fak_id,0) WHERE mw.typ_kontr='O' ";
                mcmd = new MySqlCommand(sql, con_mysql);
                mcmd.CommandTimeout = 0;
                try
                {
                    n_afr=mcmd.ExecuteNonQuery();
                    Console.Write(n_afr.ToString() + "/");
                }
                catch
                {
                    Console.Write("ERR");
                    trace.zap_linia(sql);

                }

                // The invoice-stage connection is closed. Each later stage creates its own
                // MySqlConnection from con_s.
                con_mysql.Close();

                // transfer kosztów
                Console.Write("\nTransfer kosztów");

                // Here pocz_historii is concatenated whole, not through ToShortDateString, so its
                // full date-time text goes into the strict-date literal. ORDER BY num_ewid puts
                // the smallest registration number in row 0.
                sql = "SELECT * FROM kntr_kst WHERE data>{^" + pocz_historii + "} ORDER BY num_ewid";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                dt = new DataTable();
                try
                {
                    ad.Fill(dt);
                }
                catch { }

                // num_ewid_0 ends up one below the smallest cost num_ewid, so the dekrety filter
                // below starts at that number. For example, a first num_ewid of 1500 gives 1499
                // and selects num_ewid ≥ 1500. With no cost rows it is 1 − 1 = 0.
                int num_ewid_0;
                num_ewid_0 = 1;
                if (dt.Rows.Count > 0)
                {
                    num_ewid_0 = Convert.ToInt32(dt.Rows[0]["num_ewid"]);
                }
                num_ewid_0--;
                
                
                // 20220612 nowa maniera dopasowywania dekretów do faktur
                sql = @"SELECT * FROM dekrety WHERE num_ewid>" + num_ewid_0;
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;

                DataTable dt_dkr = new DataTable();
                try
                {
                    // A failed read leaves dt_dkr empty. Only its row count is printed in this
                    // method.
                    ad.Fill(dt_dkr);
                }
                catch { }


                fb = dt.Rows.Count;
                int fb_dkr = dt_dkr.Rows.Count;
                Console.Write("  " + fb.ToString() + ":"+fb_dkr.ToString());

                con_mysql = new MySqlConnection(con_s);

                int sektor;
                // sektor is the row step between progress dots, chosen to give about 70 dots in
                // total. fb = 700 gives a dot every 10th row, and with 70 rows or fewer every row
                // prints a dot.
                sektor = 1;
                if (fb > 70)
                {
                    sektor = (int)((float)fb / 70.0);
                }

                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    
                    DateTime t1;
                    DateTime t2;

                    int i;

                    // t1 marks the start of the cost loop. After the third dot, licz_czas(t1, t2,
                    // 2, 70) is printed as the estimated time.
                    t1 = DateTime.Now;
                    int cnt = 0;
                    for (i = 0; i < fb; i++)
                    {
                        DateTime time_rej;
                        int num_ewid;
                        DateTime data;
                        DateTime data_kst;
                        DateTime data_spr;
                        string tresc;
                        string dokument;
                        decimal wartosc;
                        string waluta;
                        decimal wartosc_zl;
                        DateTime dnia;
                        DateTime termin;
                        decimal netto_23, netto_22, netto_08, netto_07, netto_06, netto_05, netto_03, netto_00, netto_zw, netto_np, netto_ogolna;
                        decimal vat_23, vat_22, vat_08, vat_07, vat_06, vat_05, vat_03, vat_ogolna;
                        int kontrahent;
                        string forma;
                        string symbol;
                        DateTime z_dnia;
                        string typ_dok;
                        int rok;
                        int miesiac;
                        string user;
                        string klasa;
                        int typ_zak;
                        string kat_1, kat_2;
                        int oddzial;
                        decimal zaplacono;
                        string uwagi;
                        string sys_vin;
                        string zrodlo;

                        long i_num_ewid;
                        decimal vat_netto;
                        string s_opis;
                        string s_sql_ftr_vat;
                        DateTime dt_tok_tworzenia;
                        DateTime dt_tok_data;
                        string s_rodzaj;
                        decimal n_netto_23, n_netto_22, n_netto_08, n_netto_07, n_netto_06, n_netto_05, n_netto_03, n_netto_00, n_netto_zw, n_netto_np;
                        decimal n_vat_23, n_vat_22, n_vat_08, n_vat_07, n_vat_06, n_vat_05, n_vat_03;

                        // cnt only grows, so the estimate is printed once, at the third dot. A
                        // 70-dot guide line follows when there are more than 70 rows, so later
                        // dots can be compared against it.
                        if (i % sektor == 0)
                        {
                            Console.Write(".");
                                if ((++cnt) == 3)
                                {
                                    t2 = DateTime.Now;
                                    Console.WriteLine("(szacowany czas: " + licz_czas(t1, t2, 2, 70) + ")");
                                    if (fb > 70)
                                    {
                                        for (int k = 0; k < 70; k++)
                                        {
                                            Console.Write(".");
                                        }
                                        Console.WriteLine("");
                                    }
                                }
                        }
                        // These conversions sit outside any try. A null or malformed time_rej,
                        // num_ewid, data, data_kst, data_spr, termin or amount in any cost row
                        // ends the whole method.
                        time_rej = Convert.ToDateTime(dt.Rows[i]["time_rej"]);
                        num_ewid = Convert.ToInt32(dt.Rows[i]["num_ewid"]);
                        data = Convert.ToDateTime(dt.Rows[i]["data"]);

                        data_kst = Convert.ToDateTime(dt.Rows[i]["data_kst"]);
                        data_spr = Convert.ToDateTime(dt.Rows[i]["data_spr"]);

                        tresc = dt.Rows[i]["tresc"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/"); //25 apr 2023 opis w/o attack

                        wartosc = Convert.ToDecimal(dt.Rows[i]["wartosc"]);
                        waluta = dt.Rows[i]["waluta"].ToString();
                        wartosc_zl = Convert.ToDecimal(dt.Rows[i]["wartosc_zl"]);

                        try { dnia = Convert.ToDateTime(dt.Rows[i]["dnia"]); } catch { }
                        termin = Convert.ToDateTime(dt.Rows[i]["termin"]);

                        netto_23 = Convert.ToDecimal(dt.Rows[i]["netto_23"]);
                        netto_22 = Convert.ToDecimal(dt.Rows[i]["netto_22"]);
                        netto_08 = Convert.ToDecimal(dt.Rows[i]["netto_08"]);
                        netto_07 = Convert.ToDecimal(dt.Rows[i]["netto_07"]);
                        netto_06 = Convert.ToDecimal(dt.Rows[i]["netto_06"]);
                        netto_05 = Convert.ToDecimal(dt.Rows[i]["netto_05"]);
                        netto_03 = Convert.ToDecimal(dt.Rows[i]["netto_03"]);
                        netto_00 = Convert.ToDecimal(dt.Rows[i]["netto_00"]);
                        netto_zw = Convert.ToDecimal(dt.Rows[i]["netto_zw"]);
                        netto_np = Convert.ToDecimal(dt.Rows[i]["netto_np"]);
                        netto_ogolna = netto_23 + netto_22 + netto_08 + netto_07 + netto_06 + netto_05 + netto_03 + netto_00 + netto_zw + netto_np;

                        vat_23 = Convert.ToDecimal(dt.Rows[i]["vat_23"]);
                        vat_22 = Convert.ToDecimal(dt.Rows[i]["vat_22"]);
                        vat_08 = Convert.ToDecimal(dt.Rows[i]["vat_08"]);
                        vat_07 = Convert.ToDecimal(dt.Rows[i]["vat_07"]);
                        vat_06 = Convert.ToDecimal(dt.Rows[i]["vat_06"]);
                        vat_05 = Convert.ToDecimal(dt.Rows[i]["vat_05"]);
                        vat_03 = Convert.ToDecimal(dt.Rows[i]["vat_03"]);
                        // vat_ogolna is the total VAT over the seven taxed rates and is written as
                        // both vat and vat_pln of the cost.
                        vat_ogolna = vat_23 + vat_22 + vat_08 + vat_07 + vat_06 + vat_05 + vat_03;

                        kontrahent = Convert.ToInt32(dt.Rows[i]["kontrahent"]);
                        forma = dt.Rows[i]["platnosc"].ToString() + " ";
                        termin = Convert.ToDateTime(dt.Rows[i]["termin"]);
                        symbol = MySqlHelper.EscapeString(dt.Rows[i]["symbol"].ToString());
                        // The check runs on the escaped value, and a blank symbol defaults to FZ.
                        if (symbol.Trim().Length == 0)
                        {
                            symbol = "FZ";
                        }
                        dokument = MySqlHelper.EscapeString(dt.Rows[i]["dokument"].ToString().Trim().Replace("'", "`"));
                        z_dnia = Convert.ToDateTime(dt.Rows[i]["z_dnia"]);
                        typ_dok = dt.Rows[i]["rejestr"].ToString();
                        rok = Convert.ToInt32(dt.Rows[i]["rok"]);
                        miesiac = Convert.ToInt32(dt.Rows[i]["miesiac"]);
                        user = MySqlHelper.EscapeString(dt.Rows[i]["user"].ToString());

                        klasa = MySqlHelper.EscapeString(dt.Rows[i]["typ_koszt"].ToString());
                        dt.Rows[i]["typ_rodz"].ToString();
                        typ_zak = Convert.ToInt32(dt.Rows[i]["typ_zak"]);
                        dt.Rows[i]["typ_lok"].ToString();

                        kat_1 = MySqlHelper.EscapeString(dt.Rows[i]["kat_1"].ToString().Trim().Replace("'", "`"));
                        kat_2 = MySqlHelper.EscapeString(dt.Rows[i]["kat_2"].ToString().Trim().Replace("'", "`"));


                        oddzial = Convert.ToInt16(dt.Rows[i]["oddzial"]);
                        zaplacono = Convert.ToDecimal(dt.Rows[i]["zaplacono"]) + Convert.ToDecimal(dt.Rows[i]["doplata"]);
                        // dnia is reset to MinValue before a second attempt, so an unreadable dnia
                        // column is written as the minimal date instead of an earlier value.
                        dnia = DateTime.MinValue;
                        try
                        {
                            dnia = Convert.ToDateTime(dt.Rows[i]["dnia"]);
                        }
                        catch
                        {
                        }
                        uwagi = MySqlHelper.EscapeString(dt.Rows[i]["notatka"].ToString().Trim().Replace("'", "`"));
                        sys_vin = MySqlHelper.EscapeString(dt.Rows[i]["vin"].ToString().Trim().Replace("'", "`"));
                        zrodlo = MySqlHelper.EscapeString(dt.Rows[i]["zrodlo"].ToString());

                        // The value read from rejestr is replaced here. typ_zak 1 writes T into
                        // the rejestr column, and any other value writes N.
                        typ_dok = (typ_zak == 1 ? "T" : "N");

                        // The 36 columns below are filled in this order. Unlike invoices, fak_id
                        // is supplied explicitly here.
                        sql = "INSERT INTO FTR_KOSZTY (fak_id, wartosc, vat, waluta, kurs, tabela, tab_data, wartosc_pln, vat_pln, data, data_v, symbol, dokument, z_dnia, tresc, ";
                        sql += "kontrahent, termin, forma, zaplacono, dnia, oddzial, rodzaj, num_ewid, time_rej, user_rej, uwagi, ";
                        sql += "klasa, typ_zak, kat_1, kat_2, rejestr, rok, miesiac, vin, zrodlo, time_upd) ";
                        sql += "VALUES (";

                        // The cost's fak_id is its num_ewid, and OBR_K rows, VAT rows and D-type
                        // payments refer to the cost by that number. data_kst goes into data_v,
                        // oddzial is written as quoted text, rodzaj is empty, and time_upd repeats
                        // time_rej.
                        sql += num_ewid.ToString() + ", " + wartosc.ToString().Replace(",",".") + ", " + vat_ogolna.ToString().Replace(",", ".")
                                    + ", 'PLN', 1, '', '" + data.ToShortDateString() + "', " + wartosc.ToString().Replace(",", ".")
                                    + ", " + vat_ogolna.ToString().Replace(",", ".")

                                    + ", '" + data.ToShortDateString() + "', '" + data_kst.ToShortDateString() + "', '"
                                    + symbol + "', '" + dokument + "', '" + z_dnia.ToShortDateString() + "', '" + tresc + "', "
                                    + kontrahent.ToString() + ", '" + termin.ToShortDateString() + "', '" + MySqlHelper.EscapeString(forma.Substring(0, 1)) + "', " + zaplacono.ToString().Replace(",", ".")

                                    + ", '" + dnia.ToShortDateString() + "', '" + oddzial.ToString() + "', '', " + num_ewid.ToString() + ", '"
                                    + time_rej.ToString() + "', '" + user + "', '" + uwagi + "', "
                                + "'" + klasa + "', " + typ_zak.ToString() + ", '" + kat_1 + "', '" + kat_2 + "', '"
                                + typ_dok + "', " + rok.ToString() + ", " + miesiac.ToString() + ", '" + sys_vin + "', '"
                                + zrodlo + "', '" + time_rej.ToString() + "')";

                        // zapis
                        mcmd = new MySqlCommand(sql, con_mysql);
                        try
                        {
                            // Each cost is a single-row INSERT. A failure drops just that cost,
                            // while its OBR_K and VAT rows below are still attempted.
                            mcmd.ExecuteNonQuery();
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(sql);

                        }


                        i_num_ewid = num_ewid;
                        vat_netto = wartosc - vat_ogolna;
                        // The description copied into each classification row is cut to its first
                        // 50 characters.
                        s_opis = tresc;
                        if (s_opis.Length > 50)
                        {
                            s_opis = s_opis.Substring(0, 50);
                        }

                        // Two statements are built side by side. FTR_OBR_K gets one row per
                        // non-zero net rate, tying the net amount and rate to the cost's klasa.
                        // FTR_VAT gets the matching VAT row. Both use num_ewid as fak_id.
                        sql = "INSERT INTO FTR_OBR_K (fak_id, klasa, kwota, vat, opis, kat_1, time_rej) VALUES ";
                        s_sql_ftr_vat = "INSERT INTO FTR_VAT (v_rok, v_miesiac, rodzaj, fak_id, stawka, netto, vat, waluta, netto_pln, vat_pln, num_ewid, data, time_rej) VALUES ";
                        dt_tok_tworzenia = time_rej;
                        dt_tok_data = data;
                        i_num_ewid = num_ewid;
                        // Z marks cost VAT rows, so they can be told apart from the S rows of
                        // invoices in FTR_VAT.
                        s_rodzaj = "Z";
                        n_netto_23 = netto_23;
                        n_netto_22 = netto_22;
                        n_netto_08 = netto_08;
                        n_netto_07 = netto_07;
                        n_netto_06 = netto_06;
                        n_netto_05 = netto_05;
                        n_netto_03 = netto_03;
                        n_netto_00 = netto_00;
                        n_netto_zw = netto_zw;
                        n_netto_np = netto_np;
                        n_vat_23 = vat_23;
                        n_vat_22 = vat_22;
                        n_vat_08 = vat_08;
                        n_vat_07 = vat_07;
                        n_vat_06 = vat_06;
                        n_vat_05 = vat_05;
                        n_vat_03 = vat_03;

                        // The period comes from the cost's own rok and miesiac columns, not from
                        // its date. For example, netto_23 = 200 and vat_23 = 46 give an OBR_K row
                        // (num_ewid, klasa, 200, 23, …) and a VAT row (rok, miesiac, 'Z',
                        // num_ewid, 23, 200, 46, 'PLN', 200, 46, num_ewid, date, time).
                        if (n_netto_23 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_23.ToString().Replace(",", ".") + ", 23, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 23, " + n_netto_23.ToString().Replace(",", ".") + ", " + n_vat_23.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_23.ToString().Replace(",", ".") + ", " + n_vat_23.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_22 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_22.ToString().Replace(",", ".") + ", 22, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 22, " + n_netto_22.ToString().Replace(",", ".") + ", " + n_vat_22.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_22.ToString().Replace(",", ".") + ", " + n_vat_22.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_08 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_08.ToString().Replace(",", ".") + ", 8, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 8, " + n_netto_08.ToString().Replace(",", ".") + ", " + n_vat_08.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_08.ToString().Replace(",", ".") + ", " + n_vat_08.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_07 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_07.ToString().Replace(",", ".") + ", 7, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 7, " + n_netto_07.ToString().Replace(",", ".") + ", " + n_vat_07.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_07.ToString().Replace(",", ".") + ", " + n_vat_07.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_06 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_06.ToString().Replace(",", ".") + ", 6, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 6, " + n_netto_06.ToString().Replace(",", ".") + ", " + n_vat_06.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_06.ToString().Replace(",", ".") + ", " + n_vat_06.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_05 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_05.ToString().Replace(",", ".") + ", 5, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 5, " + n_netto_05.ToString().Replace(",", ".") + ", " + n_vat_05.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_05.ToString().Replace(",", ".") + ", " + n_vat_05.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_03 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_03.ToString().Replace(",", ".") + ", 3, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 3, " + n_netto_03.ToString().Replace(",", ".") + ", " + n_vat_03.ToString().Replace(",", ".") + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_03.ToString().Replace(",", ".") + ", " + n_vat_03.ToString().Replace(",", ".") + ", ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        // The 0, exempt (-1) and not-taxable (-2) rates write a literal 0 VAT, as
                        // in the invoice VAT pass.
                        if (n_netto_00 != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_00.ToString().Replace(",", ".") + ", 0, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", 0, " + n_netto_00.ToString().Replace(",", ".") + ", 0" + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_00.ToString().Replace(",", ".") + ", 0, ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_zw != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_zw.ToString().Replace(",", ".") + ", -1, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", -1, " + n_netto_zw.ToString().Replace(",", ".") + ", 0" + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_zw.ToString().Replace(",", ".") + ", 0, ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        if (n_netto_np != 0)
                        {
                            sql += "(" + i_num_ewid.ToString() + ", '" + klasa + "', " + n_netto_np.ToString().Replace(",", ".") + ", -2, '" + s_opis + "', '" + kat_1 + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                            s_sql_ftr_vat += "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + s_rodzaj + "', " + i_num_ewid.ToString() + ", -2, " + n_netto_np.ToString().Replace(",", ".") + ", 0" + ", 'PLN', ";
                            s_sql_ftr_vat += n_netto_np.ToString().Replace(",", ".") + ", 0, ";
                            s_sql_ftr_vat += i_num_ewid.ToString() + ", '" + dt_tok_data.ToShortDateString() + "', '" + dt_tok_tworzenia.ToString() + "'), ";
                        }
                        // As in the invoice VAT pass, the trailing comma is removed. A cost with
                        // every net rate at zero leaves "VALUES" at the end, and nothing is sent.
                        sql = sql.Trim();
                        if (sql.Substring(sql.Length - 1, 1) == ",")
                        {
                            sql = sql.Substring(0, sql.Length - 1);
                        }
                        if (sql.Substring(sql.Length - 1, 1) == ")")
                        {
                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }

                        // The VAT statement is trimmed and checked the same way, separately, so
                        // one of the two may run while the other is skipped.
                        s_sql_ftr_vat = s_sql_ftr_vat.Trim();
                        if (s_sql_ftr_vat.Substring(s_sql_ftr_vat.Length - 1, 1) == ",")
                        {
                            s_sql_ftr_vat = s_sql_ftr_vat.Substring(0, s_sql_ftr_vat.Length - 1);
                        }
                        if (s_sql_ftr_vat.Substring(s_sql_ftr_vat.Length - 1, 1) == ")")
                        {
                            mcmd = new MySqlCommand(s_sql_ftr_vat, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(s_sql_ftr_vat);

                            }
                        }                        
                    }

                    // This links supplier-side payments (typ_kontr D) to costs, using num_ewid and
                    // the payment's document time matched to the cost's time_rej. It has to follow
                    // the cost loop so that FTR_KOSZTY already holds this run's rows.
                    sql = "UPDATE FTR_WPLATY mw LEFT JOIN FTR_KOSZTY mf ON (mw.num_ewid=mf.num_ewid AND mw.time_dok=mf.time_rej) SET "
                    + "mw.fak_id=IF(mf.fak_id>0,mf.fak_id,0) WHERE mw.typ_kontr='D' ";
                    Console.Write("W...");
                    mcmd = new MySqlCommand(sql, con_mysql);
                    mcmd.CommandTimeout = 0;
                    try
                    {
                        n_afr=mcmd.ExecuteNonQuery();
                        Console.Write(n_afr.ToString() + "/");
                    }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);

                    }
                
                }

                // The cost connection is closed. The UPDATE above only ran if that connection
                // opened.
                con_mysql.Close();

                // n_koszt is reused by every list stage below as the existence count returned by
                // SELECT COUNT(*).
                int n_koszt;

                // transfer listy dostawców
                Console.Write("\nTransfer listy dostawców");
                dt = new DataTable();
                sql = @"SELECT * FROM dostawcy";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                try
                {
                    // A failed read is swallowed and gives zero suppliers.
                    ad.Fill(dt);
                }
                catch { }

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    for (int i = 0; i < fb; i++)
                    {
                        int kod;
                        string nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_UE, kod_bis;
                        int vip;
                        string status, kraj, kod_bis_1, ext_id, bank_3, sys;
                        DateTime time_rej, time_upd;

                        kod = Convert.ToInt32(dt.Rows[i]["kod"]);
                        nazwa = dt.Rows[i]["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_1 = dt.Rows[i]["nazwa_1"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_2 = dt.Rows[i]["nazwa_2"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_3 = dt.Rows[i]["nazwa_3"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_4 = dt.Rows[i]["nazwa_4"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nip = dt.Rows[i]["nip"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nip_UE = dt.Rows[i]["nip_0"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        kod_bis = dt.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        vip = Convert.ToInt32(dt.Rows[i]["vip"]);
                        status = dt.Rows[i]["status"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        kraj = dt.Rows[i]["kraj"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        // Country codes must be one or two characters. Anything longer, or empty,
                        // is replaced with PL, so DE is kept but POL becomes PL.
                        if (kraj.Length > 2 || kraj.Length == 0)
                        {
                            kraj = "PL";
                        }
                        // kod_bis_1 repeats kod_bis, and it is the value written to the kod_bis
                        // column.
                        kod_bis_1 = dt.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        ext_id = dt.Rows[i]["ext_id"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        bank_3 = dt.Rows[i]["bank_3"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        sys = dt.Rows[i]["system"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        time_rej = DateTime.MinValue;
                        try
                        {
                            time_rej = Convert.ToDateTime(dt.Rows[i]["time_rej"]);
                        }
                        catch
                        {
                        }
                        time_upd = DateTime.MinValue;
                        try
                        {
                            time_upd = Convert.ToDateTime(dt.Rows[i]["time_upd"]);
                        }
                        catch
                        {
                        }
                        // zapis

                        // błąd związany z istniejącymi już wpisami
                        sql = "SELECT COUNT(*) FROM CV_DST WHERE kod=" + kod.ToString();
                        // A supplier is inserted only when no CV_DST row has its kod. Existing
                        // rows are never updated. If the COUNT query fails, n_koszt stays 0 and
                        // the insert is still attempted.
                        mcmd = new MySqlCommand(sql, con_mysql);
                        n_koszt = 0;
                        try
                        {
                            n_koszt=Convert.ToInt32(mcmd.ExecuteScalar()); 
                        }
                        catch
                        {
                        }
                        // kod 0 is never inserted.
                        if (n_koszt == 0 && kod!=0)
                        {
                            // bank_3 is stored in konto_ban.
                            sql = "INSERT INTO CV_DST (kod, nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_0, kod_bis, vip, time_rej, time_upd, status, kraj, konto_ban, ext_id, system) VALUES (";
                            sql += kod.ToString() + ", '" + nazwa + "', '" + nazwa_1 + "', '" + nazwa_2 + "', '" + nazwa_3 + "', '" + nazwa_4 + "', '" + nip + "', '" + nip_UE + "', '" + kod_bis_1 + "', ";
                            sql += vip.ToString() + ", '" + time_rej.ToString() + "', '" + time_upd.ToString() + "', '" + status + "', '" + kraj + "', '" + bank_3 + "', '" + ext_id + "', '" + sys + "')";

                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                Console.Write(".");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }
                    }
                }
                con_mysql.Close();

                // transfer listy odbiorców

                Console.Write("\nTransfer listy odbiorców");
                dt = new DataTable();
                sql = @"SELECT * FROM odbiorcy";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                try
                {
                    ad.Fill(dt);
                }
                catch { }

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    for (int i = 0; i < fb; i++)
                    {
                        int kod;
                        string nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_UE, kod_bis;
                        int vip;
                        string status, kraj, kod_bis_1, ext_id, bank_3, sys;
                        DateTime time_rej, time_upd;

                        // A progress line with the row index is printed at rows 0, 1000, 2000 and
                        // so on.
                        if (i % 1000 == 0)
                        {
                            Console.WriteLine(" - " + i.ToString() + " ");
                        }
                        kod = Convert.ToInt32(dt.Rows[i]["kod"]);
                        nazwa = dt.Rows[i]["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_1 = dt.Rows[i]["nazwa_1"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_2 = dt.Rows[i]["nazwa_2"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_3 = dt.Rows[i]["nazwa_3"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_4 = dt.Rows[i]["nazwa_4"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nip = dt.Rows[i]["nip"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nip_UE = dt.Rows[i]["nip_0"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        kod_bis = dt.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        vip = Convert.ToInt32(dt.Rows[i]["vip"]);
                        status = dt.Rows[i]["status"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        kraj = dt.Rows[i]["kraj"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        if (kraj.Length > 2 || kraj.Length == 0)
                        {
                            kraj = "PL";
                        }
                        kod_bis_1 = dt.Rows[i]["kod_bis"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        ext_id = dt.Rows[i]["ext_id"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        bank_3 = dt.Rows[i]["bank_3"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        sys = dt.Rows[i]["system"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack


                        time_rej = DateTime.MinValue;
                        try
                        {
                            time_rej = Convert.ToDateTime(dt.Rows[i]["time_rej"]);
                        }
                        catch
                        {
                        }
                        time_upd = DateTime.MinValue;
                        try
                        {
                            time_upd = Convert.ToDateTime(dt.Rows[i]["time_upd"]);
                        }
                        catch
                        {
                        }

                        // transfer kartotek odbiorców - klienci do systemu kas. CV
                        decimal kredyt, rabat;
                        decimal kredyt_2, rabat_2;
                        string zgoda, zgoda_2, uwagi, forma;
                        int termin;

                        termin = Convert.ToInt32(dt.Rows[i]["termin"]);
                        kredyt = Convert.ToDecimal(dt.Rows[i]["kredyt_1"]);
                        kredyt_2 = Convert.ToDecimal(dt.Rows[i]["kredyt_2"]);
                        rabat = Convert.ToDecimal(dt.Rows[i]["rabat"]);
                        rabat_2 = Convert.ToDecimal(dt.Rows[i]["rabat_2"]);
                        zgoda = MySqlHelper.EscapeString(dt.Rows[i]["zgoda"].ToString());
                        zgoda_2 = MySqlHelper.EscapeString(dt.Rows[i]["zgoda_2"].ToString());
                        uwagi = "";

                        // The appended space makes Substring(0, 1) work on an empty forma. Only G,
                        // P, T or K is kept and anything else becomes empty, so "Przelew" keeps P
                        // while a blank field gives "".
                        forma = (dt.Rows[i]["forma"].ToString() + " ").Substring(0, 1);

                        if (!"GPTK".Contains(forma))
                        {
                            forma = "";
                        }
                        // zapis

                        // błąd związany z istniejącymi już wpisami
                        sql = "SELECT COUNT(*) FROM CV_ODB WHERE kod=" + kod.ToString();
                        mcmd = new MySqlCommand(sql, con_mysql);
                        n_koszt = 0;
                        try
                        {
                            // As with suppliers, a failed COUNT leaves n_koszt at 0, so the insert
                            // is attempted.
                            n_koszt=Convert.ToInt32(mcmd.ExecuteScalar());
                        }
                        catch
                        {}
                        if (n_koszt == 0 && kod!=0)
                        {
                            // The kartoteka fields map as rabat to rabat_t, rabat_2 to rabat_u,
                            // zgoda to zgoda_A and zgoda_2 to zgoda_B. uwagi, which is always
                            // empty here, goes into zgoda_C.
                            sql = "INSERT INTO CV_ODB (kod, nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_0, kod_bis, vip, time_rej, time_upd, status, kraj, konto_ban, ext_id, system, forma, termin, kredyt_1, kredyt_2, rabat_t, rabat_u, zgoda_A, zgoda_B, zgoda_C) VALUES (";
                            sql += kod.ToString() + ", '" + nazwa + "', '" + nazwa_1 + "', '" + nazwa_2 + "', '" + nazwa_3 + "', '" + nazwa_4 + "', '" + nip + "', '" + nip_UE + "', '" + kod_bis_1 + "', ";
                            sql += vip.ToString() + ", '" + time_rej.ToString() + "', '" + time_upd.ToString() + "', '" + status + "', '" + kraj + "', '" + bank_3 + "', '" + ext_id + "', '" + sys + "', ";
                            sql += "'" + forma + "', " + termin.ToString() + ", " + kredyt.ToString().Replace(",", ".") + ", " + kredyt_2.ToString().Replace(",", ".") + ", "+rabat.ToString().Replace(",", ".") + ", "+rabat_2.ToString().Replace(",", ".") + ", '" + zgoda + "', '" + zgoda_2 + "', '" + uwagi + "')";

                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                // After a successful insert, a dot is printed only when the row
                                // index is a multiple of ten.
                                if (i % 10 == 0)
                                {
                                    Console.Write(".");
                                }
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }

                    }
                }
                con_mysql.Close();

                // transfer uslug
                Console.Write("\nTransfer katalogu usług");
                dt = new DataTable();
                sql = @"SELECT * FROM uslugi";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                // Unlike the earlier reads, this Fill has no try, so a failure ends the method.
                ad.Fill(dt);

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    int katalog;
                    string kod, klasa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nazwa_1b, nazwa_2b, nazwa_3b, nazwa_4b, jedn_miary, vat_spec, pkwiu;
                    decimal cenas;
                    int vat;
                    string waluta, stat_usl, zaliczka;

                    for (int i = 0; i < fb; i++)
                    {
                        katalog = Convert.ToInt32(dt.Rows[i]["katalog"]);
                        kod = MySqlHelper.EscapeString(dt.Rows[i]["kod"].ToString());
                        klasa = MySqlHelper.EscapeString(dt.Rows[i]["klasa"].ToString());

                        nazwa_1 = dt.Rows[i]["nazwa_1"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_2 = dt.Rows[i]["nazwa_2"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_3 = dt.Rows[i]["nazwa_3"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_4 = dt.Rows[i]["nazwa_4"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        nazwa_1b = dt.Rows[i]["nazwa_1b"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_2b = dt.Rows[i]["nazwa_2b"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_3b = dt.Rows[i]["nazwa_3b"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        nazwa_4b = dt.Rows[i]["nazwa_4b"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        // jedn_miary is not trimmed, so padding from the source is kept.
                        jedn_miary = dt.Rows[i]["jedn_miary"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        cenas = Convert.ToDecimal(dt.Rows[i]["cenas"]);
                        waluta = MySqlHelper.EscapeString(dt.Rows[i]["waluta"].ToString());
                        vat = Convert.ToInt32(dt.Rows[i]["vat"]);
                        vat_spec = MySqlHelper.EscapeString(dt.Rows[i]["vat_spec"].ToString());
                        pkwiu = MySqlHelper.EscapeString(dt.Rows[i]["pkwiu"].ToString());

                        zaliczka = MySqlHelper.EscapeString(dt.Rows[i]["zaliczka"].ToString());
                        stat_usl = MySqlHelper.EscapeString(dt.Rows[i]["stat_usl"].ToString());

                        // opis and komentarz are joined from the four name lines and the four
                        // b-lines, with the same newline rule as the invoice lines.
                        string opis = nazwa_1.Trim() + (Environment.NewLine) + (nazwa_2.Length == 0 ? "" : nazwa_2.Trim() + Environment.NewLine)
                                    + (nazwa_3.Length == 0 ? "" : nazwa_3.Trim() + Environment.NewLine) + (nazwa_4.Length == 0 ? "" : nazwa_4.Trim());

                        string komentarz = nazwa_1b.Trim() + (Environment.NewLine) + (nazwa_2b.Length == 0 ? "" : nazwa_2b.Trim() + Environment.NewLine)
                                    + (nazwa_3b.Length == 0 ? "" : nazwa_3b.Trim() + Environment.NewLine) + (nazwa_4b.Length == 0 ? "" : nazwa_4b.Trim());

                        // sprawdzenie czy istnieje usługa


                        n_koszt = 0;
                        // When FtrOnly is set, the existence check is skipped and n_koszt stays 0,
                        // so every service row is inserted.
                        if (!FtrOnly)
                        {
                            // Without FtrOnly, a service counts as present when both katalog and
                            // kod match. Existing rows are never updated.
                            sql = "SELECT COUNT(*) FROM FTR_USLUGI WHERE katalog=" + katalog.ToString() + " AND kod='" + kod + "'";
                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                n_koszt = Convert.ToInt32(mcmd.ExecuteScalar());
                            }
                            catch
                            {
                            }
                        }
                        
                        if (n_koszt == 0)
                        {
                            sql = "INSERT INTO FTR_USLUGI (katalog, kod, klasa, opis, opis_bis, komentarz, ";
                            sql += "jedn_miary, cenas, waluta, vat, vat_spec, pkwiu, zaliczka, stat_usl) VALUES (";

                            // opis fills opis, komentarz fills opis_bis, and the komentarz column
                            // is written empty.
                            sql += katalog + ", '" + kod + "', '" + klasa + "', '" + opis + "', '" + komentarz + "', '', ";
                            sql += "'" + jedn_miary + "', " + cenas.ToString().Replace(",", ".") + ", '" + waluta + "', " + vat.ToString() + ", '" + vat_spec + "', '" + pkwiu + "', '" + zaliczka + "', '" + stat_usl + "')";

                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                Console.Write(".");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }
                        
                    }
                    
                }

                con_mysql.Close();



                // wykaz katalogu katalogów
                Console.Write("\nTransfer listy katalogów");
                // Only the rows are cleared. Columns from the services read stay in dt, and Fill
                // adds the katalog columns next to them.
                dt.Rows.Clear();
                sql = @"SELECT * FROM katalog";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                ad.Fill(dt);

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    int katalog;
                    string nazwa, status, kod, konto, konto_ban;
                    for (int i = 0; i < fb; i++)
                    {
                        katalog = Convert.ToInt32(dt.Rows[i]["katalog"]);
                        nazwa = dt.Rows[i]["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        status = dt.Rows[i]["status"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        kod = dt.Rows[i]["kod"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        konto = dt.Rows[i]["konto"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        konto_ban = dt.Rows[i]["konto_ban"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        n_koszt = 0;
                        // Catalogs are keyed on the katalog number alone, and existing entries are
                        // left as they are.
                        sql = "SELECT COUNT(*) FROM FTR_KATALOGI WHERE katalog=" + katalog.ToString();
                        mcmd = new MySqlCommand(sql, con_mysql);
                        try
                        {
                            n_koszt = Convert.ToInt32(mcmd.ExecuteScalar());
                        }
                        catch
                        {
                        }
                        
                        if (n_koszt == 0)
                        {
                            // baner is always inserted empty.
                            sql = "INSERT INTO FTR_KATALOGI (katalog, nazwa, status, kod, konto, konto_ban, baner) VALUES (";
                            sql += katalog + ", '" + nazwa + "', '" + status + "', '" + kod + "', '" + konto + "', '" + konto_ban + "', '')";

                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                Console.Write(".");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }
                        
                    }
                    
                }

                con_mysql.Close();

                // typy_kl
                Console.Write("\nTransfer listy klasyfikacji usług i kosztów");
                // The table is reused in the same way. Its rows are cleared and Fill adds the
                // typy_kl columns.
                dt.Rows.Clear();
                sql = @"SELECT * FROM typy_kl";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                ad.Fill(dt);

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    string kategoria, kod, nazwa, konto_4, konto_5, konto_vat;
                    for (int i = 0; i < fb; i++)
                    {
                        // These values keep their source padding because they are not trimmed. The
                        // existence check compares the padded text.
                        kategoria = dt.Rows[i]["kategoria"].ToString().Replace("'", "`").Replace(@"\", @"/");
                        kod = dt.Rows[i]["kod"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        nazwa = dt.Rows[i]["nazwa"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        konto_4 = dt.Rows[i]["konto_4"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        konto_5 = dt.Rows[i]["konto_5"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                        konto_vat = dt.Rows[i]["konto_vat"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                        n_koszt = 0;
                        // A classification counts as present when both kategoria and klasa (taken
                        // from kod) match.
                        sql = "SELECT COUNT(*) FROM FTR_TYPY WHERE kategoria='" + kategoria + "' AND klasa='" + kod + "'";
                        mcmd = new MySqlCommand(sql, con_mysql);
                        try
                        {
                            n_koszt=Convert.ToInt32( mcmd.ExecuteScalar());
                        }
                        catch
                        {}
                        if (n_koszt == 0)
                        {
                            sql = "INSERT INTO FTR_TYPY (kategoria, klasa, nazwa, konto_4, konto_5, konto_vat) VALUES (";
                            sql += "'" + kategoria + "', '" + kod + "', '" + nazwa + "', '" + konto_4 + "', '" + konto_5 + "', '" + konto_vat + "')";
                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                Console.Write(".");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }
                        }                        
                    }                    
                }
                con_mysql.Close();


                // listy abonamentowe

                Console.Write("\nTransfer listy umów abonamentowych");
                dt.Rows.Clear();
                sql = @"SELECT * FROM umowy";
                cmd = new OleDbCommand(sql, con);
                ad.SelectCommand = cmd;
                // This read has no try either. Unlike the list stages, contracts are inserted
                // without an existence check, so each run adds every contract again.
                ad.Fill(dt);

                fb = dt.Rows.Count;
                Console.Write("  " + fb.ToString());

                con_mysql = new MySqlConnection(con_s);
                con_mysql.Open();
                if (con_mysql.State == ConnectionState.Open)
                {
                    for (int i = 0; i < fb; i++)
                    {
                        DataRow dr_um = dt.Rows[i];
                        {
                            DateTime data;
                            data = DateTime.MinValue;
                            // Each date field of a contract falls back to DateTime.MinValue when
                            // it cannot be read, and is then written through ToShortDateString or
                            // ToString.
                            try
                            {
                                data = Convert.ToDateTime(dr_um["data"]);
                            }
                            catch
                            {
                            }

                            DateTime time_rej;
                            time_rej = DateTime.MinValue;
                            try
                            {
                                time_rej = Convert.ToDateTime(dr_um["time_rej"]);
                            }
                            catch
                            {
                            }

                            int kontrahent;
                            string umowa;
                            DateTime z_dnia;
                            DateTime data_od;
                            DateTime data_do;
                            int co_ile;
                            string z_gory;
                            string aut_fak;
                            DateTime fakt_last;
                            DateTime fakt_next;
                            string dotyczy;
                            DateTime time_stop;
                            DateTime last_upd;
                            int termin;
                            string uwagi;
                            string kod;
                            string stat_a;
                            string kontr_kat;
                            string fak_head;
                            string zbiorcza;
                            string waluta;

                            kontrahent = Convert.ToInt32(dr_um["kontrahent"]);
                            umowa = dr_um["umowa"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            z_dnia = DateTime.MinValue;
                            try
                            {
                                z_dnia = Convert.ToDateTime(dr_um["z_dnia"]);
                            }
                            catch
                            {
                            }

                            data_od = DateTime.MinValue;
                            try
                            {
                                data_od = Convert.ToDateTime(dr_um["data_od"]);
                            }
                            catch
                            {
                            }

                            data_do = DateTime.MinValue;
                            try
                            {
                                data_do = Convert.ToDateTime(dr_um["data_do"]);
                            }
                            catch
                            {
                            }

                            co_ile = Convert.ToInt32(dr_um["co_ile"]);
                            z_gory = dr_um["z_gory"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            aut_fak = dr_um["aut_fak"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                            fakt_last = DateTime.MinValue;
                            try
                            {
                                fakt_last = Convert.ToDateTime(dr_um["fakt_last"]);
                            }
                            catch
                            {
                            }

                            fakt_next = DateTime.MinValue;
                            try
                            {
                                fakt_next = Convert.ToDateTime(dr_um["fakt_next"]);
                            }
                            catch
                            {
                            }

                            dotyczy = dr_um["dotyczy"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            time_stop = DateTime.MinValue;
                            try
                            {
                                time_stop = Convert.ToDateTime(dr_um["time_stop"]);
                            }
                            catch
                            {
                            }

                            last_upd = DateTime.MinValue;
                            try
                            {
                                last_upd = Convert.ToDateTime(dr_um["last_upd"]);
                            }
                            catch
                            {
                            }

                            termin = Convert.ToInt32(dr_um["termin"]);
                            uwagi = dr_um["uwagi"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            kod = dr_um["kod"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            stat_a = dr_um["stat_a"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            // The category is cut to its first seven characters before trimming. A
                            // value shorter than seven characters makes Substring throw and ends
                            // the method.
                            kontr_kat = dr_um["kontr_kat"].ToString().Replace("'", "`").Replace(@"\", @"/").Substring(0, 7).Trim();    //25 apr 2023 opis w/o attack
                            fak_head = dr_um["fak_head"].ToString().Trim().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            zbiorcza = dr_um["zbiorcza"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack
                            waluta = dr_um["waluta"].ToString().Replace("'", "`").Replace(@"\", @"/");    //25 apr 2023 opis w/o attack

                            sql = "INSERT INTO FTR_UMOWY (data, time_rej, kontrahent, umowa, z_dnia, data_od, data_do, co_ile, z_gory, aut_fak, stat_a, zbiorcza, fakt_last, fakt_next, ";
                            sql += "dotyczy, time_upd, time_stop, termin, uwagi, kod, kat_1, kat_2, fak_head, waluta) VALUES (";

                            // last_upd is written to time_upd, and kontr_kat to kat_1. kat_2 is
                            // always empty.
                            sql += "'" + data.ToShortDateString() + "', '" + time_rej.ToString() + "', " + kontrahent.ToString() + ", '" + umowa + "', '" + z_dnia.ToShortDateString() + "', ";
                            sql += "'" + data_od.ToShortDateString() + "', '" + data_do.ToShortDateString() + "', " + co_ile.ToString() + ", '" + z_gory + "', '" + aut_fak + "', '" + stat_a + "', '" + zbiorcza + "', '" + fakt_last.ToShortDateString() + "', '" + fakt_next.ToShortDateString() + "', ";
                            sql += "'" + dotyczy + "', '" + last_upd.ToString() + "', '" + time_stop.ToString() + "', " + termin.ToString() + ", '" + uwagi + "', '" + kod + "', '" + kontr_kat + "', '', '" + fak_head + "', '" + waluta + "')";

                            mcmd = new MySqlCommand(sql, con_mysql);
                            try
                            {
                                mcmd.ExecuteNonQuery();
                                Console.Write(".");
                            }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);

                            }

                            long umowa_index;
                            // The new contract's generated id becomes um_id for its parts. It is
                            // read from the command just executed, and the check below only writes
                            // parts when it is positive.
                            umowa_index = mcmd.LastInsertedId;
                            
                            sql = "INSERT INTO FTR_UM_PART (um_id, kod, opis, cena, waluta, ilosc, kat_1, kat_2, licz_porz) VALUES ";
                            // A contract row carries twelve part slots, ab_1 to ab_12, each with
                            // _cena, _wal, _ile and _kat columns. licz_porz keeps the slot number,
                            // 1 to 12.
                            for (int f = 0; f < 12; f++)
                            {
                                string ftr_kod;
                                decimal cena;
                                string waluta_kartoteka;
                                decimal ilosc;
                                string kat_1_kartoteka;
                                int licz_porz;

                                ftr_kod = MySqlHelper.EscapeString(dr_um["ab_" + (f + 1).ToString()].ToString());
                                cena = Convert.ToDecimal(dr_um["ab_" + (f + 1).ToString() + "_cena"]);
                                waluta_kartoteka = MySqlHelper.EscapeString(dr_um["ab_" + (f + 1).ToString() + "_wal"].ToString());
                                ilosc = Convert.ToDecimal(dr_um["ab_" + (f + 1).ToString() + "_ile"]);
                                kat_1_kartoteka = MySqlHelper.EscapeString(dr_um["ab_" + (f + 1).ToString() + "_kat"].ToString());
                                licz_porz = f+1;

                                // sprawdzenie czy nie są to same zera
                                if (cena != 0 && ilosc != 0)
                                {
                                    // Only slots with both a non-zero price and a non-zero
                                    // quantity become parts. A slot with price 50 and quantity 0
                                    // is skipped.
                                    sql += "(" + umowa_index.ToString() + ", '" + ftr_kod + "', '', " + cena.ToString().Replace(",",".") + ", '" + waluta_kartoteka + "', " + ilosc.ToString().Replace(",",".") + ", '" + kat_1_kartoteka + "', '', " + licz_porz.ToString() + "), ";
                                }
                            }
                            // After trimming, the text ends with a comma only if at least one slot
                            // added a tuple. With no parts, or no valid contract id, nothing is
                            // sent.
                            sql = sql.Trim();

                            // sprawdzenie czy zgrupowane insert zawierają coś sensownego i czy umowa została zapisana
                            if (sql.Substring(sql.Length - 1) == "," && umowa_index > 0)
                            {
                                sql = sql.Substring(0, sql.Length - 1);
                                mcmd = new MySqlCommand(sql, con_mysql);
                                try
                                {
                                    mcmd.ExecuteNonQuery();
                                    Console.Write(".");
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

                con_mysql.Close();
            }

            // The container connection is closed only here, after every stage has read from it.
            con.Close();
            Console.WriteLine("");
            // This releases all pooled MySQL connections left by the per-stage connection objects.
            MySqlConnection.ClearAllPools();
            // The result is true whenever the method gets this far. Failures that were caught are
            // visible only in the console and through trace.zap_linia.
            return true;
        }

    }
}
