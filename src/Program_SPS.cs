namespace elronex {
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Text;
    using MySql.Data.MySqlClient;

    partial class Program {
        /// <summary>
        /// Takes the folder that holds SPS.DBC and the MySQL connection string, and returns true
        /// whenever execution reaches the end, including when the FoxPro connection does not report
        /// Open and no section runs. Failed INSERT batches are only printed and traced. An
        /// exception from opening the FoxPro file, from a Fill that is not wrapped in try, or from
        /// a Convert call on a null or non-numeric column is not caught and leaves the method. When
        /// id_only is set, every table section is skipped and only the umowa_*.txt step at the end
        /// runs.
        /// </summary>
        private static bool trans_SPS(string pth, string con_s) {
            string fbd = "";
            string sql = "";
            DataTable dt = null;
            DataTable dt2 = null;
            DataTable dt3 = null;
            OleDbConnection dbc = null;
            OleDbCommand cmd = null;
            // One adapter is shared by the sections that only swap its SelectCommand (clients,
            // CRM, invoices, invoice lines); other sections assign adr a new adapter built from
            // the query text and dispose it right after Fill.
            OleDbDataAdapter adr = new OleDbDataAdapter();
            // The MySQL connection is created once but opened and closed several times; each
            // section first tries Open and then checks State before doing any work.
            MySqlConnection con = new MySqlConnection(con_s);
            MySqlCommand cmd2 = null;
            int rc;
            // Batch size: the number of source rows packed into one multi-row INSERT. Most
            // sections use 100; the contracts section lowers it to 10 and sets it back to 100
            // after each year.
            int rl = 100;

            //Metoda importu bazy danych SPS z pliku z rozszerzeniem DBC
            fbd = pth + "\\SPS.DBC";

            // dt is replaced by a fresh instance in most sections, dt2 receives the VAT read and
            // dt3 the invoice lines; each section fills its own table before converting rows.
            dt = new DataTable();
            dt2 = new DataTable();
            dt3 = new DataTable();

            // Data Source points at the .DBC container, so the SELECT statements below name the
            // container's tables directly. Open is not wrapped in try, so a missing file or
            // provider ends the method with an exception before any MySQL work.
            dbc = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + fbd);
            dbc.Open();

            // If the FoxPro connection is not open, everything below, including the umowa_*.txt
            // step, is skipped and the method still returns true.
            if (dbc.State == ConnectionState.Open) {
                rl = 100;
                if (!id_only) {

                    //Transfer listy klientów SPS
                    Console.Write("\n\nTransfer listy klientów...");

                    //Nawiązanie połączenia z bazą MySQL
                    try {
                        // The empty catch means a failed Open is only noticed through the State
                        // check that follows; when it fails the whole client section is skipped
                        // with no message beyond the heading already printed.
                        con.Open();
                    }
                    catch { }
                    // Only inside this block are tbo_SPS and the client rows read, so both stay
                    // untouched when the MySQL connection could not be opened.
                    if (con.State == ConnectionState.Open) {

                        //Pobranie rekordów do tablicy
                        sql = "SELECT kod, kart_cent FROM odbiorcy ORDER BY kod";
                        cmd = new OleDbCommand(sql, dbc);
                        adr.SelectCommand = cmd;
                        // tbo_SPS is a class-level table, replaced on every call and filled here
                        // with just kod and kart_cent in kod order. A failed Fill leaves it empty,
                        // and nothing in this method touches it when id_only is set.
                        tbo_SPS = new DataTable();
                        try { adr.Fill(tbo_SPS); }
                        catch { }

                        //Pobranie pełnej listy klientów do tablicy
                        sql = "SELECT * FROM odbiorcy";
                        cmd = new OleDbCommand(sql, dbc);
                        adr.SelectCommand = cmd;
                        dt = new DataTable();
                        // The full odbiorcy rows read with SELECT * are what the loop below
                        // converts; a failed Fill is swallowed and leaves dt empty, so the loop
                        // sends nothing.
                        try { adr.Fill(dt); }
                        catch { }

                        //Zapis rekordu do bazy MySQL
                        rc = dt.Rows.Count;
                        // Prints the number of client rows read, before any batch is sent.
                        Console.Write(" " + rc.ToString());
                        rl = 100;
                        // Each pass of this loop builds and sends one INSERT with up to rl rows.
                        // With rc = 250 and rl = 100 the passes start at 0, 100 and 200; the last
                        // one covers rows 200 to 249 and skips j values 50 to 99 through the kc <
                        // rc test. With rc = 0 the loop body never runs.
                        for (int i = 0; i < rc; i += rl) {
                            // i is always a multiple of 100 here, so i % 1000 is zero on every
                            // tenth batch and one dot is printed per 1000 rows.
                            if (i % 1000 == 0) { Console.Write("."); }

                            //Fragment instrukcji SQL
                            sql = "INSERT INTO SPS_ODB (kod, kod_SPS, ext_id, archiw, " +
                            "nazwa, nazwisko, imie, kod_poczt, miasto, adres, adres_dod, nip, nip_0, uwagi, " +
                            "telefon, fax, komorka, email, dowod, regon, pesel, klient, podmiot, flota, branza, leasing, vip, zrodlo, info, " +
                            "nazwisko2, imie2, kod_poczt2, miasto2, adres2, telefon2, fax2, komorka2, email2, pj_kat, pj_num, pj_dat, dw_num, dw_dat, " +
                            "time_rej, prac_rej, time_upd, prac_upd, status, kraj, konto_ban, system, zgoda_A, zgoda_B, zgoda_C, prezes, plec, " +
                            "prac_os, prac_do, prac_ci, prac_uz, data_ur) VALUES ";

                            //Fragment instrukcji SQL zbiorczej
                            for (int j = 0; j < rl; j++) {
                                // kc is the absolute row index in dt; the slots of the final,
                                // shorter batch that lie past the table end are skipped by the
                                // next test.
                                int kc = i + j;
                                if (kc < rc) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach
                                    DataRow dr = dt.Rows[kc];

                                    //Kod numeryczny (takie miano w SPS) zawiera wartość pola kart_cent
                                    int tpm = Convert.ToInt32(dr["kart_cent"]);

                                    //Kod klienta
                                    int kod = Convert.ToInt32(dr["kod"]);

                                    //Odczyt danych do elementów składowych polecenia INSERT

                                    string ext_id = dr["ext_id"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // Every text column here is trimmed, then apostrophes become
                                    // backticks and backslashes become slashes, so the value can
                                    // sit between the single quotes of the generated SQL literal.
                                    // Example: A'B\C becomes A`B/C. The numeric tpm and kod read
                                    // just above are written unquoted; tpm, taken from kart_cent,
                                    // goes to the kod column and kod goes to kod_SPS.
                                    string archiw = dr["archiw"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string nazwa = dr["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string nazwisko = dr["nazwisko"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string imie = dr["imie"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string kod_poczt = dr["kod_poczt"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string miasto = dr["miasto"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string adres = dr["adres"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string adres_dod = dr["adres_dod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string nip = dr["nip"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string nip_0 = dr["nip_0"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string telefon = dr["telefon"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string fax = dr["fax"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string komorka = dr["komorka"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string email = dr["email"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string dowod = dr["dowod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string regon = dr["regon"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // regon is cut to its first 20 characters after escaping; a
                                    // 25-character value keeps characters 0 to 19 and a shorter
                                    // one is left as it is.
                                    if (regon.Length > 20) { regon = regon.Substring(0, 20); }
                                    string pesel = "";
                                    string klient = dr["klient"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string podmiot = dr["podmiot"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // When podmiot is exactly T, the value from the regon column
                                    // moves to pesel and regon is sent empty; for any other
                                    // podmiot pesel stays empty. The 20-character cut above
                                    // therefore also limits what ends up in pesel.
                                    if (podmiot == "T") { pesel = regon; regon = ""; }
                                    string flota = dr["flota"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string branza = dr["branza"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string leasing = dr["leasing"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // vip and zrodlo are written unquoted as integers;
                                    // Convert.ToInt32 on a null column throws, and that exception
                                    // is not caught in this method.
                                    int vip = Convert.ToInt32(dr["vip"]);
                                    int zrodlo = Convert.ToInt32(dr["zrodlo"]);
                                    // info is always sent as an empty string for client rows.
                                    string info = "";

                                    // The second set of name, address and contact fields is read
                                    // with the same trim-and-replace treatment and written to the
                                    // columns ending in 2.
                                    string nazwisko2 = dr["nazwisko2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string imie2 = dr["imie2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string kod_poczt2 = dr["kod_poczt2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string miasto2 = dr["miasto2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string adres2 = dr["adres2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string telefon2 = dr["telefon2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string fax2 = dr["fax2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string komorka2 = dr["komorka2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string email2 = dr["email2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                    // Dates are read inside try blocks: a null or unconvertible
                                    // value leaves DateTime.MinValue, which is then written in its
                                    // culture-formatted text like any real date.
                                    DateTime data_ur = DateTime.MinValue;
                                    try { data_ur = Convert.ToDateTime(dr["data_ur"]); } catch { }

                                    string dw_num = dr["dw_num"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime dw_dat = DateTime.MinValue;
                                    try { dw_dat = Convert.ToDateTime(dr["dw_dat"]); } catch { }

                                    string pj_kat = dr["pj_kat"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string pj_num = dr["pj_num"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    DateTime pj_dat = DateTime.MinValue;
                                    try { pj_dat = Convert.ToDateTime(dr["pj_dat"]); } catch { }

                                    // system is the literal SPS in the client, vehicle and CRM
                                    // rows, marking where each target row came from.
                                    string system = "SPS";
                                    DateTime time_rej = DateTime.MinValue;
                                    try { time_rej = Convert.ToDateTime(dt.Rows[kc]["time_rej"]); } catch { }
                                    // Employee numbers from prac_rej and prac_upd, and from the
                                    // four prac_sps* columns below, go through cv_prac with the
                                    // code P; the conversion of the source value to int is outside
                                    // try.
                                    int prac_rej = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_rej"]));
                                    DateTime time_upd = DateTime.MinValue;
                                    try { time_upd = Convert.ToDateTime(dt.Rows[kc]["time_upd"]); } catch { }
                                    int prac_upd = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_upd"]));

                                    string status = dr["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string kraj = dr["kraj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // Source and target names differ here: bank_konto feeds
                                    // konto_ban, zgoda feeds zgoda_A and zgoda_2 feeds zgoda_B.
                                    string konto_ban = dr["bank_konto"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string plec = dr["plec"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string prezes = dr["prezes"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string zgoda_A = dr["zgoda"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    string zgoda_B = dr["zgoda_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                    // zgoda_C is the opposite of not_flup: exactly T gives N, and
                                    // any other text gives T. not_flup is compared without Trim,
                                    // so T followed by spaces also gives T.
                                    string zgoda_C = dr["not_flup"].ToString() == "T" ? "N" : "T";

                                    // The four prac_sps* columns feed prac_os, prac_do, prac_ci
                                    // and prac_uz in that order, each through cv_prac with P.
                                    int prac_os = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_spso"]));
                                    int prac_do = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_spsd"]));
                                    int prac_ci = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_spsc"]));
                                    int prac_uz = cv_prac("P", Convert.ToInt32(dt.Rows[kc]["prac_spsu"]));

                                    //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                    sql = sql + "(" + tpm.ToString() + ", " + kod.ToString() + ", '" + ext_id + "', '" + archiw + "', ";
                                    // Values are appended in the exact order of the column list
                                    // above; after nip_0 a literal empty string fills the uwagi
                                    // column. Adding or moving a column means changing the list
                                    // and this sequence together, or every later value lands in
                                    // the wrong column.
                                    sql = sql + "'" + nazwa + "', '" + nazwisko + "', '" + imie + "', '" + kod_poczt + "', '" + miasto + "', '" + adres + "', '" + adres_dod + "', '" + nip + "', '" + nip_0 + "', '', ";
                                    sql = sql + "'" + telefon + "', '" + fax + "', '" + komorka + "', '" + email + "', '" + dowod + "', '" + regon + "', '" + pesel + "', '" + klient + "', '" + podmiot + "', '" + flota + "', '" + branza + "', '" + leasing + "', " + vip.ToString() + ", " + zrodlo.ToString() + ", '" + info + "', ";
                                    sql = sql + "'" + nazwisko2 + "', '" + imie2 + "', '" + kod_poczt2 + "', '" + miasto2 + "', '" + adres2 + "', '" + telefon2 + "', '" + fax2 + "', '" + komorka2 + "', '" + email2 + "', ";
                                    // pj_dat, dw_dat and, at the end, data_ur are written as short
                                    // dates, while time_rej and time_upd on the next line are
                                    // written as full date-time text; both forms follow the
                                    // current culture's format.
                                    sql = sql + "'" + pj_kat + "', '" + pj_num + "', '" + pj_dat.ToShortDateString() + "', '" + dw_num + "', '" + dw_dat.ToShortDateString() + "', ";
                                    sql = sql + "'" + time_rej.ToString() + "', " + prac_rej.ToString() + ", '" + time_upd.ToString() + "', " + prac_upd.ToString() + ", '" + status + "', '" + kraj + "', '" + konto_ban + "', '" + system + "', ";
                                    // No comma follows a tuple that fills the last slot of the
                                    // batch (j = rl - 1) or is the last row of the table (kc = rc
                                    // - 1), so each statement ends with a closing parenthesis.
                                    // With rc = 250, rows 99, 199 and 249 end the three batches.
                                    sql = sql + "'" + zgoda_A + "', '" + zgoda_B + "', '" + zgoda_C + "', '" + prezes + "', '" + plec + "', " + prac_os.ToString() + ", " + prac_do.ToString() + ", " + prac_ci.ToString() + ", " + prac_uz.ToString() + ", '" + data_ur.ToShortDateString() + "')";

                                    //Pomiń przecinek dla ostatniego elementu zbioru
                                    if (j < rl - 1 && kc < (rc - 1)) { sql = sql + ", "; }
                                }
                            }

                            //Obiekt polecenia SQL
                            cmd2 = new MySqlCommand(sql, con);

                            //Wykonanie polecenia SQL
                            try { cmd2.ExecuteNonQuery(); }
                            catch {
                                // A failing batch is not retried or split: none of its rows reach
                                // the target, ERR is printed, the complete statement text goes to
                                // trace.zap_linia, and the loop moves on to the next batch.
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }

                        Console.Write("\n");

                        //Usunięcie tabeli z pamięci
                        dt.Dispose();
                    }
                }

                //Transfer listy pojazdów SPS
                if (!id_only) {
                    // The vehicle table is read before the MySQL connection is touched, through a
                    // new adapter that is disposed straight after Fill.
                    Console.Write("\nTransfer listy pojazdów SPS ");
                    sql = "SELECT * FROM pojazdy";
                    adr = new OleDbDataAdapter(sql, dbc);
                    dt = new DataTable();
                    // This Fill is not wrapped in try, so a read error on pojazdy leaves the
                    // method.
                    adr.Fill(dt);
                    adr.Dispose();
                    rc = dt.Rows.Count;
                    Console.WriteLine(" " + rc.ToString());

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    // After the client section the connection is still open, so the Open just
                    // above may throw and be swallowed; the State test decides whether the vehicle
                    // section runs.
                    if (con.State == ConnectionState.Open) {
                        // Same batching as the client section, but the bound is read from
                        // dt.Rows.Count on every test instead of a saved count.
                        for (int i = 0; i < dt.Rows.Count; i += rl) {
                            //Fragment instrukcji SQL
                            sql = "INSERT INTO SPS_POJAZDY (pozycja, status, marka, model, wersja, model_typ, nr_nadwoz, nr_silnika, nr_komis, rodzaj, rodz_poj, ";
                            // The vehicle column list continues over several lines; the value
                            // tuple built below has to follow the same order column for column.
                            sql = sql + "pojemnosc, rok_prod, rok_model, oznaczenie, nadwozie, kolor, tapicerka, kluczyk, radio, paliwo, ";
                            sql = sql + "licznik, ciezar, karta_poj, homolog, dop_lad, masa_c, masa_cz, ilosc_m, nacisk_1, nacisk_2, przyczep_1, przyczep_2, nacisk_osi, moc_siln, predkosc, ";
                            sql = sql + "mag_SPS, nr_rej, dat_rej, uzywany, klasa, pracownik, opis, wyposazenie, ";
                            sql = sql + "akcyza, c_marka, c_model, c_version, c_serie, stat_zam, numer_zam, data_zam, odprawa, data_odpr, ";
                            sql = sql + "cena_p, waluta_p, rabat_p, cena_w, waluta_w, rabat_w, cena_z, waluta_z, rabat_z, cena_min, waluta_min, stat_um, num_um, dat_um, typ_fak, blok_rw, lokal, ";
                            sql = sql + "gwar_start, gwar_term, gwar_km, gwar_info, ass_term, ass_un, odbiorca, wlasciciel, wlc_SPS, ";
                            sql = sql + "time_rej, prac_rej, system, time_upd, prac_upd, ewid_poj, ewid_time, ewid_prac, ewid_stat, ewid_akt, ewid_start, ewid_licz1, ewid_prac1, ewid_stop, ewid_licz2, ewid_prac2, ";
                            sql = sql + "wart_wyp, waluta_ww, czynsz_wyp, waluta_cw) VALUES ";

                            //Fragment instrukcji SQL zbiorczej
                            for (int j = 0; j < rl; j++) {
                                // Slots past the table end in the last batch are skipped; the row
                                // index is recomputed as i + j for every column read below.
                                if ((i + j) < dt.Rows.Count) {

                                    //odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach
                                    int pos = Convert.ToInt32(dt.Rows[i + j]["pozycja"]);
                                    // Text columns in this section are trimmed both before and
                                    // after escaping. The source status column goes to the target
                                    // status column under the local name stat_alt.
                                    string stat_alt = dt.Rows[i + j]["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string marka = dt.Rows[i + j]["marka"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string model = dt.Rows[i + j]["model"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string wersja = dt.Rows[i + j]["wersja"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    // The source baumuster column is written to model_typ.
                                    string typ = dt.Rows[i + j]["baumuster"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    // Chassis and engine numbers also lose every space and are
                                    // upper-cased, so ab 12 cd becomes AB12CD; they go to
                                    // nr_nadwoz and nr_silnika.
                                    string nadwozie = dt.Rows[i + j]["nr_podw"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper().Trim();
                                    string silnik = dt.Rows[i + j]["nr_siln"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").ToUpper().Trim();
                                    long komisja = Convert.ToInt64(dt.Rows[i + j]["nr_komis"]);
                                    // nr_komis is capped at 9999999999 and later formatted as
                                    // exactly ten digits with leading zeros: 42 becomes 0000000042
                                    // and 12345678901 becomes 9999999999. The cap applies only
                                    // upward; a negative value keeps its sign and the format gives
                                    // a minus followed by ten digits.
                                    if (komisja > 9999999999) {
                                        komisja = 9999999999;
                                    }
                                    // The source column silnik feeds the pojemnosc column;
                                    // decimals in this section are later written with a comma
                                    // turned into a dot.
                                    decimal pojemnosc = Convert.ToDecimal(dt.Rows[i + j]["silnik"]);
                                    // Year, mileage and mass values are converted with
                                    // Convert.ToInt32 outside try; a null in any of them leaves
                                    // the method with an exception.
                                    int rok_prod = Convert.ToInt32(dt.Rows[i + j]["rok_prod"]);
                                    int rok_model = Convert.ToInt32(dt.Rows[i + j]["rok_model"]);
                                    int licznik = Convert.ToInt32(dt.Rows[i + j]["licznik"]);
                                    string rodzaj = dt.Rows[i + j]["rodzaj"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string rod_poj = dt.Rows[i + j]["rodz_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string kolor = dt.Rows[i + j]["kolor"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string tapicerka = dt.Rows[i + j]["tapicerka"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string paliwo = dt.Rows[i + j]["paliwo"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string kluczyk = dt.Rows[i + j]["kluczyk"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string radio = dt.Rows[i + j]["radio"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    // Registration numbers lose spaces and hyphens and are
                                    // upper-cased, so wa 123-4 becomes WA1234; the mileage log
                                    // section below normalises its nr_rej in the same way.
                                    string nr_rej = dt.Rows[i + j]["nr_rej_pl"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Replace(" ", "").Replace("-", "").ToUpper().Trim();

                                    DateTime dat_rej = DateTime.MinValue;
                                    try { dat_rej = Convert.ToDateTime(dt.Rows[i + j]["dat_rej_pl"]); } catch { }

                                    // The raw owner code is kept in babka and written to wlc_SPS,
                                    // while the value returned by cv_ktr_SPS goes to the
                                    // wlasciciel column.
                                    int babka = Convert.ToInt32(dt.Rows[i + j]["wlasciciel"]);

                                    int wlasciciel = cv_ktr_SPS(babka);
                                    
                                    int odbiorca = cv_ktr_SPS(Convert.ToInt32(dt.Rows[i + j]["odbiorca"]));
                                    // When cv_ktr_SPS gives 0 for the recipient, the converted
                                    // owner is used instead, so odbiorca ends up 0 only when both
                                    // conversions give 0.
                                    if (odbiorca == 0) { odbiorca = wlasciciel; }

                                    string typ_poj = dt.Rows[i + j]["typ_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string klasa = dt.Rows[i + j]["klasa"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string oznaczenie = dt.Rows[i + j]["oznaczenie"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    // nadwrodzie carries the source nadwozie column into the
                                    // target nadwozie column; the local named nadwozie above holds
                                    // the chassis number for nr_nadwoz.
                                    string nadwrodzie = dt.Rows[i + j]["nadwozie"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    int ciezar = Convert.ToInt32(dt.Rows[i + j]["ciezar"]);
                                    int dop_lad = Convert.ToInt32(dt.Rows[i + j]["dop_lad"]);
                                    int masa_c = Convert.ToInt32(dt.Rows[i + j]["masa_c"]);
                                    int masa_cz = Convert.ToInt32(dt.Rows[i + j]["masa_cz"]);
                                    int ilosc_m = Convert.ToInt32(dt.Rows[i + j]["ilosc_m"]);
                                    decimal nacisk_1 = Convert.ToDecimal(dt.Rows[i + j]["nacisk_1"]);
                                    decimal nacisk_2 = Convert.ToDecimal(dt.Rows[i + j]["nacisk_2"]);
                                    decimal przyczep_1 = Convert.ToDecimal(dt.Rows[i + j]["przyczep1"]);
                                    decimal przyczep_2 = Convert.ToDecimal(dt.Rows[i + j]["przyczep2"]);
                                    decimal nacisk_osi = Convert.ToDecimal(dt.Rows[i + j]["nacisk_osi"]);
                                    int predkosc = Convert.ToInt32(dt.Rows[i + j]["predkosc"]);
                                    // Axle loads, trailer masses, power and capacity are decimals
                                    // and are written unquoted with a dot separator; speed and
                                    // masses are plain integers.
                                    decimal moc_siln = Convert.ToDecimal(dt.Rows[i + j]["moc_siln"]);

                                    decimal akcyza = Convert.ToDecimal(dt.Rows[i + j]["akcyza"]);

                                    // The record's own time_rej and time_upd are read with
                                    // MinValue as fallback; the employee columns paired with them
                                    // are written as 0 below.
                                    DateTime time_rej = DateTime.MinValue;
                                    try { time_rej = Convert.ToDateTime(dt.Rows[i + j]["time_rej"]); } catch { }
                                    DateTime time_upd = DateTime.MinValue;
                                    try { time_upd = Convert.ToDateTime(dt.Rows[i + j]["time_upd"]); } catch { }

                                    string c_marka = dt.Rows[i + j]["c_marka"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string c_model = dt.Rows[i + j]["c_model"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string c_version = dt.Rows[i + j]["c_version"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string c_serie = dt.Rows[i + j]["c_serie"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();

                                    // The source magazyn column is written to mag_SPS.
                                    string magazyn = dt.Rows[i + j]["magazyn"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string karta_poj = dt.Rows[i + j]["karta_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string homolog = dt.Rows[i + j]["homolog"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();

                                    // uzywany is read into nowy and written unchanged to the
                                    // uzywany column.
                                    string nowy = dt.Rows[i + j]["uzywany"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    // The vehicle's employee number goes through cv_prac with P
                                    // and is written to the pracownik column.
                                    int pracownik = cv_prac("P", Convert.ToInt32(dt.Rows[i + j]["pracownik"]));
                                    string opis = dt.Rows[i + j]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();

                                    //Wyposażenie jest dostarczone w dwóch pólach
                                    string s1 = dt.Rows[i + j]["wyposaz_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string s2 = dt.Rows[i + j]["wyposaz_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    //Część wyposażenia bywa wpisywana z odstępem, który należy zamienić na przecinki
                                    string wyposazenie = s1 + s2;
                                    // The two equipment fields are joined with no separator and
                                    // every space left inside becomes a comma. Example: s1 = A1 B2
                                    // and s2 = C3 give A1,B2C3, because s1 has been trimmed and so
                                    // has no trailing space before s2.
                                    wyposazenie = wyposazenie.Replace(" ", ",");

                                    string stat_zam = dt.Rows[i + j]["stat_zam"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    string numer_zam = dt.Rows[i + j]["numer_zam"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime data_zam = DateTime.MinValue;
                                    // data_zam is read from the source start_gwar column; dat_um
                                    // further down reads the same column.
                                    try { data_zam = Convert.ToDateTime(dt.Rows[i + j]["start_gwar"]); } catch { }
                                    string odprawa = dt.Rows[i + j]["odprawa"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime data_odpr = DateTime.MinValue;
                                    try { data_odpr = Convert.ToDateTime(dt.Rows[i + j]["data_odpr"]); } catch { }

                                    decimal cena_p = Convert.ToDecimal(dt.Rows[i + j]["cena_p"]);
                                    decimal cena_w = Convert.ToDecimal(dt.Rows[i + j]["cena_w"]);
                                    decimal cena_z = Convert.ToDecimal(dt.Rows[i + j]["cena_z"]);
                                    decimal cena_min = Convert.ToDecimal(dt.Rows[i + j]["cena_min"]);
                                    // Currency codes here are escaped but not trimmed, unlike most
                                    // text columns in this section.
                                    string waluta_p = dt.Rows[i + j]["waluta_p"].ToString().Replace("'", "`").Replace("\\", "/");
                                    string waluta_w = dt.Rows[i + j]["waluta_w"].ToString().Replace("'", "`").Replace("\\", "/");
                                    string waluta_z = dt.Rows[i + j]["waluta_z"].ToString().Replace("'", "`").Replace("\\", "/");
                                    // Discounts are read as integers and written unquoted next to
                                    // their price and currency.
                                    int rabat_p = Convert.ToInt32(dt.Rows[i + j]["rabat_p"]);
                                    int rabat_w = Convert.ToInt32(dt.Rows[i + j]["rabat_w"]);
                                    int rabat_z = Convert.ToInt32(dt.Rows[i + j]["rabat_z"]);

                                    string stat_um = dt.Rows[i + j]["stat_um"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    string num_um = dt.Rows[i + j]["num_um"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime dat_um = DateTime.MinValue;
                                    try { dat_um = Convert.ToDateTime(dt.Rows[i + j]["start_gwar"]); } catch { }
                                    string typ_fak = dt.Rows[i + j]["typ_fak"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    string blok_rw = dt.Rows[i + j]["blok_rw"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    string lokal = dt.Rows[i + j]["lokal"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    
                                    DateTime gwar_start = DateTime.MinValue;
                                    try { gwar_start = Convert.ToDateTime(dt.Rows[i + j]["gwar_start"]); } catch { }
                                    DateTime gwar_term = DateTime.MinValue;
                                    try { gwar_term = Convert.ToDateTime(dt.Rows[i + j]["gwar_term"]); } catch { }
                                    // Warranty dates fall back to MinValue; the warranty kilometre
                                    // count is converted outside try.
                                    int gwar_km = Convert.ToInt32(dt.Rows[i + j]["gwar_km"]);
                                    string gwar_info = dt.Rows[i + j]["gwar_info"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime ass_term = DateTime.MinValue;
                                    try { ass_term = Convert.ToDateTime(dt.Rows[i + j]["ass_term"]); } catch { }
                                    string ass_un = dt.Rows[i + j]["ass_un"].ToString().Replace("'", "`").Replace("\\", "/");
                                    
                                    DateTime ewid_poj = DateTime.MinValue;
                                    // The source ewid_poj value is carried as escaped text in
                                    // zapis_1 and written to the ewid_poj column; the DateTime
                                    // local declared above is not what gets written.
                                    string zapis_1 = dt.Rows[i + j]["ewid_poj"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime ewid_time = DateTime.MinValue;
                                    try { ewid_time = Convert.ToDateTime(dt.Rows[i + j]["ewid_time"]); } catch { }
                                    // The three employee numbers of the ewid_* group each go
                                    // through cv_prac with P; the two counter readings are plain
                                    // integers.
                                    int ewid_prac = cv_prac("P", Convert.ToInt32(dt.Rows[i + j]["ewid_prac"]));
                                    string ewid_stat = dt.Rows[i + j]["ewid_stat"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    string ewid_akt = dt.Rows[i + j]["ewid_akt"].ToString().Replace("'", "`").Replace("\\", "/").Trim();
                                    DateTime ewid_start = DateTime.MinValue;
                                    try { ewid_start = Convert.ToDateTime(dt.Rows[i + j]["ewid_start"]); } catch { }
                                    int ewid_licz1 = Convert.ToInt32(dt.Rows[i + j]["ewid_licz1"]);
                                    int ewid_prac1 = cv_prac("P", Convert.ToInt32(dt.Rows[i + j]["ewid_prac1"]));
                                    DateTime ewid_stop = DateTime.MinValue;
                                    try { ewid_stop = Convert.ToDateTime(dt.Rows[i + j]["ewid_stop"]); } catch { }
                                    int ewid_licz2 = Convert.ToInt32(dt.Rows[i + j]["ewid_licz2"]);
                                    int ewid_prac2 = cv_prac("P", Convert.ToInt32(dt.Rows[i + j]["ewid_prac2"]));

                                    // Rental value and rent are decimals, each paired with its own
                                    // currency code.
                                    decimal wart_wyp = Convert.ToDecimal(dt.Rows[i + j]["wart_wyp"]);
                                    string waluta_ww = dt.Rows[i + j]["waluta_ww"].ToString().Replace("'", "`").Replace("\\", "/");
                                    decimal czynsz_wyp = Convert.ToDecimal(dt.Rows[i + j]["czynsz_wyp"]);
                                    string waluta_cw = dt.Rows[i + j]["waluta_cw"].ToString().Replace("'", "`").Replace("\\", "/");

                                    //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                    sql = sql + "(" + pos.ToString() + ", '" + stat_alt + "', '" + marka + "', '" + model + "', '" + wersja + "', '" + typ + "', '" + nadwozie + "', '" + silnik + "', '" + komisja.ToString("0000000000") + "', '" + rodzaj + "', '" + rod_poj + "', ";
                                    // Decimals are formatted with the current culture and any
                                    // comma turned into a dot, so 1598,5 becomes 1598.5 in the
                                    // SQL; decimal.ToString adds no thousands separator, so only
                                    // the decimal comma is affected. Integers are written as they
                                    // are.
                                    sql = sql + pojemnosc.ToString().Replace(",", ".") + ", " + rok_prod.ToString() + ", " + rok_model.ToString() + ", '" + oznaczenie + "', '" + nadwrodzie + "', '" + kolor + "', '" + tapicerka + "', '" + kluczyk + "', '" + radio + "', '" + paliwo + "', ";
                                    sql = sql + licznik.ToString() + ", " + ciezar.ToString() + ", '" + karta_poj + "', '" + homolog + "', " + dop_lad.ToString() + ", " + masa_c.ToString() + ", " + masa_cz.ToString() + ", " + ilosc_m.ToString().Replace(",", ".") + ", ";
                                    sql = sql + nacisk_1.ToString().Replace(",", ".") + ", " + nacisk_2.ToString().Replace(",", ".") + ", " + przyczep_1.ToString().Replace(",", ".") + ", " + przyczep_2.ToString().Replace(",", ".") + ", " + nacisk_osi.ToString().Replace(",", ".") + ", " + moc_siln.ToString().Replace(",", ".") + ", " + predkosc.ToString() + ", ";
                                    // dat_rej is the registration date with MinValue as fallback;
                                    // pracownik is the cv_prac result, and the joined equipment
                                    // string fills wyposazenie.
                                    sql = sql + "'" + magazyn + "', '" + nr_rej + "', '" + dat_rej.ToShortDateString() + "', '" + nowy + "', '" + klasa + "', " + pracownik.ToString() + ", '" + opis + "', '" + wyposazenie + "', ";
                                    sql = sql + akcyza.ToString().Replace(",", ".") + ", '" + c_marka + "', '" + c_model + "', '" + c_version + "', '" + c_serie + "', '" + stat_zam + "', '" + numer_zam + "', '" + data_zam.ToShortDateString() + "', '" + odprawa + "', '" + data_odpr.ToShortDateString() + "', ";
                                    // cena_min is always paired with the literal currency PLN,
                                    // whatever the source holds.
                                    sql = sql + cena_p.ToString().Replace(",", ".") + ", '" + waluta_p + "', " + rabat_p.ToString() + ", " + cena_w.ToString().Replace(",", ".") + ", '" + waluta_w + "', " + rabat_w.ToString() + ", " + cena_z.ToString().Replace(",", ".") + ", '" + waluta_z + "', " + rabat_z.ToString() + ", " + cena_min.ToString().Replace(",", ".") + ", 'PLN', ";
                                    sql = sql + "'" + stat_um + "', '" + num_um + "', '" + dat_um + "', '" + typ_fak + "', '" + blok_rw + "', '" + lokal + "', ";
                                    // odbiorca and wlasciciel are the converted codes, and babka,
                                    // the raw owner code, closes this part of the tuple as
                                    // wlc_SPS.
                                    sql = sql + "'" + gwar_start.ToShortDateString() + "', '" + gwar_term.ToShortDateString() + "', " + gwar_km.ToString() + ", '" + gwar_info + "', '" + ass_term.ToShortDateString() + "', '" + ass_un + "', " + odbiorca.ToString() + ", " + wlasciciel.ToString() + ", " + babka.ToString() + ", ";
                                    // time_rej and time_upd come from the source row; both
                                    // employee columns receive 0.
                                    sql = sql + "'" + time_rej.ToString() + "', 0, 'SPS', '" + time_upd.ToString() + "', 0, '" + zapis_1 + "', '" + ewid_time.ToString() + "', " + ewid_prac.ToString() + ", ";
                                    sql = sql + "'" + ewid_stat + "', '" + ewid_akt + "', '" + ewid_start.ToString() + "', " + ewid_licz1.ToString() + ", " + ewid_prac1.ToString() + ", '" + ewid_stop.ToString() + "', " + ewid_licz2.ToString() + ", " + ewid_prac2.ToString() + ", ";
                                    // The last value closes the tuple; the rule below then adds a
                                    // comma unless this row ends the batch or the table.
                                    sql = sql + wart_wyp.ToString().Replace(",", ".") + ", '" + waluta_ww + "', " + czynsz_wyp.ToString().Replace(",", ".") + ", '" + waluta_cw + "')";

                                    //Pomiń przecinek dla ostatniego elementu zbioru
                                    if (j < rl - 1 && (i + j) < (dt.Rows.Count - 1)) { sql = sql + ", "; }
                                }
                            }
                        

                            //Sygnał transferu
                            if (i % 1000 == 0) {
                                // Unlike the client loop, the progress dot is written after the
                                // batch text is built, still once per ten batches of 100.
                                Console.Write(".");
                            }

                            //Obiekt polecenia SQL
                            cmd2 = new MySqlCommand(sql, con);

                            //Wykonanie polecenia SQL
                            try { cmd2.ExecuteNonQuery(); }
                            catch {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }
                    }
                    // The connection is closed after the vehicle section, so the CRM section below
                    // opens it afresh.
                    con.Close();
                }

                //Transfer listy CRM SPS
                if (!id_only) {
                    Console.Write("\n\nTransfer zapisów CRM");

                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    // Years run from the year of pocz_historii to the current year inclusive: if
                    // the history starts four years back, five yearly passes run. If pocz_historii
                    // lies in a later year than now, the loop body never runs.
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        // Each year is read and written separately, so one year's DataTable holds
                        // only that year's CRM rows at a time.
                        for (int r = r_od; r <= r_do; r++) {
                            Console.Write("\nRok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            // dt_od and dt_do bound one calendar year; the query below uses dt_do
                            // plus one day with a strict less-than, so any time of day on 31
                            // December is still included.
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Pobranie rekordów z bazy SPS do DataSet
                            sql = "SELECT * FROM crm WHERE time_rej>={^" + dt_od.ToShortDateString() + "} AND time_rej<{^" + dt_do.AddDays(1).ToShortDateString() + "}";
                            // The {^...} braces form a FoxPro strict date literal, which expects
                            // year, month and day in that order, so the current culture's short
                            // date text must come out in that order for the filter to parse. A
                            // failed Fill is swallowed and gives an empty table for that year.
                            cmd = new OleDbCommand(sql, dbc);
                            adr.SelectCommand = cmd;
                            dt = new DataTable();
                            try { adr.Fill(dt); }
                            catch { }

                            //Zapis rekordów do bazy MySQL
                            rc = dt.Rows.Count;
                            Console.Write("\nC:  " + rc.ToString());
                            rl = 100;
                            // rl is set back to 100 before each year's batches, using the same
                            // slot-skipping and comma rules as the sections above.
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }

                                //Fragment instrukcji SQL
                                sql = "INSERT INTO CV_CRM (status, time_rej, prac_rej, termin, czas, typ_ktr, kontrahent, ktr_sps, pracownik, kategoria, sub_kat, dotyczy, ";
                                sql = sql + "osoba, tel_osoba, em_osoba, zgoda_A, zgoda_B, zgoda_T, zgoda_S, zgoda_E, not_flup, tresc, tresc_kon, poziom, ";
                                sql = sql + "time_upd, prac_upd, time_akt, prac_akt, time_kon, prac_kon, time_del, prac_del, system, wizyta, zlecenie, fak_id, kat_1, kat_2, ";
                                sql = sql + "klasa_1, klasa_2, klasa_3, klasa_4, klasa_5) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {
                                    int ic = i + j;
                                    if (ic < rc) {

                                        //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach
                                        DataRow dr = dt.Rows[ic];

                                        string status = dt.Rows[ic]["status"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // termin is converted outside try, so a null termin leaves
                                        // the method; cv_tot combines it with the termin_g text,
                                        // and the result is what the termin column receives.
                                        DateTime termin = Convert.ToDateTime(dt.Rows[ic]["termin"]);
                                        string t_godz = dt.Rows[ic]["termin_g"].ToString();
                                        DateTime dt_crm = cv_tot(termin, t_godz);
                                        int czas = Convert.ToInt32(dt.Rows[ic]["czas"]);
                                        string typ_ktr = dt.Rows[ic]["typ_kontr"].ToString().Replace("'", "`").Replace("\\", "/");
                                        int kontr_cen = Convert.ToInt32(dt.Rows[ic]["kontr_cen"]);
                                        int kontrahent = Convert.ToInt32(dt.Rows[ic]["kontrahent"]);
                                        // kontr_cen is used directly when non-zero; when it is 0,
                                        // the code from kontrahent is passed through cv_ktr_SPS.
                                        // The result goes to the kontrahent column and the raw
                                        // kontrahent to ktr_sps.
                                        if (kontr_cen == 0) { kontr_cen = cv_ktr_SPS(kontrahent); }
                                        int pracownik = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["pracownik"]));
                                        int kategoria = Convert.ToInt32(dt.Rows[ic]["kategoria"]);
                                        int sub_kat = Convert.ToInt32(dt.Rows[ic]["sub_kat"]);
                                        string dotyczy = dt.Rows[ic]["dotyczy"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string osoba = dt.Rows[ic]["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string tel_osoba = dt.Rows[ic]["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string em_osoba = dt.Rows[ic]["em_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string zgoda_A = dt.Rows[ic]["zgoda"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string zgoda_B = dt.Rows[ic]["zgoda_2"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // zgoda_T, zgoda_S and zgoda_E are always empty for CRM
                                        // rows, as are fak_id (0) and kat_2 further down.
                                        string zgoda_T = "";
                                        string zgoda_S = "";
                                        string zgoda_E = "";
                                        // not_flup is copied as text here, unlike the client
                                        // section where it is turned into zgoda_C.
                                        string not_flup = dt.Rows[ic]["not_flup"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string poziom = dt.Rows[ic]["poziom"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // Only osoba, the two contact fields and the two text
                                        // bodies are trimmed; other CRM text columns are escaped
                                        // without Trim.
                                        string tresc = dt.Rows[ic]["tresc"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string tresc_kon = dt.Rows[ic]["tresc_kon"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string system = "SPS";
                                        int zlecenie = Convert.ToInt32(dt.Rows[ic]["zlecenie"]);
                                        string wizyta = dt.Rows[ic]["wizyta"].ToString().Replace("'", "`").Replace("\\", "/");
                                        int fak_id = 0;

                                        // The source kontr_kat column becomes kat_1.
                                        string kat_1 = dt.Rows[ic]["kontr_kat"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string kat_2 = "";

                                        DateTime time_rej = DateTime.MinValue;
                                        // Each of the five time and employee pairs reads its time
                                        // inside try with MinValue as fallback, while the employee
                                        // number is converted outside try and mapped through
                                        // cv_prac with P.
                                        try { time_rej = Convert.ToDateTime(dt.Rows[ic]["time_rej"]); } catch { }
                                        int prac_rej = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["prac_rej"]));
                                        DateTime time_upd = DateTime.MinValue;
                                        try { time_upd = Convert.ToDateTime(dt.Rows[ic]["time_upd"]); } catch { }
                                        int prac_upd = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["prac_upd"]));
                                        DateTime time_akt = DateTime.MinValue;
                                        try { time_akt = Convert.ToDateTime(dt.Rows[ic]["time_akt"]); } catch { }
                                        int prac_akt = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["prac_akt"]));
                                        DateTime time_del = DateTime.MinValue;
                                        try { time_del = Convert.ToDateTime(dt.Rows[ic]["time_del"]); } catch { }
                                        int prac_del = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["prac_del"]));
                                        DateTime time_kon = DateTime.MinValue;
                                        try { time_kon = Convert.ToDateTime(dt.Rows[ic]["time_kon"]); } catch { }
                                        int prac_kon = cv_prac("P", Convert.ToInt32(dt.Rows[ic]["prac_kon"]));

                                        string klasa_1 = dt.Rows[ic]["klasa_1"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string klasa_2 = dt.Rows[ic]["klasa_2"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string klasa_3 = dt.Rows[ic]["klasa_3"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string klasa_4 = dt.Rows[ic]["klasa_4"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string klasa_5 = dt.Rows[ic]["klasa_5"].ToString().Replace("'", "`").Replace("\\", "/");

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "('" + status + "', '" + time_rej.ToString() + "', " + prac_rej.ToString() + ", '" + dt_crm.ToString() + "', " + czas.ToString() + ", '" + typ_ktr + "', " + kontr_cen.ToString() + ", " + kontrahent.ToString() + ", " + pracownik.ToString() + ", " + kategoria.ToString() + ", " + sub_kat + ", '" + dotyczy + "', ";
                                        sql = sql + "'" + osoba + "', '" + tel_osoba + "', '" + em_osoba + "', '" + zgoda_A + "', '" + zgoda_B + "', '" + zgoda_T + "', '" + zgoda_S + "', '" + zgoda_E + "', '" + not_flup + "', '" + tresc + "', '" + tresc_kon + "', '" + poziom + "', ";
                                        sql = sql + "'" + time_upd.ToString() + "', " + prac_upd.ToString() + ", '" + time_akt.ToString() + "', " + prac_akt.ToString() + ", '" + time_kon.ToString() + "', " + prac_kon.ToString() + ", '" + time_del.ToString() + "', " + prac_del.ToString() + ", ";
                                        // wizyta is quoted text and zlecenie an unquoted integer,
                                        // matching the column list order system, wizyta, zlecenie,
                                        // fak_id.
                                        sql = sql + "'" + system + "', '" + wizyta + "', " + zlecenie.ToString() + ", " + fak_id.ToString() + ", '" + kat_1 + "', '" + kat_2 + "', ";
                                        sql = sql + "'" + klasa_1 + "', '" + klasa_2 + "', '" + klasa_3 + "', '" + klasa_4 + "', '" + klasa_5 + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL

                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                            Console.Write("\n");
                        }
                        dt.Dispose();
                    }
                }

                // Transfer listy zapisów księgi faktur
                if (!id_only) {
                    Console.Write("\n\nTransfer listy dokumentów");

                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        // The invoice pass for each year runs four steps in order: invoice
                        // headers, their VAT split, their line items, and then disposal of the
                        // tables before the next year.
                        for (int r = r_od; r <= r_do; r++) {
                            Console.Write("\nRok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Pobranie rekordów z bazy SPS do DataSet
                            sql = "SELECT * FROM rejestr WHERE data>={^" + dt_od.ToShortDateString() + "} AND data<{^" + dt_do.AddDays(1).ToShortDateString() + "}";
                            // Same year window and literal form as the CRM section, filtered on
                            // the document date column data.
                            cmd = new OleDbCommand(sql, dbc);
                            adr.SelectCommand = cmd;
                            dt = new DataTable();
                            try { adr.Fill(dt); }
                            catch { }

                            //Zapis rekordów do bazy MySQL
                            rc = dt.Rows.Count;
                            Console.Write("\nF:  " + rc.ToString());
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                //Fragment instrukcji SQL
                                if (i % 1000 == 0) { Console.Write("."); }

                                //Definicja kolumn tabeli
                                sql = "INSERT INTO SPS_FAKTURY (" +
                                "fak_id, mag_SPS, typ_fakt, rodzaj, wartosc, vat, waluta, kurs, tabela, tab_data, wartosc_pln, vat_pln, " +
                                "data, data_v, termin, nabywca, odbiorca, platnik, nbc_SPS, odb_SPS, stat_ktr, rabat, forma, zaplacono, dnia, oddzial, status, faktura, rok, opis, opis_dod, " +
                                "time_rej, prac_rej, pracownik, user_rej, format, lang, suma_punkt, punkty_in, punkty_out, uwagi, rejestr, kat_1, kat_2, fisk, " +
                                "dokument_k, z_dnia, zal_kwt, zal_vat, zal_proc, zal_kwt_pln, zal_vat_pln, zal_opis, stat_ue, num_wewn, rok_wewn, " +
                                "typ_spr, typ_zak, pds_kor, uzywany, konto_ban, dok_head, dok_foot, dok_sklad, pozycja, komentarz) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {
                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt.Rows[ic];

                                        // The source num_ewid becomes fak_id, the number that the
                                        // VAT rows and the SPS_OBROTY line items below also carry.
                                        int fak_id = Convert.ToInt32(dr["num_ewid"]);
                                        string magazyn = dr["magazyn"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string rodzaj = dr["rodzaj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // typ_fakt comes from rodzaj: FV gives S, PZ gives Z and
                                        // any other kind gives I.
                                        string typ_fakt = rodzaj == "FV" ? "S" :
                                            rodzaj == "PZ" ? "Z" : "I";

                                        int wlasciciel = Convert.ToInt32(dr["wlasciciel"]);
                                        int kontrahent = Convert.ToInt32(dr["kontrahent"]);
                                        // Owner and contractor codes fill each other when one is
                                        // 0: wlasciciel 0 and kontrahent 57 become 57 and 57. The
                                        // filled raw codes go to nbc_SPS and odb_SPS, their
                                        // cv_ktr_SPS conversions to nabywca and odbiorca, and
                                        // platnik always equals nabywca.
                                        if (wlasciciel == 0) { wlasciciel = kontrahent; }
                                        if (kontrahent == 0) { kontrahent = wlasciciel; }
                                        int nabywca = cv_ktr_SPS(wlasciciel);
                                        int odbiorca = cv_ktr_SPS(kontrahent);
                                        int platnik = nabywca;
                                        string stat_ktr = dr["stat_ktr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        int faktura = Convert.ToInt32(dr["faktura"]);
                                        int rok = Convert.ToInt32(dr["rok"]);
                                        string opis = dr["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string opis_dod = dr["opis_dod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        decimal wart_n23 = Convert.ToDecimal(dr["wart_n23"]);
                                        decimal wart_n22 = Convert.ToDecimal(dr["wart_n22"]);
                                        decimal wart_n8 = Convert.ToDecimal(dr["wart_n8"]);
                                        decimal wart_n7 = Convert.ToDecimal(dr["wart_n7"]);
                                        decimal wart_n0 = Convert.ToDecimal(dr["wart_n0"]);
                                        decimal wart_nzw = Convert.ToDecimal(dr["wart_nzw"]);
                                        decimal wart_nnp = Convert.ToDecimal(dr["wart_nnp"]);

                                        decimal vat_23 = Convert.ToDecimal(dr["vat_23"]);
                                        decimal vat_22 = Convert.ToDecimal(dr["vat_22"]);
                                        decimal vat_8 = Convert.ToDecimal(dr["vat_8"]);
                                        decimal vat_7 = Convert.ToDecimal(dr["vat_7"]);
                                        decimal wart_b = Convert.ToDecimal(dr["wart_b"]);
                                        // wartosc starts as the gross value wart_b and is replaced
                                        // by wart_t when the invoice is not in PLN.
                                        decimal wartosc = wart_b;
                                        decimal wart_r = Convert.ToDecimal(dr["wart_r"]);

                                        // The VAT amount is the sum of the four rate columns for
                                        // 23, 22, 8 and 7; the 0, nzw and nnp values carry no VAT.
                                        // Example: vat_23 = 230 and vat_8 = 8 give vat = 238.
                                        decimal vat = vat_23 + vat_22 + vat_8 + vat_7;
                                        decimal vat_pln = vat;

                                        decimal zal_kwt = Convert.ToDecimal(dr["zal_kwt"]);
                                        decimal zal_kwt_pln = zal_kwt;
                                        decimal zal_vat = Convert.ToDecimal(dr["zal_vat"]);
                                        decimal zal_vat_pln = zal_vat;
                                        int zal_proc = Convert.ToInt32(dr["zal_proc"]);
                                        string waluta = dr["waluta"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal kurs = 1;
                                        // An empty currency is treated as PLN with rate 1. For any
                                        // other currency the row's kurs is used, wartosc becomes
                                        // wart_t, vat_pln becomes wart_vt, and the advance amounts
                                        // zal_kwt_pln and zal_vat_pln come from zal_kwd and
                                        // zal_vad.
                                        if (waluta.Length == 0 || waluta == "PLN") {
                                            waluta = "PLN";
                                            kurs = 1;
                                        }
                                        else {
                                            kurs = Convert.ToDecimal(dr["kurs"]);
                                            wartosc = Convert.ToDecimal(dr["wart_t"]);
                                            decimal wart_nt = Convert.ToDecimal(dr["wart_nt"]);
                                            vat_pln = Convert.ToDecimal(dr["wart_vt"]);
                                            zal_kwt_pln = Convert.ToDecimal(dr["zal_kwd"]);
                                            zal_vat_pln = Convert.ToDecimal(dr["zal_vad"]);
                                        }
                                        string zal_fak = dr["zal_fak"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        decimal rabat = Convert.ToDecimal(dr["rabat"]);

                                        DateTime data = DateTime.MinValue;
                                        try { data = Convert.ToDateTime(dr["data"]); } catch { }
                                        DateTime data_v = DateTime.MinValue;
                                        // The sale date comes from data_s; when that conversion
                                        // fails the document date is used. The 60-day rule below
                                        // then applies: with data on day 100 of a year, a data_v
                                        // on day 30 is replaced by day 100, while day 45 is kept.
                                        try { data_v = Convert.ToDateTime(dr["data_s"]); } catch {
                                            data_v = data;
                                        }
                                        //Data sprzedaży nie może być wcześniejsza o więcej niż 60 dni od daty dokumentu
                                        if (data_v.Date < data.Date.AddDays(-60)) { data_v = data; }

                                        string dokument_k = dr["dokument_k"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        DateTime z_dnia = DateTime.MinValue;
                                        try { z_dnia = Convert.ToDateTime(dr["z_dnia"]); } catch { }

                                        DateTime termin = DateTime.MinValue;
                                        try { termin = Convert.ToDateTime(dr["termin"]); } catch { }
                                        // The source platnosc column becomes forma.
                                        string forma = dr["platnosc"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        decimal zaplacono = Convert.ToDecimal(dr["zaplacono"]) + Convert.ToDecimal(dr["doplata"]);

                                        // zaplacono is the sum of zaplacono and doplata; when that
                                        // sum equals the gross wart_b it is replaced by wartosc,
                                        // so a fully paid foreign-currency invoice shows the paid
                                        // amount in the invoice currency. Example: wart_b 1230,
                                        // wart_t 300, payments 1000 and 230 give zaplacono 300.
                                        // For PLN, wartosc equals wart_b and nothing changes.
                                        if (zaplacono == wart_b) { zaplacono = wartosc; }
                                        DateTime dnia = DateTime.MinValue;
                                        try { dnia = Convert.ToDateTime(dr["dnia"]); } catch { }

                                        string status = dr["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kategoria = dr["kategoria"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string karta_poj = dr["karta_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string fisk = dr["stat_fisk"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string typ_spr = dr["typ_spr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string typ_zak = dr["typ_zak"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string unia = dr["unia"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string stat_mr = dr["stat_mr"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string uzywany = dr["uzywany"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int oddzial = Convert.ToInt32(dr["oddzial"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        // The source klasa column feeds komentarz, inf_dod feeds
                                        // uwagi, unia feeds stat_ue, stat_fisk feeds fisk and
                                        // kontr_kat feeds kat_1.
                                        string komentarz = dr["klasa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string inf_dod = dr["inf_dod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string przypis = dr["wedlug"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string pods_kor = dr["pods_kor"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        int importer = Convert.ToInt32(dr["importer"]);
                                        int pracownik = cv_prac("P", Convert.ToInt32(dr["pracownik"]));
                                        string osoba = dr["osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string oso_tel = dr["tel_osoba"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal cesja = Convert.ToDecimal(dr["cesja"]);
                                        string dok_head = dr["dok_head"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dok_foot = dr["dok_foot"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string dok_sklad = dr["dok_sklad"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string konto_ban = dr["konto_bn"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kat_1 = dr["kontr_kat"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kat_2 = "";

                                        DateTime data_rej = DateTime.MinValue;
                                        try { data_rej = Convert.ToDateTime(dr["data_rej"]); } catch { }
                                        string godz_rej = dr["godz_rej"].ToString();
                                        DateTime time_rej = DateTime.MinValue;
                                        try { time_rej = Convert.ToDateTime(dr["time_rej"]); } catch { }
                                        // prac_rej and pracownik are both mapped from the same
                                        // source pracownik column through cv_prac with P.
                                        int prac_rej = cv_prac("P", Convert.ToInt32(dr["pracownik"]));
                                        // In the tuple that follows, the wartosc and vat columns
                                        // take wartosc and vat_pln, which hold wart_t and wart_vt
                                        // for a foreign currency, while wartosc_pln and vat_pln
                                        // take wart_b and the summed rate VAT; for a PLN invoice
                                        // each pair carries the same numbers. tab_data repeats the
                                        // document date.
                                        string user = dr["user"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        //fak_id, mag_SPS, typ_fakt, rodzaj, wartosc, vat, waluta, kurs, tabela, tab_data, wartosc_pln, vat_pln,
                                        //data, data_v, termin, nabywca, odbiorca, platnik, nbc_SPS, odb_SPS, stat_ktr, rabat, forma, zaplacono, dnia, oddzial, status, faktura, rok, opis, opis_dod,
                                        //time_rej, prac_rej, pracownik, user_rej, format, lang, suma_punkt, punkty_in, punkty_out, uwagi, rejestr, kat_1, kat_2, fisk,
                                        //dokument_k, z_dnia, zal_kwt, zal_vat, zal_proc, zal_kwt_pln, zal_vat_pln, zal_opis, stat_ue, num_wewn, rok_wewn,
                                        //typ_spr, typ_zak, pds_kor, uzywany, konto_ban, dok_head, dok_foot, dok_sklad, pozycja, komentarz
                                        sql = sql + "(" + fak_id.ToString() + ", '" + magazyn +"', '" + typ_fakt + "', '" + rodzaj + "', " + wartosc.ToString().Replace(",", ".") + ", " + vat_pln.ToString().Replace(",", ".") + ", '" + waluta + "', " + kurs.ToString().Replace(",", ".") + ", '', '" + data.ToShortDateString() + "', " + wart_b.ToString().Replace(",", ".") + ", " + vat.ToString().Replace(",", ".") + ", ";  
                                        sql = sql + "'" + data.ToShortDateString() + "', '" + data_v.ToShortDateString() + "', '" + termin.ToShortDateString() + "', " + nabywca.ToString() + ", " + odbiorca.ToString() + ", " + platnik.ToString() + ", " + wlasciciel.ToString() + ", " + kontrahent.ToString() + ", '" + stat_ktr + "', ";
                                        sql = sql + rabat.ToString().Replace(",", ".") + ", '" + forma + "', " + zaplacono.ToString().Replace(",", ".") + ", '" + dnia.ToShortDateString() + "', " + oddzial.ToString() + ", '" + status + "', " + faktura.ToString() + ", " + rok.ToString() + ", '" + opis + "', '" + opis_dod + "', ";
                                        // user is written to user_rej; format and rejestr are
                                        // empty, lang is PL, and the three point columns are 0.
                                        sql = sql + "'" + time_rej.ToString() + "', " + prac_rej.ToString() + ", " + pracownik.ToString() + ", '" + user + "', '', 'PL', 0, 0, 0, '" + inf_dod + "', '', '" + kat_1 + "', '" + kat_2 + "', '" + fisk + "', ";
                                        // The advance columns cross over in the same way: zal_kwt
                                        // and zal_vat take zal_kwt_pln and zal_vat_pln, while
                                        // zal_kwt_pln and zal_vat_pln take the raw zal_kwt and
                                        // zal_vat. zal_fak goes to zal_opis, and num_wewn and
                                        // rok_wewn are 0.
                                        sql = sql + "'" + dokument_k + "', '" + z_dnia.ToShortDateString() + "', " + zal_kwt_pln.ToString().Replace(",", ".") + ", " + zal_vat_pln.ToString().Replace(",", ".") + ", " + zal_proc.ToString() + ", " + zal_kwt.ToString().Replace(",", ".") + ", " + zal_vat.ToString().Replace(",", ".") + ", '" + zal_fak + "', '" + unia + "', 0, 0, ";
                                        sql = sql + "'" + typ_spr + "', '" + typ_zak + "', '" + pods_kor + "', '" + uzywany + "', '" + konto_ban + "', '" + dok_head + "', '" + dok_foot + "', '" + dok_sklad + "', " + pozycja.ToString() + ", '" + komentarz + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }
                            

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                            
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                        

                            //Usunięcie tabeli z pamięci
                            dt.Dispose();

                            //Transfer VAT-ów

                            //Odczyt danych dla danego roku z bazy źródłowej
                            dt2 = new DataTable();
                            // The VAT split reads rejestr for the same year again, this time only
                            // FV and PZ documents, with an inclusive upper bound on 31 December
                            // instead of the next-day bound used above.
                            sql = "SELECT * FROM rejestr WHERE data>={^" + dt_od.ToShortDateString() + "} AND data<={^" + dt_do.ToShortDateString() + "}";
                            sql = sql + " AND (rodzaj='FV' OR rodzaj='PZ')";
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt2); }
                            catch { }
                            // This adapter is separate from the shared adr and is disposed right
                            // after its Fill.
                            adr.Dispose();

                            //Zapis rekordów do bazy MySQL
                            rc = dt2.Rows.Count;
                        
                            Console.Write("\nV: " + rc.ToString() + " ");
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }
                                // Here a batch is 100 invoices, but each invoice can add up to
                                // seven rows, one per non-zero net bucket, so one statement can
                                // hold up to 700 rows.
                                sql = "INSERT INTO SPS_VAT (v_rok, v_miesiac, mag_SPS, rodzaj, fak_id, stawka, netto, vat, waluta, netto_pln, vat_pln, " +
                                "num_ewid, data, time_rej) VALUES ";
                                for (int j = 0; j < rl; j++) {
                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt2.Rows[ic];

                                        DateTime time_rej = DateTime.MinValue;
                                        try { time_rej = Convert.ToDateTime(dr["time_rej"]); } catch { }

                                        DateTime data_v = DateTime.MinValue;
                                        try { data_v = Convert.ToDateTime(dr["data"]); } catch { }
                                        int num_ewid = Convert.ToInt32(dr["num_ewid"]);
                                        // PZ gives Z and anything else gives S; the query admits
                                        // only FV and PZ, so FV ends up as S.
                                        string rodzaj = dr["rodzaj"].ToString() == "PZ" ? "Z" : "S";
                                        string mag_SPS = dr["magazyn"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // v_rok and v_miesiac come from the document date, written
                                        // as four and two digits; if data fails to convert they
                                        // come from MinValue, giving 0001 and 01.
                                        int rok = data_v.Year;
                                        int miesiac = data_v.Month;

                                        decimal wart_n23 = Convert.ToDecimal(dr["wart_n23"]);
                                        decimal wart_n22 = Convert.ToDecimal(dr["wart_n22"]);
                                        decimal wart_n8 = Convert.ToDecimal(dr["wart_n8"]);
                                        decimal wart_n7 = Convert.ToDecimal(dr["wart_n7"]);
                                        decimal wart_n0 = Convert.ToDecimal(dr["wart_n0"]);
                                        decimal wart_nzw = Convert.ToDecimal(dr["wart_nzw"]);
                                        decimal wart_nnp = Convert.ToDecimal(dr["wart_nnp"]);

                                        decimal vat_23 = Convert.ToDecimal(dr["vat_23"]);
                                        decimal vat_22 = Convert.ToDecimal(dr["vat_22"]);
                                        decimal vat_8 = Convert.ToDecimal(dr["vat_8"]);
                                        decimal vat_7 = Convert.ToDecimal(dr["vat_7"]);

                                        decimal zal_kwt = Convert.ToDecimal(dr["zal_kwt"]);
                                        decimal zal_vat = Convert.ToDecimal(dr["zal_vat"]);
                                        int zal_proc = Convert.ToInt32(dr["zal_proc"]);

                                        // An advance recorded on the invoice is taken out of one
                                        // rate bucket: its net part, zal_kwt minus zal_vat, from
                                        // the net value and zal_vat from the VAT. zal_proc 23 or 8
                                        // picks that bucket, 0 with zero VAT picks the 0 bucket,
                                        // any other rate with non-zero VAT goes to 22, and any
                                        // other rate with zero VAT changes nothing. Example:
                                        // zal_kwt 1230, zal_vat 230, zal_proc 23 reduce wart_n23
                                        // by 1000 and vat_23 by 230.
                                        if (zal_kwt != 0) {
                                            if (zal_proc == 23) {
                                                wart_n23 -= zal_kwt - zal_vat;
                                                vat_23 -= zal_vat;
                                            }
                                            else if (zal_proc == 8) {
                                                wart_n8 -= zal_kwt - zal_vat;
                                                vat_8 -= zal_vat;
                                            }
                                            else if (zal_proc == 0 && zal_vat == 0) {
                                                wart_n0 -= zal_kwt - zal_vat;
                                            }
                                            else if (zal_vat != 0) {
                                                wart_n22 -= zal_kwt - zal_vat;
                                                vat_22 -= zal_vat;
                                            }
                                        }

                                        // A bucket is written only when its net value is non-zero
                                        // after the advance, so a bucket cancelled exactly by the
                                        // advance produces no row. netto_pln and vat_pln repeat
                                        // netto and vat, and waluta is always PLN. stawka is 23,
                                        // 22, 8, 7 or 0 for the rate buckets, -1 for wart_nzw and
                                        // -2 for wart_nnp, with VAT 0 for the last three.
                                        if (wart_n23 != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", 23, " + wart_n23.ToString().Replace(",", ".") + ", " + vat_23.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql = sql + wart_n23.ToString().Replace(",", ".") + ", " + vat_23.ToString().Replace(",", ".") + ", ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_n22 != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", 22, " + wart_n22.ToString().Replace(",", ".") + ", " + vat_22.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql = sql + wart_n22.ToString().Replace(",", ".") + ", " + vat_22.ToString().Replace(",", ".") + ", ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_n8 != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", 8, " + wart_n8.ToString().Replace(",", ".") + ", " + vat_8.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql = sql + wart_n8.ToString().Replace(",", ".") + ", " + vat_8.ToString().Replace(",", ".") + ", ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_n7 != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", 7, " + wart_n7.ToString().Replace(",", ".") + ", " + vat_7.ToString().Replace(",", ".") + ", 'PLN', ";
                                            sql = sql + wart_n7.ToString().Replace(",", ".") + ", " + vat_7.ToString().Replace(",", ".") + ", ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_n0 != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", 0, " + wart_n0.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql = sql + wart_n0.ToString().Replace(",", ".") + ", 0, ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_nzw != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", -1, " + wart_nzw.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql = sql + wart_nzw.ToString().Replace(",", ".") + ", 0, ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }

                                        if (wart_nnp != 0) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "(" + rok.ToString("0000") + ", " + miesiac.ToString("00") + ", '" + mag_SPS + "', '" + rodzaj + "', " + num_ewid.ToString() + ", -2, " + wart_nnp.ToString().Replace(",", ".") + ", 0, 'PLN', ";
                                            sql = sql + wart_nnp.ToString().Replace(",", ".") + ", 0, ";
                                            sql = sql + num_ewid.ToString() + ", '" + data_v.ToShortDateString() + "', '" + time_rej.ToString() + "'), ";
                                        }
                                    }
                                }

                                // Every VAT row ends with a comma and a space, so the text is
                                // trimmed and one final comma removed. If no invoice in the batch
                                // had a non-zero bucket, the text still ends with VALUES, and the
                                // closing-parenthesis test below skips the command.
                                sql = sql.Trim();
                                if (sql.Substring(sql.Length - 1, 1) == ",") {
                                    sql = sql.Substring(0, sql.Length - 1);
                                }

                                if (sql.Substring(sql.Length - 1, 1) == ")") {
                                    cmd2 = new MySqlCommand(sql, con);
                                    try { cmd2.ExecuteNonQuery(); }
                                    catch {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                            }

                            //Usunięcie tabeli z pamięci
                            dt2.Dispose();

                            //Transfer pozycji faktur za dany rok
                            sql = "SELECT * FROM obroty WHERE data>={^" + dt_od.ToShortDateString() + "} AND data<{^" + dt_do.AddDays(1).ToShortDateString() + "}";
                            // Invoice lines for the same year come from obroty and reuse the
                            // shared adapter with a new SelectCommand.
                            cmd = new OleDbCommand(sql, dbc);
                            adr.SelectCommand = cmd;
                            dt3 = new DataTable();
                            try { adr.Fill(dt3); }
                            catch { }

                            //Zapis rekordów do bazy MySQL
                            rc = dt3.Rows.Count;
                            Console.Write("\nO:  " + rc.ToString());
                            rl = 100;

                            // num_ewid_old and kount_poz live outside the batch loop, so counting
                            // continues across batch boundaries: consecutive rows with num_ewid
                            // 10, 10, 11 get counts 1, 2, 1. typ_rek below is empty for count 1
                            // and 2 for every later line of the same run.
                            int num_ewid_old = -1;
                            int kount_poz = 0;
                            for (int i = 0; i < rc; i += rl) {
                                //Fragment instrukcji SQL
                                if (i % 1000 == 0) { Console.Write("."); }
                                sql = "INSERT INTO SPS_OBROTY (" +
                                "fak_id, mag_SPS, licz_porz, data, time_rej, rodzaj, kontrahent, komentarz, " +
                                "pozycja, ilosc, cenas, waluta_s, cenar, waluta_r, kurs, cena_pln, cenaz, typ_rek, vat, status, kat_1, kat_2) VALUES ";
                                for (int j = 0; j < rl; j++) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt3.Rows[ic];

                                        int fak_id = Convert.ToInt32(dr["num_ewid"]);
                                        // A new run starts only when num_ewid differs from the
                                        // previous row's, so the count follows the row order
                                        // returned by the SELECT, which carries no ORDER BY.
                                        if (fak_id != num_ewid_old) {
                                            num_ewid_old = fak_id;
                                            kount_poz = 0;
                                        }
                                        kount_poz = kount_poz + 1;

                                        string mag_SPS = dr["magazyn"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string rodzaj = dr["rodzaj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        int ktr_wlasciciel = Convert.ToInt32(dr["wlasciciel"]);
                                        // The owner code mapped through cv_ktr_SPS is what the
                                        // kontrahent column receives.
                                        int ktr_id = cv_ktr_SPS(ktr_wlasciciel);
                                        int ktr_kontrah = cv_ktr_SPS(Convert.ToInt32(dr["kontrahent"]));

                                        decimal cenaz = Convert.ToDecimal(dr["cenaz"]);
                                        decimal cenar = Convert.ToDecimal(dr["cenar"]);
                                        decimal cenas = Convert.ToDecimal(dr["cenas"]);

                                        int vat = Convert.ToInt32(dr["vat"]);

                                        decimal licznosc = 1;
                                        // A negative cenar marks a reversing line: licznosc
                                        // becomes -1 and cenaz, cenar and cenas are negated, so
                                        // cenar -500 goes out with ilosc -1 and prices of 500. The
                                        // local ilosc copies this positive PLN cenar and feeds
                                        // cena_pln, while licznosc is what lands in the ilosc
                                        // column.
                                        if (cenar < 0) { licznosc = -1; cenaz = -cenaz; cenar = -cenar; cenas = -cenas; }
                                        decimal ilosc = cenar;

                                        string waluta = dr["waluta"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        decimal kurs = 1;
                                        decimal cenat;
                                        cenat = 0;
                                        // For a foreign currency, a non-zero cenat replaces cenar
                                        // and the row's kurs is kept; a zero cenat sends the line
                                        // as PLN with rate 1 and cenar at its PLN value. cena_pln
                                        // keeps the PLN amount captured in ilosc before this step.
                                        if (waluta.Length == 0 || waluta == "PLN") {
                                            waluta = "PLN";
                                            kurs = 1;
                                        }
                                        else {
                                            kurs = Convert.ToDecimal(dr["kurs"]);
                                            cenat = Convert.ToDecimal(dr["cenat"]);
                                            if (cenat != 0) {
                                                cenar = cenat;
                                            }
                                            else {
                                                waluta = "PLN";
                                                kurs = 1;
                                            }
                                        }

                                        DateTime data = DateTime.MinValue;
                                        try { data = Convert.ToDateTime(dr["data"]); } catch { }
                                        int oddzial = Convert.ToInt32(dr["oddzial"]);
                                        int pozycja = Convert.ToInt32(dr["pozycja"]);
                                        string kat_1 = dr["kontr_kat"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        string kat_2 = "";

                                        DateTime time_rej = DateTime.MinValue;
                                        try { time_rej = Convert.ToDateTime(dr["time_rej"]); } catch { }

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "(" + fak_id.ToString() + ", '" + mag_SPS + "', 1, '" + data.ToShortDateString() + "', '" + time_rej.ToString() + "', '" + rodzaj + "', " + ktr_id.ToString() + ", '', ";
                                        sql = sql + pozycja.ToString() + ", " + licznosc.ToString() + ", " + cenas.ToString().Replace(",", ".") + ", 'PLN', " + cenar.ToString().Replace(",", ".") + ", '" + waluta + "', " + kurs.ToString().Replace(",", ".") + ", ";
                                        // licz_porz is always 1 and waluta_s PLN; komentarz and
                                        // status are empty, and vat is the integer rate read from
                                        // the line.
                                        sql = sql + ilosc.ToString().Replace(",", ".") + ", " + cenaz.ToString().Replace(",", ".") + ", '" + (kount_poz == 1 ? "" : "2") + "', " + vat.ToString() + ", '', '" + kat_1 + "', '" + kat_2 + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }


                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                            dt3.Dispose();

                            Console.Write("\n");
                        }

                    }
                }

                // Transfer listy zaliczek
                if (!id_only) {
                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        for (int r = r_od; r <= r_do; r++) {
                            Console.WriteLine("\nWpłaty i zaliczki - rok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Odczyt danych dotyczących wpłat
                            DataTable dt4 = new DataTable();
                            // Rows with an empty status go to SPS_WPLATY; the same year's rows
                            // with a non-empty status go to CV_ZALICZKI in the second half of this
                            // pass. Both reads filter on data_kp.
                            sql = "SELECT * FROM wplaty WHERE data_kp>={^" + dt_od.ToShortDateString() + "} ";
                            sql = sql + "AND data_kp<{^" + dt_do.AddDays(1).ToShortDateString() + "} ";
                            sql = sql + "AND status=''";
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt4); }
                            catch { }
                            adr.Dispose();

                            rc = dt4.Rows.Count;
                            Console.Write("W: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }

                                sql = "INSERT INTO SPS_WPLATY (" +
                                "fak_id, mag_SPS, num_ewid, faktura, time_dok, kontrahent, typ_kontr, kwota, waluta, kurs, tabela, tab_data, kwota_pln, kierunek, " +
                                "src_id, data, time_rej, prac_rej, opis) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt4.Rows[ic];
                                        string mag_SPS = "";
                                        int num_ewid = 0;
                                        int faktura = 0;
                                        DateTime time_dok;
                                        DateTime data_dok;
                                        string godz_dok = "";
                                        int poz_wpl = 0;
                                        int odbiorca = 0;
                                        string typ_ktr = "";
                                        decimal kwota = 0;
                                        string waluta = "";
                                        decimal kwota_pln = 0;
                                        string kierunek = "";
                                        string opis = "";
                                        string opis_dod = "";
                                        DateTime data_rej = DateTime.MinValue;
                                        string godzina = "";
                                        DateTime time_rej = DateTime.MinValue;
                                        int prac_rej = 0;

                                        mag_SPS = "";
                                        num_ewid = Convert.ToInt32(dr["num_ewid"]);
                                        faktura = Convert.ToInt32(dr["faktura"]);
                                        // data_dok and, further down, data_rej are converted
                                        // outside try, so a null in either leaves the method;
                                        // cv_tot joins each with its time text, godz_dok or
                                        // godzina.
                                        data_dok = Convert.ToDateTime(dr["data_dok"]);
                                        godz_dok = dr["godz_dok"].ToString();
                                        time_dok = cv_tot(data_dok, godz_dok);
                                        poz_wpl = Convert.ToInt32(dr["pozycja"]);

                                        // odbiorca is the cv_ktr_SPS conversion of the source
                                        // odbiorca, or kart_cent taken as is when that conversion
                                        // gives 0; typ_kontr is always O.
                                        odbiorca = cv_ktr_SPS(Convert.ToInt32(dr["odbiorca"]));
                                        if (odbiorca == 0) {
                                            odbiorca = Convert.ToInt32(dr["kart_cent"]);
                                        }
                                        typ_ktr = "O";

                                        kwota = Convert.ToDecimal(dr["kwota"]);
                                        // waluta is written unescaped and untrimmed, kurs is
                                        // always 1, and kwota_pln comes from the source kwota_zl.
                                        waluta = dr["waluta"].ToString();
                                        kwota_pln = Convert.ToDecimal(dr["kwota_zl"]);

                                        kierunek = dr["kierunek"].ToString().Replace("'", "`").Replace("\\", "/");
                                        opis = dr["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        opis_dod = dr["opis_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                        data_rej = Convert.ToDateTime(dr["data_rej"]);
                                        godzina = dr["godzina"].ToString();
                                        time_rej = cv_tot(data_rej, godzina);
                                        prac_rej = cv_prac("P", Convert.ToInt32(dr["prac_rej"]));

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "(" + num_ewid.ToString() + ", '" + mag_SPS + "', " + num_ewid.ToString() + ", " + faktura.ToString() + ", '" + time_dok + "', " + odbiorca.ToString() + ", '" + typ_ktr + "', " + kwota.ToString().Replace(",", ".") + ", '" + waluta + "', 1, '', '" + data_rej.ToShortDateString() + "', ";
                                        // num_ewid fills both fak_id and num_ewid; mag_SPS is
                                        // always empty and src_id 0, and both tab_data and data
                                        // carry the short form of data_rej. time_dok is
                                        // concatenated directly, which uses DateTime.ToString in
                                        // the current culture.
                                        sql = sql + kwota_pln.ToString().Replace(",", ".") + ", '" + kierunek + "', 0, '" + data_rej.ToShortDateString() + "', '" + time_rej.ToString() + "', " + prac_rej.ToString() + ", '" + opis + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }

                            }

                            //Usunięcie tabeli z pamięci
                            dt4.Dispose();


                            //Odczyt danych dotyczących zaliczek
                            DataTable dt_zal = new DataTable();
                            sql = "SELECT * FROM wplaty WHERE data_kp>={^" + dt_od.ToShortDateString() + "} ";
                            sql = sql + "AND data_kp<{^" + dt_do.AddDays(1).ToShortDateString() + "} ";
                            sql = sql + "AND status<>''";
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt_zal); }
                            catch { }
                            adr.Dispose();

                            rc = dt_zal.Rows.Count;
                            Console.Write("Z: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                // Here the dot test is i % 100 with a step of 100, so a dot is
                                // printed for every batch instead of every tenth.
                                if (i % 100 == 0) { Console.Write("."); }

                                sql = "INSERT INTO CV_ZALICZKI (magazyn, num_ewid, pozycja, time_dok, status, system_src, kontrahent, ktr_SPS, typ_kontr, kwota, waluta, time_rej, prac_rej, opis_oper, " +
                                "kierunek, kas_id, rodzaj, faktura, rok, opis, opis_dod, data, data_v, kurs, tabela, tab_data, stawka, vat, kwota_pln, vat_pln, " +
                                "time_wpl, prac_wpl, system_trg, data_trg, fak_id, data_src, time_roz, status_old) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt_zal.Rows[ic];
                                        int num_ewid;
                                        int poz_wpl;
                                        DateTime time_dok;
                                        string status;
                                        int ktr_SPS;
                                        int odbiorca;
                                        string typ_ktr;
                                        decimal kwota;
                                        string waluta;
                                        DateTime time_rej;
                                        int prac_rej;
                                        string opis_oper;
                                        string kierunek;
                                        int faktura;
                                        int rok;
                                        string opis;
                                        string opis_dod;
                                        DateTime data;
                                        DateTime data_v;
                                        decimal vat;
                                        decimal vat_pln;
                                        decimal kwota_pln;
                                        int zal_proc;
                                        string opis_1;
                                        string opis_2;
                                        DateTime time_wpl;
                                        DateTime data_trg;
                                        int fak_id;
                                        DateTime data_src;

                                        num_ewid = Convert.ToInt32(dr["num_ewid"]);
                                        time_dok = Convert.ToDateTime(dr["data_dok"]);
                                        string godz_dok = dr["godz_dok"].ToString();
                                        time_dok = cv_tot(time_dok, godz_dok);
                                        poz_wpl = Convert.ToInt32(dr["pozycja"]);

                                        // The status is rotated for the target: NEW becomes BLK,
                                        // OLD becomes NEW and BLK becomes OLD; any other status is
                                        // copied as is. Each value changes once, because the tests
                                        // form one else-if chain.
                                        status = dr["status"].ToString().Replace("'", "`").Replace("\\", "/");
                                        //Korekta statusu przy transferze zaliczek
                                        if (status == "NEW") {
                                            status = "BLK";
                                        }
                                        else if (status == "OLD") {
                                            status = "NEW";
                                        }
                                        else if (status == "BLK") {
                                            status = "OLD";
                                        }

                                        string stat_old = dr["stat_old"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // stat_old is forced to NEW when the rotated status is
                                        // OLD, that is when the source said BLK, unless stat_old
                                        // is CSJ. Example: source BLK with an empty stat_old gives
                                        // status OLD and stat_old NEW.
                                        if (status == "OLD" && stat_old != "CSJ") { stat_old = "NEW"; }

                                        // ktr_SPS holds the converted recipient, or kart_cent when
                                        // the conversion gives 0, and is written to the kontrahent
                                        // column; the raw odbiorca goes to the ktr_SPS column.
                                        ktr_SPS = cv_ktr_SPS(Convert.ToInt32(dr["odbiorca"]));
                                        if (ktr_SPS == 0) {
                                            ktr_SPS = Convert.ToInt32(dr["kart_cent"]);
                                        }

                                        odbiorca = Convert.ToInt32(dr["odbiorca"]);
                                        typ_ktr = "O";

                                        waluta = dr["waluta"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kwota = Convert.ToDecimal(dr["kwota"]);
                                        waluta = dr["waluta"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kwota_pln = Convert.ToDecimal(dr["kwota_zl"]);
                                        vat = Convert.ToDecimal(dr["f_zal_vat"]);
                                        vat_pln = Convert.ToDecimal(dr["f_zal_vad"]);
                                        // A zero vat_pln is filled from vat only when the currency
                                        // is exactly PLN; for any other currency it stays 0.
                                        if (vat_pln == 0 && waluta == "PLN") { vat_pln = vat; }

                                        zal_proc = Convert.ToInt32(dr["f_zal_proc"]);

                                        faktura = Convert.ToInt32(dr["f_zal_nr"]);
                                        rok = Convert.ToInt32(dr["f_zal_rk"]);
                                        opis = dr["f_zal_op"].ToString().Replace("'", "`").Replace("\\", "/");
                                        opis_dod = dr["f_zal_opd"].ToString().Replace("'", "`").Replace("\\", "/");
                                        data = DateTime.MinValue;
                                        try { data = Convert.ToDateTime(dr["f_zal_dt"]); } catch { }
                                        data_v = data;

                                        kierunek = dr["kierunek"].ToString().Replace("'", "`").Replace("\\", "/");

                                        opis_1 = dr["f_zal_op_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        opis_2 = dr["f_zal_op_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                        // The two description lines are joined with a newline
                                        // followed by a carriage return.
                                        opis_oper = opis_1 + "\n\r" + opis_2;

                                        time_rej = Convert.ToDateTime(dr["data_rej"]);
                                        string godzina = dr["godzina"].ToString();
                                        // time_rej is just the data_rej date, while time_wpl adds
                                        // the godzina time through cv_tot; data_src is the short
                                        // form of time_rej and fak_id repeats num_ewid.
                                        time_wpl = cv_tot(time_rej,godzina);
                                        data_trg = data;
                                        fak_id = num_ewid;
                                        data_src = time_rej;

                                        prac_rej = cv_prac("P", Convert.ToInt32(dr["prac_rej"]));

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "(" + 0 + ", " + num_ewid.ToString() + ", " + poz_wpl.ToString() + ", '" + time_dok + "', '" + status + "', 'SPS', " + ktr_SPS.ToString() + ", " + odbiorca + ", '" + typ_ktr + "', " + kwota.ToString().Replace(",", ".") + ", '" + waluta + "', '" + time_rej.ToString() + "', " + prac_rej.ToString() + ", '" + opis_oper + "', ";
                                        // In this tuple magazyn, kas_id and prac_wpl are 0, rodzaj
                                        // is FV, kurs 1, system_src and system_trg SPS. stawka
                                        // takes zal_proc, the vat column takes vat_pln and the
                                        // vat_pln column takes vat from f_zal_vat. data, data_v,
                                        // tab_data and data_trg all carry the f_zal_dt date, and
                                        // time_roz its full text.
                                        sql = sql + "'" + kierunek + "', 0, 'FV', " + faktura.ToString() + ", " + rok.ToString() + ", '" + opis + "', '" + opis_dod + "', '" + data.ToShortDateString() + "', '" + data_v.ToShortDateString() + "', 1, '', '" + data.ToShortDateString() + "', " + zal_proc.ToString() + ", ";
                                        sql = sql + vat_pln.ToString().Replace(",", ".") + ", " + kwota_pln.ToString().Replace(",", ".") + ", " + vat.ToString().Replace(",", ".") + ", ";
                                        sql = sql + "'" + time_wpl.ToString() + "', 0, 'SPS', '" + data_trg.ToShortDateString() + "', " + num_ewid.ToString() + ", '" + time_rej.ToShortDateString() + "', '" + data_trg.ToString() + "', '" + stat_old + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }


                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                            //Usunięcie tabeli z pamięci
                            dt_zal.Dispose();
                        }
                    }
                }

                //Transfer listy kosztów i przychodów dodatkowych
                if (!id_only) {
                    // Koszty

                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        for (int r = r_od; r <= r_do; r++) {
                            Console.WriteLine("\nKoszty i przychody dodatkowe - rok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Odczyt danych dla danego roku z bazy źródłowej
                            sql = "SELECT * FROM rej_kost WHERE data>={^" + dt_od.ToShortDateString() + "} AND data<{^" + dt_do.AddDays(1).ToShortDateString() + "}";
                            // Costs from rej_kost are written with typ_koszt K, and income from
                            // rej_przy below with P, into the same SPS_KOSZTY table.
                            DataTable dt4 = new DataTable();
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt4); }
                            catch { }
                            adr.Dispose();

                            rc = dt4.Rows.Count;
                            Console.Write("KS: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }

                                sql = "INSERT INTO SPS_KOSZTY (" +
                                "typ_koszt, pozycja, data, dokument, opis, kwota, waluta, kwota_pln, transakcja, oddzial, kategoria, indeks, rodzaj, num_koszt, blokada, id, time_rej) VALUES ";

                                // pdst records whether any row of this batch passed the filter
                                // below; a batch in which every row is filtered out sends nothing.
                                bool pdst = false;
                                for (int j = 0; j < rl; j++) {
                                    //Odczyt danych do elementów składowych polecenia INSERT
                                    int poz_koszt;
                                    DateTime data;
                                    string data_cal;
                                    string opis;
                                    decimal wartosc;
                                    string transakcja;
                                    int oddzial;
                                    string kategoria;
                                    int indeks;
                                    string rodzaj;
                                    int num_koszt;
                                    string blokada;
                                    int id;

                                    int jc = i + j;
                                    if (jc < rc) {
                                        DataRow dr = dt4.Rows[jc];
                                        poz_koszt = Convert.ToInt32(dr["pozycja"]);
                                        data = Convert.ToDateTime(dr["data"]);
                                        // dokument receives the full text of the same data value,
                                        // while the data column gets its short date.
                                        data_cal = dr["data"].ToString();
                                        // The two description lines are joined with a single space
                                        // and are not trimmed.
                                        opis = dr["opis_1"].ToString().Replace("'", "`").Replace("\\", "/") + " " +
                                        dr["opis_2"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // kwota fills both kwota and kwota_pln, waluta is always
                                        // PLN, and time_rej is the text of DateTime.MinValue for
                                        // every row.
                                        wartosc = Convert.ToDecimal(dr["kwota"]);
                                        transakcja = dr["transakcja"].ToString().Replace("'", "`").Replace("\\", "/");
                                        oddzial = Convert.ToInt32(dr["oddzial"]);
                                        kategoria = dr["kategoria"].ToString().Replace("'", "`").Replace("\\", "/");
                                        indeks = Convert.ToInt32(dr["indeks"]);
                                        rodzaj = dr["rodzaj"].ToString().Replace("'", "`").Replace("\\", "/");
                                        num_koszt = Convert.ToInt32(dr["num_koszt"]);
                                        blokada = dr["blokada"].ToString().Replace("'", "`").Replace("\\", "/");
                                        // The Substring(0, 11) in the test below compares exactly
                                        // the eleven characters of the Zlecenie: ( prefix, and it
                                        // is evaluated only when transakcja is non-empty, through
                                        // the short-circuit &&.
                                        id = Convert.ToInt32(dr["id"]);

                                        //Koszty zlecenia serwisowego są pomijane
                                        if (!(transakcja.Length > 0 && opis.Substring(0, 11) == "Zlecenie: (")) {

                                            //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                            sql = sql + "('K', " + poz_koszt.ToString() + ", '" + data.ToShortDateString() + "', '" + data_cal + "', '" + opis + "', " + wartosc.ToString().Replace(",", ".") + ", 'PLN', " + wartosc.ToString().Replace(",", ".") + ", " +
                                            "'" + transakcja + "', " + oddzial.ToString() + ", '" + kategoria + "', " + indeks.ToString() + ", '" + rodzaj + "', " + num_koszt.ToString() + ", '" + blokada + "', " + id.ToString() + ", '" + DateTime.MinValue.ToString() + "')";

                                            //Pomiń przecinek dla ostatniego elementu zbioru
                                            pdst = true;
                                            // Rows are joined with a bare comma here. When rows at
                                            // the end of a batch are filtered out, the last kept
                                            // row still carries its comma, which the check below
                                            // removes: if row 99 is dropped, the comma after row
                                            // 98 is stripped before the statement is sent.
                                            if (j < rl - 1 && jc < (rc - 1)) { sql = sql + ","; }
                                        }
                                    }
                                }

                                if (pdst) {
                                    if (sql.Substring(sql.Length - 1, 1) == ",") {
                                        sql = sql.Substring(0, sql.Length - 1);
                                    }

                                    //Obiekt polecenia SQL
                                    cmd2 = new MySqlCommand(sql, con);

                                    //Wykonanie polecenia SQL
                                    try { cmd2.ExecuteNonQuery(); }
                                    catch {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                            }

                            //Usunięcie tabeli z pamięci
                            dt4.Dispose();


                            // Przychody

                            //Odczyt danych dla danego roku z bazy źródłowej
                            dt4 = new DataTable();
                            // Income rows use the same column list but have no filter and no pdst
                            // flag; every row read is written.
                            sql = "SELECT * FROM rej_przy WHERE data>={^" + dt_od.ToShortDateString() + "} AND data<{^" + dt_do.AddDays(1).ToShortDateString() + "}";
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt4); }
                            catch { }
                            adr.Dispose();

                            rc = dt4.Rows.Count;
                            Console.Write("PR: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }

                                sql = "INSERT INTO SPS_KOSZTY (" +
                                "typ_koszt, pozycja, data, dokument, opis, kwota, waluta, kwota_pln, transakcja, oddzial, kategoria, indeks, rodzaj, num_koszt, blokada, id, time_rej) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {
                                    //Odczyt danych do elementów składowych polecenia INSERT
                                    int poz_koszt;
                                    DateTime data;
                                    string data_cal;
                                    string opis;
                                    decimal wartosc;
                                    string transakcja;
                                    int oddzial;
                                    string kategoria;
                                    int indeks;
                                    string rodzaj;
                                    int num_koszt;
                                    string blokada;
                                    int id;

                                    int jc = i + j;
                                    if (jc < rc) {
                                        DataRow dr = dt4.Rows[jc];
                                        poz_koszt = Convert.ToInt32(dr["pozycja"]);
                                        data = Convert.ToDateTime(dr["data"]);
                                        data_cal = dr["data"].ToString();
                                        opis = dr["opis_1"].ToString().Replace("'", "`").Replace("\\", "/") + " " +
                                        dr["opis_2"].ToString().Replace("'", "`").Replace("\\", "/");
                                        wartosc = Convert.ToDecimal(dr["kwota"]);
                                        transakcja = dr["transakcja"].ToString().Replace("'", "`").Replace("\\", "/");
                                        oddzial = Convert.ToInt32(dr["oddzial"]);
                                        kategoria = dr["kategoria"].ToString().Replace("'", "`").Replace("\\", "/");
                                        indeks = Convert.ToInt32(dr["indeks"]);
                                        rodzaj = dr["rodzaj"].ToString().Replace("'", "`").Replace("\\", "/");
                                        num_koszt = Convert.ToInt32(dr["num_koszt"]);
                                        blokada = dr["blokada"].ToString().Replace("'", "`").Replace("\\", "/");
                                        id = Convert.ToInt32(dr["id"]);

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "('P', " + poz_koszt.ToString() + ", '" + data.ToShortDateString() + "', '" + data_cal + "', '" + opis + "', " + wartosc.ToString().Replace(",", ".") + ", 'PLN', " + wartosc.ToString().Replace(",", ".") + ", " +
                                        "'" + transakcja + "', " + oddzial.ToString() + ", '" + kategoria + "', " + indeks.ToString() + ", '" + rodzaj + "', " + num_koszt.ToString() + ", '" + blokada + "', " + id.ToString() + ", '" + DateTime.MinValue.ToString() + "')";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && jc < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }


                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                            //Usunięcie tabeli z pamięci
                            dt4.Dispose();
                        }
                    }
                }

                //Transfer listy kalkulacji
                if (!id_only) {
                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        for (int r = r_od; r <= r_do; r++) {
                            Console.WriteLine("\nKalkulacje - rok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Odczyt danych dla danego roku z bazy źródłowej
                            sql = "SELECT * FROM kalkulac WHERE time_rej>={^" + dt_od.ToString() + "} AND time_rej<{^" + dt_do.AddDays(1).ToString() + "}";
                            // Here the FoxPro literal gets the full date-time text from ToString
                            // instead of the short date used by most sections; the umowy section
                            // does the same.
                            DataTable dt4 = new DataTable();
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt4); }
                            catch { }
                            adr.Dispose();

                            rc = dt4.Rows.Count;
                            Console.Write("KA: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                if (i % 1000 == 0) { Console.Write("."); }

                                sql = "INSERT INTO SPS_KALK (pozycja, cena_p, waluta_p, kurs_p, cena_w, waluta_w, kurs_w, cena_z, waluta_z, kurs_z, " +
                                "rabat_dp, rabat_dw, rabat_dz, rabat_kp, rabat_kw, rabat_kz, cena_zak, cena_spr, koszt_dod, typ_koszt, koszt_dod2, przy_dod, typ_przy, przy_dod2, " +
                                "koszty, przychody, wynik, marza, narzut, time_rej, prac_rej, time_akc, prac_akc, status, kalk_src, bonus, finans, finans_pro, wyprzedaz, " +
                                "cena_s, bon_prc, bon_kw) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {
                                    //Odczyt danych do elementów składowych polecenia INSERT
                                    int poz;
                                    decimal cena_p;
                                    string waluta_p;
                                    decimal kurs_p;
                                    decimal cena_w;
                                    string waluta_w;
                                    decimal kurs_w;
                                    decimal cena_z;
                                    string waluta_z;
                                    decimal kurs_z;

                                    decimal rabat_dp;
                                    decimal rabat_dw;
                                    decimal rabat_dz;
                                    decimal rabat_kp;
                                    decimal rabat_kw;
                                    decimal rabat_kz;
                                    decimal cena_zak;
                                    decimal cena_spr;
                                    decimal koszt_dod;
                                    string typ_koszt;
                                    decimal koszt_dod2;
                                    decimal przy_dod;
                                    string typ_przy;
                                    decimal przy_dod2;
                                    decimal koszty;
                                    decimal przychody;
                                    decimal wynik;
                                    decimal marza;
                                    decimal narzut;

                                    DateTime time_rej;
                                    int prac_rej;
                                    DateTime time_akc;
                                    int prac_akc;
                                    string status;
                                    string kalk_src;
                                    string bonus;
                                    string finans;
                                    string finans_pro;
                                    string wyprzedaz;

                                    decimal cena_s;
                                    decimal bon_prc;
                                    decimal bon_kw;

                                    int jc = i + j;
                                    if (jc < rc) {
                                        DataRow dr = dt4.Rows[jc];
                                        poz = Convert.ToInt32(dr["pozycja"]);
                                        cena_p = Convert.ToDecimal(dr["cena_p"]);
                                        waluta_p = dr["waluta_p"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kurs_p = Convert.ToDecimal(dr["kurs_p"]);
                                        cena_w = Convert.ToDecimal(dr["cena_w"]);
                                        waluta_w = dr["waluta_w"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kurs_w = Convert.ToDecimal(dr["kurs_w"]);
                                        cena_z = Convert.ToDecimal(dr["cena_z"]);
                                        waluta_z = dr["waluta_z"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kurs_z = Convert.ToDecimal(dr["kurs_z"]);

                                        rabat_dp = Convert.ToDecimal(dr["rabat_dp"]);
                                        rabat_dw = Convert.ToDecimal(dr["rabat_dw"]);
                                        rabat_dz = Convert.ToDecimal(dr["rabat_dz"]);
                                        rabat_kp = Convert.ToDecimal(dr["rabat_kp"]);
                                        rabat_kw = Convert.ToDecimal(dr["rabat_kw"]);
                                        rabat_kz = Convert.ToDecimal(dr["rabat_kz"]);
                                        cena_zak = Convert.ToDecimal(dr["cena_zak"]);
                                        cena_spr = Convert.ToDecimal(dr["cena_spr"]);
                                        koszt_dod = Convert.ToDecimal(dr["koszt_dod"]);
                                        typ_koszt = dr["typ_koszt"].ToString().Replace("'", "`").Replace("\\", "/");
                                        koszt_dod2 = Convert.ToDecimal(dr["koszt_dod2"]);
                                        przy_dod = Convert.ToDecimal(dr["przy_dod"]);
                                        typ_przy = dr["typ_przy"].ToString().Replace("'", "`").Replace("\\", "/");
                                        przy_dod2 = Convert.ToDecimal(dr["przy_dod2"]);
                                        koszty = Convert.ToDecimal(dr["koszty"]);
                                        przychody = Convert.ToDecimal(dr["przychody"]);
                                        wynik = Convert.ToDecimal(dr["wynik"]);
                                        marza = Convert.ToDecimal(dr["marza"]);
                                        narzut = Convert.ToDecimal(dr["narzut"]);

                                        // time_rej and time_akc are converted outside try, and
                                        // prac_rej and prac_akc are written as read, without
                                        // cv_prac.
                                        time_rej = Convert.ToDateTime(dr["time_rej"]);
                                        prac_rej = Convert.ToInt32(dr["prac_rej"]);
                                        time_akc = Convert.ToDateTime(dr["time_akc"]);
                                        prac_akc = Convert.ToInt32(dr["prac_akc"]);
                                        status = dr["status"].ToString().Replace("'", "`").Replace("\\", "/");
                                        kalk_src = dr["kalk_src"].ToString().Replace("'", "`").Replace("\\", "/");
                                        bonus = dr["bonus"].ToString().Replace("'", "`").Replace("\\", "/");
                                        finans = dr["finans"].ToString().Replace("'", "`").Replace("\\", "/");
                                        finans_pro = dr["finans_pro"].ToString().Replace("'", "`").Replace("\\", "/");
                                        wyprzedaz = dr["wyprzedaz"].ToString().Replace("'", "`").Replace("\\", "/");

                                        cena_s = Convert.ToDecimal(dr["cena_s"]);
                                        bon_prc = Convert.ToDecimal(dr["bon_prc"]);
                                        bon_kw = Convert.ToDecimal(dr["bon_kw"]);

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "(" + poz.ToString() + ", " + cena_p.ToString().Replace(",", ".") + ", '" + waluta_p + "', " + kurs_p.ToString().Replace(",", ".") + ", ";
                                        // Each of the three prices is followed by its currency and
                                        // rate, and every decimal is written with a dot.
                                        sql = sql + cena_w.ToString().Replace(",", ".") + ", '" + waluta_w + "', " + kurs_w.ToString().Replace(",", ".") + ", ";
                                        sql = sql + cena_z.ToString().Replace(",", ".") + ", '" + waluta_z + "', " + kurs_z.ToString().Replace(",", ".") + ", ";
                                        sql = sql + rabat_dp.ToString().Replace(",", ".") + ", " + rabat_dw.ToString().Replace(",", ".") + ", " + rabat_dz.ToString().Replace(",", ".") + ", ";
                                        sql = sql + rabat_kp.ToString().Replace(",", ".") + ", " + rabat_kw.ToString().Replace(",", ".") + ", " + rabat_kz.ToString().Replace(",", ".") + ", ";
                                        sql = sql + cena_zak.ToString().Replace(",", ".") + ", " + cena_spr.ToString().Replace(",", ".") + ", ";
                                        sql = sql + koszt_dod.ToString().Replace(",", ".") + ", '" + typ_koszt + "', " + koszt_dod2.ToString().Replace(",", ".") + ", ";
                                        sql = sql + przy_dod.ToString().Replace(",", ".") + ", '" + typ_przy + "', " + przy_dod2.ToString().Replace(",", ".") + ", ";
                                        sql = sql + koszty.ToString().Replace(",", ".") + ", " + przychody.ToString().Replace(",", ".") + ", " + wynik.ToString().Replace(",", ".") + ", " + marza.ToString().Replace(",", ".") + ", " + narzut.ToString().Replace(",", ".") + ", ";
                                        sql = sql + "'" + time_rej.ToString() + "', " + prac_rej.ToString() + ", '" + time_akc.ToString() + "', " + prac_akc.ToString() + ", ";
                                        sql = sql + "'" + status + "', '" + kalk_src + "', '" + bonus + "', '" + finans + "', '" + finans_pro + "', '" + wyprzedaz + "', " + cena_s.ToString().Replace(",", ".") + ", " + bon_prc.ToString().Replace(",", ".") + ", " + bon_kw.ToString().Replace(",", ".") + ")";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && jc < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }

                            //Usunięcie tabeli z pamięci
                            dt4.Dispose();
                        }
                    }
                }

                //Transfer listy ewidencji przebiegu pojazdów

                if (!id_only) {
                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    if (!id_only) {
                        try { con.Open(); }
                        catch { }
                        if (con.State == ConnectionState.Open) {

                            Console.WriteLine("\nEwidencja przebiegu");

                            //Odczyt danych
                            DataTable dt5 = new DataTable();
                            // The mileage log is read whole, not year by year, and written in
                            // batches of 100.
                            sql = "SELECT * FROM ewid_poj";
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt5); }
                            catch { }
                            adr.Dispose();

                            //Zapis rekordów do bazy MySQL
                            rc = dt5.Rows.Count;
                            Console.Write("EW: " + rc.ToString() + " ");
                            rl = 100;
                            for (int i = 0; i < rc; i += rl) {
                                //Fragment instrukcji SQL
                                if (i % 1000 == 0) { Console.Write("."); }
                                sql = "INSERT INTO SPS_EWID_POJ (time_rej, prac_rej, pozycja, nr_rej, vin, data, data_po, cel_wyj, trasa_od, trasa_do, " +
                                "licznik, ilosc_km, licznik_po, typ_kier, kod_kier, kier_opis, time_upd, prac_upd, uwagi, oddzial) VALUES ";
                                for (int j = 0; j < rl; j++) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    int ic = i + j;
                                    if (ic < rc) {

                                        //Odczyt danych do elementów składowych polecenia INSERT
                                        DataRow dr = dt5.Rows[ic];
                                        // data, data_po, time_rej and time_upd are converted
                                        // outside try, so a null date leaves the method.
                                        DateTime time_rej = Convert.ToDateTime(dr["time_rej"]);
                                        // Employee numbers in this section go through cv_prac with
                                        // an empty code rather than P.
                                        int prac_rej = cv_prac("", Convert.ToInt32(dr["prac_rej"]));
                                        int poz = Convert.ToInt32(dr["pozycja"]);
                                        // nr_rej is normalised like the vehicle registration
                                        // numbers: spaces and hyphens removed, upper-cased.
                                        string nr_rej = dr["nr_rej"].ToString().Replace("'", "`").Replace("\\", "/").Replace(" ", "").Replace("-", "").ToUpper().Trim(); ;
                                        string vin = dr["vin"].ToString().Replace("'", "`").Replace("\\", "/");
                                        DateTime data = Convert.ToDateTime(dr["data"]);
                                        DateTime data_po = Convert.ToDateTime(dr["data_po"]);
                                        string cel_wyj = dr["cel_wyj"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string trasa_od = dr["trasa_od"].ToString().Replace("'", "`").Replace("\\", "/");
                                        string trasa_do = dr["trasa_do"].ToString().Replace("'", "`").Replace("\\", "/");
                                        int licznik = Convert.ToInt32(dr["licznik"]);
                                        int ilosc_km = Convert.ToInt32(dr["ilosc_km"]);
                                        int licznik_po = Convert.ToInt32(dr["licznik_po"]);
                                        int paliwo = Convert.ToInt32(dr["paliwo"]);
                                        int paliwo_po = Convert.ToInt32(dr["paliwo_po"]);
                                        string typ_kier = dr["typ_kier"].ToString().Replace("'", "`").Replace("\\", "/");
                                        int kod_kier = Convert.ToInt32(dr["kod_kier"]);
                                        string kier_opis = dr["kier_opis"].ToString().Replace("'", "`").Replace("\\", "/");
                                        DateTime time_upd = Convert.ToDateTime(dr["time_upd"]);
                                        int prac_upd = cv_prac("", Convert.ToInt32(dr["prac_upd"]));
                                        string uwagi = dr["uwagi"].ToString().Replace("'", "`").Replace("\\", "/");
                                        int oddzial = Convert.ToInt32(dr["oddzial"]);

                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "('" + time_rej.ToString() + "', " + prac_rej.ToString() + ", " + poz.ToString() + ", '" + nr_rej + "', '" + vin + "', '" + data.ToShortDateString() + "', '" + data_po.ToShortDateString() + "', '" + cel_wyj + "', '" + trasa_od + "', '" + trasa_do + "', ";
                                        sql = sql + licznik.ToString() + ", " + ilosc_km.ToString() + ", " + licznik_po.ToString() + ", '" + typ_kier + "', " + kod_kier.ToString() + ", '" + kier_opis + "', '" + time_upd.ToString() + "', " + prac_upd.ToString() + ", '" + uwagi + "', " + oddzial.ToString() + ")";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }

                            //Usunięcie tabeli z pamięci
                            dt5.Dispose();
                        }
                    }

                }
                //Transfer listy umów
                if (!id_only) {
                    //Zakres lat transferu
                    int r_od = pocz_historii.Year;
                    int r_do = DateTime.Now.Year;

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {
                        for (int r = r_od; r <= r_do; r++) {
                            Console.WriteLine("\nUmowy - rok: " + r.ToString() + " ");
                            DateTime dt_od = new DateTime(r, 1, 1);
                            DateTime dt_do = new DateTime(r, 12, 31);

                            //Odczyt danych dla danego roku z bazy źródłowej
                            sql = "SELECT * FROM umowy WHERE data>={^" + dt_od.ToString() + "} AND data<{^" + dt_do.AddDays(1).ToString() + "}";
                            DataTable dt6 = new DataTable();
                            adr = new OleDbDataAdapter(sql, dbc);
                            try { adr.Fill(dt6); }
                            catch { }
                            adr.Dispose();

                            rc = dt6.Rows.Count;
                            Console.Write("UM: " + rc.ToString() + " ");

                            //Zapis rekordów do bazy MySQL
                            string[] umowy_px = new string[99];
                            // umowy_px holds px_01 to px_99 at indexes 0 to 98; umowy_py is sized
                            // 20 but only indexes 9 to 19 are used, for py_10 to py_20. Both
                            // arrays are reused for every row and overwritten in those ranges
                            // before each use.
                            string[] umowy_py = new string[20];

                            // Each contract row carries 129 values: 18 fixed columns, 99 px, 11 py
                            // and oddzial. The batch size therefore drops to 10 rows, and it is
                            // set back to 100 at the end of each year.
                            rl = 10;
                            for (int i = 0; i < rc; i += rl) {
                                // With a step of 10, i % 10 is always 0, so every batch prints a
                                // dot.
                                if (i % 10 == 0) { Console.Write("."); }

                                sql = "INSERT INTO SPS_UMOWY (" +
                                "data, pozycja, kontrahent, ktr_SPS, numer, typ, umowa, umowa_z, nazwa_uz, time_rej, prac_rej, status, info, blokada, " +
                                "time_blk, prac_blk, time_del, prac_del, ";

                                // The column names come from the same two index ranges as the
                                // values below, so names and values stay aligned: k = 0 names
                                // px_01, k = 9 names py_10 and k = 19 names py_20.
                                for (int k = 0; k < 99; k++) {
                                    sql = sql + "px_" + (k + 1).ToString("00") + ", ";
                                }
                                for (int k = 9; k < 20; k++) {
                                    sql = sql + "py_" + (k + 1).ToString("00") + ", ";
                                }
                                sql = sql + "oddzial) VALUES ";

                                //Fragment instrukcji SQL zbiorczej
                                for (int j = 0; j < rl; j++) {

                                    //Odczyt parametrów tabeli (wartości liczbowe bez apostrofów, wartości tekstowe i data w apostrofach)
                                    //Odczyt danych do elementów składowych polecenia INSERT
                                    int ic = i + j;
                                    if (ic < rc) {
                                        DataRow dr = dt6.Rows[ic];
                                        int lp;
                                        DateTime data;
                                        string numer;
                                        string typ;
                                        string umowa;
                                        string umowa_z;
                                        string nazwa_uz;
                                        DateTime time_rej;
                                        string status;
                                        string info;
                                        string blokada;
                                        DateTime time_blk;
                                        DateTime time_del;
                                        int kontr;
                                        int oddzial;

                                        lp = Convert.ToInt32(dr["pozycja"]);
                                        data = Convert.ToDateTime(dr["data"]);
                                        numer = dr["numer"].ToString().Replace("'", "`").Replace("\\", "/");
                                        typ = dr["typ"].ToString().Replace("'", "`").Replace("\\", "/");
                                        umowa = dr["umowa"].ToString().Replace("'", "`").Replace("\\", "/");
                                        umowa_z = dr["umowa_z"].ToString().Replace("'", "`").Replace("\\", "/");
                                        nazwa_uz = dr["nazwa_uz"].ToString().Replace("'", "`").Replace("\\", "/");
                                        DateTime data_rej = DateTime.MinValue;
                                        try { data_rej = Convert.ToDateTime(dr["data_rej"]); } catch { }
                                        string godzina = dr["godzina"].ToString().Replace("'", "`").Replace("\\", "/");
                                        info = dr["info"].ToString().Replace("'", "`").Replace("\\", "/");
                                        time_rej = DateTime.MinValue;
                                        try { time_rej = Convert.ToDateTime(dr["time_rej"]); } catch { }
                                        status = dr["status"].ToString().Replace("'", "`").Replace("\\", "/");
                                        blokada = dr["blokada"].ToString().Replace("'", "`").Replace("\\", "/");
                                        time_blk = DateTime.MinValue;
                                        try { time_blk = Convert.ToDateTime(dr["time_blk"]); } catch { }
                                        // The status is overridden by the block and delete times
                                        // compared with time_baz: a later block time gives BLK and
                                        // a later delete time gives DEL, and DEL wins when both
                                        // apply because it is tested second. MinValue, left by a
                                        // failed conversion, never counts as later.
                                        if (time_blk > time_baz) { status = "BLK"; }
                                        kontr = Convert.ToInt32(dr["kontrahent"]);
                                        oddzial = Convert.ToInt32(dr["oddzial"]);
                                        string rodzaj = dr["rodzaj"].ToString().Replace("'", "`").Replace("\\", "/");
                                        time_del = DateTime.MinValue;
                                        try { time_del = Convert.ToDateTime(dr["time_del"]); } catch { }
                                        if (time_del > time_baz) { status = "DEL"; }

                                        for (int k = 0; k < 99; k++) {
                                            umowy_px[k] = dr["px_" + (k + 1).ToString("00")].ToString().Replace("'", "`").Replace("\\", "/");
                                        }
                                        for (int k = 9; k < 20; k++) {
                                            umowy_py[k] = dr["py_" + (k + 1).ToString("00")].ToString().Replace("'", "`").Replace("\\", "/");
                                        }
                                        //Fragment instrukcji SQL (dane liczbowe bez apostrofów, dane tekstowe pomiędzy apostrofami)
                                        sql = sql + "('" + data.ToShortDateString() + "', " + lp.ToString() + ", 0, " + kontr.ToString() + ", '" + numer + "', '" + typ + "', '" + umowa + "', '" + umowa_z + "', '" + nazwa_uz + "', ";
                                        // kontrahent is written as 0 and the raw source code as
                                        // ktr_SPS; prac_rej, prac_blk and prac_del are always 0.
                                        sql = sql + "'" + time_rej.ToString() + "', 0, '" + status + "', '" + info + "', '" + blokada + "', '" + time_blk.ToString() + "', 0, '" + time_del.ToString() + "', 0, ";
                                        for (int k = 0; k < 99; k++) {
                                            sql = sql + "'" + umowy_px[k] + "', ";
                                        }
                                        for (int k = 9; k < 20; k++) {
                                            sql = sql + "'" + umowy_py[k] + "', ";
                                        }
                                        sql = sql + oddzial.ToString() + ")";

                                        //Pomiń przecinek dla ostatniego elementu zbioru
                                        if (j < rl - 1 && ic < (rc - 1)) { sql = sql + ", "; }
                                    }
                                }

                                //Obiekt polecenia SQL
                                cmd2 = new MySqlCommand(sql, con);

                                //Wykonanie polecenia SQL
                                try { cmd2.ExecuteNonQuery(); }
                                catch {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }

                            //Usunięcie tabeli z pamięci
                            dt6.Dispose();
                            // Restores the default batch size after the contract batches of 10.
                            rl = 100;
                        }
                    }
                }

                //Transfer list odwzorowania Towar na SPS
                if (!id_only) {
                    Console.Write("\nTransfer listy kategorii zakupu i sprzedaży");

                    //Odczyt danych
                    sql = "SELECT * FROM typy_spr";
                    adr = new OleDbDataAdapter(sql, dbc);
                    dt = new DataTable();
                    // This Fill is not in try, so a read error on typy_spr ends the method; the
                    // kolory, trim and typy reads below work the same way.
                    adr.Fill(dt);
                    adr.Dispose();

                    rc = dt.Rows.Count;
                    Console.WriteLine(" " + rc.ToString());

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {

                        //Instrukcja INSERT dla pełnego zbioru danych 
                        sql = "INSERT INTO SPS_KATSZ (typ_op, kod, opis, konto_kst, konto_spr, konto_mag, uwagi, typ_num, num_koszt, konto_bn) VALUES ";

                        // All qualifying rows go into one statement with no batching; each tuple
                        // ends with a comma and a space, which are trimmed off after the loop.
                        for (int i = 0; i < dt.Rows.Count; i++) {
                            //Właściwe dane do Insert
                            string typ_op = dt.Rows[i]["typ_op"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            // The source typ_spr column becomes kod, and uwagi is always empty.
                            string kod = dt.Rows[i]["typ_spr"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            string opis = dt.Rows[i]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            string konto_kst = dt.Rows[i]["konto_kst"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            string konto_spr = dt.Rows[i]["konto_spr"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            string konto_mag = dt.Rows[i]["konto_mag"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            int typ_num = Convert.ToInt32(dt.Rows[i]["typ_num"]);
                            string konto_bn = dt.Rows[i]["konto_bn"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            int num_koszt = Convert.ToInt32(dt.Rows[i]["num_koszt"]);

                            // Only operation types Z and S are sent; other rows are read but
                            // skipped, though a dot is still printed for each row.
                            if (typ_op == "Z" || typ_op == "S") {
                                //Instrukcja INSERT dla pojedynczego rekordu
                                sql = sql + "('" + typ_op + "', '" + kod + "', '" + opis + "', '" + konto_kst + "', '" + konto_spr + "', '" + konto_mag + "', '', " + typ_num.ToString() + ", " + num_koszt.ToString() + ", '" + konto_bn + "'), ";
                            }
                            Console.Write(".");
                        }
                        //Odcinek przecinka końcowego
                        sql = sql.Trim();
                        if (sql.Substring(sql.Length - 1, 1) == ",") {
                            sql = sql.Substring(0, sql.Length - 1);
                        }

                        //Instrukcja DML Insert
                        cmd2 = new MySqlCommand(sql, con);

                        //Wykonanie polecenia SQL
                        try { cmd2.ExecuteNonQuery(); }
                        catch {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                    }
                    // The connection is closed here and opened again for each dictionary below.
                    con.Close();

                 

                //Transfer listy kolorów pojazdów
                    Console.Write("\nTransfer słownika kolorów");

                    //Odczyt danych
                    sql = "SELECT * FROM kolory";
                    adr = new OleDbDataAdapter(sql, dbc);
                    dt = new DataTable();
                    adr.Fill(dt);
                    adr.Dispose();

                    rc = dt.Rows.Count;
                    Console.WriteLine(" " + rc.ToString());

                    // An empty colour table sends nothing and leaves the connection closed; the
                    // trim dictionary below is guarded the same way.
                    if (rc > 0) {
                        //Nawiązanie połączenia z bazą MySQL
                        try { con.Open(); }
                        catch { }
                        if (con.State == ConnectionState.Open) {

                            //Instrukcja INSERT dla pełnego zbioru danych 
                            sql = "INSERT INTO SPS_KOLOR (kod, opis) VALUES ";

                            // Colour codes and descriptions are trimmed and escaped and written as
                            // one multi-row INSERT into SPS_KOLOR.
                            for (int i = 0; i < dt.Rows.Count; i++) {
                                //Właściwe dane do Insert
                                string kod = dt.Rows[i]["kod"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                                string opis = dt.Rows[i]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            
                                //Instrukcja INSERT dla pojedynczego rekordu
                                sql = sql + "('" + kod + "', '" + opis + "'), ";
                                Console.Write(".");
                            }
                            //Odcinek przecinka końcowego
                            sql = sql.Trim();
                            if (sql.Substring(sql.Length - 1, 1) == ",") {
                                sql = sql.Substring(0, sql.Length - 1);
                            }

                            //Instrukcja DML Insert
                            cmd2 = new MySqlCommand(sql, con);

                            //Wykonanie polecenia SQL
                            try { cmd2.ExecuteNonQuery(); }
                            catch {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }
                        con.Close();
                    }

                //Transfer listy tapicerek
                Console.Write("\nTransfer słownika tapicerek");

                    //Odczyt danych
                    sql = "SELECT * FROM trim";
                    adr = new OleDbDataAdapter(sql, dbc);
                    dt = new DataTable();
                    adr.Fill(dt);
                    adr.Dispose();

                    rc = dt.Rows.Count;
                    Console.WriteLine(" " + rc.ToString());

                    if (rc > 0) {
                        //Nawiązanie połączenia z bazą MySQL
                        try { con.Open(); }
                        catch { }
                        if (con.State == ConnectionState.Open) {

                            //Instrukcja INSERT dla pełnego zbioru danych 
                            sql = "INSERT INTO SPS_TRIM (kod, opis) VALUES ";

                            // Trim codes follow the same single-statement pattern, written to
                            // SPS_TRIM.
                            for (int i = 0; i < dt.Rows.Count; i++) {
                                //Właściwe dane do Insert
                                string kod = dt.Rows[i]["kod"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                                string opis = dt.Rows[i]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            
                                //Instrukcja INSERT dla pojedynczego rekordu
                                sql = sql + "('" + kod + "', '" + opis + "'), ";
                                Console.Write(".");
                            }
                            //Odcinek przecinka końcowego
                            sql = sql.Trim();
                            if (sql.Substring(sql.Length - 1, 1) == ",") {
                                sql = sql.Substring(0, sql.Length - 1);
                            }

                            //Instrukcja DML Insert
                            cmd2 = new MySqlCommand(sql, con);

                            //Wykonanie polecenia SQL
                            try { cmd2.ExecuteNonQuery(); }
                            catch {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }
                        con.Close();
                    }

                //Transfer listy typów pojazdów
                Console.Write("\nTransfer typów pojazdów");

                    //Odczyt danych
                    sql = "SELECT * FROM typy";
                    adr = new OleDbDataAdapter(sql, dbc);
                    dt = new DataTable();
                    adr.Fill(dt);
                    adr.Dispose();

                    rc = dt.Rows.Count;
                    Console.WriteLine(" " + rc.ToString());

                    //Nawiązanie połączenia z bazą MySQL
                    try { con.Open(); }
                    catch { }
                    if (con.State == ConnectionState.Open) {

                        //Instrukcja INSERT dla pełnego zbioru danych 
                        sql = "INSERT INTO SPS_TYPY (kod, opis) VALUES ";

                        for (int i = 0; i < dt.Rows.Count; i++) {
                            //Właściwe dane do Insert
                            string kod = dt.Rows[i]["typ_poj"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;
                            string opis = dt.Rows[i]["opis"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim(); ;

                            //Instrukcja INSERT dla pojedynczego rekordu
                            sql = sql + "('" + kod + "', '" + opis + "'), ";
                            Console.Write(".");
                        }
                        //Odcinek przecinka końcowego
                        sql = sql.Trim();
                        if (sql.Substring(sql.Length - 1, 1) == ",") {
                            sql = sql.Substring(0, sql.Length - 1);
                        }

                        //Instrukcja DML Insert
                        cmd2 = new MySqlCommand(sql, con);

                        //Wykonanie polecenia SQL
                        try { cmd2.ExecuteNonQuery(); }
                        catch {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                    }
                    con.Close();
                }

                //Zwolnienie zasobów bazy danych
                dbc.Close();
                // The FoxPro connection is released before the text files are read, since the last
                // step needs only MySQL and the folder.
                dbc.Dispose();

                Console.WriteLine("\nDefinicje umów");

                //Nawiązanie połączenia z bazą MySQL
                try { con.Open(); }
                catch { }
                if (con.State == ConnectionState.Open) {


                    var path_dir = new DirectoryInfo(pth);
                    // GetFiles matches umowa_*.txt directly in pth, not in subfolders, and every
                    // match becomes one tuple of a single INSERT into SPS_UMDEF.
                    FileInfo[] files = path_dir.GetFiles("umowa_*.txt");

                    sql = "INSERT INTO SPS_UMDEF (numer, nazwa, tresc, time_rej) VALUES ";

                    int c_umow = 0;
                    foreach (FileInfo file in files) {
                        string fl = @file.Name;

                        //Odczyt właściwej treści dokumentu
                        fbd = pth + "\\" + fl;

                        //Odczyt treści umowy z pliku umowa_NRUMOWY.txt
                        string tresc_txt = File.ReadAllText(@fbd, Encoding.GetEncoding("Windows-1250"));

                        //Odczyt numeru umowy z pliku
                        string num = "";
                        // The contract number is made of every digit in the file name, in order:
                        // umowa_12.txt gives 12, and umowa_3_b2.txt gives 32.
                        for (int i = 0; i < fl.Length; i++) {
                            string s1 = fl.Substring(i, 1);
                            if ("01234567890".Contains(s1)) {
                                num = num + s1;
                            }
                        }

                        int num_umowy = 0;
                        // A name with no digits gives an empty string, which Convert.ToInt32
                        // rejects, and a digit string too large for int overflows; in both cases
                        // the number stays 0.
                        try { num_umowy = Convert.ToInt32(num); }
                        catch { }

                        Console.WriteLine("Umowa numer: " + num_umowy.ToString());

                        // The file text is read as Windows-1250, trimmed and escaped like the
                        // table data; nazwa is built from the number, and time_rej is the moment
                        // of the run.
                        sql = sql + "(" + num_umowy.ToString() + ", 'Umowa numer: " + num_umowy.ToString() + "', '" + tresc_txt.Trim().Replace("'", "`").Replace("\\", "/") + "', '" + DateTime.Now.ToString() + "'), ";

                        c_umow++;
                    }

                    //Odcinek przecinka końcowego

                    sql = sql.Trim();
                    // Trim removes the trailing space and Substring drops the last character, the
                    // comma after the final tuple. With no files the text is cut short as well,
                    // but c_umow stays 0 and nothing is sent.
                    sql = sql.Substring(0, sql.Length - 1);


                    //Instrukcja DML Insert
                    if (c_umow > 0) {
                        cmd2 = new MySqlCommand(sql, con);

                        //Wykonanie polecenia SQL
                        try { cmd2.ExecuteNonQuery(); }
                        catch {
                            Console.Write("ERR");
                            trace.zap_linia(sql);
                        }
                    }
                }
                // Closes the MySQL connection for the last time, inside the branch taken only when
                // the FoxPro connection had opened.
                con.Close();
            }
            // The only return: true, whether or not the sections ran or their batches succeeded.
            return true;
        }
    }
}
