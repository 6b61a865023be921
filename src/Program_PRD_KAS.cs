/*
 * Copies Visual FoxPro data, read through the VFPOLEDB provider, into MySQL tables. trans_PRD
 * opens PRD.DBC under the given folder and runs five passes in a fixed order: operacje, maszyny,
 * ZLECENIA, ZLEC_OP and REZERW, each into a PRD_ table. trans_KAS opens KASA.DBC and copies
 * faktury rows dated after pocz_historii into KAS_FAKTURY, using statements of up to 100 rows. In
 * both methods the FoxPro connection stays open for the whole run, while the MySQL connection is
 * opened and closed around the work. A failed insert prints ERR and hands its SQL text to
 * trace.zap_linia instead of stopping the run, and both methods return true once they reach their
 * end.
 */
using System;
using System.Data;
using System.Data.OleDb;

using MySql.Data.MySqlClient;

namespace elronex
{
    partial class Program
    {
        /// <summary>
        /// transfer modułu produkcji
        /// </summary>
        static private bool trans_PRD(string pth, string con_s)
        {
            string fil_name = "";
            string form_sql = "";
            // Only used as the modulus for progress dots in the ZLEC_OP and REZERW passes, where a
            // dot prints at rows 0, 100, 200 and so on. It is set back to 100 at the start of each
            // later pass.
            int trn_cnt = 100;
            int tot_rec = 0;
            DataTable my_dt = null;
            OleDbConnection my_con = null;
            OleDbCommand my_cmd = null;
            // One adapter serves every SELECT below. Each pass swaps in a new SelectCommand and
            // fills a fresh DataTable.
            OleDbDataAdapter my_adp = new OleDbDataAdapter();
            MySqlConnection sql_con = new MySqlConnection(con_s);
            MySqlCommand sql_cmd = null;

            // A backslash is added here, so pth is expected without a trailing one. For example,
            // C:\data gives C:\data\PRD.DBC as the FoxPro database container.
            fil_name = pth + @"\PRD.DBC";
            my_dt = new DataTable();
            my_con = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + fil_name);
            // Open is not wrapped in try, so a container that cannot be opened throws to the
            // caller before any MySQL work starts.
            my_con.Open();
            if (my_con.State == ConnectionState.Open)
            {
                sql_con = new MySqlConnection(con_s);
                Console.Write("\nTransfer katalogu operacji");

                my_dt = new DataTable();
                form_sql = "SELECT * FROM operacje";
                my_cmd = new OleDbCommand(form_sql, my_con);
                my_adp.SelectCommand = my_cmd;
                // Unlike the Fill calls for ZLECENIA, ZLEC_OP and REZERW, this one is not wrapped
                // in try, so a failing operacje query ends the method with an exception.
                my_adp.Fill(my_dt);
                int i_op, j_iw, i, j;
                string ikod, iopis, ibar, iw;
                tot_rec = my_dt.Rows.Count;
                Console.Write("  " + tot_rec.ToString());
                // The MySQL connection is opened per pass and closed after it. An Open that throws
                // is not caught and ends the method.
                sql_con.Open();
                if (sql_con.State == ConnectionState.Open)
                {
                    for (i = 0; i < tot_rec; i++)
                    {
                        // These Convert calls run outside any try. A DBNull or non-numeric value
                        // in op_ind, ind_wyr, czas_p or czas_o throws and stops the whole transfer
                        // rather than skipping the row.
                        i_op = Convert.ToInt32(my_dt.Rows[i]["op_ind"]);
                        j_iw = Convert.ToInt32(my_dt.Rows[i]["ind_wyr"]);
                        // Text fields have apostrophes turned into backticks and backslashes into
                        // slashes before trimming, so a'b\c followed by spaces becomes a`b/c. Most
                        // text columns in both methods get the same treatment, even though values
                        // travel as parameters.
                        iopis = my_dt.Rows[i]["nazwa"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        iw = my_dt.Rows[i]["jedn_miary"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        ibar = my_dt.Rows[i]["bar_id"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        j = Convert.ToInt32(my_dt.Rows[i]["czas_p"]);
                        int jo = Convert.ToInt32(my_dt.Rows[i]["czas_o"]);
                        ikod = my_dt.Rows[i]["info"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        // There is one INSERT and one command per source row, so a failing row
                        // costs only itself: the catch prints ERR and the loop moves on. The
                        // source field info lands in komentarz.
                        form_sql  = "INSERT INTO PRD_KATALOG (kod, opis, bar_code, komentarz, indeks, czas_p, czas_o) VALUES (";
                        form_sql += "@kod, @opis, @bar_code, @komentarz, @indeks, @czas_p, @czas_o)";
                        sql_cmd = new MySqlCommand(form_sql, sql_con);
                        // kod is op_ind as eight zero-padded digits: 42 gives 00000042 and -5
                        // gives -00000005. ZLEC_OP rows format their operacja value the same way,
                        // so the texts match for equal numbers.
                        sql_cmd.Parameters.AddWithValue("@kod", i_op.ToString("00000000"));
                        sql_cmd.Parameters.AddWithValue("@opis", iopis);
                        sql_cmd.Parameters.AddWithValue("@bar_code", ibar);
                        sql_cmd.Parameters.AddWithValue("@komentarz", ikod);
                        sql_cmd.Parameters.AddWithValue("@indeks", j_iw);
                        sql_cmd.Parameters.AddWithValue("@czas_p", j);
                        sql_cmd.Parameters.AddWithValue("@czas_o", jo);
                        try
                        {
                            sql_cmd.ExecuteNonQuery();
                            Console.Write(".");
                        }
                        catch
                        {
                            Console.Write("ERR");
                            // Only the statement text with its @ placeholders is logged, not the
                            // parameter values, so for these single-row inserts every logged line
                            // reads the same.
                            trace.zap_linia(form_sql);
                        }
                    }
                }
                sql_con.Close();

                Console.Write("\nTransfer listy stanowisk / maszyn");
                // A new DataTable is needed because Fill adds rows to whatever table it is given.
                // Reusing the operacje table would send its rows to PRD_STANOWISKA as well.
                my_dt = new DataTable();
                form_sql = "SELECT * FROM maszyny";
                my_cmd = new OleDbCommand(form_sql, my_con);
                my_adp.SelectCommand = my_cmd;
                my_adp.Fill(my_dt);
                tot_rec = my_dt.Rows.Count;
                Console.Write("  " + tot_rec.ToString());
                sql_con.Open();
                int ms_ind;
                string ms_nazwa, ms_ser, ms_info;
                if (sql_con.State == ConnectionState.Open)
                {
                    for (i = 0; i < tot_rec; i++)
                    {
                        ms_ind = Convert.ToInt32(my_dt.Rows[i]["ms_ind"]);
                        // Source columns map crosswise onto the local names. bar_id is held in
                        // ms_nazwa and written to bar_code, nazwa is held in ms_ser and written to
                        // nazwa, and serial_no is held in ikod and written to serial_no.
                        ms_nazwa = my_dt.Rows[i]["bar_id"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        ms_ser = my_dt.Rows[i]["nazwa"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        ms_info = my_dt.Rows[i]["info"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        ikod = my_dt.Rows[i]["serial_no"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        form_sql  = "INSERT INTO PRD_STANOWISKA (kod, nazwa, bar_code, serial_no, komentarz) VALUES (";
                        form_sql += "@kod, @nazwa, @bar_code, @serial_no, @komentarz)";
                        sql_cmd = new MySqlCommand(form_sql, sql_con);
                        // kod uses the same eight-digit padding as PRD_KATALOG. ZLEC_OP rows
                        // format their maszyna value the same way when writing
                        // PRD_ZLEC_DET.maszyna.
                        sql_cmd.Parameters.AddWithValue("@kod", ms_ind.ToString("00000000"));
                        sql_cmd.Parameters.AddWithValue("@nazwa", ms_ser);
                        sql_cmd.Parameters.AddWithValue("@bar_code", ms_nazwa);
                        sql_cmd.Parameters.AddWithValue("@serial_no", ikod);
                        sql_cmd.Parameters.AddWithValue("@komentarz", ms_info);
                        try
                        {
                            sql_cmd.ExecuteNonQuery();
                            Console.Write(".");
                        }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(form_sql);
                        }
                    }
                }
                sql_con.Close();


                my_dt = new DataTable();
                Console.Write("\nTransfer listy zleceń produkcyjnych");
                form_sql = "SELECT * FROM ZLECENIA";
                my_cmd = new OleDbCommand(form_sql, my_con);
                my_adp.SelectCommand = my_cmd;
                // A failing Fill is swallowed here and leaves the table empty, so the pass prints
                // 0 and the tot_rec check below skips the INSERT.
                try { my_adp.Fill(my_dt); }
                catch { }
                tot_rec = my_dt.Rows.Count;
                Console.Write("  " + tot_rec.ToString());
                sql_con.Open();
                if (sql_con.State == ConnectionState.Open)
                {
                    trn_cnt = 100;
                    sql_cmd = new MySqlCommand("", sql_con);
                    // From this pass on, every source row goes into one multi-row INSERT executed
                    // once after the loop. The parameters of all rows pile up on this single
                    // command.
                    form_sql = "INSERT INTO PRD_ZLECENIA (zlecenie, wydzial, data, opis, priorytet, num_zam, status, stat_handl, karta_tech, kontrahent, komentarz) VALUES ";
                    for (i = 0; i < tot_rec; i++)
                    {
                        DataRow dr1 = my_dt.Rows[i];
                        int idm_id = Convert.ToInt32(dr1["zlecenie"]);
                        int np_mag = Convert.ToInt32(dr1["numer"]);
                        // data and data_start are converted outside try, so a null date throws.
                        // Only time_kon falls back to DateTime.MinValue when it cannot be
                        // converted.
                        DateTime dt_dat = Convert.ToDateTime(dr1["data"]);
                        DateTime dt_start = Convert.ToDateTime(dr1["data_start"]);
                        string sts = dr1["status"].ToString();
                        string stsVw = dr1["hidden"].ToString();
                        string tres = dr1["opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        string ikom = dr1["info"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        int prio = Convert.ToInt32(dr1["priorytet"]);
                        int kontrahent = Convert.ToInt32(dr1["kontrahent"]);
                        string stat_handl = dr1["stat_handl"].ToString();
                        string karta_tech = dr1["karta_tech"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        string numer_zlec = dr1["num_zam"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        DateTime dt_real_kon = DateTime.MinValue; try { dt_real_kon = Convert.ToDateTime(dr1["time_kon"]); } catch { }
                        // Each row's parameters get a prefix built from its index, so row 3 gives
                        // @r3_zlecenie. This keeps every name unique within the one command.
                        string prm = "@r" + i + "_";
                        // The first tuple opens with a bare parenthesis and later ones with a
                        // comma, so three rows yield VALUES (...), (...), (...) with no trailing
                        // comma.
                        if (i == 0) form_sql += "(";
                        else form_sql += ", (";
                        // wydzial is the literal 1 for every row, not a parameter.
                        form_sql += prm + "zlecenie, 1, " + prm + "data, " + prm + "opis, " + prm + "priorytet, " + prm + "num_zam, ";
                        form_sql += prm + "status, " + prm + "stat_handl, " + prm + "karta_tech, " + prm + "kontrahent, " + prm + "komentarz)";
                        sql_cmd.Parameters.AddWithValue(prm + "zlecenie", idm_id);
                        // The date goes as ToShortDateString text, so its layout follows the
                        // current culture, and the MySQL column has to accept that form.
                        sql_cmd.Parameters.AddWithValue(prm + "data", dt_dat.ToShortDateString());
                        sql_cmd.Parameters.AddWithValue(prm + "opis", tres);
                        sql_cmd.Parameters.AddWithValue(prm + "priorytet", prio);
                        sql_cmd.Parameters.AddWithValue(prm + "num_zam", numer_zlec);
                        sql_cmd.Parameters.AddWithValue(prm + "status", sts);
                        sql_cmd.Parameters.AddWithValue(prm + "stat_handl", stat_handl);
                        sql_cmd.Parameters.AddWithValue(prm + "karta_tech", karta_tech);
                        sql_cmd.Parameters.AddWithValue(prm + "kontrahent", kontrahent);
                        sql_cmd.Parameters.AddWithValue(prm + "komentarz", ikom);
                        // A dot prints for every tenth row, at rows 0, 10 and 20, so 25 rows print
                        // three dots.
                        if (i % 10 == 0) Console.Write(".");
                    }
                    // With zero rows the VALUES list would be empty, so nothing is sent. Otherwise
                    // a single exception covers the whole table and gives one ERR and one logged
                    // statement.
                    if (tot_rec>0) 
                    {
                        sql_cmd.CommandText = form_sql;
                        try { sql_cmd.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(form_sql); }
                    }
                    my_dt.Dispose();
                }
                sql_con.Close();


                DataTable my_dt_zlo = new DataTable();
                Console.Write("\nTransfer treści zleceń produkcyjnych - czynności");
                form_sql = "SELECT * FROM ZLEC_OP";
                my_cmd = new OleDbCommand(form_sql, my_con);
                my_adp.SelectCommand = my_cmd;
                try { my_adp.Fill(my_dt_zlo); }
                catch { }
                tot_rec = my_dt_zlo.Rows.Count;
                Console.Write("  " + tot_rec.ToString());
                sql_con.Open();
                int idm_op, op_kod, ind, czas_real;
                int maszyna, pracownik, prac_2, prac_3, prac_4, prac_5;
                decimal idm_szt, idm_gotowe;
                string jedn_m, idm_info;
                DateTime data_kon, data_wykon;
                if (sql_con.State == ConnectionState.Open)
                {
                    trn_cnt = 100;
                    sql_cmd = new MySqlCommand("", sql_con);
                    // ZLEC_OP rows go to PRD_ZLEC_DET as one multi-row INSERT. Many columns are
                    // fixed literals inside the tuple rather than parameters.
                    form_sql = "INSERT INTO PRD_ZLEC_DET (zlecenie, licz_porz, indeks, kod, opis, jedn_miary, typ_oper, ilosc, rezerwacja, gotowe, zwrot, ";
                    form_sql += "cenaz, wart_z, magazyn, doradca, mech_1, udzial_1, mech_2, mech_3, mech_4, mech_5, ";
                    form_sql += "time_rej, prac_rej, time_start, prac_start, system, maszyna) VALUES ";
                    for (i = 0; i < tot_rec; i++)
                    {
                        DataRow dr1 = my_dt_zlo.Rows[i];
                        int idm_id = Convert.ToInt32(dr1["zlecenie"]);
                        op_kod = Convert.ToInt32(dr1["operacja"]);
                        idm_op = Convert.ToInt32(dr1["lp"]);
                        maszyna = Convert.ToInt32(dr1["maszyna"]);
                        // data and data_start fall back to DateTime.MinValue when they do not
                        // convert. The integer and decimal fields below still throw on null.
                        data_wykon = DateTime.MinValue; try { data_wykon = Convert.ToDateTime(dr1["data"]); } catch { }
                        data_kon = DateTime.MinValue; try { data_kon = Convert.ToDateTime(dr1["data_start"]); } catch { }
                        string godz_kon = dr1["godz_start"].ToString();
                        int czas_nom = Convert.ToInt32(dr1["czas_nom"]);
                        czas_real = Convert.ToInt32(dr1["czas_real"]);
                        int czas_jedn = Convert.ToInt32(dr1["czas_jedn"]);
                        idm_info = dr1["opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
    string ikom_1 = dr1["info"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        idm_szt = Convert.ToDecimal(dr1["ilosc"]);
                        jedn_m = dr1["jedn_miary"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        idm_gotowe = Convert.ToDecimal(dr1["gotowe"]);

                        pracownik = Convert.ToInt32(dr1["pracownik"]);
                        prac_2 = Convert.ToInt32(dr1["prac_2"]);
                        prac_3 = Convert.ToInt32(dr1["prac_3"]);
                        prac_4 = Convert.ToInt32(dr1["prac_4"]);
                        prac_5 = Convert.ToInt32(dr1["prac_5"]);

                        ind = Convert.ToInt32(dr1["indeks"]);
                        string prm = "@r" + i + "_";
                        if (i == 0) form_sql += "(";
                        else form_sql += ", (";
                        // Each tuple has fixed values: typ_oper 'U', rezerwacja and zwrot 0, and
                        // system 'PRD' at the end. These set the rows apart from the REZERW rows
                        // stored in the same table with 'C' and 'MGZ'.
                        form_sql += prm + "zlecenie, " + prm + "licz_porz, " + prm + "indeks, " + prm + "kod, " + prm + "opis, " + prm + "jedn_miary, 'U', ";
                        form_sql += prm + "ilosc, 0, " + prm + "gotowe, 0, ";
                        // cenaz, wart_z, magazyn and doradca are 0. pracownik fills mech_1 with
                        // udzial_1 fixed at 100, prac_2 to prac_5 fill mech_2 to mech_5, and
                        // prac_rej and prac_start are written as 0.
                        form_sql += "0, 0, 0, 0, " + prm + "mech_1, 100, " + prm + "mech_2, " + prm + "mech_3, " + prm + "mech_4, " + prm + "mech_5, ";
                        form_sql += prm + "time_rej, 0, " + prm + "time_start, 0, ";
                        form_sql += "'PRD', " + prm + "maszyna)";
                        sql_cmd.Parameters.AddWithValue(prm + "zlecenie", idm_id);
                        sql_cmd.Parameters.AddWithValue(prm + "licz_porz", idm_op);
                        sql_cmd.Parameters.AddWithValue(prm + "indeks", ind);
                        // kod is operacja padded to eight digits, the same text PRD_KATALOG.kod
                        // received for a matching op_ind.
                        sql_cmd.Parameters.AddWithValue(prm + "kod", op_kod.ToString("00000000"));
                        sql_cmd.Parameters.AddWithValue(prm + "opis", idm_info);
                        sql_cmd.Parameters.AddWithValue(prm + "jedn_miary", jedn_m);
                        sql_cmd.Parameters.AddWithValue(prm + "ilosc", idm_szt);
                        sql_cmd.Parameters.AddWithValue(prm + "gotowe", idm_gotowe);
                        sql_cmd.Parameters.AddWithValue(prm + "mech_1", pracownik);
                        sql_cmd.Parameters.AddWithValue(prm + "mech_2", prac_2);
                        sql_cmd.Parameters.AddWithValue(prm + "mech_3", prac_3);
                        sql_cmd.Parameters.AddWithValue(prm + "mech_4", prac_4);
                        sql_cmd.Parameters.AddWithValue(prm + "mech_5", prac_5);
                        // time_rej is data_start on its own in the default DateTime.ToString form.
                        // time_start is the cv_tot result for data_start and the godz_start text.
                        // Both are sent as strings.
                        sql_cmd.Parameters.AddWithValue(prm + "time_rej", data_kon.ToString());
                        sql_cmd.Parameters.AddWithValue(prm + "time_start", cv_tot(data_kon, godz_kon).ToString());
                        sql_cmd.Parameters.AddWithValue(prm + "maszyna", maszyna.ToString("00000000"));
                        // trn_cnt is 100 here, so dots appear at rows 0, 100 and 200, and 250 rows
                        // print three dots.
                        if (i % trn_cnt == 0) Console.Write(".");
                    }
                    if (tot_rec > 0)
                    {
                        sql_cmd.CommandText = form_sql;
                        try { sql_cmd.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(form_sql); }
                    }
                    my_dt_zlo.Dispose();
                }
                sql_con.Close();

                DataTable my_dt_zlm = new DataTable();
                Console.Write("\nTransfer treści zleceń produkcyjnych - materiały");
                // Only the listed REZERW columns are fetched. If the query fails, the table stays
                // empty and the pass writes nothing.
                form_sql = "SELECT zlecenie, indeks, nazwa, kod_prod, jedn_miary, stat_sp, ";
                form_sql += "ilosc, rezerwacja, gotowe, realizacja, wydano, zwrot, cenaz, wart_z, magazyn, zestaw, data_rej, godz_rej, data_upd, godz_upd ";
                form_sql += "FROM REZERW";
                my_cmd = new OleDbCommand(form_sql, my_con);
                my_adp.SelectCommand = my_cmd;
                try { my_adp.Fill(my_dt_zlm); }
                catch { }
                tot_rec = my_dt_zlm.Rows.Count;
                Console.Write("  " + tot_rec.ToString());
                sql_con.Open();
                decimal dm_szt, dm_wydano, dm_rezerw, dm_cenaz, dm_wart, dm_real, dm_zwrot, dm_gotowe;
                string dm_jedn_m, dm_zest, dm_stsp;
                int mag_id;
                if (sql_con.State == ConnectionState.Open)
                {
                    trn_cnt = 100;
                    sql_cmd = new MySqlCommand("", sql_con);
                    // These rows share PRD_ZLEC_DET with the ZLEC_OP rows but use their own column
                    // list, which adds realizacja, wydano, zestaw, stat_sp and the update time and
                    // user.
                    form_sql = "INSERT INTO PRD_ZLEC_DET (zlecenie, licz_porz, indeks, kod, opis, jedn_miary, typ_oper, ilosc, rezerwacja, realizacja, gotowe, zwrot, wydano, ";
                    form_sql += "cenaz, wart_z, magazyn, zestaw, stat_sp, ";
                    form_sql += "time_rej, prac_rej, time_upd, prac_upd, system) VALUES ";
                    for (i = 0; i < tot_rec; i++)
                    {
                        DataRow dr1 = my_dt_zlm.Rows[i];
                        int idm_id = Convert.ToInt32(dr1["zlecenie"]);
                        int ind_inp = Convert.ToInt32(dr1["indeks"]);
                        string ikod_inp = dr1["kod_prod"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        string inazwa_inp = dr1["nazwa"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        // Every REZERW row gets licz_porz 1. Its kod is kod_prod as cleaned text,
                        // not a padded number.
                        idm_op = 1;
                        DateTime idm_data = DateTime.MinValue; try { idm_data = Convert.ToDateTime(dr1["data_rej"]); } catch { }
                        string godz_kon = dr1["godz_rej"].ToString();
                        DateTime my_data_upd = DateTime.MinValue; try { my_data_upd = Convert.ToDateTime(dr1["data_upd"]); } catch { }
                        string my_godz_upd = dr1["godz_upd"].ToString();
                        mag_id = Convert.ToInt32(dr1["magazyn"]);
                        dm_szt = Convert.ToDecimal(dr1["ilosc"]);
                        dm_jedn_m = dr1["jedn_miary"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        dm_wydano = Convert.ToDecimal(dr1["wydano"]);
                        dm_rezerw = Convert.ToDecimal(dr1["rezerwacja"]);
                        dm_cenaz = Convert.ToDecimal(dr1["cenaz"]);
                        dm_wart = Convert.ToDecimal(dr1["wart_z"]);
                        dm_real = Convert.ToDecimal(dr1["realizacja"]);
                        dm_zwrot = Convert.ToDecimal(dr1["zwrot"]);
                        dm_gotowe = Convert.ToDecimal(dr1["gotowe"]);
                        dm_zest = dr1["zestaw"].ToString();
                        dm_stsp = dr1["stat_sp"].ToString();
                        string prm = "@r" + i + "_";
                        if (i == 0) form_sql += "(";
                        else form_sql += ", (";
                        // typ_oper is 'C' here and system is 'MGZ' at the end, while prac_rej and
                        // prac_upd are fixed at 0.
                        form_sql += prm + "zlecenie, " + prm + "licz_porz, " + prm + "indeks, " + prm + "kod, " + prm + "opis, " + prm + "jedn_miary, 'C', ";
                        form_sql += prm + "ilosc, " + prm + "rezerwacja, " + prm + "realizacja, " + prm + "gotowe, " + prm + "zwrot, " + prm + "wydano, ";
                        form_sql += prm + "cenaz, " + prm + "wart_z, " + prm + "magazyn, " + prm + "zestaw, " + prm + "stat_sp, ";
                        form_sql += prm + "time_rej, 0, " + prm + "time_upd, 0, ";
                        form_sql += "'MGZ')";
                        sql_cmd.Parameters.AddWithValue(prm + "zlecenie", idm_id);
                        sql_cmd.Parameters.AddWithValue(prm + "licz_porz", idm_op);
                        sql_cmd.Parameters.AddWithValue(prm + "indeks", ind_inp);
                        sql_cmd.Parameters.AddWithValue(prm + "kod", ikod_inp);
                        sql_cmd.Parameters.AddWithValue(prm + "opis", inazwa_inp);
                        sql_cmd.Parameters.AddWithValue(prm + "jedn_miary", dm_jedn_m);
                        sql_cmd.Parameters.AddWithValue(prm + "ilosc", dm_szt);
                        sql_cmd.Parameters.AddWithValue(prm + "rezerwacja", dm_rezerw);
                        sql_cmd.Parameters.AddWithValue(prm + "realizacja", dm_real);
                        sql_cmd.Parameters.AddWithValue(prm + "gotowe", dm_gotowe);
                        sql_cmd.Parameters.AddWithValue(prm + "zwrot", dm_zwrot);
                        sql_cmd.Parameters.AddWithValue(prm + "wydano", dm_wydano);
                        sql_cmd.Parameters.AddWithValue(prm + "cenaz", dm_cenaz);
                        sql_cmd.Parameters.AddWithValue(prm + "wart_z", dm_wart);
                        sql_cmd.Parameters.AddWithValue(prm + "magazyn", mag_id);
                        sql_cmd.Parameters.AddWithValue(prm + "zestaw", dm_zest);
                        sql_cmd.Parameters.AddWithValue(prm + "stat_sp", dm_stsp);
                        // Both time stamps are cv_tot results for a date that falls back to
                        // DateTime.MinValue plus the matching hour text, sent as strings.
                        sql_cmd.Parameters.AddWithValue(prm + "time_rej", cv_tot(idm_data, godz_kon).ToString());
                        sql_cmd.Parameters.AddWithValue(prm + "time_upd", cv_tot(my_data_upd, my_godz_upd).ToString());
                        if (i % trn_cnt == 0) Console.Write(".");
                    }
                    if (tot_rec > 0)
                    {
                        sql_cmd.CommandText = form_sql;
                        try { sql_cmd.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(form_sql); }
                    }
                    my_dt_zlo.Dispose();
                }
                sql_con.Close();

            }
            // This line is reached only if no exception escaped the passes above.
            my_con.Close();

            Console.WriteLine("");
            // true comes back however many inserts printed ERR. Failures show only on the console
            // and through trace.zap_linia.
            return true;
        }

        /// <summary>
        /// transfer modułu handlu
        /// </summary>
        static private bool trans_KAS(string pth, string con_s)
        {
            string fil_name = "";
            string form_sql = "";
            DataTable my_dt = null;
            OleDbConnection my_con = null;
            OleDbCommand my_cmd = null;
            OleDbDataAdapter my_adp = new OleDbDataAdapter();
            MySqlConnection sql_con = new MySqlConnection(con_s);
            MySqlCommand sql_cmd = null;

            // These per-row working values are overwritten for each faktury row in the loop below.
            string waluta, nr_zam, nr_nresp, rod_fak, cw_tabw;
            decimal cw_wal, cw_kurs, cw_wart, cw_vat, nab_netto23, nab_netto22, nab_netto8, nab_netto7, nab_netto0, nab_zw, nab_np, jedn_vat;
            int fa_a, fa_a1, kat_cent, nabywca, platnik;
            DateTime data_twa, data_rej, data_rej1, data_wyst, data_tabw;
            int oddz;
            string nag_stop = "", nag_gora = "", paid = "";

            // faktury sprzedazy i koryg            
            fil_name = pth + @"\KASA.DBC";
            my_dt = new DataTable();
            my_con = new OleDbConnection(@"Provider=VFPOLEDB.1;Data Source=" + fil_name);
            // The container path is printed before opening, so the console shows which folder this
            // run read.
            Console.WriteLine("\n>>>>" + fil_name);
            my_con.Open();
            if (my_con.State == ConnectionState.Open)
            {
                Console.Write("\nTransfer faktur");
                // Unlike trans_PRD, one MySQL connection stays open across every batch of this
                // single pass and is closed once at the end.
                sql_con.Open();
                if (sql_con.State == ConnectionState.Open)
                {
                    // Braces with a caret form a FoxPro strict date literal, which expects year,
                    // month, day order. Only invoices dated strictly after pocz_historii are read, and
                    // the short date string must come out in that order under the current culture.
                    form_sql = "SELECT * FROM faktury WHERE data>{^" + pocz_historii.ToShortDateString() + "}";
                    my_cmd = new OleDbCommand(form_sql, my_con);
                    my_adp.SelectCommand = my_cmd;
                    my_adp.Fill(my_dt);
                    // Printing the query text shows the exact date literal that was sent to
                    // FoxPro.
                    Console.WriteLine("\npobrano: " + my_dt.Rows.Count.ToString() + "\n" + form_sql);
                    int my_recs = my_dt.Rows.Count;
                    Console.Write("\nF:  " + my_recs.ToString());
                    // trn_cnt is the number of rows per INSERT. A dot prints when j is a multiple
                    // of trn_rec, which is once per ten batches, so 2350 rows in 24 batches print
                    // three dots.
                    int trn_cnt = 100;
                    int trn_rec = 1000;
                    for (int j = 0; j < my_recs; j += trn_cnt)
                    {
                        if (j % trn_rec == 0) Console.Write(".");
                        // A new command per batch keeps its parameter list to that batch, so the
                        // names @r0_ to @r99_ can be reused in every batch without clashing.
                        sql_cmd = new MySqlCommand("", sql_con);
                        form_sql = "";
                        form_sql += "INSERT INTO KAS_FAKTURY (wartosc, vat, waluta, kurs, tabela, tab_data, wartosc_pln, vat_pln, data, data_v, nabywca, odbiorca, platnik, ";
                        form_sql += "termin, forma, zaplacono, dnia, oddzial, rodzaj, faktura, rok, opis, opis_dod, time_rej, ";
                        form_sql += "format, lang, kat_1, kat_2, stawka, status, v_rok, v_miesiac, naglowek, stopka, uwagi, komentarz, tresc) VALUES ";
                        for (int i = 0; i < trn_cnt; i++)
                        {
                            int ic = j + i;
                            // On the last batch the slots past the final row are skipped. With 250
                            // rows, the batch at j 200 uses i 0 to 49 and skips 50 to 99. The
                            // outer loop runs only when my_recs is above zero, so every batch has
                            // at least one tuple.
                            if (ic >= my_recs) continue;
                            DataRow my_row = my_dt.Rows[ic];
                            // ask_tm combines data_rej and godzina into the value sent as
                            // time_rej. A data_rej that does not convert becomes DateTime.MinValue
                            // first.
                            DateTime my_data = DateTime.MinValue; try { my_data = Convert.ToDateTime(my_dt.Rows[ic]["data_rej"]); }
                            catch { }
                            string my_time = my_dt.Rows[ic]["godzina"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                            data_rej1 = ask_tm(my_data, my_time);
                            int olddoc = Convert.ToInt32(my_dt.Rows[ic]["num_ewid"]);
                            data_wyst = DateTime.MinValue; try { data_wyst = Convert.ToDateTime(my_dt.Rows[ic]["data"]); }
                            catch { }
                            // data_rej is set to the issue date, so data_v is always the same text
                            // as data. The source data_rej column only feeds time_rej.
                            data_rej = data_wyst;
                            fa_a = Convert.ToInt32(my_dt.Rows[ic]["faktura"]);
                            // rok and oddzial pass through Convert.ToInt16, so a value outside
                            // -32768 to 32767 throws OverflowException and ends the method.
                            fa_a1 = Convert.ToInt16(my_dt.Rows[ic]["rok"]);
                            nr_zam = my_dt.Rows[ic]["opis"].ToString();
                            nr_nresp = my_dt.Rows[ic]["opis_dod"].ToString();
                            rod_fak = my_dt.Rows[ic]["rodzaj"].ToString();
                            cw_wart = Convert.ToDecimal(my_dt.Rows[ic]["wartosc"]);
                            nab_netto23 = Convert.ToDecimal(my_dt.Rows[ic]["netto_23"]);
                            nab_netto22 = Convert.ToDecimal(my_dt.Rows[ic]["netto_22"]);
                            nab_netto8 = Convert.ToDecimal(my_dt.Rows[ic]["netto_8"]);
                            nab_netto7 = Convert.ToDecimal(my_dt.Rows[ic]["netto_7"]);
                            nab_netto0 = Convert.ToDecimal(my_dt.Rows[ic]["netto_0"]);
                            nab_zw = Convert.ToDecimal(my_dt.Rows[ic]["netto_zw"]);
                            nab_np = Convert.ToDecimal(my_dt.Rows[ic]["netto_np"]);
                            decimal vat = Convert.ToDecimal(my_dt.Rows[ic]["vat_23"]);
                            decimal vat22 = Convert.ToDecimal(my_dt.Rows[ic]["vat_22"]);
                            decimal vat8 = Convert.ToDecimal(my_dt.Rows[ic]["vat_8"]);
                            decimal vat7 = Convert.ToDecimal(my_dt.Rows[ic]["vat_7"]);
                            decimal vat0 = 0;
                            // vat and vat_pln receive the same total of vat_23, vat_22, vat_8 and
                            // vat_7, with the zero rate adding 0. For example, 23.00 + 0 + 4.00 +
                            // 0 gives 27.00.
                            cw_vat = vat + vat22 + vat8 + vat7 + vat0;
                            nab_netto23 = Convert.ToDecimal(my_dt.Rows[ic]["netto_23"]);
                            nab_netto22 = Convert.ToDecimal(my_dt.Rows[ic]["netto_22"]);
                            nab_netto8 = Convert.ToDecimal(my_dt.Rows[ic]["netto_8"]);
                            nab_netto7 = Convert.ToDecimal(my_dt.Rows[ic]["netto_7"]);
                            nab_netto0 = Convert.ToDecimal(my_dt.Rows[ic]["netto_0"]);
                            nab_zw = Convert.ToDecimal(my_dt.Rows[ic]["netto_zw"]);
                            nab_np = Convert.ToDecimal(my_dt.Rows[ic]["netto_np"]);
                            decimal vat_23 = Convert.ToDecimal(my_dt.Rows[ic]["vat_23"]);
                            decimal vat_22 = Convert.ToDecimal(my_dt.Rows[ic]["vat_22"]);
                            decimal vat_8 = Convert.ToDecimal(my_dt.Rows[ic]["vat_8"]);
                            decimal vat_7 = Convert.ToDecimal(my_dt.Rows[ic]["vat_7"]);
                            decimal vat_0 = 0;
                            jedn_vat = vat_23 + vat_22 + vat_8 + vat_7 + vat_0;
                            nabywca = Convert.ToInt32(my_dt.Rows[ic]["odbiorca"]);
                            platnik = Convert.ToInt32(my_dt.Rows[ic]["platnik"]);
                            kat_cent = Convert.ToInt32(my_dt.Rows[ic]["kart_cent"]);
                            string my_sort_nab = my_dt.Rows[ic]["kartoteka"].ToString();
                            // When kartoteka is L, nabywca and platnik both take kart_cent, so the
                            // source odbiorca and platnik values are ignored for that row.
                            if (my_sort_nab == "L") { nabywca = kat_cent; platnik = kat_cent; }

                            // PadRight(1) turns an empty platnosc into a single space, so the
                            // later Substring(0, 1) for forma never throws. A longer value keeps
                            // only its first character.
                            paid = my_dt.Rows[ic]["platnosc"].ToString().PadRight(1);
                            // termin, and dnia further down, are converted outside try, so a null
                            // in either throws.
                            data_twa = Convert.ToDateTime(my_dt.Rows[ic]["termin"]);
                            cw_wal = Convert.ToDecimal(my_dt.Rows[ic]["wart_t"]);
                            // polskie złotówki
                            waluta = my_dt.Rows[ic]["waluta"].ToString();
                            // Any currency code whose length is not three, including an empty one,
                            // is replaced by PLN.
                            if (waluta.Length != 3) waluta = "PLN";
                            cw_kurs = Convert.ToDecimal(my_dt.Rows[ic]["kurs"]);
                            // A zero rate becomes 1, so a row with no rate is stored with kurs 1.
                            if (cw_kurs == 0) cw_kurs = 1;
                            cw_tabw = my_dt.Rows[ic]["tab_num"].ToString();
                            data_tabw = data_wyst;
                            // For a foreign currency the table date comes from tab_dat when it
                            // converts and otherwise stays the issue date. PLN rows always use the
                            // issue date.
                            if (waluta != "PLN" && waluta.Length == 3)
                                try { data_tabw = Convert.ToDateTime(my_dt.Rows[ic]["tab_dat"]); }
                                catch { }
                            nag_stop = "";
                            nag_gora = "";
                            oddz = Convert.ToInt16(my_dt.Rows[ic]["oddzial"]);
                            // zaplacono is the sum of both paid fields, so 100.00 paid plus 23.50
                            // in doplata gives 123.50.
                            decimal zapl = Convert.ToDecimal(my_dt.Rows[ic]["zaplacono"]) + Convert.ToDecimal(my_dt.Rows[ic]["doplata"]);
                            DateTime zap_dnia = Convert.ToDateTime(my_dt.Rows[ic]["dnia"]);
                            string user = my_dt.Rows[ic]["sprzedawca"].ToString();
                            // For rows from this table, format is always empty and lang is always
                            // PL.
                            string kod_sprz = "";
                            string kod_kraj = "PL";
                            //uwagi
                            string my_uw = my_dt.Rows[ic]["uwaga_1"].ToString().Trim() +
                                Environment.NewLine +
                                my_dt.Rows[ic]["uwaga_2"].ToString().Trim() +
                                Environment.NewLine +
                                my_dt.Rows[ic]["uwaga_3"].ToString().Trim() +
                                Environment.NewLine +
                                my_dt.Rows[ic]["uwaga_4"].ToString().Trim() +
                                Environment.NewLine +
                                my_dt.Rows[ic]["uwaga_5"].ToString().Trim();
                            // uwaga_1 to uwaga_5 are trimmed and joined with Environment.NewLine,
                            // and opis_1 and opis_2 are joined the same way. Empty notes still
                            // leave their separators, so only uwaga_1 set to A gives A followed by
                            // four line breaks.
                            string my_tresc = my_dt.Rows[ic]["opis_1"].ToString().Trim() + Environment.NewLine
                                + my_dt.Rows[ic]["opis_2"].ToString().Trim();
                            // stawka is set by the first non-zero net bucket in the order 22, 8,
                            // 7, 0, zw, np, which map to 22, 8, 7, 0, -1 and -2. netto_23 is never
                            // checked, so 23 also results when every bucket is zero. For example,
                            // netto_22 0, netto_8 50 and netto_7 10 give 8.
                            decimal vat_sym = 23;
                            if (nab_netto22 != 0) vat_sym = 22;
                            else if (nab_netto8 != 0) vat_sym = 8;
                            else if (nab_netto7 != 0) vat_sym = 7;
                            else if (nab_netto0 != 0) vat_sym = 0;
                            else if (nab_zw != 0) vat_sym = -1;
                            else if (nab_np != 0) vat_sym = -2;

                            // v_rok and v_miesiac come from the issue date. When data did not
                            // convert, both are 1, taken from DateTime.MinValue.
                            int my_year = data_wyst.Year;
                            int my_month = data_wyst.Month;
                            string prm = "@r" + i + "_";
                            // status, naglowek, stopka and komentarz are empty literals in the
                            // tuple. kat_1 and kat_2 receive the empty nag_stop and nag_gora.
                            form_sql += "(" + prm + "wartosc, " + prm + "vat, " + prm + "waluta, " + prm + "kurs, " + prm + "tabela, " + prm + "tab_data, " + prm + "wartosc_pln, " + prm + "vat_pln, " + prm + "data, " + prm + "data_v, " + prm + "nabywca, " + prm + "odbiorca, " + prm + "platnik, ";
                            form_sql += prm + "termin, " + prm + "forma, " + prm + "zaplacono, " + prm + "dnia, " + prm + "oddzial, " + prm + "rodzaj, " + prm + "faktura, " + prm + "rok, " + prm + "opis, " + prm + "opis_dod, " + prm + "time_rej, ";
                            form_sql += prm + "format, " + prm + "lang, " + prm + "kat_1, " + prm + "kat_2, " + prm + "stawka, '', ";
                            form_sql += prm + "v_rok, " + prm + "v_miesiac, '', '', " + prm + "uwagi, '', " + prm + "tresc)";
                            // wartosc takes the source wart_t, while wartosc_pln takes the source
                            // wartosc.
                            sql_cmd.Parameters.AddWithValue(prm + "wartosc", cw_wal);
                            sql_cmd.Parameters.AddWithValue(prm + "vat", jedn_vat);
                            sql_cmd.Parameters.AddWithValue(prm + "waluta", waluta);
                            sql_cmd.Parameters.AddWithValue(prm + "kurs", cw_kurs);
                            sql_cmd.Parameters.AddWithValue(prm + "tabela", cw_tabw);
                            sql_cmd.Parameters.AddWithValue(prm + "tab_data", data_tabw.ToShortDateString());
                            sql_cmd.Parameters.AddWithValue(prm + "wartosc_pln", cw_wart);
                            sql_cmd.Parameters.AddWithValue(prm + "vat_pln", cw_vat);
                            sql_cmd.Parameters.AddWithValue(prm + "data", data_wyst.ToShortDateString());
                            sql_cmd.Parameters.AddWithValue(prm + "data_v", data_rej.ToShortDateString());
                            // The nabywca column takes platnik, and odbiorca takes the value read
                            // from the source odbiorca, so nabywca and platnik end up equal in
                            // every inserted row.
                            sql_cmd.Parameters.AddWithValue(prm + "nabywca", platnik);
                            sql_cmd.Parameters.AddWithValue(prm + "odbiorca", nabywca);
                            sql_cmd.Parameters.AddWithValue(prm + "platnik", platnik);
                            sql_cmd.Parameters.AddWithValue(prm + "termin", data_twa.ToShortDateString());
                            sql_cmd.Parameters.AddWithValue(prm + "forma", paid.Substring(0, 1));
                            sql_cmd.Parameters.AddWithValue(prm + "zaplacono", zapl);
                            sql_cmd.Parameters.AddWithValue(prm + "dnia", zap_dnia.ToShortDateString());
                            sql_cmd.Parameters.AddWithValue(prm + "oddzial", oddz);
                            sql_cmd.Parameters.AddWithValue(prm + "rodzaj", "F" + rod_fak);
                            sql_cmd.Parameters.AddWithValue(prm + "faktura", fa_a);
                            sql_cmd.Parameters.AddWithValue(prm + "rok", fa_a1);
                            sql_cmd.Parameters.AddWithValue(prm + "opis", nr_zam);
                            sql_cmd.Parameters.AddWithValue(prm + "opis_dod", nr_nresp);
                            sql_cmd.Parameters.AddWithValue(prm + "time_rej", data_rej1.ToString());
                            sql_cmd.Parameters.AddWithValue(prm + "format", kod_sprz);
                            sql_cmd.Parameters.AddWithValue(prm + "lang", kod_kraj);
                            sql_cmd.Parameters.AddWithValue(prm + "kat_1", nag_stop);
                            sql_cmd.Parameters.AddWithValue(prm + "kat_2", nag_gora);
                            sql_cmd.Parameters.AddWithValue(prm + "stawka", vat_sym);
                            sql_cmd.Parameters.AddWithValue(prm + "v_rok", my_year);
                            sql_cmd.Parameters.AddWithValue(prm + "v_miesiac", my_month);
                            sql_cmd.Parameters.AddWithValue(prm + "uwagi", my_uw);
                            sql_cmd.Parameters.AddWithValue(prm + "tresc", my_tresc);
                            // A comma follows each tuple unless it is the batch's hundredth or the
                            // table's last row, so the statement never ends in a comma. With 250
                            // rows, rows 99 and 249 close their batches.
                            if (i < (trn_cnt - 1) && ic < (my_recs - 1))
                                form_sql += ", ";
                        }
                        sql_cmd.CommandText = form_sql;
                        // Each batch is one statement, so a failure is reported once for up to 100
                        // rows: one ERR and the placeholder text go to the log, and the next batch
                        // proceeds.
                        try { sql_cmd.ExecuteNonQuery(); }
                        catch
                        {
                            Console.Write("ERR");
                            trace.zap_linia(form_sql);
                        }
                    }
                }
                sql_con.Close();
            }
            my_con.Close();

            Console.WriteLine("");
            // This clears the MySQL connection pools for the whole process, so the pooled
            // connection left behind by Close is dropped rather than kept for reuse.
            MySqlConnection.ClearAllPools();
            return true;
        }


    }
}
