/*
 * Copies five tables of a Visual FoxPro database into MySQL. trans_EST reads baza, krst, dzialy,
 * obroty and odpisy from EST.DBC in the given folder and refills EST_BAZA, EST_KRST, EST_DZIALY,
 * EST_OBROTY and EST_ODPISY, in that fixed order. Each target is first emptied with TRUNCATE. The
 * whole source table is then loaded into a DataTable and written back in batches, with one
 * multi-row INSERT text per batch. Both connections, the adapter and the cpe text are reused from
 * table to table. A failed MySQL statement is only reported on the console and through
 * trace.zap_linia, and the run goes on with the next batch.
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
        /// pth is the folder holding EST.DBC and con_s a MySQL connection string. The method
        /// returns true whenever it reaches its end, including when a connection did not open or
        /// single statements failed. Exceptions from Open, Fill or a field conversion are not
        /// caught and end the method.
        /// </summary>
        private static bool trans_EST(string pth, string con_s)
        {
            string baza;
            string cpe = "";

            DataTable tst=null;
            OleDbConnection con=null;
            OleDbCommand cmd=null;
            OleDbDataAdapter adp=new OleDbDataAdapter();
            MySqlConnection con_msq=new MySqlConnection(con_s);
            MySqlCommand cmd_msq=null;
            // The backslash is written literally, so with pth = X the container opened is
            // X\EST.DBC.
            baza = pth + "\\EST.DBC";
            tst = new DataTable();
            // The VFPOLEDB provider takes the .DBC container itself as Data Source, and the tables
            // named in the SELECTs below are read from it.
            con = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + baza);
            Console.WriteLine("\n>>>>" + baza);
            // Open is not wrapped in try, so a missing or unreadable database raises an exception
            // out of the method.
            con.Open();
            // If the FoxPro connection is not open, nothing is transferred and the method still
            // returns true.
            if (con.State == ConnectionState.Open)
            {

                // 1. TRANS. EST_BAZA
                Console.Write("\nTransfer listy środków trwałych");
                // MySQL is opened only after FoxPro is known to be open; if the server cannot be
                // reached, Open throws and the exception leaves the method.
                con_msq.Open();

                if (con_msq.State == ConnectionState.Open)
                {
                   
                    cpe = "TRUNCATE TABLE EST_BAZA ";
                    cmd_msq = new MySqlCommand(cpe, con_msq);
                    // If TRUNCATE fails, only T-ERR is printed and the statement is logged. The
                    // inserts below still run on top of whatever rows the table already holds.
                    try { cmd_msq.ExecuteNonQuery(); }
                    catch { Console.Write("T-ERR"); trace.zap_linia(cpe); }

                    cpe = "SELECT * FROM baza ";
                    cmd = new OleDbCommand(cpe, con);
                    adp.SelectCommand = cmd;
                    // A fresh DataTable is needed because Fill appends to an existing table;
                    // reusing one would send the previous table's rows into this INSERT again.
                    tst = new DataTable();
                    adp.Fill(tst);
                    Console.WriteLine("\n\npobrano: " + tst.Rows.Count.ToString() + "\n" + cpe);

                    int itot = tst.Rows.Count;
                    Console.Write("B:  " + itot.ToString());
                    // ww is the number of source rows packed into one INSERT: 5 here, 2 for krst,
                    // dzialy and obroty, and 10 for odpisy.
                    int ix, ww = 5;
                    for (ix = 0; ix < itot; ix += ww)
                    {
                        // A progress dot appears only when ix is a multiple of 10. With ww = 5
                        // that is every second batch, with ww = 2 every fifth, and with ww = 10
                        // every batch.
                        if (ix % 10 == 0) Console.Write(".");
                        // The column list is rebuilt for every batch. Its 31 names must stay in
                        // the same order as the 31 values appended per row below.
                        cpe = "INSERT INTO EST_BAZA (pozycja, nazwa, krst, producent, rok_prod, opis_1, opis_2, ";
                        cpe += "numer, konto, konto_k, konto_nk, kat_1, kat_2, status, uwagi, dzial, dostawca, ";
                        cpe += "z_dnia, podstawa_in, do_dnia, podstawa_out, wskaznik, stawka, start_ew, start_um, ";
                        cpe += "time_rej, prac_rej, time_upd, prac_upd, info_upd, archiw) VALUES ";

                        for (int iw = 0; iw < ww; iw++)
                        {
                            // This guards the last, partial batch. With itot = 7 and ww = 5, the
                            // batch at ix = 5 adds only rows 5 and 6.
                            if (ix + iw < itot)
                            {
                                DataRow dw_1 = tst.Rows[ix + iw];
                            
                                // This conversion and the decimals below sit outside any try, so a
                                // DBNull or unconvertible value throws and ends the whole
                                // transfer.
                                int p_poz = Convert.ToInt32(dw_1["pozycja"]);
                                // Apostrophes become backticks and backslashes become slashes.
                                // This keeps every text value inside its single quotes in the
                                // built statement, since MySQL treats a backslash as an escape
                                // character.
                                string t_nzw = dw_1["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_krs = dw_1["krst"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_pdc = dw_1["producent"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                int t_rpd = Convert.ToInt32(dw_1["rok_prod"]);
                                string t_op1 = dw_1["opis_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_op2 = dw_1["opis_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_nr1 = dw_1["numer"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn1 = dw_1["konto"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn2 = dw_1["konto_k"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn3 = dw_1["konto_nk"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kt1 = dw_1["kat_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kt2 = dw_1["kat_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_psw = dw_1["status"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                // uwagi is always written empty and dostawca always 0; no source
                                // column is read for them.
                                string t_uws = "";
                                int t_mag = 0;
                                string t_dz1 = dw_1["dzial"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                DateTime t_zdt = time_baz;
                                // Convert.ToDateTime throws on DBNull or a non-date value. The
                                // empty catch then keeps time_baz for that column.
                                try { t_zdt = Convert.ToDateTime(dw_1["z_dnia"]); }
                                catch { }
                                // The source column podstawa1 feeds podstawa_in, and podstawa3
                                // (two steps below) feeds podstawa_out.
                                string p_zd1 = dw_1["podstawa1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                DateTime t_ddt = time_baz;
                                try { t_ddt = Convert.ToDateTime(dw_1["do_dnia"]); }
                                catch { }
                                string p_dd1 = dw_1["podstawa3"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                decimal t_amo = Convert.ToDecimal(dw_1["wskaznik"]);
                                decimal t_val = Convert.ToDecimal(dw_1["stawka"]);
                                DateTime t_udt = time_baz;
                                try { t_udt = Convert.ToDateTime(dw_1["start_ew"]); }
                                catch { }
                                DateTime t_uum = time_baz;
                                try { t_uum = Convert.ToDateTime(dw_1["start_um"]); }
                                catch { }
                                DateTime dw_rej = time_baz;
                                try { dw_rej = Convert.ToDateTime(dw_1["time_rej"]); }
                                catch { }
                                DateTime dw_mod = time_baz;
                                try { dw_mod = Convert.ToDateTime(dw_1["time_upd"]); }
                                catch { }
                               
                                string t_ifo = "";

                                // The date-only columns are written with ToShortDateString, and
                                // time_rej and time_upd with the full ToString. Both use the
                                // current culture's format.
                                cpe = cpe + "(" + p_poz.ToString().Replace(",", ".") + ", '" + t_nzw + "', '"+t_krs+"', '"+t_pdc+"', "+t_rpd.ToString()+", '"+t_op1+"', '"+t_op2+"', ";
                                cpe = cpe + "'" + t_nr1 + "', '" + t_kn1 + "', '" + t_kn2 + "', '" + t_kn3 + "', '" + t_kt1 + "', '" + t_kt2 + "', '"+t_psw+"', '"+t_uws+"', '"+t_dz1+"', "+t_mag.ToString()+", ";
                                cpe = cpe + "'" + t_zdt.ToShortDateString() + "', '" + p_zd1 + "', ";
                                cpe = cpe + "'" + t_ddt.ToShortDateString() + "', '" + p_dd1 + "', ";
                                // Under a culture with a decimal comma, 12.5 prints as "12,5". The
                                // Replace turns it into "12.5", the form MySQL reads as a number.
                                cpe = cpe + t_amo.ToString().Replace(",", ".") + ", " + t_val.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + "'" + t_udt.ToShortDateString() + "', '" + t_uum.ToShortDateString() + "', ";
                                // prac_rej and prac_upd get 0 and info_upd gets an empty text.
                                // archiw gets t_ifo, which is always empty.
                                cpe = cpe + "'" + dw_rej.ToString() + "', 0, '" + dw_mod.ToString() + "', 0, '', '" + t_ifo + "')";

                                // The separator goes after every row except the last one of a
                                // batch or of the table. With itot = 7 and ww = 5, rows 4 and 6
                                // get no comma.
                                if (iw < ww - 1 && ix + iw < itot - 1) cpe += ", ";
                            }
                        }

                        cmd_msq = new MySqlCommand(cpe, con_msq);
                        // If the statement fails, all rows of this batch are missing from the
                        // target. The full text goes to trace.zap_linia and the loop moves on.
                        try { cmd_msq.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(cpe); }
                    }

                    // 2. TRANS. EST_KRST
                    cpe = "TRUNCATE TABLE EST_KRST";
                    cmd_msq = new MySqlCommand(cpe, con_msq);
                    try { cmd_msq.ExecuteNonQuery(); }
                    catch { Console.Write("T-ERR"); trace.zap_linia(cpe); }

                    cpe = "SELECT * FROM krst ";
                    cmd = new OleDbCommand(cpe, con);
                    adp.SelectCommand = cmd;
                    tst = new DataTable();
                    adp.Fill(tst);
                    Console.WriteLine("\n\npobrano: " + tst.Rows.Count.ToString() + "\n" + cpe);

                    itot = tst.Rows.Count;
                    Console.Write("K:  " + itot.ToString());
                    // ix is reset by the for statement below, while ww must be set again before
                    // it, since the batch size differs per table.
                    ww=2;
                    for (ix = 0; ix < itot; ix += ww)
                    {
                        if (ix % 10 == 0) Console.Write(".");
                        // There are 7 columns here. stawka comes before wskaznik, the reverse of
                        // their order in EST_BAZA.
                        cpe = "INSERT INTO EST_KRST (krst, nazwa, stawka, wskaznik, konto, konto_k, konto_nk) VALUES ";
                        for (int iw = 0; iw < ww; iw++)
                        {
                            if (ix + iw < itot)
                            {
                                DataRow dw_1 = tst.Rows[ix + iw];

                                string t_krs = dw_1["krst"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_nzw = dw_1["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                decimal t_val = Convert.ToDecimal(dw_1["stawka"]);
                                decimal t_amo = Convert.ToDecimal(dw_1["wskaznik"]);
                                string t_kn1 = dw_1["konto"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn2 = dw_1["konto_k"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn3 = dw_1["konto_nk"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                cpe = cpe + "('" + t_krs + "', '" + t_nzw + "', ";
                                cpe = cpe + t_val.ToString().Replace(",", ".") + ", " + t_amo.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + "'" + t_kn1 + "', '" + t_kn2 + "', '" + t_kn3 + "')";

                                if (iw < ww - 1 && ix + iw < itot - 1) cpe += ", ";
                            }
                        }

                        cmd_msq = new MySqlCommand(cpe, con_msq);
                        try { cmd_msq.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(cpe); }
                    }

                    // 3. TRANS. EST_DZIALY
                    cpe = "TRUNCATE TABLE EST_DZIALY";
                    cmd_msq = new MySqlCommand(cpe, con_msq);
                    try { cmd_msq.ExecuteNonQuery(); }
                    catch { Console.Write("D-ERR"); trace.zap_linia(cpe); }

                    cpe = "SELECT * FROM dzialy ";
                    cmd = new OleDbCommand(cpe, con);
                    adp.SelectCommand = cmd;
                    tst = new DataTable();
                    adp.Fill(tst);
                    Console.WriteLine("\n\npobrano: " + tst.Rows.Count.ToString() + "\n" + cpe);

                    itot = tst.Rows.Count;
                    Console.Write("D:  " + itot.ToString());
                    ww = 2;
                    for (ix = 0; ix < itot; ix += ww)
                    {
                        if (ix % 10 == 0) Console.Write(".");
                        // There are 5 columns. opis has no single source column and is assembled
                        // from two.
                        cpe = "INSERT INTO EST_DZIALY (kod, nazwa, konto_k, konto_nk, opis) VALUES ";
                        for (int iw = 0; iw < ww; iw++)
                        {
                            if (ix + iw < itot)
                            {
                                DataRow dw_1 = tst.Rows[ix + iw];

                                string t_nzw = dw_1["nazwa"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kod = dw_1["kod"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_na1 = dw_1["nazwa_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_na2 = dw_1["nazwa_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn2 = dw_1["konto_k"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kn3 = dw_1["konto_nk"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                                cpe = cpe + "('" + t_kod + "', '" + t_nzw + "', ";
                                // opis is nazwa_1, a space, then nazwa_2: "Hala" and "A" give
                                // "Hala A", and two empty names give a single space.
                                cpe = cpe + "'" + t_kn2 + "', '" + t_kn3 + "', '" + t_na1 + " " + t_na2 + "')";

                                if (iw < ww - 1 && ix + iw < itot - 1) cpe += ", ";
                            }
                        }

                        cmd_msq = new MySqlCommand(cpe, con_msq);
                        try { cmd_msq.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(cpe); }
                    }

                    // EST_OBROTY
                    cpe = "TRUNCATE TABLE EST_OBROTY";
                    cmd_msq = new MySqlCommand(cpe, con_msq);
                    try { cmd_msq.ExecuteNonQuery(); }
                    catch { Console.Write("OB-ERR"); trace.zap_linia(cpe); }

                    cpe = "SELECT * FROM obroty ";
                    cmd = new OleDbCommand(cpe, con);
                    adp.SelectCommand = cmd;
                    tst = new DataTable();
                    adp.Fill(tst);
                    Console.WriteLine("\n\npobrano: " + tst.Rows.Count.ToString() + "\n" + cpe);

                    itot = tst.Rows.Count;
                    Console.Write("OB:  " + itot.ToString());
                    ww = 2;
                    for (ix = 0; ix < itot; ix += ww)
                    {
                        if (ix % 10 == 0) Console.Write(".");
                        // There are 20 columns: the five opening values, then the five changes,
                        // with opis last.
                        cpe = "INSERT INTO EST_OBROTY (pozycja, data, rok, miesiac, rodzaj, dokument, podstawa, z_dnia, time_rej, ";
                        cpe += "wart_pocz, wart_pdu, wart_pdu_nk, wart_um_po, wart_um_po_nk, zmiana_wart, zmiana_wart_pdu, zmiana_wart_pdu_nk, zmiana_um, zmiana_um_nk, ";
                        cpe += "opis) VALUES ";
                        for (int iw = 0; iw < ww; iw++)
                        {
                            if (ix + iw < itot)
                            {
                                DataRow dw_1 = tst.Rows[ix + iw];
                                string t_dok = dw_1["rodzaj"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                int t_nz1 = Convert.ToInt32(dw_1["pozycja"]);
                                // data, data_rej and all the amounts are converted without a
                                // fallback. An empty or invalid value here throws and ends the
                                // transfer, unlike the guarded dates of EST_BAZA.
                                DateTime t_gd1 = Convert.ToDateTime(dw_1["data"]);
                                int t_rok = Convert.ToInt32(dw_1["rok"]);
                                int t_mrc = Convert.ToInt32(dw_1["miesiac"]);
                                DateTime t_gd2 = Convert.ToDateTime(dw_1["data_rej"]);
                                decimal d_cw = Convert.ToDecimal(dw_1["wart_pocz"]);
                                decimal d_cd = Convert.ToDecimal(dw_1["wart_pdum"]);
                                decimal d_cs = Convert.ToDecimal(dw_1["wart_pdnk"]);
                                decimal d_um = Convert.ToDecimal(dw_1["wart_umpo"]);
                                decimal d_us = Convert.ToDecimal(dw_1["wart_umpnk"]);
                                decimal d_wz = Convert.ToDecimal(dw_1["z_w"]);
                                decimal d_wd = Convert.ToDecimal(dw_1["z_w_pd"]);
                                decimal d_ws = Convert.ToDecimal(dw_1["z_w_pnk"]);
                                decimal d_uz = Convert.ToDecimal(dw_1["z_u"]);
                                decimal d_uz_nk = Convert.ToDecimal(dw_1["z_u_nk"]);

                                // For document types PZ, PW and M+, the five change amounts are
                                // replaced by the opening amounts. For example, wart_pocz 1000
                                // with z_w 0 is written with zmiana_wart 1000. The comparison is
                                // exact and case-sensitive.
                                if (t_dok == "PZ" || t_dok == "PW" || t_dok == "M+")
                                {
                                    d_wz = d_cw; d_wd = d_cd; d_ws = d_cs; d_uz = d_um; d_uz_nk = d_us;
                                }
                                // dokument keeps its name. podstawa2 ends up in opis, and
                                // podstawa1 or podstawa3 in podstawa.
                                string t_dok_r = dw_1["dokument"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                string p_poz = dw_1["podstawa1"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                string t_nos = dw_1["podstawa2"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                string p_pos = dw_1["podstawa3"].ToString().Trim().Replace("'", "`").Replace("\\", "/").Trim();
                                // By default z_dnia equals data, and podstawa is podstawa1, which
                                // is empty whenever the branches below do not apply.
                                DateTime t_gd3 = t_gd1; string t_nos_f = p_poz;
                                // A non-empty podstawa1 takes the date from z_dnia. For WZ with no
                                // podstawa1, the date comes from do_dnia and the text from
                                // podstawa3. Any other type keeps data and an empty text.
                                if (p_poz.Length > 0)
                                {
                                    try { t_gd3 = Convert.ToDateTime(dw_1["z_dnia"]); }
                                    catch { }
                                }
                                else if (t_dok == "WZ")
                                {
                                    try { t_gd3 = Convert.ToDateTime(dw_1["do_dnia"]); }
                                    catch { }
                                    t_nos_f = p_pos;
                                }

                                // data and time_rej are written with the full date-time ToString,
                                // and z_dnia with the date only.
                                cpe = cpe + "(" + t_nz1.ToString() + ", '" + t_gd1.ToString() + "', " + t_rok.ToString() + ", " + t_mrc.ToString() + ", '" + t_dok + "', '" + t_dok_r + "', '" + t_nos_f + "', '" + t_gd3.ToShortDateString() + "', '" + t_gd2.ToString() + "', ";
                                cpe = cpe + d_cw.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_cd.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_cs.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_um.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_us.ToString().Replace(",", ".") + ", ";

                                // The change amounts follow in the same order as their opening
                                // counterparts: value, then the pdu variants, then the um
                                // variants.
                                cpe = cpe + d_wz.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_wd.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_ws.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_uz.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + d_uz_nk.ToString().Replace(",", ".") + ", ";

                                cpe = cpe + "'" + t_nos + "')";

                                if (iw < ww - 1 && ix + iw < itot - 1) cpe += ", ";
                            }
                        }

                        cmd_msq = new MySqlCommand(cpe, con_msq);
                        try { cmd_msq.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(cpe); }
                    }


                    // EST_ODPISY
                    cpe = "TRUNCATE TABLE EST_ODPISY";
                    cmd_msq = new MySqlCommand(cpe, con_msq);
                    try { cmd_msq.ExecuteNonQuery(); }
                    catch { Console.Write("OD-ERR"); trace.zap_linia(cpe); }

                    cpe = "SELECT * FROM odpisy ";
                    cmd = new OleDbCommand(cpe, con);
                    adp.SelectCommand = cmd;
                    tst = new DataTable();
                    adp.Fill(tst);
                    Console.WriteLine("\n\npobrano: " + tst.Rows.Count.ToString() + "\n" + cpe);

                    itot = tst.Rows.Count;
                    Console.Write("OD:  " + itot.ToString());
                    // With ww = 10 each INSERT carries up to ten rows, and a progress dot is
                    // printed for every batch.
                    ww = 10;
                    for (ix = 0; ix < itot; ix += ww)
                    {
                        if (ix % 10 == 0) Console.Write(".");
                        cpe = "INSERT INTO EST_ODPISY (pozycja, rok, miesiac, krst, dzial, stawka, kat_1, kat_2, ";
                        cpe += "kwota, kwota_nk) VALUES ";
                        for (int iw = 0; iw < ww; iw++)
                        {
                            if (ix + iw < itot)
                            {
                                DataRow dw_1 = tst.Rows[ix + iw];
                                int t_nz1 = Convert.ToInt32(dw_1["pozycja"]);
                                int t_rok = Convert.ToInt32(dw_1["rok"]);
                                int t_mrc = Convert.ToInt32(dw_1["miesiac"]);
                                decimal t_war1 = Convert.ToDecimal(dw_1["kwota"]);
                                decimal t_war2 = Convert.ToDecimal(dw_1["kwota_nk"]);
                                decimal t_val = Convert.ToDecimal(dw_1["stawka"]);
                                string t_krs = dw_1["krst"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_dz1 = dw_1["dzial"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kt1 = dw_1["kat_1"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                                string t_kt2 = dw_1["kat_2"].ToString().Trim().Replace("'", "`").Replace("\\", "/");

                               
                                cpe = cpe + "(" + t_nz1.ToString() + ", " + t_rok.ToString() + ", " + t_mrc.ToString() + ", '" + t_krs + "', '" + t_dz1 + "', ";
                                cpe = cpe + t_val.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + "'" + t_kt1 + "', '" + t_kt2 + "', ";
                                cpe = cpe + t_war1.ToString().Replace(",", ".") + ", ";
                                cpe = cpe + t_war2.ToString().Replace(",", ".") + ")";

                                if (iw < ww - 1 && ix + iw < itot - 1) cpe += ", ";
                            }
                        }

                        cmd_msq = new MySqlCommand(cpe, con_msq);
                        try { cmd_msq.ExecuteNonQuery(); }
                        catch { Console.Write("ERR"); trace.zap_linia(cpe); }
                    }



                    // MySQL is closed only on the path where it was opened.
                    con_msq.Close();
                }
            }
            // The FoxPro connection is closed even when MySQL did not open.
            con.Close();

            Console.WriteLine("");

            // Close only returns the connection to the MySQL pool. Clearing all pools drops the
            // pooled server connections once the transfer ends.
            MySqlConnection.ClearAllPools();

            return true;
        }
    }
}
