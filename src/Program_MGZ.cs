/*
 * Copies an MGZ data set into MySQL tables on con_s and then links and prunes what was copied; the
 * data is read from pth through the VFPOLEDB OLE DB provider. trans_MGZ runs its sections in a
 * fixed order: master lists from MGZ.DBC, then stock and prices from each mag_NN folder, then
 * documents, payments and helper lists, and last the UPDATE and DELETE passes that fill rej_id,
 * fak_id and zama_id. The final passes depend on the document sections, because rows still holding
 * zero keys are deleted there. Flags kept elsewhere in Program (id_only, FtrOnly, EvbMode,
 * tryb_spec) and pocz_historii decide which sections run and how far back they read.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using MySql.Data.MySqlClient;

namespace elronex
{
    partial class Program
    {
        /// <summary>
        /// The method's only return gives true, so the result says nothing about how much was
        /// copied. A failing statement prints ERR on the console, its SQL text is passed to
        /// trace.zap_linia, and work goes on. pth must be the folder that holds MGZ.DBC and the
        /// mag_NN subfolders. cn and sqlc are opened and closed around each section, and sqlc is
        /// also replaced by new MySqlConnection objects built from con_s. Several reads,
        /// conversions and deletes are not inside try blocks, so an exception from them leaves the
        /// method without reaching the return.
        /// </summary>
        private static bool trans_MGZ(string pth, string con_s)
        {
            // path is reassigned many times: to MGZ.DBC for the main container and to
            // mag_NN\MGZ_NN.DBC for each warehouse database.
            string path = "";
            // sql holds the statement being built. Many sections grow it across a whole batch of
            // rows before it is sent.
            string sql = "";
            // dttb and dttbv are DataTables that are replaced or cleared at the start of each
            // section. Only the rows of the current section are in them.
            DataTable dttb = null;
            DataTable dttbv = null;
            OleDbConnection cn = null;
            OleDbCommand cmd;
            // ad is reused throughout. Some sections build a new adapter from a query and a
            // connection. Others keep the existing object and only point SelectCommand at a new
            // OleDbCommand before calling Fill.
            OleDbDataAdapter ad = new OleDbDataAdapter();
            // One MySQL connection object is opened and closed per section. Several sections first
            // build a fresh MySqlConnection from con_s, so sqlc does not always refer to the same
            // object.
            MySqlConnection sqlc = new MySqlConnection(con_s);
            MySqlCommand sqlcm = null;
            int i, j;
            // tot is the number of source rows packed into one multi-row INSERT. Many sections
            // reset it (to 1000 or 100), and a section that does not reset it uses whatever the
            // previous section left. For example, the stock rows of a warehouse read after an
            // earlier warehouse's price step go 1000 at a time, because that step sets tot to
            // 1000.
            int tot = 1000;
            // d_all is the inverse of id_only. When id_only is set, every transfer is skipped:
            // only the final FLUSH, linking and pruning passes run, and the closing summary prints
            // just its heading.
            bool d_all = (!id_only);
            // a_mgs collects the numbers of the warehouse folders found by the stock loop, and
            // a_nm counts them. The loop tries numbers 1 to 99, so at most 99 entries are written
            // into this array of 99. The final summary reads entries 0 to a_nm-1.
            int[] a_mgs = new int[99];
            int a_nm = 0;

            // MGZ.DBC under pth is the main container. Warehouse databases live in mag_NN
            // subfolders next to it.
            path = pth + @"\MGZ.DBC";

            dttbv = new DataTable();
            // The VFPOLEDB provider opens the database container named in Data Source. Its tables
            // are then queried by name, such as dostawcy or odbiorcy.
            cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);

            // This Open is not guarded, so an unreachable or locked container raises an exception
            // out of the method before any work is done.
            cn.Open();
            // Apart from the closing stock summary, all work sits inside this check, including the
            // final linking passes.
            if (cn.State == ConnectionState.Open)
            {
                // Master lists come first: suppliers, customers, contacts, warehouses, zones and
                // the catalogue. Unless EvbMode is set, they are followed by stock, prices,
                // deposits, special prices and CRM notes.
                if (d_all)
                {
                    Console.Write("\nTransfer listy dostawców");
                    dttbv = new DataTable();
                    sql = "SELECT * FROM dostawcy";
                    ad = new OleDbDataAdapter(sql, cn);
                    // A failed read is ignored and leaves the table empty, so the copy loop below
                    // runs zero times.
                    try { ad.Fill(dttbv); } catch { }
                    ad.Dispose();
                    i = dttbv.Rows.Count;
                    Console.Write("  " + i.ToString());
                    // Supplier rows are written one at a time, each after a COUNT(*) check on its
                    // kod. A kod already present in CV_DST is left as it is, so running the method
                    // again adds no second row for it.
                    sqlc.Open();
                    if (sqlc.State == ConnectionState.Open)
                    {
                        for (int c_row = 0; c_row < i; c_row++)
                        {
                            // A dot is printed for rows 0, 100, 200 and so on as progress output.
                            if ((c_row % 100) == 0) { Console.Write("."); }
                            int v_kod = 0;
                            int v_strefa = 0;
                            int v_przydzial = 0;
                            string v_naz = "";
                            string v_koa = "";
                            string v_n_1 = "";
                            string v_n_2 = "";
                            string v_n_3 = "";
                            string v_n_4 = "";
                            string v_nip = "";
                            string v_nip0 = "";
                            string v_kbs = "";
                            string v_klt = "";
                            int v_vip = 0;
                            string v_sta = "";
                            string v_kra = "";
                            string v_ext = "";
                            string v_bkc = "";
                            string v_sys = "";
                            DateTime v_trj = DateTime.MinValue;
                            DateTime v_tup = DateTime.MinValue;
                            string v_sys_o = "";
                            DateTime v_dta = DateTime.MinValue;
                            string v_sps = "";
                            string v_spl = "";
                            string v_sgw = "";
                            string v_sin = "";

                            // These numeric conversions are not inside try blocks. A DBNull or
                            // non-numeric value in kod, strefa, przydzial or vip raises an
                            // exception out of the method.
                            v_kod = Convert.ToInt32(dttbv.Rows[c_row]["kod"]);
                            v_strefa = Convert.ToInt32(dttbv.Rows[c_row]["strefa"]);
                            v_przydzial = Convert.ToInt32(dttbv.Rows[c_row]["przydzial"]);
                            // Free-text fields are trimmed, apostrophes become backticks and
                            // backslashes become slashes. The value can then sit between single
                            // quotes in the SQL text without ending the literal; a name such as
                            // AB'C is stored as AB`C.
                            v_naz = (dttbv.Rows[c_row]["nazwa"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                            // archiw goes through sql_txt untrimmed, so MySqlHelper.EscapeString
                            // escapes it instead of characters being replaced.
                            v_koa = sql_txt(dttbv.Rows[c_row]["archiw"].ToString());
                            v_n_1 = (dttbv.Rows[c_row]["nazwa_1"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                            v_n_2 = (dttbv.Rows[c_row]["nazwa_2"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                            v_n_3 = (dttbv.Rows[c_row]["nazwa_3"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                            v_n_4 = (dttbv.Rows[c_row]["nazwa_4"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                            // The apostrophe is already a backtick before sql_txt runs. sql_txt
                            // therefore escapes only the remaining special characters, such as
                            // backslashes.
                            v_nip = sql_txt((dttbv.Rows[c_row]["nip"].ToString()).Trim().Replace("'", "`"));
                            v_nip0 = sql_txt((dttbv.Rows[c_row]["nip_0"].ToString()).Trim().Replace("'", "`"));
                            v_kbs = sql_txt((dttbv.Rows[c_row]["kod_bis"].ToString()).Trim().Replace("'", "`"));
                            v_klt = sql_txt((dttbv.Rows[c_row]["kod_lit"].ToString()).Trim().Replace("'", "`"));
                            // vip is written as a bare integer, with no quotes around it.
                            v_vip = Convert.ToInt32(dttbv.Rows[c_row]["vip"]);
                            v_sta = sql_txt((dttbv.Rows[c_row]["status"].ToString()).Trim().Replace("'", "`"));
                            v_kra = sql_txt((dttbv.Rows[c_row]["kraj"].ToString()).Trim().Replace("'", "`"));
                            v_kbs = sql_txt((dttbv.Rows[c_row]["kod_bis"].ToString()).Trim().Replace("'", "`"));
                            // ext_id, bank, system and system_opr follow the same trim, backtick
                            // and escape route as nip.
                            v_ext = sql_txt((dttbv.Rows[c_row]["ext_id"].ToString()).Trim().Replace("'", "`"));
                            v_bkc = sql_txt((dttbv.Rows[c_row]["bank_3"].ToString()).Trim().Replace("'", "`"));
                            // The bank account comes from bank_3 unless that text, after escaping,
                            // is shorter than 20 characters. In that case bank_2 is used even if
                            // it is shorter still, so an empty bank_3 always falls back to bank_2.
                            if (v_bkc.Length < 20) { v_bkc = sql_txt((dttbv.Rows[c_row]["bank_2"].ToString()).Trim().Replace("'", "`")); }
                            v_sys = sql_txt((dttbv.Rows[c_row]["system"].ToString()).Trim().Replace("'", "`"));
                            v_trj = DateTime.MinValue;
                            // An unreadable or null date keeps DateTime.MinValue, and that value
                            // is then sent as text like any other date.
                            try { v_trj = Convert.ToDateTime(dttbv.Rows[c_row]["time_rej"]); }
                            catch { }
                            v_tup = DateTime.MinValue;
                            try { v_tup = Convert.ToDateTime(dttbv.Rows[c_row]["time_upd"]); }
                            catch { }
                            v_sys_o = sql_txt((dttbv.Rows[c_row]["system_opr"].ToString()).Trim().Replace("'", "`"));
                            v_dta = DateTime.MinValue;
                            try { v_dta = Convert.ToDateTime(dttbv.Rows[c_row]["data_opr"]); }
                            catch { }
                            // Only the first three characters of dost_spos are kept, and they are
                            // taken before any trimming, so padding survives. Substring(0, 3)
                            // needs the text to be at least three characters long.
                            v_sps = sql_txt((dttbv.Rows[c_row]["dost_spos"].ToString()).Replace("'", "`").Substring(0, 3));
                            v_spl = sql_txt((dttbv.Rows[c_row]["dost_plat"].ToString()).Trim().Replace("'", "`"));
                            v_sgw = sql_txt((dttbv.Rows[c_row]["dost_gwar"].ToString()).Trim().Replace("'", "`"));
                            // info is not passed through sql_txt; it relies only on the backtick
                            // and slash replacement.
                            v_sin = (dttbv.Rows[c_row]["info"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");

                            // The existence check runs per row on the shared sqlc session. f_rec
                            // starts at -1, so a count that throws leaves -1 and no insert
                            // follows.
                            sql = "SELECT COUNT(*) FROM CV_DST WHERE kod=" + v_kod.ToString();
                            sqlcm = new MySqlCommand(sql, sqlc);
                            int f_rec = -1;
                            try { f_rec = Convert.ToInt32(sqlcm.ExecuteScalar()); }
                            catch { }
                            // kod 0 is never inserted, and neither is a kod that already has at
                            // least one CV_DST row.
                            if ((f_rec == 0) && (v_kod != 0))
                            {
                                // The column list and the value list must stay in the same order.
                                // Values are joined as literal text: numbers bare, strings and
                                // dates in single quotes.
                                sql = "INSERT INTO CV_DST (kod, archiw, nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_0, kod_bis, vip, ";
                                sql += "time_rej, time_upd, status, kraj, konto_ban, ext_id, system, strefa, przydzial, kod_lit, system_opr, data_opr, dost_spos, dost_plat, dost_gwar, info) VALUES (";
                                sql += v_kod.ToString() + ", '" + v_koa + "', '" + v_naz + "', '" + v_n_1 + "', '" + v_n_2 + "', ";
                                sql += "'" + v_n_3 + "', '" + v_n_4 + "', '" + v_nip + "', '" + v_nip0 + "', '" + v_kbs + "', ";
                                // Dates go in through DateTime.ToString(), so their text follows
                                // the current culture's date and time pattern and MySQL receives
                                // that form.
                                sql += v_vip.ToString() + ", '" + v_trj.ToString() + "', '" + v_tup.ToString() + "', '" + v_sta + "', '" + v_kra + "', ";
                                sql += "'" + v_bkc + "', '" + v_ext + "', '" + v_sys + "', " + v_strefa.ToString() + ", " + v_przydzial.ToString() + ", '" + v_klt + "', ";
                                sql += "'" + v_sys_o + "', '" + v_dta.ToString() + "', '" + v_sps + "', '" + v_spl + "', '" + v_sgw + "', '" + v_sin + "')";

                                // A new MySqlCommand is built for every statement on the same open
                                // connection.
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    // A failed insert prints ERR and hands the statement text to
                                    // trace.zap_linia. The loop then continues with the next row.
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                        }
                    }
                    // sqlc is closed after the supplier section. Later sections reopen it or
                    // replace it.
                    sqlc.Close();
                    Console.Write("\nTransfer listy odbiorców");
                    // FtrOnly skips the customer copy entirely. Contacts and every later section
                    // still run.
                    if (!(FtrOnly))
                    {
                        // The largest customer kod sets how many ranges of 1000 are read. If the
                        // query fails or returns null, the conversion throws, maxk stays 0 and no
                        // range is read.
                        sql = "SELECT MAX(kod) FROM odbiorcy";
                        cmd = new OleDbCommand(sql, cn);
                        int maxk = 0;
                        try { maxk = Convert.ToInt32(cmd.ExecuteScalar()); }
                        catch { }
                        Console.WriteLine("  " + maxk.ToString());

                        // Each pass reads kod values greater than i0 and up to i0 + 1000. With
                        // maxk 2500 the passes cover 1..1000, 1001..2000 and 2001..3000, so the
                        // top range may be partly empty.
                        for (int i0 = 0; i0 < maxk; i0 = i0 + 1000)
                        {
                            Console.Write("\nod: " + (i0 + 1).ToString() + " do: " + (i0 + 1000).ToString());
                            // The ORDER BY kod sorts each range, so rows are inserted in ascending
                            // kod order within it.
                            sql = "SELECT * FROM odbiorcy WHERE kod>" + i0.ToString() + " AND kod<=" + (i0 + 1000).ToString() + " ORDER BY kod";
                            ad = new OleDbDataAdapter(sql, cn);
                            dttbv = new DataTable();
                            // Unlike the supplier read, a failed range read prints ERR and passes
                            // the query to trace.zap_linia. The table stays empty and that range
                            // writes nothing.
                            try { ad.Fill(dttbv); } catch { Console.Write("ERR"); trace.zap_linia(sql); }
                            ad.Dispose();
                            i = dttbv.Rows.Count;
                            // The MySQL connection is opened per range. An open that throws is
                            // ignored, and the State check then skips the range.
                            try { sqlc.Open(); } catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                for (int c_row = 0; c_row < i; c_row++)
                                {
                                    if ((c_row % 100) == 0) { Console.Write("."); }
                                    int v_kod = 0;
                                    int v_platnik = 0;
                                    int v_strefa = 0;
                                    int v_przydzial = 0;
                                    string v_koa = "";
                                    string v_naz = "";
                                    string v_n_1 = "";
                                    string v_n_2 = "";
                                    string v_n_3 = "";
                                    string v_n_4 = "";
                                    string v_nip = "";
                                    string v_nip0 = "";
                                    string v_kbs = "";
                                    string v_klt = "";
                                    int v_vip = 0;
                                    string v_sta = "";
                                    string v_kra = "";
                                    string v_ext = "";
                                    string v_bkc = "";
                                    string v_sys = "";
                                    DateTime v_trj = DateTime.MinValue;
                                    DateTime v_tup = DateTime.MinValue;
                                    string v_for = "";
                                    int v_ter = 0;
                                    decimal v_kr1 = 0;
                                    decimal v_kr2 = 0;
                                    decimal v_rabt = 0;
                                    decimal v_rabu = 0;
                                    string v_zga = "";
                                    string v_zgb = "";
                                    string v_zgc = "";
                                    string v_sys_o = "";
                                    string v_ccn = "";
                                    DateTime v_dta = DateTime.MinValue;
                                    string v_sps = "";
                                    string v_spl = "";
                                    string v_sgw = "";
                                    string v_ktk = "";
                                    string v_ktt = "";
                                    string v_odb = "";
                                    string v_kon = "";
                                    string v_sin = "";

                                    // kod, platnik, strefa and przydzial are converted without
                                    // guards, so a DBNull there raises an exception.
                                    v_kod = Convert.ToInt32(dttbv.Rows[c_row]["kod"]);
                                    v_platnik = Convert.ToInt32(dttbv.Rows[c_row]["platnik"]);
                                    v_strefa = Convert.ToInt32(dttbv.Rows[c_row]["strefa"]);
                                    v_przydzial = Convert.ToInt32(dttbv.Rows[c_row]["przydzial"]);
                                    // archiw goes through sql_txt, while most other customer text
                                    // fields here rely only on the backtick and slash replacement.
                                    v_koa = sql_txt(dttbv.Rows[c_row]["archiw"].ToString());
                                    v_naz = (dttbv.Rows[c_row]["nazwa"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    v_n_1 = (dttbv.Rows[c_row]["nazwa_1"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_n_2 = (dttbv.Rows[c_row]["nazwa_2"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_n_3 = (dttbv.Rows[c_row]["nazwa_3"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_n_4 = (dttbv.Rows[c_row]["nazwa_4"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    // nip, nip_0, kod_bis and kod_lit are cleaned by replacement
                                    // only, unlike the supplier branch, which also passes them
                                    // through sql_txt.
                                    v_nip = (dttbv.Rows[c_row]["nip"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_nip0 = (dttbv.Rows[c_row]["nip_0"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_kbs = (dttbv.Rows[c_row]["kod_bis"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_klt = (dttbv.Rows[c_row]["kod_lit"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_vip = Convert.ToInt32(dttbv.Rows[c_row]["vip"]);
                                    v_sta = (dttbv.Rows[c_row]["status"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_kra = (dttbv.Rows[c_row]["kraj"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_kbs = (dttbv.Rows[c_row]["kod_bis"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_ext = (dttbv.Rows[c_row]["ext_id"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    // Customers take their bank account from bank_3 only; there is
                                    // no fallback to bank_2 as for suppliers.
                                    v_bkc = (dttbv.Rows[c_row]["bank_3"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_sys = (dttbv.Rows[c_row]["system"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_trj = DateTime.MinValue;
                                    try { v_trj = Convert.ToDateTime(dttbv.Rows[c_row]["time_rej"]); }
                                    catch { }
                                    v_tup = DateTime.MinValue;
                                    try { v_tup = Convert.ToDateTime(dttbv.Rows[c_row]["time_upd"]); }
                                    catch { }
                                    // termin, both kredyt values and both rabat values are
                                    // converted without guards. A DBNull in any of them raises an
                                    // exception.
                                    v_ter = Convert.ToInt32(dttbv.Rows[c_row]["termin"]);
                                    v_kr1 = Convert.ToDecimal(dttbv.Rows[c_row]["kredyt_1"]);
                                    v_kr2 = Convert.ToDecimal(dttbv.Rows[c_row]["kredyt_2"]);
                                    v_rabt = Convert.ToDecimal(dttbv.Rows[c_row]["rabat"]);
                                    v_rabu = Convert.ToDecimal(dttbv.Rows[c_row]["rabat_2"]);
                                    // zgoda and zgoda_2 feed zgoda_A and zgoda_B. zgoda_C is
                                    // written as an empty string.
                                    v_zga = sql_txt(dttbv.Rows[c_row]["zgoda"].ToString());
                                    v_zgb = sql_txt(dttbv.Rows[c_row]["zgoda_2"].ToString());
                                    v_zgc = "";
                                    // forma keeps only its first character; the added space means
                                    // an empty field still yields one character. Only G, P, T or K
                                    // survive: 'P...' gives P, while ' ' or 'X' gives an empty
                                    // string.
                                    v_for = (dttbv.Rows[c_row]["forma"].ToString() + " ").Substring(0, 1);
                                    if (!("GPTK".Contains(v_for))) { v_for = ""; }
                                    // kod_ceny is not trimmed, so any padding in the source field
                                    // is written into kod_cen_t.
                                    v_ccn = dttbv.Rows[c_row]["kod_ceny"].ToString().Replace("'", "`").Replace(@"\", "/"); ;
                                    // system_opr and data_opr follow the supplier handling:
                                    // escaped text, and a MinValue date when unreadable.
                                    v_sys_o = sql_txt((dttbv.Rows[c_row]["system_opr"].ToString()).Trim().Replace("'", "`"));
                                    v_dta = DateTime.MinValue;
                                    try { v_dta = Convert.ToDateTime(dttbv.Rows[c_row]["data_opr"]); }
                                    catch { }
                                    // As with suppliers, dost_spos is cut to its first three
                                    // characters before any trimming, then slashes replace
                                    // backslashes.
                                    v_sps = (dttbv.Rows[c_row]["dost_spos"].ToString()).Replace("'", "`").Substring(0, 3).Replace(@"\", "/");
                                    v_spl = (dttbv.Rows[c_row]["dost_plat"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    v_sgw = (dttbv.Rows[c_row]["dost_gwar"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    // Both phone fields are joined with no separator into one
                                    // string. That string becomes komorka on the contact row
                                    // written below.
                                    v_ktk = (dttbv.Rows[c_row]["tel_1"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + (dttbv.Rows[c_row]["tel_2"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    v_ktt = (dttbv.Rows[c_row]["e_mail"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    // odbiera and kontakt are only used to pick the contact's
                                    // name.
                                    v_odb = (dttbv.Rows[c_row]["odbiera"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    v_kon = (dttbv.Rows[c_row]["kontakt"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    v_sin = (dttbv.Rows[c_row]["info"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");

                                    // Existence is checked against CV_ODB by kod. Only new
                                    // customers are inserted, and only they get a CV_KTK contact
                                    // row.
                                    sql = "SELECT COUNT(*) FROM CV_ODB WHERE kod=" + v_kod.ToString();
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    int f_rec = -1;
                                    try { f_rec = Convert.ToInt32(sqlcm.ExecuteScalar()); }
                                    catch { }
                                    // As for suppliers, kod 0 and a failed count (f_rec -1) both
                                    // skip the insert and the contact row.
                                    if ((f_rec == 0) && (v_kod != 0))
                                    {
                                        sql = "INSERT INTO CV_ODB (kod, archiw, platnik, nazwa, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip, nip_0, kod_bis, vip, ";
                                        sql += "time_rej, time_upd, status, kraj, konto_ban, ext_id, system, forma, termin, kredyt_1, kredyt_2, rabat_t, rabat_u, zgoda_A, zgoda_B, zgoda_C, strefa, przydzial, kod_lit, kod_cen_t, system_opr, data_opr, dost_spos, dost_plat, dost_gwar, info) VALUES (";
                                        // platnik is written bare, right after archiw, matching
                                        // its place in the column list.
                                        sql += v_kod.ToString() + ", '" + v_koa + "', " + v_platnik.ToString() + ", '" + v_naz + "', '" + v_n_1 + "', '" + v_n_2 + "', ";
                                        sql += "'" + v_n_3 + "', '" + v_n_4 + "', '" + v_nip + "', '" + v_nip0 + "', '" + v_kbs + "', ";
                                        sql += v_vip.ToString() + ", '" + v_trj.ToString() + "', '" + v_tup.ToString() + "', '" + v_sta + "', '" + v_kra + "', ";
                                        sql += "'" + v_bkc + "', '" + v_ext + "', '" + v_sys + "', ";
                                        // Decimal values are turned into text, and any comma is
                                        // replaced by a period. Under a culture with a decimal
                                        // comma, 12,50 is sent as 12.50, which MySQL reads as a
                                        // number.
                                        sql += "'" + v_for + "', " + v_ter.ToString() + ", " + v_kr1.ToString().Replace(",", ".") + ", " + v_kr2.ToString().Replace(",", ".") + ", " + v_rabt.ToString().Replace(",", ".") + ", " + v_rabu.ToString().Replace(",", ".") + ", '" + v_zga + "', '" + v_zgb + "', '" + v_zgc + "', " + v_strefa.ToString() + ", " + v_przydzial.ToString() + ", '" + v_klt + "', '" + v_ccn + "', ";
                                        sql += "'" + v_sys_o + "', '" + v_dta.ToString() + "', '" + v_sps + "', '" + v_spl + "', '" + v_sgw + "', '" + v_sin + "')";

                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        // The contact row below is attempted even when this insert
                                        // fails, since it depends only on f_rec and the phone and
                                        // e-mail text.
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }

                                        // A contact row is added only when the joined phone text
                                        // or the e-mail is non-empty. It is tied to the customer
                                        // through kod, with rodzaj 'O'.
                                        if ((v_ktk.Length > 0) || (v_ktt.Length > 0))
                                        {
                                            // dig9_only receives the joined phone text, and its
                                            // result goes into komorka_0.
                                            string v_k9 = dig9_only(v_ktk);
                                            // The contact name is kontakt, or odbiera when kontakt
                                            // is empty, cut to 30 characters. PadRight(30) makes
                                            // sure Substring(0, 30) has enough characters, and the
                                            // final Trim removes the padding again.
                                            string v_ktn = (v_kon.Length > 0 ? v_kon : v_odb).PadRight(30).Substring(0, 30).Trim();
                                            // When the joined phone text is longer than 30
                                            // characters, it is replaced by the dig9_only result
                                            // that is also stored in komorka_0.
                                            if (v_ktk.Length > 30) { v_ktk = v_k9; }
                                            sql = "INSERT INTO CV_KTK (kod, rodzaj, nazwisko, komorka, komorka_0, email) VALUES (";
                                            // komorka gets the phone text and email gets e_mail.
                                            // imie and the other CV_KTK columns are not listed.
                                            sql += v_kod.ToString() + ", 'O', '" + v_ktn + "', '" + v_ktk + "', '" + v_k9 + "', '" + v_ktt + "')";

                                            sqlcm = new MySqlCommand(sql, sqlc);
                                            try { sqlcm.ExecuteNonQuery(); }
                                            catch
                                            {
                                                Console.Write("ERR");
                                                trace.zap_linia(sql);
                                            }
                                        }
                                    }
                                }
                            }
                            // The connection is closed once per range, matching the open at the
                            // top of the range.
                            sqlc.Close();
                        }

                    }
                    // Contacts are not checked for existence, so every kontakty row is inserted on
                    // each run.
                    Console.Write("\nTransfer listy kontaktów");
                    // Contacts go in batches of 100 rows per INSERT. The catalogue section below
                    // keeps this size because it does not reset tot.
                    tot = 100;
                    dttbv = new DataTable();
                    sql = "SELECT * FROM kontakty";
                    ad = new OleDbDataAdapter(sql, cn);
                    // This Fill is not guarded, so a read error raises an exception out of the
                    // method.
                    ad.Fill(dttbv);
                    ad.Dispose();
                    i = dttbv.Rows.Count;
                    Console.Write("  " + i.ToString());
                    // This Open is not guarded either. If it throws, the method ends here.
                    sqlc.Open();
                    if (sqlc.State == ConnectionState.Open)
                    {
                        // j0 steps through the table in batches of tot rows. Each batch becomes
                        // one INSERT with one VALUES group per row.
                        for (int j0 = 0; j0 < dttbv.Rows.Count; j0 = j0 + tot)
                        {
                            sql = "INSERT INTO CV_KTK (kod, rodzaj, imie, nazwisko, kod_poczt, miasto, adres, telefon, telefon_0, komorka, komorka_0, ";
                            sql += "email, plec, tytul, data_ur, data_im, prezes, hobbys, pj_kat, pj_num, pj_dat, dw_num, dw_dat, time_rej, time_upd) VALUES ";

                            // The inner loop always counts to tot. Positions past the end of the
                            // table add nothing, so the last batch is shorter.
                            for (int c_row = 0; c_row < tot; c_row = c_row + 1)
                            {
                                int c_rk = j0 + c_row;
                                if (c_rk < dttbv.Rows.Count)
                                {
                                    string v_k_r = (dttbv.Rows[c_rk]["rodzaj"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    // kod is converted without a guard, so a contact with a null
                                    // kod raises an exception.
                                    int v_kod = Convert.ToInt32(dttbv.Rows[c_rk]["kod"]);
                                    string v_k_i = (dttbv.Rows[c_rk]["imie"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_n = (dttbv.Rows[c_rk]["nazwisko"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_p = (dttbv.Rows[c_rk]["plec"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_t = (dttbv.Rows[c_rk]["tytul"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_k = (dttbv.Rows[c_rk]["kod_poczt"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_c = (dttbv.Rows[c_rk]["miasto"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_a = (dttbv.Rows[c_rk]["adres"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    string v_k_0 = (dttbv.Rows[c_rk]["telefon"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    // dig9_only receives the landline text, and its result is
                                    // stored in telefon_0.
                                    string v_k_9 = dig9_only(v_k_0);
                                    // The mobile number gets 20 trailing spaces, and they are kept
                                    // in the text written to komorka. dig9_only receives the
                                    // padded string, and its result goes to komorka_0.
                                    string v_k_4 = (dttbv.Rows[c_rk]["komorka"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string v_k_8 = dig9_only(v_k_4);
                                    string v_k_e = (dttbv.Rows[c_rk]["e_mail"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    // E-mail text longer than 50 characters is cut to its first
                                    // 50.
                                    if (v_k_e.Length > 50) { v_k_e = v_k_e.Substring(0, 50); }
                                    DateTime v_k_u = DateTime.MinValue;
                                    // data_ur, data_im, pj_dat and dw_dat each become
                                    // DateTime.MinValue when they cannot be read.
                                    try { v_k_u = Convert.ToDateTime(dttbv.Rows[c_rk]["data_ur"]); }
                                    catch { }
                                    DateTime v_k_i1 = DateTime.MinValue;
                                    try { v_k_i1 = Convert.ToDateTime(dttbv.Rows[c_rk]["data_im"]); }
                                    catch { }
                                    string v_k_b1 = dttbv.Rows[c_rk]["prezes"].ToString().Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_h1 = dttbv.Rows[c_rk]["hobbys"].ToString().Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_p1 = dttbv.Rows[c_rk]["pj_kat"].ToString().Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    string v_k_n1 = dttbv.Rows[c_rk]["pj_num"].ToString().Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    DateTime v_k_d1 = DateTime.MinValue;
                                    try { v_k_d1 = Convert.ToDateTime(dttbv.Rows[c_rk]["pj_dat"]); }
                                    catch { }
                                    string v_k_ws = dttbv.Rows[c_rk]["dw_num"].ToString().Trim().Replace("'", "`").Replace(@"\", "/"); ;
                                    DateTime v_k_dw = DateTime.MinValue;
                                    try { v_k_dw = Convert.ToDateTime(dttbv.Rows[c_rk]["dw_dat"]); }
                                    catch { }
                                    DateTime v_k_t1 = DateTime.MinValue;
                                    try { v_k_t1 = Convert.ToDateTime(dttbv.Rows[c_rk]["time_rej"]); }
                                    catch { }
                                    DateTime v_k_t2 = DateTime.MinValue;
                                    try { v_k_t2 = Convert.ToDateTime(dttbv.Rows[c_rk]["time_upd"]); }
                                    catch { }

                                    // kod leads each VALUES group, in the same order as the column
                                    // list above.
                                    sql += "(" + v_kod.ToString() + ", '" + v_k_r + "', '" + v_k_i + "', '" + v_k_n + "', '" + v_k_k + "', '" + v_k_c + "', ";
                                    sql += "'" + v_k_a + "', '" + v_k_0 + "', '" + v_k_9 + "', '" + v_k_4 + "', '" + v_k_8 + "', ";
                                    // Pure dates such as data_ur go through ToShortDateString,
                                    // while time_rej and time_upd use the full ToString form.
                                    sql += "'" + v_k_e + "', '" + v_k_p + "', '" + v_k_t + "', '" + v_k_u.ToShortDateString() + "', '" + v_k_i1.ToShortDateString() + "', '" + v_k_b1 + "', ";
                                    sql += "'" + v_k_h1 + "', '" + v_k_p1 + "', '" + v_k_n1 + "', '" + v_k_d1.ToShortDateString() + "', '" + v_k_ws + "', '" + v_k_dw.ToShortDateString() + "', '" + v_k_t1.ToString() + "', '" + v_k_t2.ToString() + "')";

                                    // A comma follows every VALUES group except the last of a
                                    // batch or of the table. With 250 rows and tot 100, rows 99
                                    // and 199 close their batches and row 249 closes the table, so
                                    // none of those three gets a comma.
                                    if ((c_row < (tot - 1)) && (c_rk < (dttbv.Rows.Count - 1))) { sql += ", "; }
                                }
                            }

                            Console.Write(".");
                            sqlcm = new MySqlCommand(sql, sqlc);
                            // A batch succeeds or fails as one statement: one bad row prints ERR
                            // and loses every row of that INSERT.
                            try { sqlcm.ExecuteNonQuery(); }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }
                    }
                    // sqlc is closed here. The warehouse list below opens a new connection object.
                    sqlc.Close();
                    Console.Write("\nTransfer listy magazynów");
                    // The rows are cleared, but the kontakty columns stay on the table. Fill adds
                    // the columns of the new query next to them, and only those are read below.
                    dttbv.Rows.Clear();
                    sql = "SELECT magazyn, nazwa, konto_dcap, lokaliz FROM magazyny";
                    ad = new OleDbDataAdapter(sql, cn);
                    // Like the contact read, this Fill is unguarded.
                    ad.Fill(dttbv);
                    ad.Dispose();
                    i = dttbv.Rows.Count;
                    Console.Write("  " + i.ToString());
                    // A fresh MySqlConnection from con_s replaces the one closed above.
                    sqlc = new MySqlConnection(con_s);
                    sqlc.Open();
                    if (sqlc.State == ConnectionState.Open)
                    {
                        for (int c_row = 0; c_row < i; c_row++)
                        {
                            // magazyn is converted without a guard.
                            int v_mag = Convert.ToInt32(dttbv.Rows[c_row]["magazyn"]);
                            string v_naz = (dttbv.Rows[c_row]["nazwa"].ToString()).Replace("'", "`").Replace(@"\", "/");
                            string v_dcap = (dttbv.Rows[c_row]["konto_dcap"].ToString()).Replace("'", "`").Replace(@"\", "/");
                            string v_locf = (dttbv.Rows[c_row]["lokaliz"].ToString()).Replace("'", "`").Replace(@"\", "/");
                            // Existence is checked per warehouse number. A failed count prints
                            // ERR, leaves f_rec at -1 and skips the insert.
                            sql = "SELECT COUNT(*) FROM MGZ_MAGS WHERE magazyn=" + v_mag.ToString();
                            sqlcm = new MySqlCommand(sql, sqlc);
                            int f_rec = -1;
                            try { f_rec = Convert.ToInt32(sqlcm.ExecuteScalar()); }
                            catch 
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                            // Only warehouse numbers absent from MGZ_MAGS are inserted. baner and
                            // zalacznik are written empty.
                            if (f_rec == 0)
                            {
                                sql = "INSERT INTO MGZ_MAGS (magazyn, nazwa, konto_CFC, lokal_CFC, baner, zalacznik) VALUES (";
                                // Only the name is trimmed. konto_dcap and lokaliz keep their
                                // padding in konto_CFC and lokal_CFC.
                                sql += v_mag.ToString() + ", '" + v_naz.Trim() + "', '" + v_dcap + "', '" + v_locf + "', '', '')";
                                sqlcm = new MySqlCommand(sql, sqlc);
                                // A dot is printed per warehouse actually inserted.
                                try { sqlcm.ExecuteNonQuery(); Console.Write("."); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                        }

                    }
                    sqlc.Close();
                    Console.Write("\nTransfer listy stref");
                    dttbv = new DataTable();
                    sql = "SELECT kod, nazwa FROM strefy";
                    ad = new OleDbDataAdapter(sql, cn);
                    // This read is unguarded as well.
                    ad.Fill(dttbv);
                    ad.Dispose();
                    i = dttbv.Rows.Count;
                    Console.Write("  " + i.ToString());
                    // Another fresh connection object is built for the zone list.
                    sqlc = new MySqlConnection(con_s);
                    sqlc.Open();
                    if (sqlc.State == ConnectionState.Open)
                    {
                        for (int c_row = 0; c_row < i; c_row++)
                        {
                            int v_kod = 0;
                            // A kod that cannot be converted stays 0, and the v_kod > 0 test below
                            // then skips the row.
                            try { v_kod = Convert.ToInt32(dttbv.Rows[c_row]["kod"]); }
                            catch { }
                            string v_naz = (dttbv.Rows[c_row]["nazwa"].ToString()).Replace("'", "`").Replace(@"\", "/");
                            if (v_kod > 0)
                            {
                                // Zones follow the same rule as warehouses: a zone is inserted
                                // once per kod and never updated.
                                sql = "SELECT COUNT(*) FROM CV_STREFY WHERE kod=" + v_kod.ToString();
                                sqlcm = new MySqlCommand(sql, sqlc);
                                int f_rec = -1;
                                try { f_rec = Convert.ToInt32(sqlcm.ExecuteScalar()); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                if (f_rec == 0)
                                {
                                    sql = "INSERT INTO CV_STREFY (kod, nazwa) VALUES (";
                                    sql += v_kod.ToString() + ", '" + v_naz.Trim() + "')";
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); Console.Write("."); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                            }
                        }

                    }
                    sqlc.Close();
                    Console.Write("\nTransfer katalogu towarów");
                    dttbv = new DataTable();
                    // Catalogue rows whose status_5 is 'X' are left out. The rest are read in
                    // indeks order and inserted in batches of tot with no existence check.
                    sql = "SELECT * FROM cennik WHERE status_5<>'X' ORDER BY indeks";
                    ad = new OleDbDataAdapter(sql, cn);
                    ad.Fill(dttbv);
                    ad.Dispose();
                    i = dttbv.Rows.Count;
                    Console.Write("  " + i.ToString());
                    // This reopens the connection object created for the zone list.
                    sqlc.Open();
                    if (sqlc.State == ConnectionState.Open)
                    {
                        for (int j0 = 0; j0 < dttbv.Rows.Count; j0 = j0 + tot)
                        {
                            sql = "INSERT INTO MGZ_KATALOG (indeks, flaga, kod_prod, kod_dostaw, nazwa, nazwa_brd, ";
                            sql += "bar_code, bar_code2, jedn_miary, jedn_miary2, status, grupa, vat, waga, pkwiu, ";
                            sql += "bub_promo, blok_rabat, blok_update, kod_market, uwagi, user_rej, time_rej, user_upd, time_upd, ";
                            sql += "certyfikat, data_cert, zamiennik, zestaw, kat_tow, dostawca, producent, opak_jedn, stan_min, stan_max, stan_opt, kat_1, kat_2, dostawa) VALUES ";

                            for (int c_row = 0; c_row < tot; c_row = c_row + 1)
                            {
                                int c_rk = j0 + c_row;

                                if (c_rk < dttbv.Rows.Count)
                                {
                                    // indeks, dostawca, vat, dostawa, the decimal fields and
                                    // grupa_zam and grupa_rem are converted without guards. A
                                    // DBNull in any of them raises an exception.
                                    int va_ind = Convert.ToInt32(dttbv.Rows[c_rk]["indeks"]);
                                    string va_kpr = (dttbv.Rows[c_rk]["kod_prod"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    string va_nzw = (dttbv.Rows[c_rk]["nazwa"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    // An empty product name is written as 'brak nazwy' instead of
                                    // an empty string.
                                    if (va_nzw.Length == 0) { va_nzw = "brak nazwy"; }
                                    string va_nzb = (dttbv.Rows[c_rk]["nazwa_brd"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    string va_prd = (dttbv.Rows[c_rk]["producent"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    string va_kds = (dttbv.Rows[c_rk]["kod_dostaw"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    int va_dos = Convert.ToInt32(dttbv.Rows[c_rk]["dostawca"]);
                                    string va_pkw = (dttbv.Rows[c_rk]["pkwiu"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    string va_jmp = (dttbv.Rows[c_rk]["jedn_miary"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    // An empty unit of measure is written as 'szt.'.
                                    if (va_jmp.Length == 0) { va_jmp = "szt."; }
                                    string va_jmz = (dttbv.Rows[c_rk]["jedn_m2"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/");
                                    decimal va_wgt = Convert.ToDecimal(dttbv.Rows[c_rk]["waga"]);
                                    // marza and marza_2 are read here, but no column in the INSERT
                                    // below takes them.
                                    decimal va_mza = Convert.ToDecimal(dttbv.Rows[c_rk]["marza"]);
                                    decimal va_mzd = Convert.ToDecimal(dttbv.Rows[c_rk]["marza_2"]);
                                    decimal va_jop = Convert.ToDecimal(dttbv.Rows[c_rk]["opak_jedn"]);
                                    int va_vat = Convert.ToInt32(dttbv.Rows[c_rk]["vat"]);
                                    int va_dwk = Convert.ToInt32(dttbv.Rows[c_rk]["dostawa"]);
                                    // Each info line gets 20 trailing spaces, so the
                                    // fixed-position Substring calls below always have enough
                                    // characters. An info_1 of '5901' yields bar_code '5901' after
                                    // Substring(0, 15) and Trim.
                                    string va_r_1 = (dttbv.Rows[c_rk]["info_1"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string va_r_2 = (dttbv.Rows[c_rk]["info_2"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string va_r_3 = (dttbv.Rows[c_rk]["info_3"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string va_r_4 = (dttbv.Rows[c_rk]["info_4"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string va_r_5 = (dttbv.Rows[c_rk]["info_5"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    string va_r_6 = (dttbv.Rows[c_rk]["info_6"].ToString()).Trim().Replace("'", "`").Replace(@"\", "/") + "                    ";
                                    // bar_code and bar_code2 are the first 15 characters of info_1
                                    // and info_2, trimmed.
                                    string va_bcd = va_r_1.Substring(0, 15).Trim();
                                    string va_bc2 = va_r_2.Substring(0, 15).Trim();
                                    // A category code is taken from characters 1 to 3 of info_4,
                                    // upper-cased, but only when info_4 starts with '#': '#abc
                                    // rest' gives 'ABC'. Otherwise the code is blanked here and
                                    // filled from kat_tow further down.
                                    string va_kt3 = va_r_4.Substring(1, 3).Trim().ToUpper();
                                    if (va_r_4.Substring(0, 1) != "#") { va_kt3 = ""; }
                                    // uzup is padded with five spaces, so the Substring calls at
                                    // positions 0 to 3 never run past its end.
                                    string va_uzp = dttbv.Rows[c_rk]["uzup"].ToString().Replace("'", "`").Replace(@"\", "/") + "     ";
                                    // grupa_zam and grupa_rem are converted to integers and back
                                    // to text.
                                    string va_gzm = Convert.ToInt32(dttbv.Rows[c_rk]["grupa_zam"]).ToString().Replace(@"\", "/");
                                    string va_grb = Convert.ToInt32(dttbv.Rows[c_rk]["grupa_rem"]).ToString().Replace(@"\", "/");
                                    // The status_N fields are not trimmed. Only status_1 and
                                    // status_2 are used further down.
                                    string va_bkp = dttbv.Rows[c_rk]["status_1"].ToString().Replace(@"\", "/");
                                    string va_prm = sql_txt(dttbv.Rows[c_rk]["status_2"].ToString().Replace(@"\", "/"));
                                    string va_nrb = dttbv.Rows[c_rk]["status_3"].ToString().Replace(@"\", "/");
                                    string va_upd = dttbv.Rows[c_rk]["status_4"].ToString().Replace(@"\", "/");
                                    string va_rzy = dttbv.Rows[c_rk]["status_5"].ToString().Replace(@"\", "/");
                                    string va_nfc = dttbv.Rows[c_rk]["status_6"].ToString().Replace(@"\", "/");
                                    // certyfikat is trimmed and escaped. Its date becomes MinValue
                                    // when unreadable and is written through ToShortDateString.
                                    string va_crf = sql_txt(dttbv.Rows[c_rk]["certyfikat"].ToString().Trim().Replace(@"\", "/"));
                                    DateTime va_crd = DateTime.MinValue;
                                    try { va_crd = Convert.ToDateTime(dttbv.Rows[c_rk]["data_cert"]); }
                                    catch { }
                                    string va_zst = dttbv.Rows[c_rk]["zestaw"].ToString();
                                    string va_ztp = dttbv.Rows[c_rk]["typ_zest"].ToString();
                                    // kat_tow is used only when info_4 gave no '#' category.
                                    if (va_kt3.Length == 0) { va_kt3 = sql_txt(dttbv.Rows[c_rk]["kat_tow"].ToString()); }
                                    string va_zam = dttbv.Rows[c_rk]["zamiennik"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                    // user_rej and user_upd are escaped by sql_txt without
                                    // trimming.
                                    string va_ure = sql_txt(dttbv.Rows[c_rk]["user_rej"].ToString());
                                    DateTime va_tre = DateTime.MinValue;
                                    try { va_tre = Convert.ToDateTime(dttbv.Rows[c_rk]["time_rej"]); }
                                    catch { }
                                    string va_upe = sql_txt(dttbv.Rows[c_rk]["user_upd"].ToString());
                                    DateTime va_tup = DateTime.MinValue;
                                    try { va_tup = Convert.ToDateTime(dttbv.Rows[c_rk]["time_upd"]); }
                                    catch { }
                                    // kod_nc becomes kod_market.
                                    string va_knc = sql_txt(dttbv.Rows[c_rk]["kod_nc"].ToString().Trim().Replace(@"\", "/"));
                                    // Character 1 of uzup goes to flaga, character 0 to status,
                                    // and characters 2 and 3 to grupa after the numeric formatting
                                    // below. For uzup 'AB12', flaga is 'B', status is 'A' and
                                    // grupa is '12'.
                                    string va_pro = va_uzp.Substring(1, 1);
                                    string va_bek = va_uzp.Substring(0, 1);
                                    string va_dwO = va_uzp.Substring(2, 2);
                                    // status_1 maps to two columns. B or P is kept for bub_promo
                                    // and anything else becomes empty; V sets blok_rabat to 'T',
                                    // and every other value gives 'N'.
                                    string va_bkp1 = (va_bkp == "B" ? "B" : (va_bkp == "P" ? "P" : ""));
                                    string va_prm1 = ((va_bkp == "V") ? "T" : "N");
                                    // blok_update takes status_2 as escaped by sql_txt.
                                    string va_prm2 = va_prm;
                                    // zestaw is filled only for set items. When zestaw is 'Z',
                                    // typ_zest P, K or D becomes the value and any other typ_zest
                                    // gives an empty string; rows that are not sets are written
                                    // empty.
                                    if (va_zst == "Z")  // zestaw
                                    { va_zst = va_ztp == "P" ? "P" : (va_ztp == "K" ? "K" : (va_ztp == "D" ? "D" : "")); }
                                    else
                                    { va_zst = ""; }
                                    string va_nze = va_r_1.Trim() 
                                        + Environment.NewLine + (va_r_2.Trim().Length != 0 ? (va_r_2.Trim() + Environment.NewLine) : "")
                                        + (va_r_3.Trim().Length != 0 ? (va_r_3.Trim() + Environment.NewLine) : "")
                                        + (va_r_4.Trim().Length != 0 ? (va_r_4.Trim() + Environment.NewLine) : "")
                                        + (va_r_5.Trim().Length != 0 ? (va_r_5.Trim() + Environment.NewLine) : "")
                                        + (va_r_6.Trim().Length != 0 ? (va_r_6.Trim() ) : "");

                                    // The two grupa characters are parsed as a number and written
                                    // back with two digits. ' 7' gives '07', while blanks or
                                    // letters fail the parse and give '00'.
                                    int iwk = 0;
                                    try { iwk = Convert.ToInt16(va_dwO); }
                                    catch { iwk = 0; }
                                    va_dwO = iwk.ToString("00");

                                    // kat_1 and kat_2 are trimmed and escaped before they go into
                                    // the last columns.
                                    String k1 = sql_txt(dttbv.Rows[c_rk]["kat_1"].ToString().Trim().Replace(@"\", "/"));
                                    String k2 = sql_txt(dttbv.Rows[c_rk]["kat_2"].ToString().Trim().Replace(@"\", "/"));

                                    // The order of the VALUES group must match the column list
                                    // above. flaga gets va_pro, status va_bek, grupa va_dwO and
                                    // uwagi the joined info lines. stan_min, stan_max and stan_opt
                                    // start at 0 until the stock-level update below sets them.
                                    sql += "(" + va_ind.ToString() + ", '" + va_pro + "', '" + va_kpr + "', '" + va_kds + "', '" + va_nzw + "', '" + va_nzb + "', ";
                                    sql += "'" + va_bcd + "', '" + va_bc2 + "', '" + va_jmp + "', '" + va_jmz + "', '" + va_bek + "', '" + va_dwO + "', ";
                                    sql += va_vat.ToString() + ", " + va_wgt.ToString().Replace(",", ".") + ", '" + va_pkw + "', '" + va_bkp1 + "', '" + va_prm1 + "', '" + va_prm2 + "', '" + va_knc + "', '" + va_nze + "', ";
                                    sql += "'" + va_ure + "', '" + va_tre.ToString() + "', '" + va_upe + "', '" + va_tup.ToString() + "', '" + va_crf + "', '" + va_crd.ToShortDateString() + "', '" + va_zam + "', '";
                                    // dostawa takes the integer from the dostawa column, and
                                    // opak_jedn has its decimal comma replaced.
                                    sql += va_zst + "', '" + va_kt3 + "', " + va_dos.ToString() + ", '" + va_prd + "', " + va_jop.ToString().Replace(",", ".") + ", 0, 0, 0, '" + k1 + "', '" + k2 + "', " + va_dwk.ToString() + ")";

                                    // The same comma rule applies as for contacts: no comma after
                                    // the last group of a batch or of the table.
                                    if ((c_row < (tot - 1)) && (c_rk < (dttbv.Rows.Count - 1))) { sql += ", "; }
                                }
                            }

                            // j0 moves in steps of tot, so with tot 100 a dot appears every tenth
                            // batch.
                            if ((j0 % 1000) == 0) { Console.Write("."); }
                            sqlcm = new MySqlCommand(sql, sqlc);
                            try { sqlcm.ExecuteNonQuery(); }
                            catch
                            {
                                Console.Write("ERR");
                                trace.zap_linia(sql);
                            }
                        }
                    }
                    // Both connections are closed before the per-warehouse work. That work opens
                    // its own OleDb connection for each mag_NN database.
                    cn.Close();
                    sqlc.Close();

                    // EvbMode skips stock, prices, deposits, special prices and CRM notes.
                    if (!(EvbMode))
                    {
                        // rn_dt is 1 January of the current year and becomes time_bo on every
                        // stock row. rn5_dt is 1 January five years earlier and bounds which price
                        // rows are read.
                        DateTime rn_dt = new DateTime(DateTime.Now.Year, 1, 1);   // dt przenoszenia danych
                        DateTime rn5_dt = new DateTime(DateTime.Now.Year - 5, 1, 1);   // dt przenoszenia danych cen
                        Console.Write("\nTransfer stanów magazynowych:");
                        // Warehouse numbers 1 to 99 are probed by file name; number 7, for
                        // example, is looked for at mag_07\MGZ_07.DBC. Missing folders are skipped
                        // without output.
                        for (int mg = 1; mg < 100; mg++)
                        {
                            path = pth + @"\mag_" + mg.ToString("00") + @"\MGZ_" + mg.ToString("00") + ".DBC";
                            if (File.Exists(path))
                            {
                                Console.Write("\nMagazyn nr: " + mg.ToString());
                                // Each warehouse database found is recorded for the stock summary
                                // printed at the very end.
                                a_mgs[a_nm] = mg;
                                a_nm++;
                                dttb = new DataTable();
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                // An open that fails is ignored. The State check then skips the
                                // warehouse, but it stays recorded in a_mgs.
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    dttb = new DataTable();
                                    // A stock row is kept when first_op or data_d is after
                                    // pocz_historii, or when stan or stan_wz is positive. The date
                                    // goes into the provider's {^...} literal as ToShortDateString
                                    // text.
                                    sql = "SELECT * FROM magazyn WHERE first_op>{^" + pocz_historii.ToShortDateString() + "} OR data_d>{^" + pocz_historii.ToShortDateString() + "} OR stan>0 OR stan_wz>0";

                                    ad = new OleDbDataAdapter(sql, cn);
                                    // This Fill is unguarded, so a read error raises an exception
                                    // out of the method.
                                    ad.Fill(dttb);
                                    ad.Dispose();
                                    i = dttb.Rows.Count;
                                    Console.Write("  " + i.ToString());
                                    // A failed open is ignored. The stock insert is skipped, and
                                    // the price step below still runs its statements on the
                                    // unopened connection.
                                    try { sqlc.Open(); }
                                    catch { }
                                    if (sqlc.State == ConnectionState.Open)
                                    {
                                        // Stock rows go into MGZ_MAGAZYN in batches of tot. That
                                        // is 100 until some warehouse's price step has run and
                                        // 1000 afterwards.
                                        for (int j0 = 0; j0 < dttb.Rows.Count; j0 = j0 + tot)
                                        {

                                            sql = "INSERT INTO MGZ_MAGAZYN (magazyn, indeks, stan, stan_dp, stan_wz, cenaz, cenad, ";
                                            sql += "roznice, remanent, lokal, lokal_rez, stan_bo, stan_wz_bo, time_bo) VALUES ";

                                            for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                            {
                                                int f2 = j0 + f1;

                                                if (f2 < dttb.Rows.Count)
                                                {
                                                    // All stock columns are converted without guards, so
                                                    // a DBNull raises an exception.
                                                    int va_ind = Convert.ToInt32(dttb.Rows[f2]["indeks"]);
                                                    decimal va_stn = Convert.ToDecimal(dttb.Rows[f2]["stan"]);
                                                    decimal va_sdp = Convert.ToDecimal(dttb.Rows[f2]["stan_dp"]);
                                                    decimal va_swz = Convert.ToDecimal(dttb.Rows[f2]["stan_wz"]);
                                                    decimal va_czs = Convert.ToDecimal(dttb.Rows[f2]["cenaz"]);
                                                    decimal va_cds = Convert.ToDecimal(dttb.Rows[f2]["cenad"]);

                                                    decimal va_cse = Convert.ToDecimal(dttb.Rows[f2]["cenas"]);
                                                    string va_tzm = dttb.Rows[f2]["typ_zam"].ToString();
                                                    decimal va_stm = Convert.ToDecimal(dttb.Rows[f2]["stan_min"]);
                                                    decimal va_stx = Convert.ToDecimal(dttb.Rows[f2]["stan_max"]);
                                                    decimal va_sto = Convert.ToDecimal(dttb.Rows[f2]["stan_opt"]);

                                                    decimal va_rmm = Convert.ToDecimal(dttb.Rows[f2]["roznice_m"]);
                                                    decimal va_rmv = Convert.ToDecimal(dttb.Rows[f2]["remanent"]);
                                                    string va_lok = dttb.Rows[f2]["lokal"].ToString().Replace("'", "`").Replace(@"\", "/"); ;
                                                    string va_lrz = dttb.Rows[f2]["lokal_rez"].ToString().Replace("'", "`").Replace(@"\", "/"); ;
                                                    decimal va_spr = Convert.ToDecimal(dttb.Rows[f2]["stan_pr"]);
                                                    decimal va_sre = Convert.ToDecimal(dttb.Rows[f2]["stan_pr_wz"]);

                                                    // Negative stan and stan_wz are written as 0.
                                                    // stan_dp and the other amounts keep their sign.
                                                    if (va_stn < 0) { va_stn = 0; }
                                                    if (va_swz < 0) { va_swz = 0; }

                                                    sql += "(" + mg.ToString() + ", " + va_ind.ToString() + ", " + va_stn.ToString().Replace(",", ".") + ", " + va_sdp.ToString().Replace(",", ".") + ", " + va_swz.ToString().Replace(",", ".") + ", " + va_czs.ToString().Replace(",", ".") + ", " + va_cds.ToString().Replace(",", ".") + ", ";
                                                    // stan_pr and stan_pr_wz fill stan_bo and
                                                    // stan_wz_bo, and every row gets rn_dt as time_bo.
                                                    sql += va_rmm.ToString().Replace(",", ".") + ", " + va_rmv.ToString().Replace(",", ".") + ", '" + va_lok.Trim() + "', '" + va_lrz.Trim() + "', " + va_spr.ToString().Replace(",", ".") + ", " + va_sre.ToString().Replace(",", ".") + ", '" + rn_dt.ToString() + "')";

                                                    // The comma rule here tests f1 and f2 against tot
                                                    // and the row count, as in the master lists.
                                                    if ((f1 < (tot - 1)) && (f2 < (dttb.Rows.Count - 1))) { sql += ", "; }
                                                }
                                            }

                                            // j0 moves by tot, so this dot appears only on batches
                                            // whose start is a multiple of 100.
                                            if ((j0 % 100) == 0) { Console.Write("."); }
                                            sqlcm = new MySqlCommand(sql, sqlc);
                                            try { sqlcm.ExecuteNonQuery(); }
                                            catch
                                            {
                                                Console.Write("ERR");
                                                trace.zap_linia(sql);
                                            }

                                        }
                                    }
                                    Console.Write("\nTransfer cen:\n");
                                    dttb = new DataTable();
                                    // Only rows with a non-zero cenas and a data_d after rn5_dt
                                    // feed the price and stock-level update.
                                    sql = "SELECT indeks, cenas, data_d, stan_min, stan_max, stan_opt, typ_zam FROM magazyn WHERE cenas<>0 AND data_d>{^" + rn5_dt.ToShortDateString() + "}";
                                    cmd = new OleDbCommand(sql, cn);

                                    // The existing adapter is reused by pointing its SelectCommand
                                    // at the new query.
                                    ad.SelectCommand = cmd;
                                    ad.Fill(dttb);

                                    i = dttb.Rows.Count;
                                    Console.Write("  " + i.ToString() + " ");

                                    // TCENY is a MySQL temporary table, visible only to the
                                    // session on sqlc. It has to be created, filled, used and
                                    // dropped on that same open connection, and it is dropped
                                    // before sqlc closes, so each warehouse starts without one.
                                    sql = "CREATE TEMPORARY TABLE TCENY (indeks int(10) default 0, cena decimal(12,2) default 0, stan_min decimal(12,3) default 0, stan_max decimal(12,3) default 0, stan_opt decimal(12,3) default 0, typ_zam varchar(3) default '')";
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                    // Prices go into TCENY 1000 rows per INSERT. tot keeps this
                                    // value for the following sections until one of them resets
                                    // it.
                                    tot = 1000;
                                    // s_row steps through the price rows in batches of tot, using
                                    // the count i taken right after the read.
                                    for (int s_row = 0; s_row < i; s_row = s_row + tot)
                                    {
                                        sql = "INSERT INTO TCENY (indeks, cena, stan_min, stan_max, stan_opt, typ_zam) VALUES ";

                                        for (int c_row = 0; c_row < tot; c_row = c_row + 1)
                                        {
                                            int c_rk = s_row + c_row;
                                            if (c_rk < i)
                                            {
                                                int ind = Convert.ToInt32(dttb.Rows[c_rk]["indeks"]);
                                                Decimal cnz = Convert.ToDecimal(dttb.Rows[c_rk]["cenas"]);
                                                decimal stm = Convert.ToDecimal(dttb.Rows[c_rk]["stan_min"]);
                                                decimal stx = Convert.ToDecimal(dttb.Rows[c_rk]["stan_max"]);
                                                decimal sto = Convert.ToDecimal(dttb.Rows[c_rk]["stan_opt"]);
                                                string tzm = sql_txt(dttb.Rows[c_rk]["typ_zam"].ToString());

                                                // The '#.00' format writes two decimals and drops a
                                                // leading zero, so 12.5 becomes 12.50 and 0.5
                                                // becomes .50. The comma replacement covers cultures
                                                // with a decimal comma.
                                                sql += "(" + ind.ToString() + ", " + cnz.ToString("#.00").Replace(",", ".") + ", " + stm.ToString("#.00").Replace(",", ".") + ", " + stx.ToString("#.00").Replace(",", ".") + ", " + sto.ToString("#.00").Replace(",", ".") + ", '" + tzm + "')";

                                                // The comma test uses i, the price row count, so the
                                                // last price row closes the statement.
                                                if ((c_row < (tot - 1)) && (c_rk < (i - 1))) { sql += ", "; }
                                            }
                                        }
                                        Console.Write(".");
                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }

                                    // Sale prices are written to the catalogue only for the chosen
                                    // warehouse, or for every warehouse when nr_magazynu is 0.
                                    // A later warehouse overwrites the price of an earlier one.
                                    if ((nr_magazynu == 0) || (nr_magazynu == mg))
                                    {
                                        // The LEFT JOIN behaves like an inner join here. A
                                        // catalogue row with no TCENY match has src.cena NULL, the
                                        // WHERE test is not true, and its cenas and waluta_s stay
                                        // as they were.
                                        sql = "UPDATE MGZ_KATALOG trg LEFT JOIN TCENY src ON trg.indeks=src.indeks ";
                                        sql += "SET trg.cenas=src.cena, trg.waluta_s='PLN' ";
                                        sql += "WHERE src.cena<>0";
                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }
                                    //stan min, max, opt, typ dostawy z danych magazynu
                                    sql = "UPDATE MGZ_KATALOG trg LEFT JOIN TCENY src ON trg.indeks=src.indeks ";
                                    // Unlike the price update, this runs for every warehouse.
                                    // Where several warehouses hold a non-zero stan_min for the
                                    // same indeks, the one processed last decides the catalogue
                                    // values.
                                    sql += "SET trg.stan_min=src.stan_min, trg.stan_max=src.stan_max, trg.stan_opt=src.stan_opt, trg.typ_zam=src.typ_zam ";
                                    sql += "WHERE src.stan_min<>0";
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                    // Dropping TCENY lets the next warehouse, and the
                                    // foreign-price step, create it again with their own columns.
                                    sql = "DROP TEMPORARY TABLE IF EXISTS TCENY";
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                                // Both connections are closed per warehouse, so each warehouse
                                // starts with a fresh MySQL session.
                                cn.Close();
                                cn.Dispose();
                                sqlc.Close();
                            }
                        }
                        // The main container is reopened for the foreign-currency price list and
                        // for the sections after it.
                        path = pth + @"\MGZ.DBC";
                        dttb = new DataTable();
                        cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                        cn.Open();
                        if (cn.State == ConnectionState.Open)
                        {
                            Console.Write("\nTransfer cennika dewizowego");
                            DataTable dte = new DataTable();
                            // Only rows with indeks above 0 and a positive cenar or cenat are
                            // read.
                            sql = "SELECT * FROM CENY_DEW WHERE indeks>0 AND (cenar>0 OR cenat>0)";
                            ad = new OleDbDataAdapter(sql, cn);
                            try { ad.Fill(dte); }
                            catch { }
                            ad.Dispose();
                            i = dte.Rows.Count;
                            Console.Write("  " + i.ToString() + " ");

                            // An open that throws is ignored. The State check then skips the whole
                            // foreign-price step.
                            try { sqlc.Open(); }
                            catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                // This TCENY has other columns than the warehouse one. The name is
                                // free because that table was dropped.
                                sql = "CREATE TEMPORARY TABLE TCENY (";
                                sql += "indeks int(10) default 0, ";
                                sql += "cenar decimal(12,2) default 0, ";
                                sql += "waluta_r varchar(3) default '', ";
                                sql += "cenat decimal(12,2) default 0, ";
                                sql += "waluta_t varchar(3) default '', ";
                                sql += "taryfa varchar(10) default '', ";
                                sql += "time_rej datetime, ";
                                sql += "jak_rej varchar(1) default '', ";
                                sql += "time_upd datetime, ";
                                sql += "jak_upd varchar(1) default '')";
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }

                                // Foreign prices go in 100 rows per INSERT. The depozyty and
                                // ceny_spe sections below keep this batch size.
                                tot = 100;
                                for (int s_row = 0; s_row < i; s_row = s_row + tot)
                                {
                                    sql = "INSERT INTO TCENY (indeks, cenar, waluta_r, cenat, waluta_t, taryfa, time_rej, jak_rej, time_upd, jak_upd) VALUES ";
                                    for (int c_row = 0; c_row < tot; c_row = c_row + 1)
                                    {
                                        int c_rk = s_row + c_row;
                                        if (c_rk < i)
                                        {
                                            // indeks and both prices are converted without guards.
                                            int ind = Convert.ToInt32(dte.Rows[c_rk]["indeks"]);
                                            decimal cnz = Convert.ToDecimal(dte.Rows[c_rk]["cenar"]);
                                            string rwz = sql_txt(dte.Rows[c_rk]["waluta_r"].ToString().Trim());
                                            decimal cnd = Convert.ToDecimal(dte.Rows[c_rk]["cenat"]);
                                            // The waluta column feeds waluta_t, while waluta_r
                                            // feeds waluta_r.
                                            string rwd = sql_txt(dte.Rows[c_rk]["waluta"].ToString().Trim());
                                            // taryfa is padded to ten characters, cut to ten and
                                            // trimmed, so a longer tariff loses everything after
                                            // its tenth character.
                                            string tar = sql_txt((dte.Rows[c_rk]["taryfa"].ToString()+ "          ").Substring(0, 10).Trim());
                                            DateTime rtr = DateTime.MinValue;
                                            // time_rej and time_upd become MinValue when
                                            // unreadable and are written through ToString.
                                            try { rtr = Convert.ToDateTime(dte.Rows[c_rk]["time_rej"]); }
                                            catch { }
                                            string rjr = sql_txt(dte.Rows[c_rk]["jak_rej"].ToString().Trim());
                                            DateTime rtw = DateTime.MinValue;
                                            try { rtw = Convert.ToDateTime(dte.Rows[c_rk]["time_upd"]); }
                                            catch { }
                                            string rjw = sql_txt(dte.Rows[c_rk]["jak_upd"].ToString().Trim());

                                            sql += "(" + ind.ToString() + ", ";
                                            sql += cnz.ToString("#.00").Replace(",", ".") + ", '" + rwz + "', ";
                                            sql += cnd.ToString("#.00").Replace(",", ".") + ", '" + rwd + "', ";
                                            // jak_rej and jak_upd are single-character columns in
                                            // TCENY.
                                            sql += "'" + tar + "', '" + rtr.ToString() + "', '" + rjr + "', '" + rtw.ToString() + "', '" + rjw + "')";

                                            if ((c_row < (tot - 1)) && (c_rk < (i - 1))) { sql += ", "; }
                                        }
                                    }
                                    // s_row moves by 100, so a dot is printed for every batch.
                                    if ((s_row % 100) == 0) { Console.Write("."); }
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }

                                }
                                // Every catalogue row with a match whose cenar or cenat is
                                // non-zero gets both prices, both currencies, taryfa and the
                                // register and update stamps replaced. For those rows this
                                // overwrites the PLN price set by the warehouse step; a match with
                                // cenar 0 and cenat 5 still sets cenas to 0.
                                sql = "UPDATE MGZ_KATALOG trg LEFT JOIN TCENY src ON trg.indeks=src.indeks SET ";
                                sql += "trg.cenas=src.cenar, trg.waluta_s=src.waluta_r, ";
                                sql += "trg.cenat=src.cenat, trg.waluta_t=src.waluta_t, ";
                                sql += "trg.taryfa=src.taryfa, ";
                                sql += "trg.time_rej=src.time_rej, ";
                                sql += "trg.time_upd=src.time_upd, ";
                                sql += "trg.jak_rej=src.jak_rej, ";
                                sql += "trg.jak_upd=src.jak_upd WHERE src.cenar<>0 OR src.cenat<>0";
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                                // The temporary table is dropped on the same session that created
                                // it.
                                sql = "DROP TEMPORARY TABLE IF EXISTS TCENY";
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }

                        }

                        // sqlc is closed here, while cn stays as left by the foreign-price block
                        // for the deposit read.
                        sqlc.Close();
                        Console.Write("\nTransfer listy depozytów");
                        dttb = new DataTable();
                        // Every depozyty row is inserted on each run, with no existence check.
                        sql = "SELECT * FROM depozyty";
                        ad = new OleDbDataAdapter(sql, cn);
                        // The deposit read is unguarded.
                        ad.Fill(dttb);
                        ad.Dispose();
                        j = dttb.Rows.Count;
                        Console.Write("  " + j.ToString());
                        sqlc.Open();
                        if (sqlc.State == ConnectionState.Open)
                        {
                            // Deposits go in batches of tot, which the foreign-price step set to
                            // 100.
                            for (int j0 = 0; j0 < dttb.Rows.Count; j0 = j0 + tot)
                            {
                                sql = "INSERT INTO MGZ_DEPOZYTY (dep_id, status, data, time_rej, kontrahent, nazwa, kod_prod, jedn_miary, ilosc, ";
                                sql += "wartosc, waluta, termin, cenas, waluta_s, uwagi, time_zwr, time_sks, time_mm, time_pot, ";
                                sql += "lokal, lokal_rez, magazyn, pozycja, opis_1, opis_2, opis_3, opis_4, opis_5, ";
                                sql += "indeks, rodzaj) VALUES ";

                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                {
                                    int f2 = j0 + f1;
                                    if (f2 < dttb.Rows.Count)
                                    {
                                        // num_ewid becomes dep_id. kontrah, pozycja, indeks and
                                        // the amounts are also converted without guards.
                                        int dp_id = Convert.ToInt32(dttb.Rows[f2]["num_ewid"]);
                                        string stt = dttb.Rows[f2]["status"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string sty = "";
                                        // The one-character status maps to a three-letter code: 0
                                        // to NEW, A to AKT, Z to ZWR, S to SKS. Any other value is
                                        // written as an empty string.
                                        switch (stt)
                                        {
                                            case "0":
                                                sty = "NEW";
                                                break;
                                            case "A":
                                                sty = "AKT";
                                                break;
                                            case "Z":
                                                sty = "ZWR";
                                                break;
                                            case "S":
                                                sty = "SKS";
                                                break;
                                        }
                                        int dp_krh = Convert.ToInt32(dttb.Rows[f2]["kontrah"]);
                                        string dp_knz = dttb.Rows[f2]["kontr_naz"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_kpr = dttb.Rows[f2]["kod_prod"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_nzw = dttb.Rows[f2]["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_jmp = dttb.Rows[f2]["jedn_miary"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        decimal dp_wtr = Convert.ToDecimal(dttb.Rows[f2]["wartosc"]);
                                        string dp_wal = dttb.Rows[f2]["waluta"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        decimal dp_cns = Convert.ToDecimal(dttb.Rows[f2]["cenas"]);
                                        string dp_czs = dttb.Rows[f2]["waluta_s"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        decimal dp_ilo = Convert.ToDecimal(dttb.Rows[f2]["ilosc"]);
                                        string dp_o1 = dttb.Rows[f2]["opis_1"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_o2 = dttb.Rows[f2]["opis_2"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_o3 = dttb.Rows[f2]["opis_3"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_o4 = dttb.Rows[f2]["opis_4"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_o5 = dttb.Rows[f2]["opis_5"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");

                                        string zh = dttb.Rows[f2]["uwagi_1"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string zi = dttb.Rows[f2]["uwagi_2"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        // uwagi_1 and uwagi_2 are joined by Environment.NewLine,
                                        // so two empty notes still produce a line break.
                                        string dp_uwg = zh + Environment.NewLine + zi;
                                        string dp_lkl = dttb.Rows[f2]["lokal"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string dp_lrz = dttb.Rows[f2]["lokal_rez"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        // magazyn is kept as trimmed text and written in quotes.
                                        string dp_mag = dttb.Rows[f2]["magazyn"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        int dp_poz = Convert.ToInt32(dttb.Rows[f2]["pozycja"]);
                                        int dp_ind = Convert.ToInt32(dttb.Rows[f2]["indeks"]);
                                        string dp_rdz = dttb.Rows[f2]["rodzaj"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        DateTime dpt_daz = DateTime.MinValue;
                                        try { dpt_daz = Convert.ToDateTime(dttb.Rows[f2]["termin"]); } catch { }
                                        DateTime dpt_dat = DateTime.MinValue;
                                        try { dpt_dat = Convert.ToDateTime(dttb.Rows[f2]["data"]); } catch { }
                                        string dpg_dat = dttb.Rows[f2]["godzina"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        // The date and the text of its hour column go to ask_tm,
                                        // and the result replaces the date. data_rej, data_zwr,
                                        // data_sks, data_pot and data_mm are paired with their
                                        // godz_ columns the same way.
                                        dpt_dat = ask_tm(dpt_dat, dpg_dat);
                                        DateTime dpt_drj = DateTime.MinValue;
                                        try { dpt_drj = Convert.ToDateTime(dttb.Rows[f2]["data_rej"]); } catch { }
                                        string dpg_drj = dttb.Rows[f2]["godz_rej"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        dpt_drj = ask_tm(dpt_drj, dpg_drj);
                                        DateTime dpt_dzw = DateTime.MinValue;
                                        try { dpt_dzw = Convert.ToDateTime(dttb.Rows[f2]["data_zwr"]); } catch { }
                                        string dpg_dzw = dttb.Rows[f2]["godz_zwr"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        dpt_dzw = ask_tm(dpt_dzw, dpg_dzw);
                                        DateTime dpt_dsk = DateTime.MinValue;
                                        try { dpt_dsk = Convert.ToDateTime(dttb.Rows[f2]["data_sks"]); } catch { }
                                        string dpg_dsk = dttb.Rows[f2]["godz_sks"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        dpt_dsk = ask_tm(dpt_dsk, dpg_dsk);
                                        DateTime dpt_dpt = DateTime.MinValue;
                                        try { dpt_dpt = Convert.ToDateTime(dttb.Rows[f2]["data_pot"]); } catch { }
                                        string dpg_dpt = dttb.Rows[f2]["godz_pot"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        dpt_dpt = ask_tm(dpt_dpt, dpg_dpt);
                                        DateTime dpt_dmm = DateTime.MinValue;
                                        try { dpt_dmm = Convert.ToDateTime(dttb.Rows[f2]["data_mm"]); } catch { }
                                        string dpg_dmm = dttb.Rows[f2]["godz_mm"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        dpt_dmm = ask_tm(dpt_dmm, dpg_dmm);

                                        // The status code goes to status, the combined date and
                                        // hour to data, and the combined registration date to
                                        // time_rej.
                                        sql += "(" + dp_id.ToString() + ", '" + sty + "', '" + dpt_dat.ToString() + "', '" + dpt_drj.ToString() + "', " + dp_krh.ToString() + ", '" + dp_nzw + "', '" + dp_kpr + "', '" + dp_jmp + "', " + dp_ilo.ToString().Replace(",", ".") + ", ";
                                        // Both currency columns are written as the fixed text
                                        // 'PLN'. termin goes in through ToShortDateString.
                                        sql += dp_wtr.ToString().Replace(",", ".") + ", 'PLN', '" + dpt_daz.ToShortDateString() + "', " + dp_cns.ToString().Replace(",", ".") + ", 'PLN', '" + dp_uwg + "', '" + dpt_dzw.ToString() + "', '" + dpt_dsk.ToString() + "', '" + dpt_dmm.ToString() + "', '" + dpt_dpt.ToString() + "', ";
                                        sql += "'" + dp_lkl + "', '" + dp_lrz + "', '" + dp_mag + "', " + dp_poz.ToString() + ", '" + dp_o1 + "', '" + dp_o2 + "', '" + dp_o3 + "', '" + dp_o4 + "', '" + dp_o5 + "', ";
                                        sql += dp_ind.ToString() + ", '" + dp_rdz + "')";

                                        if ((f1 < (tot - 1)) && (f2 < (dttb.Rows.Count - 1))) { sql += ", "; }
                                    }
                                }

                                Console.Write(".");
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                        }
                        // cn is closed here, but the next Fill still reads ceny_spe, because a
                        // DataAdapter opens a closed connection for the duration of Fill and
                        // closes it afterwards.
                        cn.Close();
                        sqlc.Close();

                        Console.Write("\nTransfer listy cen specjalnych");
                        dttb = new DataTable();
                        // All ceny_spe rows are inserted on each run, with no existence check.
                        sql = "SELECT * FROM ceny_spe";
                        ad = new OleDbDataAdapter(sql, cn);
                        // This Fill is unguarded.
                        ad.Fill(dttb);
                        ad.Dispose();
                        j = dttb.Rows.Count;
                        Console.Write("  " + j.ToString());
                        sqlc.Open();
                        if (sqlc.State == ConnectionState.Open)
                        {
                            for (int j0 = 0; j0 < dttb.Rows.Count; j0 = j0 + tot)
                            {
                                sql = "INSERT INTO MGZ_CEN_SP (kontrahent, indeks, oznaczenie, nazwa, cenas, waluta_s, cenar, waluta_r, ";
                                sql += "time_start, time_stop, time_upd, prac_upd, time_rej, prac_rej) VALUES ";

                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                {
                                    int f2 = j0 + f1;
                                    if (f2 < dttb.Rows.Count)
                                    {
                                        // indeks, kontrahent and both prices are converted without
                                        // guards.
                                        int f_ind = Convert.ToInt32(dttb.Rows[f2]["indeks"]);
                                        int f_krh = Convert.ToInt32(dttb.Rows[f2]["kontrahent"]);
                                        decimal f_css = Convert.ToDecimal(dttb.Rows[f2]["cenas"]);
                                        string f_cws = sql_txt(dttb.Rows[f2]["waluta_s"].ToString());
                                        decimal f_car = Convert.ToDecimal(dttb.Rows[f2]["cenar"]);
                                        string f_cwr = sql_txt(dttb.Rows[f2]["waluta_r"].ToString());
                                        DateTime f_tre = DateTime.MinValue;
                                        try { f_tre = Convert.ToDateTime(dttb.Rows[f2]["time_rej"]); }
                                        catch { }
                                        // An unreadable start date becomes DateTime.MinValue, and
                                        // an unreadable end date (line below) becomes
                                        // DateTime.MaxValue, so the range stays open on that side.
                                        DateTime f_ds = DateTime.MinValue;
                                        try { f_ds = Convert.ToDateTime(dttb.Rows[f2]["data_str"]); }
                                        catch { }
                                        DateTime f_de = DateTime.MaxValue;
                                        try { f_de = Convert.ToDateTime(dttb.Rows[f2]["data_waz"]); }
                                        catch { }
                                        // oznaczenie and nazwa are always written empty.
                                        string f_grp = "";
                                        string f_knz = "";

                                        sql += "(" + f_krh.ToString() + ", " + f_ind.ToString() + ", '" + f_grp + "', '" + f_knz + "', " + f_css.ToString().Replace(",", ".") + ", '" + f_cws + "', " + f_car.ToString().Replace(",", ".") + ", '" + f_cwr + "', ";
                                        // time_upd is the moment of the transfer, and both
                                        // employee columns are 0.
                                        sql += "'" + f_ds.ToShortDateString() + "', '" + f_de.ToShortDateString() + "', '" + DateTime.Now.ToString() + "', 0, '" + f_tre.ToString() + "', 0)";

                                        if ((f1 < (tot - 1)) && (f2 < (dttb.Rows.Count - 1))) { sql += ", "; }
                                    }
                                }
                                Console.Write(".");
                                sqlcm = new MySqlCommand(sql, sqlc);
                                try { sqlcm.ExecuteNonQuery(); }
                                catch
                                {
                                    Console.Write("ERR");
                                    trace.zap_linia(sql);
                                }
                            }
                        }
                        // cn is closed again. The CRM loop below relies on Fill reopening it for
                        // each year.
                        cn.Close();
                        sqlc.Close();

                        Console.Write("\n\nTransfer zapisów CRM");
                        // CRM notes are read year by year, from the year of pocz_historii to the
                        // current year, so that each read stays small.
                        int crm_fr = pocz_historii.Year;
                        int crm_to = DateTime.Now.Year;

                        // All CRM years share one MySQL session, opened once here.
                        try { sqlc.Open(); }
                        catch { }
                        if (sqlc.State == ConnectionState.Open)
                        {

                            for (int rk = crm_fr; rk <= crm_to; rk++)
                            {
                                Console.Write("\nRok: " + rk.ToString() + " ");
                                // Each year spans time_rej from 1 January up to, but not
                                // including, 1 January of the next year, through dt2.AddDays(1).
                                DateTime dt1 = new DateTime(rk, 1, 1);
                                DateTime dt2 = new DateTime(rk, 12, 31);
                                sql = "SELECT * FROM crm WHERE time_rej>={^" + dt1.ToShortDateString() + "} AND time_rej<{^" + dt2.AddDays(1).ToShortDateString() + "}";
                                cmd = new OleDbCommand(sql, cn);
                                // The same adapter is reused for every year with a new
                                // SelectCommand.
                                ad.SelectCommand = cmd;
                                dttb = new DataTable();
                                // A failed read for a year leaves dttb empty, and that year writes
                                // nothing.
                                try { ad.Fill(dttb); }
                                catch { }

                                i = dttb.Rows.Count;
                                Console.Write("\nC:  " + i.ToString());
                                // CRM rows go in batches of 100.
                                tot = 100;

                                for (int j0 = 0; j0 < dttb.Rows.Count; j0 = j0 + tot)
                                {
                                    // j0 moves by 100, so a dot appears every tenth batch.
                                    if ((j0 % 1000) == 0) { Console.Write("."); }
                                    sql = "INSERT INTO CV_CRM (status, time_rej, prac_rej, termin, czas, typ_ktr, kontrahent, ktr_sps, pracownik, kategoria, sub_kat, dotyczy, ";
                                    sql += "osoba, tel_osoba, em_osoba, zgoda_A, zgoda_B, zgoda_T, zgoda_S, zgoda_E, not_flup, tresc, tresc_kon, poziom, ";
                                    sql += "time_upd, prac_upd, time_akt, prac_akt, time_kon, prac_kon, time_del, prac_del, system, wizyta, zlecenie, fak_id, kat_1, kat_2, ";
                                    sql += "klasa_1, klasa_2, klasa_3, klasa_4, klasa_5) VALUES ";

                                    for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                    {
                                        int f2 = j0 + f1;

                                        if (f2 < dttb.Rows.Count)
                                        {
                                            string cv_stt = sql_txt(dttb.Rows[f2]["status"].ToString());
                                            // termin is converted without a guard. cv_tot then
                                            // receives the date together with the termin_g text,
                                            // and its result is written as termin.
                                            DateTime dpt_dat = Convert.ToDateTime(dttb.Rows[f2]["termin"]);
                                            string cvg_dat = dttb.Rows[f2]["termin_g"].ToString();
                                            dpt_dat = cv_tot(dpt_dat, cvg_dat);
                                            // czas, kontrahent, kategoria, sub_kat and zlecenie
                                            // are converted without guards.
                                            int cv_czs = Convert.ToInt32(dttb.Rows[f2]["czas"]);
                                            string cv_ttr = sql_txt(dttb.Rows[f2]["typ_kontr"].ToString());
                                            int cv_ktr = Convert.ToInt32(dttb.Rows[f2]["kontrahent"]);
                                            // ktr_sps and fak_id are always 0, system is 'MGZ',
                                            // and kat_2 is written empty.
                                            int cv_swy = 0;
                                            // Each employee number goes through cv_prac with 'P',
                                            // and the returned number is stored. The same call is
                                            // made for the prac_rej, prac_upd, prac_akt, prac_del
                                            // and prac_kon columns.
                                            int cv_prc = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["pracownik"]));
                                            int cv_kat = Convert.ToInt32(dttb.Rows[f2]["kategoria"]);
                                            int cv_sbk = Convert.ToInt32(dttb.Rows[f2]["sub_kat"]);
                                            string cv_dot = sql_txt(dttb.Rows[f2]["dotyczy"].ToString());
                                            string cv_osb = dttb.Rows[f2]["osoba"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                            string cv_tlo = dttb.Rows[f2]["tel_osoba"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                            string cv_eml = dttb.Rows[f2]["em_osoba"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                            // Only zgoda and zgoda_2 carry data, into zgoda_A and
                                            // zgoda_B. zgoda_T, zgoda_S and zgoda_E are written
                                            // empty.
                                            string cv_zga = sql_txt(dttb.Rows[f2]["zgoda"].ToString());
                                            string cv_zgb = sql_txt(dttb.Rows[f2]["zgoda_2"].ToString());
                                            string cv_zgc = "";
                                            string cv_zgd = "";
                                            string cv_zge = "";
                                            string cv_not = sql_txt(dttb.Rows[f2]["not_flup"].ToString());
                                            string cv_pz1 = sql_txt(dttb.Rows[f2]["poziom"].ToString());
                                            // tresc and tresc_kon are cleaned by replacement only,
                                            // not by sql_txt.
                                            string cv_trs = dttb.Rows[f2]["tresc"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                            string cv_trs1 = dttb.Rows[f2]["tresc_kon"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                            string cv_sys = "MGZ";
                                            int cv_zlc = Convert.ToInt32(dttb.Rows[f2]["zlecenie"]);
                                            string cv_wiz = sql_txt(dttb.Rows[f2]["wizyta"].ToString());
                                            int cv_fid = 0;
                                            // kontr_kat becomes kat_1.
                                            string cv_kkt = sql_txt(dttb.Rows[f2]["kontr_kat"].ToString());
                                            string cv_kkz = "";
                                            DateTime cv_trj = DateTime.MinValue;
                                            try { cv_trj = Convert.ToDateTime(dttb.Rows[f2]["time_rej"]); }
                                            catch { }
                                            int cv_prj = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["prac_rej"]));
                                            DateTime cv_tup = DateTime.MinValue;
                                            try { cv_tup = Convert.ToDateTime(dttb.Rows[f2]["time_upd"]); }
                                            catch { }
                                            int cv_pup = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["prac_upd"]));
                                            DateTime cv_tak = DateTime.MinValue;
                                            try { cv_tak = Convert.ToDateTime(dttb.Rows[f2]["time_akt"]); }
                                            catch { }
                                            int cv_akt = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["prac_akt"]));
                                            DateTime cv_tdl = DateTime.MinValue;
                                            try { cv_tdl = Convert.ToDateTime(dttb.Rows[f2]["time_del"]); }
                                            catch { }
                                            int cv_dlt = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["prac_del"]));
                                            DateTime cv_tkn = DateTime.MinValue;
                                            try { cv_tkn = Convert.ToDateTime(dttb.Rows[f2]["time_kon"]); }
                                            catch { }
                                            int cv_knc = cv_prac("P", Convert.ToInt32(dttb.Rows[f2]["prac_kon"]));
                                            string cv_kls = sql_txt(dttb.Rows[f2]["klasa_1"].ToString());
                                            string cv_kl2 = sql_txt(dttb.Rows[f2]["klasa_2"].ToString());
                                            string cv_kl3 = sql_txt(dttb.Rows[f2]["klasa_3"].ToString());
                                            string cv_kl4 = sql_txt(dttb.Rows[f2]["klasa_4"].ToString());
                                            string cv_kl5 = sql_txt(dttb.Rows[f2]["klasa_5"].ToString());
                                            // The value order must match the column list, which
                                            // puts czas before typ_ktr and wizyta before zlecenie.
                                            sql += "('" + cv_stt + "', '" + cv_trj.ToString() + "', " + cv_prj.ToString() + ", '" + dpt_dat.ToString() + "', " + cv_czs.ToString() + ", '" + cv_ttr + "', "
                                                + cv_ktr.ToString() + ", " + cv_swy.ToString() + ", " + cv_prc.ToString() + ", " + cv_kat.ToString() + ", " + cv_sbk + ", '" + cv_dot + "', ";
                                            sql += "'" + cv_osb + "', '" + cv_tlo + "', '" + cv_eml + "', '" + cv_zga + "', '" + cv_zgb + "', '" + cv_zgd + "', '" + cv_zge + "', '" + cv_zgc + "', '" + cv_not + "', '" + cv_trs + "', '" + cv_trs1 + "', '" + cv_pz1 + "', ";
                                            sql += "'" + cv_tup.ToString() + "', " + cv_pup.ToString() + ", '" + cv_tak.ToString() + "', " + cv_akt.ToString() + ", '" + cv_tkn.ToString() + "', " + cv_knc.ToString() + ", '" + cv_tdl.ToString() + "', " + cv_dlt.ToString() + ", ";
                                            sql += "'" + cv_sys + "', '" + cv_wiz + "', " + cv_zlc.ToString() + ", " + cv_fid.ToString() + ", '" + cv_kkt + "', '" + cv_kkz + "', ";
                                            sql += "'" + cv_kls + "', '" + cv_kl2 + "', '" + cv_kl3 + "', '" + cv_kl4 + "', '" + cv_kl5 + "')";

                                            if ((f1 < (tot - 1)) && (f2 < (dttb.Rows.Count - 1))) { sql += ", "; }
                                        }
                                    }
                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                                Console.Write("\n");
                            }
                            // Only the table of the last year read is disposed here. Earlier
                            // years' tables were replaced by new DataTable instances.
                            dttb.Dispose();

                        }

                    }

                }
                // The main container is closed before the document phase, which opens it again.
                cn.Close();

                // The document phase runs only for a full transfer outside EvbMode. It copies
                // invoices, orders and issues, per-warehouse registers and lines, payments and the
                // helper lists.
                if ((d_all) && (!(EvbMode)))
                {
                    try { sqlc.Open(); }
                    catch { }
                    if (sqlc.State == ConnectionState.Open)
                    {
                        // These locals are shared across several sections and rows with different
                        // meanings. A section must assign every variable it writes before building
                        // its VALUES group.
                        int n_rej, n_mag, n_num, n_num2, n_row, n_row1, n_ser, n_zlc, n_pzy;
                        int n_prc1, n_prc2, n_prc3, n_prc4;
                        int k1, k2, k3, k4, k5, k6, k7, k8;
                        long l_par, l_par0, l_par1, l_par2;
                        decimal decval, decval2, decval3, decval4;
                        decimal dcVal, dcval1, dcv3, dcv4,
                            dcV5, dcv6, dcv7, dcv8, dcv9,
                            dcvJ, dcvK, dcvL, dcvM, dcvN, dcvO, dcvP, dcvQ, dcvR, dcvS,
                            dcvT, dcvU, dcvV, dcvW, dcvX, dcvY, dcvZ, dcva,
                            dcvb, dcvc, dcvd, dcve, dcvf, dcvg, dcvh, dcvi,
                            dcvj;
                        DateTime dtm;
                        DateTime dtm1, dtm2, dtm3, dtm4, dtm5, dtm6, dtm7, dtm8, dtm9,
                            dtmA, dtmB, dtmC, dtmD;
                        string kstr, kstr1, kstr2, kstr3, kstr4, kstr5, kstr6, kstr7, kstr8, kstr9, kstrA,
                                kstrB, kstrC, kstrD, kstrE, kstrF, kstrG, kstrH, kstrI, kstrJ, kstrK, kstrL,
                                kstrM, kstrN, kstrO, kstrP, kstrQ, kstra, kstrb, kstrc, kstrd, kstre, kstrf;
                        DataTable dt_wf = new DataTable();
                        DataTable dt_wd = new DataTable();

                        path = pth + @"\MGZ.DBC";
                        cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                        // This Open is unguarded, so a failure raises an exception and the rest of
                        // the method is skipped.
                        cn.Open();
                        if (cn.State == ConnectionState.Open)
                        {
                            if (d_all)
                            {
                                Console.Write("\nTransfer faktur sprzedaży");
                                // Only invoices dated after pocz_historii are read. The date text
                                // comes from the default string form of pocz_historii, unlike the
                                // per-year reads, which use ToShortDateString.
                                sql = "SELECT * FROM faktury WHERE data>{^" + pocz_historii + "}";
                                ad = new OleDbDataAdapter(sql, cn);
                                // A failed read is ignored and leaves no invoice rows.
                                try { ad.Fill(dt_wf); }
                                catch { }
                                ad.Dispose();
                                int c_row = dt_wf.Rows.Count;
                                Console.Write("  " + c_row.ToString());
                                // Invoices go in batches of 100, with no existence check.
                                tot = 100;

                                for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + tot)
                                {
                                    if ((c_rk % 1000) == 0) { Console.Write("."); }
                                    sql = "INSERT INTO MGZ_FAKTURY (typ_fakt, magazyn, nabywca, odbiorca, platnik, wartosc, vat, waluta, kurs, tabela, tab_data, ";
                                    sql += "wartosc_pln, vat_pln, data, data_v, forma, termin, zaplacono, dnia, rodzaj, faktura, rok, opis, opis_dod, fisk, ";
                                    sql += "num_ewid, time_rej, user_rej, prac_rej, format, lang, punkty_in, punkty_out, uwagi, kat_1, kat_2, rejestr, ";
                                    sql += "zal_kwt, zal_vat, zal_proc, zal_kwt_pln, zal_vat_pln, stat_ue, zal_opis, waluta_k, kurs_k, tabela_k, tab_data_k) VALUES ";

                                    for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                    {
                                        int f2 = c_rk + f1;

                                        if (f2 < c_row)
                                        {
                                            // The variables this row uses are reset first, because
                                            // they are shared with other sections and rows.
                                            DataRow dRow = dt_wf.Rows[f2];

                                            dcVal = 0.0m; dcval1 = 0.0m; dcv3 = 0.0m;
                                            k1 = 0; k2 = 0; k3 = 0; k4 = 0; k5 = 0;
                                            k6 = 0; k7 = 0;
                                            kstr = ""; kstr1 = ""; kstr2 = "";
                                            dtm = DateTime.MinValue;
                                            dtm1 = DateTime.MinValue; dtm2 = DateTime.MinValue; dtm3 = DateTime.MinValue; dtm4 = DateTime.MinValue;
                                            kstr3 = "";
                                            l_par = 0;
                                            l_par1 = 0;
                                            kstr4 = "";
                                            n_row = 0;
                                            // magazyn, nabywca, odbiorca, platnik, faktura, rok,
                                            // the point counters, num_ewid and zal_proc are
                                            // converted without guards.
                                            l_par2 = Convert.ToInt32(dRow["magazyn"]);
                                            k1 = Convert.ToInt32(dRow["nabywca"]);
                                            k2 = Convert.ToInt32(dRow["odbiorca"]);
                                            k3 = Convert.ToInt32(dRow["platnik"]);

                                            // The buyer falls back to the payer and then to the
                                            // recipient: nabywca 0, platnik 0 and odbiorca 15 give
                                            // nabywca 15.
                                            if (k1 == 0) { k1 = k3; }
                                            if (k1 == 0) { k1 = k2; }
                                            dcVal = Convert.ToDecimal(dRow["wartosc"]);
                                            dcval1 = Convert.ToDecimal(dRow["vat"]);
                                            // The zaplacono written to MGZ_FAKTURY is the sum of
                                            // zaplacono and doplata.
                                            dcV5 = Convert.ToDecimal(dRow["zaplacono"]);
                                            dcV5 = dcV5 + Convert.ToDecimal(dRow["doplata"]);
                                            try { dtm1 = Convert.ToDateTime(dRow["dnia"]); }
                                            catch { }
                                            kstr2 = sql_txt(dRow["platnosc"].ToString());
                                            try { dtm3 = Convert.ToDateTime(dRow["termin"]); }
                                            catch { }
                                            k6 = Convert.ToInt32(dRow["faktura"]);
                                            k7 = Convert.ToInt32(dRow["rok"]);
                                            // opis and opis_dod are escaped. opis may also be read
                                            // as an employee number below.
                                            kstr = sql_txt(dRow["opis"].ToString());
                                            kstr1 = sql_txt(dRow["opis_dod"].ToString());
                                            kstrE = sql_txt(dRow["rejestr"].ToString());
                                            l_par = Convert.ToInt32(dRow["punkty_in"]);
                                            l_par1 = Convert.ToInt32(dRow["punkty_out"]);
                                            kstr3 = sql_txt(dRow["stat_fisk"].ToString());
                                            kstr4 = sql_txt(dRow["kontr_kat"].ToString());
                                            kstr5 = sql_txt(dRow["sprzedawca"].ToString());
                                            kstr6 = sql_txt(dRow["rodzaj"].ToString());

                                            try { dtm2 = Convert.ToDateTime(dRow["time_rej"]); }
                                            catch { }
                                            try { dtm = Convert.ToDateTime(dRow["data"]); }
                                            catch { }
                                            n_num = Convert.ToInt32(dRow["num_ewid"]);
                                            try { dtm4 = Convert.ToDateTime(dRow["data_s"]); }
                                            catch { }
                                            // A sale date more than 60 days before the invoice
                                            // date is replaced by the invoice date; an unreadable
                                            // data_s is MinValue and is replaced as well. The
                                            // first test keeps AddDays(-60) from going below
                                            // DateTime.MinValue, which would throw, when the
                                            // invoice date itself is missing.
                                            if ((dtm.Date > DateTime.MinValue.AddDays(60)) && (dtm4.Date < dtm.Date.AddDays(-60))) { dtm4 = dtm; }   // korekta - data wystawienia faktur
                                            // With EKO in tryb_spec, the employee number is taken
                                            // from opis, and a non-numeric opis leaves 0.
                                            // Otherwise prac_rej is used.
                                            if (tryb_spec.Contains("EKO"))  // pracownik z opisu
                                            {
                                                try { k4 = Convert.ToInt32(kstr); }
                                                catch { }
                                            }
                                            else
                                            { k4 = Convert.ToInt32(dRow["prac_rej"]); }
                                            kstr7 = sql_txt(dRow["format"].ToString().Replace("'", "`"));
                                            kstrd = sql_txt(dRow["stat_ue"].ToString());
                                            dcv8 = Convert.ToDecimal(dRow["zal_kwt"]);
                                            dcv9 = Convert.ToDecimal(dRow["zal_vat"]);
                                            n_row = Convert.ToInt32(dRow["zal_proc"]);
                                            // uwagi_7 becomes zal_opis.
                                            kstrD = sql_txt(dRow["uwagi_7"].ToString().Replace("'", "`").Trim());

                                            // Sales invoices are typed 'S' and written in PLN at
                                            // rate 1, so the _pln columns repeat the amounts.
                                            // rodzaj is 'F' followed by the source rodzaj, lang is
                                            // 'PL' and user_rej gets sprzedawca.
                                            sql += "('S', " + l_par2.ToString() + ", " + k1.ToString() + ", " + k2.ToString() + ", " + k3.ToString() + ", ";
                                            sql += dcVal.ToString("#.00").Replace(",", ".") + ", " + dcval1.ToString("#.00").Replace(",", ".") + ", 'PLN', 1, '', '" + dtm.ToShortDateString() + "', ";
                                            sql += dcVal.ToString("#.00").Replace(",", ".") + ", " + dcval1.ToString("#.00").Replace(",", ".") + ", '" + dtm.ToShortDateString() + "', '" + dtm4.ToShortDateString() + "', ";
                                            sql += "'" + kstr2 + "', '" + dtm3.ToShortDateString() + "', " + dcV5.ToString("#.00").Replace(",", ".") + ", '" + dtm1.ToShortDateString() + "', 'F" + kstr6 + "', ";
                                            sql += k6.ToString() + ", " + k7.ToString() + ", '" + kstr + "', '" + kstr1 + "', '" + kstr3 + "', ";
                                            sql += n_num.ToString() + ", '" + dtm2.ToString() + "', '" + kstr5 + "', " + k4.ToString() + ", '" + kstr7 + "', 'PL', " + l_par.ToString() + ", " + l_par1.ToString() + ", '', '" + kstr4 + "', '', '" + kstrE + "', ";
                                            // The advance amounts fill both zal_kwt and zal_vat
                                            // and their _pln copies. waluta_k, kurs_k and
                                            // tab_data_k repeat PLN, 1 and the invoice date.
                                            sql += dcv8.ToString("#.00").Replace(",", ".") + ", " + dcv9.ToString("#.00").Replace(",", ".") + ", " + n_row.ToString() + ", " + dcv8.ToString("#.00").Replace(",", ".") + ", " + dcv9.ToString("#.00").Replace(",", ".") +", '";
                                            sql += kstrd + "', '" + kstrD + "', 'PLN', 1, '', '" + dtm.ToShortDateString() + "')";

                                            if ((f1 < (tot - 1)) && (f2 < (c_row - 1))) { sql += ", "; }
                                        }

                                    }

                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }

                                }
                                dt_wf.Dispose();

                                Console.Write("\nTransfer faktur zakupu");
                                // Purchase invoices come from dostawy, with the same date filter
                                // as sales.
                                sql = "SELECT * FROM dostawy WHERE data>{^" + pocz_historii + "}";
                                ad = new OleDbDataAdapter(sql, cn);
                                try { ad.Fill(dt_wd); }
                                catch { }
                                ad.Dispose();
                                int c_rowd = dt_wd.Rows.Count;
                                Console.Write("  " + c_rowd.ToString());
                                // Purchases go in batches of 100 into the same MGZ_FAKTURY table.
                                tot = 100;

                                for (int c_rk = 0; c_rk < c_rowd; c_rk = c_rk + tot)
                                {
                                    if ((c_rk % 1000) == 0) { Console.Write("."); }
                                    sql = "INSERT INTO MGZ_FAKTURY (typ_fakt, magazyn, nabywca, odbiorca, platnik, wartosc, vat, waluta, kurs, tabela, tab_data, ";
                                    sql += "wartosc_pln, vat_pln, data, data_v, forma, termin, zaplacono, dnia, rodzaj, faktura, rok, opis, opis_dod, fisk, ";
                                    sql += "num_ewid, time_rej, user_rej, prac_rej, lang, punkty_in, punkty_out, uwagi, kat_1, kat_2, rejestr, dokument_k, z_dnia, waluta_k, kurs_k, tabela_k, tab_data_k) VALUES ";

                                    for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                    {
                                        int f2 = c_rk + f1;

                                        if (f2 < c_rowd)
                                        {
                                            DataRow dRow = dt_wd.Rows[f2];

                                            dcVal = 0.0m; dcval1 = 0.0m; dcv3 = 0.0m;
                                            k1 = 0; k2 = 0; k3 = 0; k4 = 0; k5 = 0;
                                            k6 = 0; k7 = 0;
                                            kstr = ""; kstr1 = ""; kstr2 = ""; kstrb = "";
                                            dtm = DateTime.MinValue;
                                            dtm1 = DateTime.MinValue; dtm2 = DateTime.MinValue; dtm3 = DateTime.MinValue; dtm4 = DateTime.MinValue;
                                            dtm8 = DateTime.MinValue;
                                            kstr3 = "";
                                            l_par = 0;
                                            l_par1 = 0;
                                            kstr4 = "";
                                            n_row = 0;
                                            l_par2 = Convert.ToInt32(dRow["magazyn"]);
                                            // The supplier code fills nabywca, odbiorca and
                                            // platnik alike.
                                            k1 = Convert.ToInt32(dRow["dostawca"]); ;
                                            k2 = k1;
                                            k3 = k1;
                                            // wartosc_z is the value and vat is written as 0.
                                            // zaplacono again adds doplata.
                                            dcVal = Convert.ToDecimal(dRow["wartosc_z"]);
                                            dcval1 = 0;
                                            dcV5 = Convert.ToDecimal(dRow["zaplacono"]);
                                            dcV5 = dcV5 + Convert.ToDecimal(dRow["doplata"]);
                                            try { dtm1 = Convert.ToDateTime(dRow["dnia"]); }
                                            catch { }
                                            kstr2 = sql_txt(dRow["platnosc"].ToString());
                                            try { dtm3 = Convert.ToDateTime(dRow["termin"]); }
                                            catch { }
                                            k6 = Convert.ToInt32(dRow["faktura"]);
                                            k7 = Convert.ToInt32(dRow["rok"]);
                                            kstr = sql_txt(dRow["opis"].ToString());
                                            kstr1 = sql_txt(dRow["opis_dod"].ToString());
                                            kstrE = sql_txt(dRow["rejestr"].ToString());
                                            kstr4 = sql_txt(dRow["kontr_kat"].ToString());
                                            kstr6 = "PZ";

                                            try { dtm2 = Convert.ToDateTime(dRow["time_rej"]); }
                                            catch { }
                                            k4 = Convert.ToInt32(dRow["prac_rej"]);
                                            try { dtm = Convert.ToDateTime(dRow["data"]); }
                                            catch { }
                                            n_num = Convert.ToInt32(dRow["num_ewid"]);
                                            try { dtm4 = Convert.ToDateTime(dRow["data_wp"]); }
                                            catch { }
                                            // data_wp is corrected by the same 60-day rule as
                                            // data_s for sales.
                                            if ((dtm.Date > DateTime.MinValue.AddDays(60)) && (dtm4.Date < dtm.Date.AddDays(-60))) { dtm4 = dtm; }   // korekta - data dok. wewn.
                                            // dokument goes to dokument_k, and z_dnia to z_dnia.
                                            kstrb = dRow["dokument"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");   // numer dowodu zakupu od kontrahenta
                                            try { dtm8 = Convert.ToDateTime(dRow["z_dnia"]); }
                                            catch { }
                                            kstrd = dRow["stat_ue"].ToString();
                                            // num_wewn and rok_wewn are converted without guards,
                                            // so a DBNull there raises an exception.
                                            k5 = Convert.ToInt32(dRow["num_wewn"]);
                                            k8 = Convert.ToInt32(dRow["rok_wewn"]);
                                            l_par = 0;
                                            l_par1 = 0;
                                            kstr3 = "";
                                            kstr5 = "";

                                            // Purchase rows are typed 'Z' with rodzaj 'PZ'. fisk
                                            // and user_rej are empty, and the point counters are
                                            // 0.
                                            sql += "('Z', " + l_par2.ToString() + ", " + k1.ToString() + ", " + k2.ToString() + ", " + k3.ToString() + ", ";
                                            sql += dcVal.ToString("#.00").Replace(",", ".") + ", " + dcval1.ToString("#.00").Replace(",", ".") + ", 'PLN', 1, '', '" + dtm.ToShortDateString() + "', ";
                                            sql += dcVal.ToString("#.00").Replace(",", ".") + ", " + dcval1.ToString("#.00").Replace(",", ".") + ", '" + dtm.ToShortDateString() + "', '" + dtm4.ToShortDateString() + "', ";
                                            sql += "'" + kstr2 + "', '" + dtm3.ToShortDateString() + "', " + dcV5.ToString("#.00").Replace(",", ".") + ", '" + dtm1.ToShortDateString() + "', 'PZ', ";
                                            sql += k6.ToString() + ", " + k7.ToString() + ", '" + kstr + "', '" + kstr1 + "', '" + kstr3 + "', ";
                                            sql += n_num.ToString() + ", '" + dtm2.ToString() + "', '" + kstr5 + "', " + k4.ToString() + ", 'PL', " + l_par.ToString() + ", " + l_par1.ToString() + ", '', '" + kstr4 + "', '', '" + kstrE + "', '";
                                            sql += kstrb + "', '" + dtm8.ToShortDateString() + "', 'PLN', 1, '', '" + dtm.ToShortDateString() + "')";

                                            if ((f1 < (tot - 1)) && (f2 < (c_rowd - 1))) { sql += ", "; }
                                        }

                                    }

                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }
                                dt_wd.Dispose();

                            }

                            Console.Write("\nTransfer zamówień i wydań WZ: ");
                            // Three passes copy order headers and issues: pass 0 reads zam_arco as
                            // 'O', pass 1 reads zam_arcd as 'D', and pass 2 reads wydania as 'W'.
                            for (int yh = 0; yh < 3; yh++)
                            {
                                string b_ar;
                                switch (yh)
                                {
                                    case 0:
                                        b_ar = "O";
                                        break;
                                    case 1:
                                        b_ar = "D";
                                        break;
                                    default:
                                        b_ar = "W";
                                        break;
                                } // eo switch

                                dtm1 = DateTime.MinValue;
                                DataTable dt_za = new DataTable();

                                // Each pass reads rows dated after pocz_historii from its own
                                // source table.
                                sql = "SELECT * FROM " + ((b_ar == "D") ? "zam_arcd" : ((b_ar == "W") ? "wydania" : "zam_arco")) + " WHERE data>{^" + pocz_historii + "}";
                                ad = new OleDbDataAdapter(sql, cn);
                                try { ad.Fill(dt_za); }
                                catch { }
                                ad.Dispose();
                                int c_row = dt_za.Rows.Count;
                                // The console label is ZO, ZD or WD, depending on the pass.
                                Console.Write((b_ar == "W" ? "WD" : (b_ar == "D" ? "ZD" : "ZO")) + "-A: " + c_row.ToString() + " ");
                                tot = 100;

                                for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + tot)
                                {
                                    if ((c_rk % 1000) == 0) { Console.Write("."); }
                                    sql = "INSERT INTO MGZ_ZAM_ARCH (magazyn, numer, rok, opis, opis_dod, kontrahent, platnik, zam_ktr, data, num_ewid, godzina, termin, data_rez, ";
                                    sql += "rodzaj, typ_zam, kat_1, kat_2, blok, osoba, tel_osoba, em_osoba, crm, time_rej, prac_rej, time_upd, prac_upd, time_exp, prac_exp, ";
                                    sql += "info, waluta_s, waluta_r, dost_data, dost_baza, dost_spos, dost_plat, dost_gwar, dost_inne, transfer, sms_blok, sms_ready, sms_sent) VALUES ";

                                    for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                    {
                                        int f2 = c_rk + f1;

                                        if (f2 < c_row)
                                        {
                                            DataRow dRow = dt_za.Rows[f2];

                                            l_par = Convert.ToInt32(dRow["magazyn"]);
                                            n_num = Convert.ToInt32(dRow["num_ewid"]);
                                            // data, termin, data_rez, crm, time_rej, time_upd,
                                            // time_exp, transfer and the sms times are converted
                                            // without guards, so a null there raises an exception.
                                            dtm1 = Convert.ToDateTime(dRow["data"]);
                                            kstr3 = dRow["godzina"].ToString().Replace("'", "`").Replace(@"\", "/");
                                            // Issues keep their number in wydanie and orders keep
                                            // it in zamowienie; either becomes numer.
                                            if (b_ar == "W")
                                            { n_num2 = Convert.ToInt32(dRow["wydanie"]); }
                                            else
                                            { n_num2 = Convert.ToInt32(dRow["zamowienie"]); }
                                            n_row = Convert.ToInt32(dRow["rok"]);
                                            kstr = dRow["opis"].ToString().Replace("'", "`").Replace(@"\", "/");
                                            if (b_ar == "W")
                                            { kstr6 = ""; }
                                            else
                                            { kstr6 = dRow["nr_vin"].ToString().Replace("'", "`").Replace(@"\", "/"); }
                                            kstr7 = dRow["kontr_kat"].ToString().Replace("'", "`").Replace(@"\", "/");
                                            kstr8 = "";
                                            // kontrahent and platnik are read for both kinds.
                                            l_par1 = Convert.ToInt32(dRow["kontrahent"]);
                                            l_par2 = Convert.ToInt32(dRow["platnik"]);
                                            // Issues use numer_dost where orders use zam_ktr.
                                            if (b_ar == "W")
                                            { kstrA = dRow["numer_dost"].ToString().Replace("'", "`").Replace(@"\", "/"); }
                                            else
                                            { kstrA = dRow["zam_ktr"].ToString().Replace("'", "`").Replace(@"\", "/"); }
                                            kstrB = dRow["priorytet"].ToString().Replace("'", "`").Replace(@"\", "/");
                                            kstrC = dRow["blok"].ToString().Replace("'", "`").Replace(@"\", "/");
                                            // blok is written as 'N' only when the source holds
                                            // exactly 'N'. Any other value, including an empty
                                            // one, becomes 'T'.
                                            if (kstrC != "N")
                                            { kstrC = "T"; }
                                            // Issue rows have no contact, reservation, export or
                                            // delivery columns. Those are written as empty
                                            // strings, MinValue dates, employee 0 and PLN
                                            // currencies.
                                            if (b_ar == "W")
                                            {
                                                kstrD = "";
                                                kstrE = "";
                                                kstrF = "";
                                            }
                                            else
                                            {
                                                kstrD = dRow["osoba"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrE = dRow["tel_osoba"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrF = "";
                                            }
                                            if (b_ar == "W")
                                            {
                                                dtm3 = DateTime.MinValue;
                                                dtm4 = DateTime.MinValue;
                                                dtm9 = DateTime.MinValue;
                                            }
                                            else
                                            {
                                                dtm3 = Convert.ToDateTime(dRow["termin"]);
                                                dtm4 = Convert.ToDateTime(dRow["data_rez"]);
                                                dtm9 = Convert.ToDateTime(dRow["crm"]);
                                            }
                                            dtm5 = Convert.ToDateTime(dRow["time_rej"]);
                                            // Employee numbers go through cv_prac with 'P', as in
                                            // the CRM section.
                                            n_prc1 = cv_prac("P", Convert.ToInt32(dRow["prac_rej"]));
                                            dtm6 = Convert.ToDateTime(dRow["time_upd"]);
                                            n_prc2 = cv_prac("P", Convert.ToInt32(dRow["prac_upd"]));
                                            if (b_ar == "W")
                                            {
                                                dtm7 = DateTime.MinValue;
                                                n_prc3 = 0;
                                            }
                                            else
                                            {
                                                dtm7 = Convert.ToDateTime(dRow["time_exp"]);
                                                n_prc3 = cv_prac("P", Convert.ToInt32(dRow["prac_exp"]));
                                            }
                                            if (b_ar == "W")
                                            {
                                                kstrN = "";
                                                kstrO = "PLN";
                                                kstrP = "PLN";
                                                kstrG = "";
                                                kstrH = "";
                                                kstrI = "";
                                                kstrJ = "";
                                                kstrK = "";
                                                kstrL = "";
                                                dtmA = DateTime.MinValue;
                                                kstrM = "";
                                                dtmB = DateTime.MinValue;
                                                dtmC = DateTime.MinValue;
                                            }
                                            else
                                            {
                                                kstrN = dRow["info"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrO = dRow["waluta_s"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrP = dRow["waluta_r"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrG = dRow["dost_data"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrH = dRow["dost_baza"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                // dost_spos is cut to three characters without
                                                // trimming, and it needs at least three characters.
                                                kstrI = dRow["dost_spos"].ToString().Replace("'", "`").Replace(@"\", "/").Substring(0, 3);
                                                kstrJ = dRow["dost_plat"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrK = dRow["dost_gwar"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                kstrL = dRow["dost_inne"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                dtmA = Convert.ToDateTime(dRow["transfer"]);
                                                kstrM = dRow["sms_blok"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                dtmB = Convert.ToDateTime(dRow["sms_ready"]);
                                                dtmC = Convert.ToDateTime(dRow["sms_sent"]);
                                            }
                                            // data_rez is appended through implicit string
                                            // conversion, which gives the same text as ToString().
                                            sql += "(" + l_par.ToString() + ", " + n_num2.ToString() + ", " + n_row.ToString() + ", '" + kstr + "', '', " + l_par1.ToString() + ", " + l_par2.ToString() + ", '" + kstrA + "', '" + dtm1.ToShortDateString() + "', " + n_num.ToString() + ", '" + kstr3 + "', '" + dtm3.ToShortDateString() + "', '" + dtm4 + "', ";
                                            sql += "'" + b_ar + "', '" + kstrB + "', '" + kstr7 + "', '" + kstr8 + "', '" + kstrC + "', '" + kstrD + "', '" + kstrE + "', '" + kstrF + "', '" + dtm9.ToString() + "', ";
                                            sql += "'" + dtm5.ToString() + "', " + n_prc1.ToString() + ", '" + dtm6.ToString() + "', " + n_prc2.ToString() + ", '" + dtm7.ToString() + "', " + n_prc3.ToString() + ", ";
                                            sql += "'" + kstrN + "', '" + kstrO + "', '" + kstrP + "', '" + kstrG + "', '" + kstrH + "', '" + kstrI + "', '" + kstrJ + "', '" + kstrK + "', '" + kstrL + "', ";
                                            // The order headers get no zama_id here. The
                                            // order-line pass at the end matches lines to these
                                            // rows by num_ewid, data, godzina and magazyn.
                                            sql += "'" + dtmA.ToString() + "', '" + kstrM + "', '" + dtmB.ToString() + "', '" + dtmC.ToString() + "')";

                                            if ((f1 < (tot - 1)) && (f2 < (c_row - 1))) { sql += ", "; }
                                        }

                                    }  //eo for (int f1 = 0; f1 < tot; f1 = f1 + 1)

                                    sqlcm = new MySqlCommand(sql, sqlc);
                                    try { sqlcm.ExecuteNonQuery(); }
                                    catch
                                    {
                                        Console.Write("ERR");
                                        trace.zap_linia(sql);
                                    }
                                }  //eo for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + tot)

                                dt_za.Dispose();
                            }
                        }
                        // n_rej and n_mag here hold the first and last year of the per-year loops.
                        n_rej = pocz_historii.Year;
                        n_mag = DateTime.Now.Year;

                        Console.Write("\nTransfer dokumentów:");
                        // Warehouses 1 to 99 are probed again by file name. Each database found is
                        // read year by year.
                        for (int mg = 1; mg < 100; mg++)
                        {
                            path = pth + @"\mag_" + mg.ToString("00") + @"\MGZ_" + mg.ToString("00") + ".DBC";
                            if (File.Exists(path))
                            {
                                // Each warehouse database is reopened for every year from the year
                                // of pocz_historii to the current one.
                                for (int rk = n_rej; rk <= n_mag; rk++)
                                {
                                    Console.WriteLine("\nMagazyn nr: " + mg.ToString() + ", Rok: " + rk.ToString() + " ");
                                    DateTime dt1 = new DateTime(rk, 1, 1);
                                    DateTime dt2 = new DateTime(rk, 12, 31);
                                    dttb = new DataTable();

                                    cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                    // An open that throws is ignored, and the State check then
                                    // skips that year's reads for this warehouse.
                                    try { cn.Open(); }
                                    catch { }
                                    if (cn.State == ConnectionState.Open)
                                    {
                                        if (d_all)
                                        {
                                            DataTable dt_rb = new DataTable();

                                            // Register rows with rodzaj 'NV' are left out of
                                            // MGZ_REJESTR. The date bounds include both 1 January
                                            // and 31 December.
                                            sql = "SELECT * FROM rejestr WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "} AND rodzaj<>'NV'";

                                            ad = new OleDbDataAdapter(sql, cn);
                                            try { ad.Fill(dt_rb); }
                                            catch { }
                                            ad.Dispose();
                                            int c_rowR = dt_rb.Rows.Count;
                                            Console.Write("R: " + c_rowR.ToString() + " ");
                                            // Register rows go in batches of 100.
                                            tot = 100;

                                            for (int c_rk = 0; c_rk < c_rowR; c_rk = c_rk + tot)
                                            {
                                                if ((c_rk % 1000) == 0) { Console.Write("."); }
                                                sql = "INSERT INTO MGZ_REJESTR (magazyn, wart_s, wart_r, vat, waluta, kurs, tabela, tab_data, wart_s_pln, wart_r_pln, vat_pln, wart_z, ";
                                                sql += "data, kontrahent, oddzial, rodzaj, dokument, dokument_k, z_dnia, num_ewid, time_rej, prac_rej, ";
                                                sql += "uwagi, vin, komis, nr_rej, kat_1, kat_2, konto_1, konto_2, system, pozycja, zlecenie, serwis) VALUES ";

                                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                                {
                                                    int f2 = c_rk + f1;
                                                    if (f2 < c_rowR)
                                                    {
                                                        DataRow dRow = dt_rb.Rows[f2];

                                                        dcVal = 0.0m; dcval1 = 0.0m; dcv3 = 0.0m;
                                                        k1 = 0; k2 = 0; k3 = 0; k4 = 0; k5 = 0;
                                                        k6 = 0; k7 = 0;
                                                        kstr = ""; kstr1 = ""; kstr2 = ""; kstrb = "";
                                                        dtm = DateTime.MinValue;
                                                        dtm1 = DateTime.MinValue; dtm2 = DateTime.MinValue; dtm3 = DateTime.MinValue; dtm4 = DateTime.MinValue;
                                                        kstr3 = "";
                                                        l_par = 0;
                                                        l_par1 = 0;
                                                        kstr4 = "";
                                                        kstr8 = "";
                                                        n_ser = 0;
                                                        n_zlc = 0;
                                                        n_pzy = 0;
                                                        n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                        // time_rej and data are converted without guards
                                                        // here.
                                                        dtm2 = Convert.ToDateTime(dRow["time_rej"]);
                                                        dtm3 = Convert.ToDateTime(dRow["data"]);
                                                        kstr = sql_txt(dRow["rodzaj"].ToString());
                                                        decval = Convert.ToDecimal(dRow["wart_z"]);
                                                        decval2 = Convert.ToDecimal(dRow["wart_r"]);
                                                        decval3 = Convert.ToDecimal(dRow["wart_s"]);
                                                        kstr1 = dRow["dokument"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstr2 = dRow["dokument_k"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        try { dtm4 = Convert.ToDateTime(dRow["z_dnia"]); }
                                                        catch { }
                                                        // dokument_k is read at fixed positions. When
                                                        // characters 7 to 9 read SRV or PRD, that code goes
                                                        // to system, characters 0 to 5 to zlecenie, 11 to 16
                                                        // to serwis and character 19 to pozycja. A part that
                                                        // is not a number leaves 0, pozycja defaults to 1
                                                        // when its character is missing or not a digit, and
                                                        // Substring(7, 3) needs at least ten characters.
                                                        if ((kstr2.Substring(7, 3) == "SRV") || (kstr2.Substring(7, 3) == "PRD"))
                                                        {
                                                            kstr8 = kstr2.Substring(7, 3);
                                                            try { n_zlc = Convert.ToInt32(kstr2.Substring(0, 6)); }
                                                            catch { }
                                                            try { n_ser = Convert.ToInt32(kstr2.Substring(11, 6)); }
                                                            catch { }
                                                            n_pzy = 1;
                                                            try { n_pzy = Convert.ToInt32(kstr2.Substring(19, 1)); }
                                                            catch { }
                                                        }
                                                        kstr9 = dRow["vin"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstra = dRow["komis"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstrb = dRow["nr_rej"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstr7 = dRow["user"].ToString();
                                                        kstrc = dRow["kontr_kat"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        // kontr_kat fills both kat_1 and kat_2.
                                                        kstrd = kstrc;
                                                        l_par1 = Convert.ToInt32(dRow["kontrahent"]);
                                                        kstre = dRow["konto_1"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstrf = dRow["konto_2"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        // Net values per VAT rate are read here, though only
                                                        // the VAT amounts are summed for MGZ_REJESTR.
                                                        dcvJ = Convert.ToDecimal(dRow["wart_r_23"]);
                                                        dcvK = Convert.ToDecimal(dRow["wart_r_22"]);
                                                        dcvL = Convert.ToDecimal(dRow["wart_r_19"]);
                                                        dcvM = Convert.ToDecimal(dRow["wart_r_8"]);
                                                        dcvN = Convert.ToDecimal(dRow["wart_r_7"]);
                                                        dcvO = Convert.ToDecimal(dRow["wart_r_6"]);
                                                        dcvP = Convert.ToDecimal(dRow["wart_r_5"]);
                                                        dcvQ = Convert.ToDecimal(dRow["wart_r_3"]);
                                                        dcvR = Convert.ToDecimal(dRow["wart_r_0"]);
                                                        dcvS = Convert.ToDecimal(dRow["wart_r_zw"]);
                                                        dcvT = Convert.ToDecimal(dRow["wart_r_np"]);
                                                        dcvU = Convert.ToDecimal(dRow["vat_23"]);
                                                        dcvV = Convert.ToDecimal(dRow["vat_22"]);
                                                        dcvW = Convert.ToDecimal(dRow["vat_19"]);
                                                        dcvX = Convert.ToDecimal(dRow["vat_8"]);
                                                        dcvY = Convert.ToDecimal(dRow["vat_7"]);
                                                        dcvZ = Convert.ToDecimal(dRow["vat_6"]);
                                                        dcva = Convert.ToDecimal(dRow["vat_5"]);
                                                        dcvb = Convert.ToDecimal(dRow["vat_3"]);
                                                        // The VAT total is the sum of the eight rate columns
                                                        // from vat_23 to vat_3.
                                                        dcval1 = dcvU + dcvV + dcvW + dcvX + dcvY + dcvZ + dcva + dcvb;

                                                        // wart_s, wart_r and the VAT total are written
                                                        // twice, as amounts and as _pln copies. The linking
                                                        // passes at the end match other tables to these rows
                                                        // by num_ewid, time_rej, data and magazyn.
                                                        sql += "(" + mg.ToString() + ", " + decval3.ToString().Replace(",", ".") + ", " + decval2.ToString().Replace(",", ".") + ", " + dcval1.ToString().Replace(",", ".") + ", ";
                                                        sql += "'PLN', 1, '', '" + dtm3.ToShortDateString() + "', " + decval3.ToString().Replace(",", ".") + ", " + decval2.ToString().Replace(",", ".") + ", " + dcval1.ToString().Replace(",", ".") + ", " + decval.ToString().Replace(",", ".") + ", ";
                                                        sql += "'" + dtm3.ToShortDateString() + "', " + l_par1.ToString() + ", 0, '" + kstr + "', '" + kstr1 + "', '" + kstr2 + "', '" + dtm4.ToShortDateString() + "', ";
                                                        // prac_rej is 0 and uwagi is empty. system gets the
                                                        // SRV or PRD code, or an empty string.
                                                        sql += n_num.ToString() + ", '" + dtm2.ToString() + "', 0, '', '" + kstr9 + "', '" + kstra + "', '" + kstrb + "', '" + kstrc + "', '" + kstrd + "', '" + kstre + "', '" + kstrf + "', '" + kstr8 + "', " + n_pzy.ToString() + ", " + n_zlc.ToString() + ", " + n_ser.ToString() + ")";

                                                        if ((f1 < (tot - 1)) && (f2 < (c_rowR - 1))) { sql += ", "; }
                                                    }
                                                }
                                                sqlcm = new MySqlCommand(sql, sqlc);
                                                try { sqlcm.ExecuteNonQuery(); }
                                                catch
                                                {
                                                    Console.Write("ERR");
                                                    trace.zap_linia(sql);
                                                }

                                            }
                                            dt_rb.Dispose();

                                            DataTable dt_rbv = new DataTable();

                                            // A second read of the same year keeps only FV, FR, FE
                                            // and PZ rows for the VAT breakdown.
                                            sql = "SELECT * FROM rejestr WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "}";
                                            sql += " AND (rodzaj='FV' OR rodzaj='FR' OR rodzaj='FE' OR rodzaj='PZ')";
                                            ad = new OleDbDataAdapter(sql, cn);
                                            try { ad.Fill(dt_rbv); }
                                            catch { }
                                            ad.Dispose();
                                            int c_rowV = dt_rbv.Rows.Count;
                                            Console.Write("V: " + c_rowV.ToString() + " ");
                                            tot = 100;

                                            for (int c_rk = 0; c_rk < c_rowV; c_rk = c_rk + tot)
                                            {
                                                if ((c_rk % 1000) == 0) { Console.Write("."); }
                                                sql = "INSERT INTO MGZ_VAT (v_rok, v_miesiac, magazyn, rodzaj, rej_id, stawka, netto, vat, waluta, netto_pln, vat_pln, num_ewid, data, time_rej) VALUES ";

                                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                                {
                                                    int f2 = c_rk + f1;
                                                    if (f2 < c_rowV)
                                                    {
                                                        DataRow dRow = dt_rbv.Rows[f2];

                                                        dcval1 = 0.0m; dcv3 = 0.0m;
                                                        dtm2 = DateTime.MinValue;
                                                        dtm3 = DateTime.MinValue;
                                                        n_num = 0; n_row1 = 0;
                                                        kstr1 = "";
                                                        try { dtm2 = Convert.ToDateTime(dRow["time_rej"]); }
                                                        catch { }
                                                        try { dtm3 = Convert.ToDateTime(dRow["data"]); }
                                                        catch { }
                                                        n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                        // PZ rows become purchase VAT 'Z'; the other three
                                                        // kinds become sales 'S'.
                                                        kstr = (dRow["rodzaj"].ToString() == "PZ") ? "Z" : "S";
                                                        // v_rok and v_miesiac come from the document date,
                                                        // so an unreadable date gives year 1, month 1. The
                                                        // formats below write the month with two digits, for
                                                        // example 3 as 03.
                                                        n_row = dtm3.Year;
                                                        n_row1 = dtm3.Month;
                                                        decval = Convert.ToDecimal(dRow["wart_r_23"]);
                                                        decval2 = Convert.ToDecimal(dRow["wart_r_22"]);
                                                        decval3 = Convert.ToDecimal(dRow["wart_r_19"]);
                                                        dcvc = Convert.ToDecimal(dRow["wart_r_8"]);
                                                        dcvd = Convert.ToDecimal(dRow["wart_r_7"]);
                                                        dcve = Convert.ToDecimal(dRow["wart_r_6"]);
                                                        dcvf = Convert.ToDecimal(dRow["wart_r_5"]);
                                                        dcvg = Convert.ToDecimal(dRow["wart_r_3"]);
                                                        dcvh = Convert.ToDecimal(dRow["wart_r_0"]);
                                                        dcvi = Convert.ToDecimal(dRow["wart_r_zw"]);
                                                        dcvj = Convert.ToDecimal(dRow["wart_r_np"]);
                                                        dcVal = Convert.ToDecimal(dRow["vat_23"]);
                                                        dcval1 = Convert.ToDecimal(dRow["vat_22"]);
                                                        dcv3 = Convert.ToDecimal(dRow["vat_19"]);
                                                        dcv4 = Convert.ToDecimal(dRow["vat_8"]);
                                                        dcV5 = Convert.ToDecimal(dRow["vat_7"]);
                                                        dcv6 = Convert.ToDecimal(dRow["vat_6"]);
                                                        dcv7 = Convert.ToDecimal(dRow["vat_5"]);
                                                        dcv8 = Convert.ToDecimal(dRow["vat_3"]);
                                                        // One MGZ_VAT row is added per non-zero net bucket,
                                                        // with stawka 23, 22, 19, 8, 7, 6, 5, 3 or 0, and -1
                                                        // for wart_r_zw and -2 for wart_r_np; the last three
                                                        // carry VAT 0. Each group ends with ', '. rej_id is
                                                        // written as 0 and set by the linking pass at the
                                                        // end, which deletes rows it cannot link.
                                                        if (decval != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 23, " + decval.ToString().Replace(",", ".") + ", " + dcVal.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + decval.ToString().Replace(",", ".") + ", " + dcVal.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (decval2 != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 22, " + decval2.ToString().Replace(",", ".") + ", " + dcval1.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + decval2.ToString().Replace(",", ".") + ", " + dcval1.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (decval3 != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 19, " + decval3.ToString().Replace(",", ".") + ", " + dcv3.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + decval3.ToString().Replace(",", ".") + ", " + dcv3.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvc != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 8, " + dcvc.ToString().Replace(",", ".") + ", " + dcv4.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + dcvc.ToString().Replace(",", ".") + ", " + dcv4.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvd != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 7, " + dcvd.ToString().Replace(",", ".") + ", " + dcV5.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + dcvd.ToString().Replace(",", ".") + ", " + dcV5.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcve != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 6, " + dcve.ToString().Replace(",", ".") + ", " + dcv6.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + dcve.ToString().Replace(",", ".") + ", " + dcv6.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvf != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 5, " + dcvf.ToString().Replace(",", ".") + ", " + dcv7.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + dcvf.ToString().Replace(",", ".") + ", " + dcv7.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvg != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 3, " + dcvg.ToString().Replace(",", ".") + ", " + dcv8.ToString().Replace(",", ".") + ", 'PLN', "
                                                                    + dcvg.ToString().Replace(",", ".") + ", " + dcv8.ToString().Replace(",", ".") + ", "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvh != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, 0, " + dcvh.ToString().Replace(",", ".") + ", 0, 'PLN', "
                                                                    + dcvh.ToString().Replace(",", ".") + ", 0, "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvi != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, -1, " + dcvi.ToString().Replace(",", ".") + ", 0, 'PLN', "
                                                                    + dcvi.ToString().Replace(",", ".") + ", 0, "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                        if (dcvj != 0)
                                                            sql += "(" + n_row.ToString("0000") + ", " + n_row1.ToString("00") + ", " + mg.ToString() + ", '" + kstr + "', 0, -2, " + dcvj.ToString().Replace(",", ".") + ", 0, 'PLN', "
                                                                    + dcvj.ToString().Replace(",", ".") + ", 0, "
                                                                    + n_num.ToString() + ", '" + dtm3.ToShortDateString() + "', '" + dtm2.ToString() + "'), ";
                                                    }
                                                }
                                                // Every group ends with a comma, so the trailing
                                                // comma is cut off here. When no row had a non-zero
                                                // bucket, the text ends with VALUES, the ')' test
                                                // fails and nothing is sent.
                                                sql = sql.Trim();
                                                if (sql.Substring(sql.Length - 1, 1) == ",") { sql = sql.Substring(0, sql.Length - 1); }
                                                if (sql.Substring(sql.Length - 1, 1) == ")")
                                                {
                                                    sqlcm = new MySqlCommand(sql, sqlc);
                                                    try { sqlcm.ExecuteNonQuery(); }
                                                    catch
                                                    {
                                                        Console.Write("ERR");
                                                        trace.zap_linia(sql);
                                                    }
                                                }
                                            }
                                            dt_rb.Dispose();

                                            DataTable dt_rd = new DataTable();
                                            // The year's line movements are read from obroty, with
                                            // only the copied columns selected.
                                            sql = "SELECT indeks, ilosc, cenaz, cenar, cenas, num_ewid, data, time_rej, typ_rek, kontr_kat, vat, kontrahent, rodzaj, stan, bar_code, data_prod FROM obroty WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "}";
                                            ad = new OleDbDataAdapter(sql, cn);
                                            try { ad.Fill(dt_rd); }
                                            catch { }
                                            ad.Dispose();
                                            n_row = dt_rd.Rows.Count;
                                            Console.Write("O: " + n_row.ToString() + " ");
                                            tot = 100;

                                            for (int c_rk = 0; c_rk < n_row; c_rk = c_rk + tot)
                                            {
                                                if ((c_rk % 1000) == 0) { Console.Write("."); }
                                                sql = "INSERT INTO MGZ_OBROTY (rej_id, magazyn, indeks, licz_porz, num_ewid, data, time_rej, ";
                                                sql += "cenas, waluta_s, cenar, waluta_r, kurs, cena_pln, cenaz, ilosc, typ_rek, vat, kat_1, kat_2, komentarz, ";
                                                sql += "rodzaj, kontrahent, stan, seria, data_waz) VALUES ";

                                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                                {
                                                    int f2 = c_rk + f1;
                                                    if (f2 < n_row)
                                                    {
                                                        DataRow dRow = dt_rd.Rows[f2];

                                                        n_num = 0;
                                                        kstr1 = "";
                                                        // indeks, num_ewid, kontrahent, vat and the amounts
                                                        // are converted without guards.
                                                        l_par2 = Convert.ToInt32(dRow["indeks"]);
                                                        n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                        l_par1 = Convert.ToInt32(dRow["kontrahent"]);
                                                        l_par = Convert.ToInt32(dRow["vat"]);
                                                        dcv8 = Convert.ToDecimal(dRow["ilosc"]);
                                                        dcV5 = Convert.ToDecimal(dRow["stan"]);
                                                        decval = Convert.ToDecimal(dRow["cenaz"]);
                                                        decval2 = Convert.ToDecimal(dRow["cenar"]);
                                                        decval3 = Convert.ToDecimal(dRow["cenas"]);
                                                        kstr = sql_txt(dRow["rodzaj"].ToString());
                                                        dtm1 = DateTime.MinValue;
                                                        try { dtm1 = Convert.ToDateTime(dRow["data"]); }
                                                        catch { }
                                                        dtm2 = DateTime.MinValue;
                                                        try { dtm2 = Convert.ToDateTime(dRow["time_rej"]); }
                                                        catch { }
                                                        kstr2 = sql_txt(dRow["typ_rek"].ToString());
                                                        kstr4 = sql_txt(dRow["kontr_kat"].ToString());
                                                        kstr5 = "";
                                                        dtm4 = DateTime.MinValue;
                                                        try { dtm4 = Convert.ToDateTime(dRow["data_prod"]); }
                                                        catch { }
                                                        kstrB = dRow["bar_code"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                                        n_ser = 0;
                                                        l_par0 = 0;

                                                        // rej_id and licz_porz are written as 0 and kurs as
                                                        // 1. cena_pln repeats cenar, seria holds bar_code
                                                        // and data_waz holds data_prod.
                                                        sql += "(" + l_par0.ToString() + ", " + mg.ToString() + ", " + l_par2.ToString() + ", " + n_ser.ToString() + ", " + n_num.ToString() + ", '" + dtm1.ToShortDateString() + "', '" + dtm2.ToString() + "', ";
                                                        sql += decval3.ToString().Replace(",", ".") + ", 'PLN', " + decval2.ToString().Replace(",", ".") + ", 'PLN', 1, " + decval2.ToString().Replace(",", ".") + ", " + decval.ToString().Replace(",", ".") + ", ";
                                                        sql += dcv8.ToString().Replace(",", ".") + ", '" + kstr2 + "', " + l_par.ToString() + ", '" + kstr4 + "', '" + kstr5 + "', '', '";
                                                        sql += kstr + "', " + l_par1.ToString() + ", " + dcV5.ToString().Replace(",", ".") + ", '" + kstrB + "', '" + dtm4.ToShortDateString() + "')";

                                                        if ((f1 < (tot - 1)) && (f2 < (n_row - 1))) { sql += ", "; }
                                                    }
                                                }
                                                sqlcm = new MySqlCommand(sql, sqlc);
                                                try { sqlcm.ExecuteNonQuery(); }
                                                catch
                                                {
                                                    Console.Write("ERR");
                                                    trace.zap_linia(sql);
                                                }
                                            }
                                            dt_rd.Dispose();

                                            DataTable dt_rdd = new DataTable();
                                            // The year's delivery lots are read from dos_part.
                                            sql = "SELECT indeks, weszlo, cenaz, num_ewid, data, time_rej, dostawca, zeszlo, stan, kraj, taryfa, lokal, seria, kom_zwol, data_waz, kontr_kat FROM dos_part WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "}";

                                            ad = new OleDbDataAdapter(sql, cn);
                                            try { ad.Fill(dt_rdd); }
                                            catch { }
                                            ad.Dispose();
                                            n_row = dt_rdd.Rows.Count;
                                            Console.Write("D: " + n_row.ToString() + " ");
                                            tot = 100;

                                            for (int c_rk = 0; c_rk < n_row; c_rk = c_rk + tot)
                                            {
                                                if ((c_rk % 1000) == 0) { Console.Write("."); }
                                                sql = "INSERT INTO MGZ_DOSTAWY (rej_id, magazyn, indeks, licz_porz, num_ewid, data, time_rej, ";
                                                sql += "dostawca, cenaz, waluta_z, kurs, cena_pln, weszlo, zeszlo, stan, kraj, taryfa, lokal, seria, kom_zwol, data_waz, kat_1, kat_2, komentarz) VALUES ";

                                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                                {
                                                    int f2 = c_rk + f1;

                                                    if (f2 < n_row)
                                                    {
                                                        DataRow dRow = dt_rdd.Rows[f2];

                                                        n_ser = 0; n_zlc = 0; n_pzy = 0;
                                                        l_par2 = Convert.ToInt32(dRow["indeks"]);
                                                        n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                        l_par1 = Convert.ToInt32(dRow["dostawca"]);
                                                        decval = Convert.ToDecimal(dRow["cenaz"]);
                                                        decval3 = Convert.ToDecimal(dRow["weszlo"]);
                                                        decval4 = Convert.ToDecimal(dRow["zeszlo"]);
                                                        dcV5 = Convert.ToDecimal(dRow["stan"]);
                                                        // taryfa is cut to ten characters, as in the foreign
                                                        // price list.
                                                        kstra = sql_txt((dRow["taryfa"].ToString() + "          ").Substring(0, 10).Trim());
                                                        kstrc = sql_txt(dRow["lokal"].ToString().Trim());
                                                        kstrb = sql_txt(dRow["seria"].ToString().Trim());
                                                        kstrd = sql_txt(dRow["kom_zwol"].ToString().Trim());
                                                        kstr1 = sql_txt(dRow["kraj"].ToString().Trim());
                                                        dtm1 = DateTime.MinValue;
                                                        try { dtm1 = Convert.ToDateTime(dRow["data"]); }
                                                        catch { }
                                                        dtmD = DateTime.MinValue;
                                                        try { dtmD = Convert.ToDateTime(dRow["data_waz"]); }
                                                        catch { }
                                                        dtm2 = DateTime.MinValue;
                                                        try { dtm2 = Convert.ToDateTime(dRow["time_rej"]); }
                                                        catch { }
                                                        kstr4 = sql_txt(dRow["kontr_kat"].ToString().Trim());
                                                        kstr5 = "";
                                                        l_par0 = 0;

                                                        // rej_id is 0, waluta_z is PLN and kurs is 1.
                                                        // cena_pln repeats cenaz, and kat_2 and komentarz
                                                        // are empty.
                                                        sql += "(" + l_par0.ToString() + ", " + mg.ToString() + ", " + l_par2.ToString() + ", " + n_ser.ToString() + ", " + n_num.ToString() + ", '" + dtm1.ToShortDateString() + "', '" + dtm2.ToString() + "', ";
                                                        sql += l_par1.ToString() + ", " + decval.ToString().Replace(",", ".") + ", 'PLN', 1, " + decval.ToString().Replace(",", ".") + ", ";
                                                        sql += decval3.ToString().Replace(",", ".") + ", " + decval4.ToString().Replace(",", ".") + ", " + dcV5.ToString().Replace(",", ".") + ", '" + kstr1 + "', '" + kstra + "', '" + kstrc + "', '" + kstrb + "', '" + kstrd + "', '" + dtmD.ToShortDateString() + "', '" + kstr4 + "', '', '')";

                                                        if ((f1 < (tot - 1)) && (f2 < (n_row - 1))) { sql += ", "; }
                                                    }
                                                }
                                                sqlcm = new MySqlCommand(sql, sqlc);
                                                try { sqlcm.ExecuteNonQuery(); }
                                                catch
                                                {
                                                    Console.Write("ERR");
                                                    trace.zap_linia(sql);
                                                }
                                            }
                                            dt_rdd.Dispose();
                                        }
                                        // Order and issue lines follow the same three passes as
                                        // the headers: zam_paro as 'O', zam_pard as 'D' and
                                        // wyd_part as 'W'.
                                        for (int s1 = 0; s1 < 3; s1++)
                                        {
                                            string b_ar;
                                            switch (s1)
                                            {
                                                case 0:
                                                    b_ar = "O";
                                                    break;
                                                case 1:
                                                    b_ar = "D";
                                                    break;
                                                default:
                                                    b_ar = "W";
                                                    break;
                                            } // eo switch

                                            DataTable dt_pz = new DataTable();

                                            // Lines are read per warehouse and per year, with
                                            // inclusive date bounds.
                                            sql = "SELECT * FROM " + ((b_ar == "W") ? "wyd_part" : ((b_ar == "D") ? "zam_pard" : "zam_paro")) + " WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "}";
                                            ad = new OleDbDataAdapter(sql, cn);
                                            try { ad.Fill(dt_pz); }
                                            catch { }
                                            ad.Dispose();
                                            int c_row = dt_pz.Rows.Count;
                                            Console.Write((b_ar == "W" ? "WD" : (b_ar == "D" ? "ZD" : "ZO")) + "-P: " + c_row.ToString() + " ");
                                            tot = 100;

                                            for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + tot)
                                            {
                                                if ((c_rk % 1000) == 0) { Console.Write("."); }
                                                sql = "INSERT INTO MGZ_ZAM_PART (zama_id, rodzaj, magazyn, indeks, cenar, waluta_r, cenas, waluta_s, cenaz, ilosc, rezerwacja, realizacja, rezygnacja, ";
                                                sql += "data, num_ewid, godzina, ulok, data_ulok, data_real, kat_1, kat_2, licz_porz, komentarz, typ_zam, ";
                                                sql += "time_rej, prac_rej, time_upd, prac_upd, time_del, prac_del) VALUES ";

                                                for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                                {
                                                    int f2 = c_rk + f1;

                                                    if (f2 < c_row)
                                                    {
                                                        DataRow dRow = dt_pz.Rows[f2];

                                                        // magazyn comes from the folder number mg, not from
                                                        // a column of the line.
                                                        l_par = mg;
                                                        n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                        // data, data_real and, for orders, the stamp times
                                                        // are converted without guards.
                                                        dtm1 = Convert.ToDateTime(dRow["data"]);
                                                        kstr = dRow["godzina"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        kstr7 = dRow["kontr_kat"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                                        kstr8 = "";
                                                        kstrB = dRow["priorytet"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                        // wyd_part rows get no stamp or currency data:
                                                        // MinValue times, employee 0 and PLN.
                                                        if (b_ar == "W")
                                                        {
                                                            dtm5 = DateTime.MinValue;
                                                            n_prc1 = 0;
                                                            dtm6 = DateTime.MinValue;
                                                            n_prc2 = 0;
                                                            dtmB = DateTime.MinValue;
                                                            n_prc4 = 0;
                                                            kstrC = "PLN";
                                                            kstrD = "PLN";
                                                            kstrJ = "";
                                                        }
                                                        else
                                                        {
                                                            dtm5 = Convert.ToDateTime(dRow["time_rej"]);
                                                            n_prc1 = cv_prac("P", Convert.ToInt32(dRow["prac_rej"]));
                                                            dtm6 = Convert.ToDateTime(dRow["time_upd"]);
                                                            n_prc2 = cv_prac("P", Convert.ToInt32(dRow["prac_upd"]));
                                                            dtmB = Convert.ToDateTime(dRow["time_del"]);
                                                            n_prc4 = cv_prac("P", Convert.ToInt32(dRow["prac_del"]));
                                                            kstrC = dRow["waluta_s"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                            kstrD = dRow["waluta_r"].ToString().Replace("'", "`").Replace(@"\", "/");
                                                            kstrJ = dRow["komentarz"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                                        }
                                                        l_par2 = Convert.ToInt32(dRow["indeks"]);
                                                        decval2 = Convert.ToDecimal(dRow["cenar"]);
                                                        decval3 = Convert.ToDecimal(dRow["cenas"]);
                                                        dcV5 = Convert.ToDecimal(dRow["cenaz"]);
                                                        dcval1 = Convert.ToDecimal(dRow["ilosc"]);
                                                        dcv3 = Convert.ToDecimal(dRow["rezerwacja"]);
                                                        dcv4 = Convert.ToDecimal(dRow["realizacja"]);
                                                        // ulok is 'T' when wskaznik equals 3 and empty
                                                        // otherwise.
                                                        kstrQ = (Convert.ToInt32(dRow["wskaznik"]) == 3) ? "T" : "";
                                                        dtmC = DateTime.MinValue;
                                                        dtmA = Convert.ToDateTime(dRow["data_real"]);
                                                        n_pzy = Convert.ToInt32(dRow["licz_porz"]);
                                                        // zama_id goes in as 0 and rezygnacja as 0.0. The
                                                        // linking pass at the end sets zama_id from
                                                        // MGZ_ZAM_ARCH and deletes lines it cannot match.
                                                        sql += "(0, '" + b_ar + "', " + l_par.ToString() + ", " + l_par2.ToString() + ", " + decval2.ToString().Replace(",", ".") + ", '" + kstrD + "', " + decval3.ToString().Replace(",", ".") + ", '" + kstrC + "', " + dcV5.ToString().Replace(",", ".") + ", ";
                                                        sql += dcval1.ToString().Replace(",", ".") + ", " + dcv3.ToString().Replace(",", ".") + ", " + dcv4.ToString().Replace(",", ".") + ", 0.0, ";
                                                        // data_ulok is always MinValue, appended through
                                                        // implicit string conversion.
                                                        sql += "'" + dtm1.ToShortDateString() + "', " + n_num.ToString() + ", '" + kstr + "', '" + kstrQ + "', '" + dtmC + "', '" + dtmA.ToString() + "', ";
                                                        sql += "'" + kstr7 + "', '" + kstr8 + "', " + n_pzy.ToString() + ", '" + kstrJ + "', '" + kstrB + "', ";
                                                        sql += "'" + dtm5.ToString() + "', " + n_prc1.ToString() + ", '" + dtm6.ToString() + "', " + n_prc2.ToString() + ", '" + dtmB.ToString() + "', " + n_prc4.ToString() + ")";

                                                        if ((f1 < (tot - 1)) && (f2 < (c_row - 1))) { sql += ", "; }
                                                    }
                                                }
                                                sqlcm = new MySqlCommand(sql, sqlc);
                                                try { sqlcm.ExecuteNonQuery(); }
                                                catch
                                                {
                                                    Console.Write("ERR");
                                                    trace.zap_linia(sql);
                                                }
                                            }  //eo for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + tot)
                                            dt_pz.Dispose();

                                        }  // eo for (int s1 = 0; s1 < 3; s1++) - rezerwacje rodzaj
                                    }
                                    // The warehouse connection is closed and disposed after each
                                    // year.
                                    cn.Close();
                                    cn.Dispose();
                                }
                            }
                        }

                        // Payments are read year by year from wplaty in the main container. Rows
                        // with an empty status go to MGZ_WPLATY, and the others go to CV_ZALICZKI.
                        if (d_all)  // wpłaty
                        {
                            n_rej = pocz_historii.Year;
                            n_mag = DateTime.Now.Year;
                            path = pth + @"\MGZ.DBC";

                            // A missing MGZ.DBC skips payments, and sqlc is still closed
                            // afterwards.
                            if (File.Exists(path))
                            {
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    for (int rk = n_rej; rk <= n_mag; rk++)
                                    {
                                        Console.WriteLine("\nWpłaty i zaliczki - rok: " + rk.ToString() + " ");
                                        DateTime dt1 = new DateTime(rk, 1, 1);
                                        DateTime dt2 = new DateTime(rk, 12, 31);

                                        DataTable dt_wp = new DataTable();
                                        sql = "SELECT * FROM wplaty WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "} AND status=''";
                                        ad = new OleDbDataAdapter(sql, cn);
                                        try { ad.Fill(dt_wp); }
                                        catch { }
                                        ad.Dispose();
                                        int c_rowW = dt_wp.Rows.Count;
                                        Console.Write("W: " + c_rowW.ToString() + " ");

                                        tot = 100;
                                        for (int c_rk = 0; c_rk < c_rowW; c_rk = c_rk + tot)
                                        {
                                            if ((c_rk % 1000) == 0) { Console.Write("."); }
                                            sql = "INSERT INTO MGZ_WPLATY (fak_id, magazyn, num_ewid, faktura, time_dok, kontrahent, typ_kontr, kwota, waluta, kurs, tabela, tab_data, kwota_pln, kierunek, ";
                                            sql += "src_id, data, time_rej, prac_rej, opis) VALUES ";

                                            for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                            {
                                                int f2 = c_rk + f1;

                                                if (f2 < c_rowW)
                                                {
                                                    DataRow dRow = dt_wp.Rows[f2];

                                                    k2 = 0; n_num = 0; n_num2 = 0;
                                                    dtm1 = DateTime.MinValue; kstr = ""; dtm2 = DateTime.MinValue; k1 = 0;  kstr5 = "";
                                                    decval = 0.0m; kstr3 = ""; kstr4 = "";
                                                    dtm3 = DateTime.MinValue; kstr9 = ""; dtm4 = DateTime.MinValue;

                                                    // magazyn, num_ewid, faktura, kontrahent, kwota and
                                                    // both dates are converted without guards.
                                                    k2 = Convert.ToInt32(dRow["magazyn"]);
                                                    n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                    n_num2 = Convert.ToInt32(dRow["faktura"]);
                                                    dtm1 = Convert.ToDateTime(dRow["data_dok"]);
                                                    kstr = dRow["godz_dok"].ToString();
                                                    // time_dok is built by parsing the short text of the
                                                    // document date, a space and godz_dok. A godz_dok
                                                    // the parser cannot read raises an exception.
                                                    dtm2 = Convert.ToDateTime(dtm1.ToShortDateString() + " " + kstr);
                                                    k1 = Convert.ToInt32(dRow["kontrahent"]);
                                                    kstr5 = sql_txt(dRow["typ_kontr"].ToString());
                                                    decval = Convert.ToDecimal(dRow["kwota"]);
                                                    kstr3 = sql_txt(dRow["kierunek"].ToString());
                                                    kstr4 = dRow["opis"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                                    dtm3 = Convert.ToDateTime(dRow["data_rej"]);
                                                    kstr9 = dRow["godzina"].ToString();
                                                    // time_rej is built the same way from data_rej and
                                                    // godzina.
                                                    dtm4 = Convert.ToDateTime(dtm3.ToShortDateString() + " " + kstr9);

                                                    // fak_id and src_id are written as 0, and prac_rej
                                                    // is 0. The linking passes set rej_id and fak_id
                                                    // later.
                                                    sql += "(0, " + k2.ToString() + ", " + n_num.ToString() + ", " + n_num2.ToString() + ", '" + dtm2.ToString() + "', " + k1.ToString() + ", '" + kstr5 + "', " + decval.ToString().Replace(",", ".") + ", 'PLN', 1, '', '" + dtm3.ToShortDateString() + "', ";
                                                    sql += decval.ToString().Replace(",", ".") + ", '" + kstr3 + "', 0, '" + dtm3.ToShortDateString() + "', '" + dtm4.ToString() + "', 0, '" + kstr4 + "')";

                                                    if ((f1 < (tot - 1)) && (f2 < (c_rowW - 1))) { sql += ", "; }
                                                }
                                            }

                                            sqlcm = new MySqlCommand(sql, sqlc);
                                            try { sqlcm.ExecuteNonQuery(); }
                                            catch
                                            {
                                                Console.Write("ERR");
                                                trace.zap_linia(sql);
                                            }
                                        }
                                        dt_wp.Dispose();
                                        DataTable dt_wpz = new DataTable();
                                        // Rows with a non-empty status are read in a second pass
                                        // for the same year.
                                        sql = "SELECT * FROM wplaty WHERE data>={^" + dt1.ToShortDateString() + "} AND data<={^" + dt2.ToShortDateString() + "} AND status<>''";
                                        ad = new OleDbDataAdapter(sql, cn);
                                        try { ad.Fill(dt_wpz); }
                                        catch { }
                                        ad.Dispose();
                                        int c_rowZ = dt_wpz.Rows.Count;
                                        Console.Write("Z: " + c_rowZ.ToString() + " ");

                                        tot = 100;
                                        for (int c_rk = 0; c_rk < c_rowZ; c_rk = c_rk + tot)
                                        {
                                            // c_rk moves by 100, so a dot is printed for every
                                            // batch.
                                            if ((c_rk % 100) == 0) { Console.Write("."); }
                                            sql = "INSERT INTO CV_ZALICZKI (magazyn, num_ewid, time_dok, status, system_src, kontrahent, typ_kontr, kwota, waluta, time_rej, prac_rej, opis_oper, ";
                                            sql += "kierunek, kas_id, rodzaj, faktura, rok, opis, opis_dod, data, data_v, kurs, tabela, tab_data, stawka, vat, kwota_pln, vat_pln, ";
                                            sql += "time_wpl, prac_wpl, system_trg, data_trg, fak_id, data_src, time_roz, status_old) VALUES ";

                                            for (int f1 = 0; f1 < tot; f1 = f1 + 1)
                                            {
                                                int f2 = c_rk + f1;

                                                if (f2 < c_rowZ)
                                                {
                                                    DataRow dRow = dt_wpz.Rows[f2];

                                                    kstr = ""; kstr1 = ""; k2 = 0; n_num = 0; dtm1 = DateTime.MinValue; kstr2 = "";
                                                    dtm2 = DateTime.MinValue; n_num2 = 0; kstr3 = ""; decval = 0.0m; kstr4 = ""; kstr5 = ""; k1 = 0;
                                                    dcVal = 0.0m; dcval1 = 0.0m; n_row = 0; kstr6 = ""; kstr8 = ""; dtm3 = DateTime.MinValue;
                                                    kstr9 = ""; dtm4 = DateTime.MinValue;

                                                    // status is kept as it is, and status_old gets the
                                                    // same text except that OLD becomes NEW.
                                                    kstr = sql_txt(dRow["status"].ToString());
                                                    kstr1 = kstr;
                                                    if (kstr == "OLD") { kstr1 = "NEW"; }

                                                    k2 = Convert.ToInt32(dRow["magazyn"]);
                                                    n_num = Convert.ToInt32(dRow["num_ewid"]);
                                                    dtm1 = Convert.ToDateTime(dRow["data_dok"]);
                                                    kstr2 = dRow["godz_dok"].ToString();
                                                    dtm2 = Convert.ToDateTime(dtm1.ToShortDateString() + " " + kstr2);
                                                    n_num2 = Convert.ToInt32(dRow["kontrahent"]);
                                                    kstr3 = sql_txt(dRow["typ_kontr"].ToString());
                                                    kstr4 = dRow["waluta"].ToString();
                                                    // kwota becomes both kwota and kwota_pln, and
                                                    // f_zal_vat becomes both vat and vat_pln.
                                                    dcVal = Convert.ToDecimal(dRow["kwota"]);
                                                    decval = Convert.ToDecimal(dRow["kwota_dew"]);
                                                    dcval1 = Convert.ToDecimal(dRow["f_zal_vat"]);
                                                    decval = Convert.ToDecimal(dRow["f_zal_vad"]);
                                                    // f_zal_proc becomes stawka, f_zal_nr becomes
                                                    // faktura and f_zal_rk becomes rok.
                                                    n_pzy = Convert.ToInt32(dRow["f_zal_proc"]);
                                                    k1 = Convert.ToInt32(dRow["f_zal_nr"]);
                                                    n_row = Convert.ToInt32(dRow["f_zal_rk"]);
                                                    kstr6 = sql_txt(dRow["f_zal_op"].ToString());
                                                    kstr8 = sql_txt(dRow["f_zal_opd"].ToString());
                                                    dtm5 = DateTime.MinValue;
                                                    // An unreadable f_zal_dt stays MinValue and feeds
                                                    // every date column taken from it.
                                                    try { dtm5 = Convert.ToDateTime(dRow["f_zal_dt"]); }
                                                    catch { }
                                                    kstr5 = sql_txt(dRow["kierunek"].ToString());
                                                    kstr7 = dRow["f_zal_op_1"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                                    dtm3 = Convert.ToDateTime(dRow["data_rej"]);
                                                    kstr9 = dRow["godzina"].ToString();
                                                    dtm4 = Convert.ToDateTime(dtm3.ToShortDateString() + " " + kstr9);

                                                    sql += "(" + k2.ToString() + ", " + n_num.ToString() + ", '" + dtm2.ToString() + "', '" + kstr + "', 'MGZ', " + n_num2.ToString() + ", '" + kstr3 + "', " + dcVal.ToString().Replace(",", ".") + ", 'PLN', '" + dtm3.ToString() + "', 0, '" + kstr7 + "', ";
                                                    // rodzaj is fixed at 'FV' and kurs at 1. data,
                                                    // data_v, tab_data and data_trg all take the date
                                                    // from f_zal_dt.
                                                    sql += "'" + kstr5 + "', 0, 'FV', " + k1.ToString() + ", " + n_row.ToString() + ", '" + kstr6 + "', '" + kstr8 + "', '" + dtm5.ToShortDateString() + "', '" + dtm5.ToShortDateString() + "', " + 1 + ", '', '" + dtm5.ToShortDateString() + "', " + n_pzy.ToString() + ", ";
                                                    sql += dcval1.ToString().Replace(",", ".") + ", " + dcVal.ToString().Replace(",", ".") + ", " + dcval1.ToString().Replace(",", ".") + ", ";
                                                    // system_trg is 'SRV' when magazyn is 0 or negative,
                                                    // and 'MGZ' otherwise.
                                                    sql += "'" + dtm4.ToString() + "', 0, '" + ((k2 <= 0) ? "SRV" : "MGZ") + "', '" + dtm5.ToShortDateString() + "', 0, '" + dtm3.ToShortDateString() + "', '" + dtm5.ToString() + "', '" + kstr1 + "')";

                                                    if ((f1 < (tot - 1)) && (f2 < (c_rowZ - 1))) { sql += ", "; }
                                                }
                                            }
                                            sqlcm = new MySqlCommand(sql, sqlc);
                                            try { sqlcm.ExecuteNonQuery(); }
                                            catch
                                            {
                                                Console.Write("ERR");
                                                trace.zap_linia(sql);
                                            }

                                        }
                                        dt_wpz.Dispose();
                                    }
                                }
                                cn.Close();
                            }

                            sqlc.Close();

                            // wait(3) is called between closing and reopening sqlc for each of the
                            // helper lists.
                            wait(3);
                            try { sqlc.Open(); }
                            catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                path = pth + @"\MGZ.DBC";
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    DataTable dt_rg = new DataTable();
                                    Console.Write("\nTransfer grup rabatowych");
                                    // All rab_gr rows go into one INSERT statement, however many
                                    // rows there are.
                                    sql = "SELECT * FROM rab_gr";
                                    cmd = new OleDbCommand(sql, cn);

                                    ad.SelectCommand = cmd;
                                    try { ad.Fill(dt_rg); } catch { }
                                    int c_row = dt_rg.Rows.Count;
                                    Console.Write("  " + c_row.ToString());
                                    tot = 100;
                                    sql = "INSERT INTO MGZ_RAB_GR (kontrahent, grupa, oznaczenie, nazwa, ";
                                    sql += "grupa_1, grupa_2, grupa_3, grupa_4, grupa_5, grupa_6, grupa_7, grupa_8, grupa_9, ";
                                    sql += "marza_1, marza_2, marza_3, rabat_1, rabat_2, rabat_3) VALUES ";
                                    for (int s_row = 0; s_row < c_row; s_row++)
                                    {
                                        DataRow dRow = dt_rg.Rows[s_row];

                                        // kontrahent, indeks and every group, margin and discount
                                        // value are converted without guards.
                                        int ni_kh = Convert.ToInt32(dRow["kontrahent"]);
                                        int ni_gw = Convert.ToInt32(dRow["indeks"]);
                                        decimal nd_1 = Convert.ToDecimal(dRow["grupa_1"]);
                                        decimal nd_2 = Convert.ToDecimal(dRow["grupa_2"]);
                                        decimal nd_3 = Convert.ToDecimal(dRow["grupa_3"]);
                                        decimal nd_4 = Convert.ToDecimal(dRow["grupa_4"]);
                                        decimal nd_5 = Convert.ToDecimal(dRow["grupa_5"]);
                                        decimal nd_6 = Convert.ToDecimal(dRow["grupa_6"]);
                                        decimal nd_7 = Convert.ToDecimal(dRow["grupa_7"]);
                                        decimal nd_8 = Convert.ToDecimal(dRow["grupa_8"]);
                                        decimal nd_9 = Convert.ToDecimal(dRow["grupa_9"]);
                                        decimal nd_m1 = Convert.ToDecimal(dRow["marza_1"]);
                                        decimal nd_m2 = Convert.ToDecimal(dRow["marza_2"]);
                                        decimal nd_m3 = Convert.ToDecimal(dRow["marza_3"]);
                                        decimal nd_r1 = Convert.ToDecimal(dRow["rabat_1"]);
                                        decimal nd_r2 = Convert.ToDecimal(dRow["rabat_2"]);
                                        decimal nd_r3 = Convert.ToDecimal(dRow["rabat_3"]);
                                        string ns_gwo = dRow["oznaczenie"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_gwn = dRow["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_gwk = "00";
                                        // Only rows with indeks below 100 are kept, and the group
                                        // number is written with two digits: 7 becomes '07'.
                                        if (ni_gw < 100)
                                        {
                                            ns_gwk = (ni_gw).ToString("00");
                                            // Rows are added to a single INSERT. The first row
                                            // sent opens without a comma and each later row opens
                                            // with ", (".
                                            if (sql.EndsWith("VALUES ")) { sql += "("; }
                                            else
                                            { sql += ", ("; }
                                            sql += ni_kh.ToString() + ", '" + ns_gwk + "', '" + ns_gwo + "', '" + ns_gwn + "', ";
                                            // '#.000' writes three decimals and drops a leading
                                            // zero, so 0.25 becomes .250.
                                            sql += nd_1.ToString("#.000").Replace(",", ".") + ", " + nd_2.ToString("#.000").Replace(",", ".") + ", " + nd_3.ToString("#.000").Replace(",", ".") + ", ";
                                            sql += nd_4.ToString("#.000").Replace(",", ".") + ", " + nd_5.ToString("#.000").Replace(",", ".") + ", " + nd_6.ToString("#.000").Replace(",", ".") + ", ";
                                            sql += nd_7.ToString("#.000").Replace(",", ".") + ", " + nd_8.ToString("#.000").Replace(",", ".") + ", " + nd_9.ToString("#.000").Replace(",", ".") + ", ";
                                            sql += nd_m1.ToString("#.000").Replace(",", ".") + ", " + nd_m2.ToString("#.000").Replace(",", ".") + ", " + nd_m3.ToString("#.000").Replace(",", ".") + ", ";
                                            sql += nd_r1.ToString("#.000").Replace(",", ".") + ", " + nd_r2.ToString("#.000").Replace(",", ".") + ", " + nd_r3.ToString("#.000").Replace(",", ".") + ")"; 
                                            if ((s_row % 10) == 0) { Console.Write("."); }
                                        }
                                    }
                                    // If no row qualified, the text still ends with 'VALUES ', so
                                    // nothing is sent.
                                    if (sql.EndsWith(")"))
                                    {
                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }
                                    dt_rg.Dispose();
                                }
                                cn.Close();
                            }
                            sqlc.Close();
                            wait(3);
                            try { sqlc.Open(); }
                            catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                path = pth + @"\MGZ.DBC";
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    DataTable dt_kt = new DataTable();
                                    Console.Write("\nTransfer kategorii dokumentów");
                                    sql = "SELECT * FROM ksh_dek";
                                    cmd = new OleDbCommand(sql, cn);

                                    ad.SelectCommand = cmd;
                                    try { ad.Fill(dt_kt); } catch { }
                                    int c_row = dt_kt.Rows.Count;
                                    Console.Write("  " + c_row.ToString());
                                    tot = 100;
                                    // Document categories from ksh_dek also go into a single
                                    // INSERT.
                                    sql = "INSERT INTO MGZ_KATDOK (symbol, kod, nazwa, konto, konto_4, konto_5, archiw) VALUES ";

                                    for (int s_row = 0; s_row < c_row; s_row++)
                                    {
                                        DataRow dRow = dt_kt.Rows[s_row];

                                        int ni_kod = Convert.ToInt32(dRow["kod"]);
                                        string ns_sym = dRow["symbol"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_naz = dRow["nazwa"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_kon = dRow["konto"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_k4 = dRow["konto_4"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_k5 = dRow["konto_5"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string ns_kar = dRow["archiw"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        // The first row opens with '(' and every later row with ',
                                        // ('.
                                        if (s_row == 0) { sql += "("; }
                                        else
                                        { sql += ", ("; }
                                        sql += "'" + ns_sym + "', " + ni_kod.ToString() + ", '" + ns_naz + "', '" + ns_kon + "', '" + ns_k4 + "', '" + ns_k5 + "', '" + ns_kar + "')";

                                        Console.Write(".");
                                    }
                                    // With zero rows, the INSERT would have no VALUES groups, so
                                    // it is sent only when c_row is positive.
                                    if (c_row > 0)
                                    {
                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }
                                    dt_kt.Dispose();
                                }
                                cn.Close();
                            }
                            sqlc.Close();
                            wait(3);
                            try { sqlc.Open(); }
                            catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                path = pth + @"\MGZ.DBC";
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    DataTable dt_rs = new DataTable();
                                    DataTable dt_rb = new DataTable();
                                    Console.Write("\nTransfer zamienników");
                                    // Only the two code columns of zamien are read.
                                    sql = "SELECT kod_prod, kod_prod_z FROM zamien";
                                    cmd = new OleDbCommand(sql, cn);
                                    ad.SelectCommand = cmd;
                                    try { ad.Fill(dt_rs); }
                                    catch { }
                                    // Clone copies only the column layout of dt_rs, giving an
                                    // empty buffer table for the pairs that pass the filter.
                                    dt_rb = dt_rs.Clone();

                                    int c_row = dt_rs.Rows.Count;
                                    Console.Write("  " + c_row.ToString());
                                    tot = 100;

                                    int ic_zs = 0;
                                    for (int c_rk = 0; c_rk < c_row; c_rk = c_rk + 1)
                                    {
                                        DataRow dRow = dt_rs.Rows[c_rk];
                                        string vn_org = dRow["kod_prod"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        string vn_zml = dRow["kod_prod_z"].ToString().Trim().Replace("'", "`").Replace(@"\", "/");
                                        // A pair is kept only when both codes are non-empty and
                                        // neither contains '+'.
                                        if ((vn_org.Length > 0) && (vn_zml.Length > 0) && (!(vn_org.Contains("+"))) && (!(vn_zml.Contains("+"))))
                                        {
                                            DataRow nRow = dt_rb.NewRow();
                                            nRow["kod_prod"] = vn_org;
                                            nRow["kod_prod_z"] = vn_zml;
                                            dt_rb.Rows.Add(nRow);
                                            // Every 1000 kept pairs go to zams_ins with sqlc, and
                                            // the buffer is then emptied. 2500 kept pairs give
                                            // calls with 1000, 1000 and then 500 rows.
                                            if ((++ic_zs % 1000) == 0)
                                            {
                                                Console.Write(".");
                                                zams_ins(sqlc, dt_rb);
                                                ic_zs = 0;
                                                dt_rb.Rows.Clear();
                                            }
                                        }
                                    }
                                    // The remainder below 1000 is sent after the loop.
                                    if (ic_zs > 0)
                                    {
                                        zams_ins(sqlc, dt_rb);
                                    }
                                    dt_rs.Dispose();
                                    dt_rb.Dispose();

                                }
                                cn.Close();
                            }
                            sqlc.Close();
                            wait(3);
                            try { sqlc.Open(); }
                            catch { }
                            if (sqlc.State == ConnectionState.Open)
                            {
                                path = pth + @"\MGZ.DBC";
                                cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + path);
                                try { cn.Open(); }
                                catch { }
                                if (cn.State == ConnectionState.Open)
                                {
                                    DataTable dt_rz = new DataTable();
                                    int zs_in;
                                    int zs_out;
                                    decimal zs_wlk;
                                    zs_wlk = 0;
                                    Console.Write("\nTransfer listy zestawów produkcyjnych");
                                    sql = "SELECT indeks, indeks_bis, ilosc FROM zestawy";
                                    cmd = new OleDbCommand(sql, cn);
                                    ad.SelectCommand = cmd;
                                    try { ad.Fill(dt_rz); }
                                    catch { }
                                    int c_row = dt_rz.Rows.Count;
                                    Console.Write("  " + c_row.ToString());
                                    tot = 100;
                                    // Production sets go into one INSERT, with wskaznik fixed at
                                    // 1.
                                    sql = "INSERT INTO PRD_ZESTAWY (indeks, indeks_bis, ilosc, wskaznik) VALUES ";

                                    for (int s_row = 0; s_row < c_row; s_row++)
                                    {
                                        DataRow dRow = dt_rz.Rows[s_row];

                                        // indeks, indeks_bis and ilosc are converted without
                                        // guards, and ilosc has its decimal comma replaced.
                                        zs_in = Convert.ToInt32(dRow["indeks"]);
                                        zs_out = Convert.ToInt32(dRow["indeks_bis"]);
                                        zs_wlk = Convert.ToDecimal(dRow["ilosc"]);
                                        if (s_row == 0) { sql += "("; }
                                        else
                                        { sql += ", ("; }
                                        sql += zs_in.ToString() + ", " + zs_out.ToString() + ", " + zs_wlk.ToString().Replace(",",".") + ", 1)";
                                        Console.Write(".");
                                    }
                                    if (c_row > 0)
                                    {
                                        sqlcm = new MySqlCommand(sql, sqlc);
                                        try { sqlcm.ExecuteNonQuery(); }
                                        catch
                                        {
                                            Console.Write("ERR");
                                            trace.zap_linia(sql);
                                        }
                                    }
                                    dt_rz.Dispose();

                                }
                                cn.Close();
                            }
                        }

                        // sqlc is closed and disposed at the end of the document phase.
                        sqlc.Close();
                        sqlc.Dispose();
                    }
                }
                // The linking and pruning passes run on connections built from con_s whether or
                // not the transfers above ran.
                if (sqlc.State != ConnectionState.Closed) { sqlc.Close(); }
                sqlc.Dispose();
                Console.Write("\nWeryfikacja danych... " + DateTime.Now + "  ");
                int kor = 0;
                // FLUSH TABLES is skipped when tryb_spec contains NFLUSH. Its result and any error
                // are ignored.
                if (!(tryb_spec.Contains("NFLUSH")))
                {
                    sqlc = new MySqlConnection(con_s);
                    try { sqlc.Open(); }
                    catch { }
                    if (sqlc.State == ConnectionState.Open)
                    {
                        Console.Write("...");
                        sql = "FLUSH TABLES";
                        sqlcm = new MySqlCommand(sql, sqlc);
                        try { sqlcm.ExecuteNonQuery(); }
                        catch { }
                        sqlc.Close();
                        sqlc.Dispose();
                    }
                }
                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("F...");
                    // MGZ_FAKTURY rows get rej_id from the MGZ_REJESTR row with the same magazyn,
                    // num_ewid, time_rej and data. The WHERE test on mr.data also leaves out
                    // invoices without a register match, since mr.data is then NULL, so their
                    // rej_id keeps its old value.
                    sql = "UPDATE MGZ_FAKTURY mf LEFT JOIN MGZ_REJESTR mr ON (mf.magazyn=mr.magazyn AND mf.num_ewid=mr.num_ewid AND mf.time_rej=mr.time_rej AND mf.data=mr.data) ";
                    sql += "SET mf.rej_id=IF(mr.rej_id>0,mr.rej_id,0) WHERE mf.data>'1900-01-01' AND mr.data>'1900-01-01'";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    // CommandTimeout 0 lets the command run without a client-side time limit.
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ", "); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                    sqlc.Close();
                    sqlc.Dispose();
                }
                wait(1);

                //update vat and delete lonely rej_id
                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("V...");
                    // VAT rows are matched on num_ewid, time_rej and data only, without magazyn.
                    // Unmatched rows get rej_id 0, and the following DELETE removes them.
                    sql = "UPDATE MGZ_VAT mv LEFT JOIN MGZ_REJESTR mr ON (mv.num_ewid=mr.num_ewid AND mv.time_rej=mr.time_rej AND mv.data=mr.data) ";
                    sql += "SET mv.rej_id=IF(mr.rej_id>0,mr.rej_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                    sql = "DELETE FROM MGZ_VAT WHERE rej_id=0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    // This DELETE and the next two updates are not in try blocks, so a MySQL error
                    // raises an exception out of the method.
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/DEL, ");

                    //fak_id from fak
                    sql = "UPDATE MGZ_VAT mv LEFT JOIN MGZ_FAKTURY mf ON mf.rej_id=mv.rej_id SET ";
                    // Rows with no invoice sharing their rej_id get fak_id 0.
                    sql += "mv.fak_id=IF(mf.fak_id>0,mf.fak_id,0) ";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/FID, ");
                    //vat deducted = -zal_vat ; netto minus zal_kwt - zal_vat
                    sql = "UPDATE MGZ_VAT mv LEFT JOIN MGZ_FAKTURY mf ON mf.rej_id=mv.rej_id SET ";
                    // For invoices with an advance, the VAT row whose stawka equals zal_proc loses
                    // the advance. With zal_kwt 123 and zal_vat 23, its netto drops by 100 and its
                    // vat by 23, in both the plain and the _pln columns.
                    sql += "mv.netto=(mv.netto-(mf.zal_kwt-mf.zal_vat)), mv.vat=(mv.vat-mf.zal_vat), mv.netto_pln=(mv.netto_pln-(mf.zal_kwt-mf.zal_vat)), mv.vat_pln=(mv.vat_pln-mf.zal_vat) ";
                    sql += "WHERE mv.stawka=mf.zal_proc AND mf.zal_kwt<>0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/ZAL, ");
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);

                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("O...");
                    // Movement lines take rej_id from the register by num_ewid, time_rej and data.
                    // Lines without a match get 0 and are deleted next.
                    sql = "UPDATE MGZ_OBROTY mo LEFT JOIN MGZ_REJESTR mr ON (mo.num_ewid=mr.num_ewid AND mo.time_rej=mr.time_rej AND mo.data=mr.data) SET mo.rej_id=IF(mr.rej_id>0,mr.rej_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                    sql = "DELETE FROM MGZ_OBROTY WHERE rej_id=0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ", ");
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);

                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("D...");
                    // Deliveries are matched by num_ewid, magazyn and data. Unmatched ones are
                    // deleted only when their stan is 0, so unmatched lots that still hold stock
                    // remain.
                    sql = "UPDATE MGZ_DOSTAWY md LEFT JOIN MGZ_REJESTR mr ON (md.num_ewid=mr.num_ewid AND md.magazyn=mr.magazyn AND md.data=mr.data) SET md.rej_id=IF(mr.rej_id>0,mr.rej_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                    sql = "DELETE FROM MGZ_DOSTAWY WHERE rej_id=0 AND stan=0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ", ");
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);

                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("W...");
                    // Payments are matched by num_ewid and magazyn, with time_dok compared to the
                    // register's time_rej.
                    sql = "UPDATE MGZ_WPLATY mw LEFT JOIN MGZ_REJESTR mr ON (mw.num_ewid=mr.num_ewid AND mw.magazyn=mr.magazyn AND mw.time_dok=mr.time_rej) SET mw.rej_id=IF(mr.rej_id>0,mr.rej_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    // fak_id comes from the invoice with the same rej_id. A payment with either
                    // rej_id or fak_id non-zero survives the DELETE below.
                    sql = "UPDATE MGZ_WPLATY mw LEFT JOIN MGZ_FAKTURY mf ON (mw.rej_id=mf.rej_id) SET mw.fak_id=IF(mf.fak_id>0,mf.fak_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc); 
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);
                sqlc.Open();
                if (sqlc.State == ConnectionState.Open)
                {
                    sql = "DELETE FROM MGZ_WPLATY WHERE rej_id=0 AND fak_id=0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ' ');
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);

                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("ZL...");
                    // Only advances with system_src 'MGZ' are linked: first to the register, then
                    // to invoices through rej_id. Nothing is deleted from CV_ZALICZKI.
                    sql = "UPDATE CV_ZALICZKI cz LEFT JOIN MGZ_REJESTR mr ON (cz.magazyn=mr.magazyn AND cz.num_ewid=mr.num_ewid AND cz.time_dok=mr.time_rej) SET cz.rej_id=IF(mr.rej_id>0,mr.rej_id,0) WHERE cz.system_src='MGZ'";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }

                    sql = "UPDATE CV_ZALICZKI cz LEFT JOIN MGZ_FAKTURY mf ON (cz.rej_id=mf.rej_id) SET cz.fak_id=IF(mf.fak_id>0,mf.fak_id,0) WHERE cz.system_src='MGZ'";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ", "); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }
                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);

                sqlc = new MySqlConnection(con_s);
                try { sqlc.Open(); }
                catch { }
                if (sqlc.State == ConnectionState.Open)
                {
                    Console.Write("ZM...");
                    // Order lines are matched to headers by num_ewid, data, godzina and magazyn.
                    // Lines left at zama_id 0 are deleted next.
                    sql = "UPDATE MGZ_ZAM_PART mz LEFT JOIN MGZ_ZAM_ARCH ma ON (mz.num_ewid=ma.num_ewid AND mz.data=ma.data AND mz.godzina=ma.godzina AND mz.magazyn=ma.magazyn) SET mz.zama_id=IF(ma.zama_id>0,ma.zama_id,0)";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    try { kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + "/"); }
                    catch
                    {
                        Console.Write("ERR");
                        trace.zap_linia(sql);
                    }

                }
                sqlc.Close();
                sqlc.Dispose();
                wait(1);
                sqlc.Open();
                if (sqlc.State == ConnectionState.Open)
                {
                    sql = "DELETE FROM MGZ_ZAM_PART WHERE zama_id=0";
                    sqlcm = new MySqlCommand(sql, sqlc);
                    sqlcm.CommandTimeout = 0;
                    kor = sqlcm.ExecuteNonQuery(); Console.Write(kor.ToString() + ' ');
                }
                sqlc.Close();
                sqlc.Dispose();
                // The finishing time is printed after the counts of all passes.
                Console.Write(" " + DateTime.Now);
                Console.WriteLine("");
                if (sqlc.State != ConnectionState.Closed) { sqlc.Close(); }
                sqlc.Dispose();
            }

            // The closing summary prints the sum of stan_wz for each warehouse recorded in a_mgs.
            // A null sum makes Convert.ToDecimal throw, which is caught, and the sum is shown as
            // 0.
            try { sqlc.Open(); }
            catch { }
            if (sqlc.State == ConnectionState.Open)
            {
                Console.WriteLine("Podsumowanie magazynów: ");
                // Only the first a_nm entries are read, so warehouses that were never found do not
                // appear.
                for (int s_i=0;s_i<a_nm;s_i++) 
                {
                    int s_mag = a_mgs[s_i];
                    sql = "SELECT SUM(stan_wz) FROM MGZ_MAGAZYN WHERE magazyn=" + s_mag.ToString();
                    sqlcm = new MySqlCommand(sql, sqlc);
                    decimal s_str;
                    s_str = 0;
                    try { s_str = Convert.ToDecimal(sqlcm.ExecuteScalar()); }
                    catch
                    { }
                    Console.WriteLine("Magazyn nr: " + s_mag.ToString() + " - wartość: " + s_str.ToString());
                }
                Console.WriteLine();
            }
            sqlc.Close();
            sqlc.Dispose();

            // Once control gets here the method returns true, whatever failed on the way.
            return true;
        }

        /// <summary>
        /// Returns the text escaped by MySqlHelper.EscapeString, which puts a backslash before
        /// quotes, backslashes and similar characters. Callers place the result between single
        /// quotes. Several fields have apostrophes replaced with backticks before sql_txt is
        /// called, so escaping then acts only on what remains.
        /// </summary>
        private static string sql_txt(string v)
        {
            return MySqlHelper.EscapeString(v);
        }
    }
}
