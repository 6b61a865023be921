/*
 * Console entry point for CV-transfer. It fixes the thread culture for log output, then uses the
 * argument count to decide what to do. With no arguments and no cv_opc.xml, it only lists the
 * required parameters. With any other count than nine, it either shows settings built from
 * cv_opc.xml and the remote CV_PARAMS and CV_VER tables, or echoes the arguments, and then stops.
 * With exactly nine arguments, it builds a MySQL connection string and parses the history window,
 * close flag and mode text into static fields shared with the rest of the partial Program class.
 * It then checks the database tables, loads CV_PRA and runs drop_all or the trans_ method picked
 * by the program code.
 */
namespace elronex
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    internal partial class Program
    {
        private static void Main(string[] args)
        {
            // The culture is cloned because CurrentCulture may be read-only. The changed patterns
            // make every ToShortDateString and ToString in the log use year-month-day order and a
            // 24-hour time, whatever the machine's culture.
            CultureInfo culture = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            // Only the pattern properties of the clone are changed, so separators and other
            // culture settings stay as the machine has them.
            culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            culture.DateTimeFormat.LongDatePattern = "yyyy-MM-dd HH:mm:ss";
            culture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            Thread.CurrentThread.CurrentCulture = culture;
            Console.Clear();
            // Version comes from the class, and the suffix shows the process bitness, for example
            // "x64" when Environment.Is64BitProcess is true.
            Console.WriteLine("CV-transfer v." + Version + " x" + (Environment.Is64BitProcess ? "64" : "32") + "\n");

            // Both tables live in one DataSet. tab_opc holds the saved settings row read from XML.
            // tab_par holds the decoded row plus the values fetched from the server.
            DataSet set = new DataSet("CV_SYSTEM");
            tab_opc = set.Tables.Add("c_opc");
            tab_par = set.Tables.Add("c_par");


            // These columns define what ReadXml can load from cv_opc.xml. The main and _bis groups
            // are two complete sets of server settings.
            tab_opc.Columns.Add("line_adr1", typeof(string));
            tab_opc.Columns.Add("line_adr2", typeof(string));
            tab_opc.Columns.Add("line_adr3", typeof(string));
            tab_opc.Columns.Add("line_adr4", typeof(string));
            tab_opc.Columns.Add("line_nip", typeof(string));

            tab_opc.Columns.Add("sq_name", typeof(string));
            tab_opc.Columns.Add("sq_port", typeof(string));
            tab_opc.Columns.Add("sq_baza", typeof(string));
            tab_opc.Columns.Add("sq_user", typeof(string));
            tab_opc.Columns.Add("sq_pass", typeof(string));
            
            tab_opc.Columns.Add("sq_name_bis", typeof(string));
            tab_opc.Columns.Add("sq_port_bis", typeof(string));
            tab_opc.Columns.Add("sq_baza_bis", typeof(string));
            tab_opc.Columns.Add("sq_user_bis", typeof(string));
            tab_opc.Columns.Add("sq_pass_bis", typeof(string));


            // tab_par repeats the tab_opc columns and adds the sq_*0, ftp_*, wersja and logo
            // columns, which are filled from the database rather than from the XML file.
            tab_par.Columns.Add("line_adr1", typeof(string));
            tab_par.Columns.Add("line_adr2", typeof(string));
            tab_par.Columns.Add("line_adr3", typeof(string));
            tab_par.Columns.Add("line_adr4", typeof(string));
            tab_par.Columns.Add("line_nip", typeof(string));

            tab_par.Columns.Add("sq_name", typeof(string));
            tab_par.Columns.Add("sq_port", typeof(string));
            tab_par.Columns.Add("sq_baza", typeof(string));
            tab_par.Columns.Add("sq_user", typeof(string));
            tab_par.Columns.Add("sq_pass", typeof(string));

            tab_par.Columns.Add("sq_name_bis", typeof(string));
            tab_par.Columns.Add("sq_port_bis", typeof(string));
            tab_par.Columns.Add("sq_baza_bis", typeof(string));
            tab_par.Columns.Add("sq_user_bis", typeof(string));
            tab_par.Columns.Add("sq_pass_bis", typeof(string));

            tab_par.Columns.Add("sq_name0", typeof(string));
            tab_par.Columns.Add("sq_port0", typeof(string));
            tab_par.Columns.Add("sq_baza0", typeof(string));
            tab_par.Columns.Add("sq_user0", typeof(string));
            tab_par.Columns.Add("sq_pass0", typeof(string));

            tab_par.Columns.Add("ftp_server", typeof(string));
            tab_par.Columns.Add("ftp_user", typeof(string));
            tab_par.Columns.Add("ftp_pass", typeof(string));
            tab_par.Columns.Add("ftp_folder", typeof(string));

            tab_par.Columns.Add("wersja", typeof(string));
            tab_par.Columns.Add("logo", typeof(string));

            #region === sprawdzenie parametrów uruchomienia ===

            // cv_opc.xml is looked up next to the executable, not in the working directory, so
            // starting the program from another folder still finds it.
            string head = AppDomain.CurrentDomain.BaseDirectory;
            string xml_prs = Path.Combine(head, "cv_opc.xml");
            int lpr = args.Length;

            // Only this combination ends with the parameter list. With no arguments but an
            // existing cv_opc.xml, control goes on to the settings branch below.
            if (lpr == 0 && !File.Exists(xml_prs))
            {
                string sc = "";
                Console.WriteLine("Nie zdefiniowano parametrów transferu, wymagane parametry:\n");
                Console.WriteLine("Serwer");
                Console.WriteLine("Baza");
                Console.WriteLine("Użytkownik");
                Console.WriteLine("Hasło");
                Console.WriteLine("Program");
                Console.WriteLine("Folder danych programu");
                Console.WriteLine("Początek historii");
                Console.WriteLine("Czy zamknąć po zakończeniu");
                Console.WriteLine();
                Console.WriteLine("Wciśnij ENTER żeby zamknąć program 'CV-Transfer'");

                // Every path out of this prompt returns. A typed 0 returns at once. Any other
                // number is echoed first. Text that int.Parse rejects lands in the catch.
                sc = Console.ReadLine();
                try
                {
                    if (int.Parse(sc) == 0)
                    {
                        Console.WriteLine("Wybrano '0', zamykam program...");
                        return;
                    }

                    Console.WriteLine("sc=" + sc);
                    Console.WriteLine("Wciśnij enter żeby zamknąć program...");
                }
                catch
                {
                    Console.WriteLine("Zamykam program...");
                }
                return;
            }

            // Any count other than nine, including zero when the XML file exists, is handled here
            // and never reaches the transfer.
            if (lpr != 9)
            {
                bool fopc = false;

                if (File.Exists(xml_prs))
                {
                    try
                    {
                        // A read failure is swallowed, so a broken or foreign XML file behaves
                        // like an empty one and gets the default row below.
                        tab_opc.ReadXml(xml_prs);
                    }
                    catch { }

                    if (tab_opc.Rows.Count == 0)
                    {
                        // The default row only exists in memory and is never written back. Its
                        // values still go through the same decoding as real ones.
                        DataRow row = tab_opc.NewRow();
                        row["line_adr1"] = "xxx";
                        row["line_adr2"] = "yyy";
                        row["line_adr3"] = "zzz";
                        row["line_nip"] = "000-00-00-000";

                        row["sq_name"] = "nazwa_serwera";
                        row["sq_port"] = "";
                        row["sq_baza"] = "nazwa_bazy";
                        row["sq_user"] = "user_login";
                        row["sq_pass"] = "user_pass";

                        row["sq_name_bis"] = "nazwa_serwera_bis";
                        row["sq_port_bis"] = "";
                        row["sq_baza_bis"] = "nazwa_bazy_bis";
                        row["sq_user_bis"] = "user_login_bis";
                        row["sq_pass_bis"] = "user_pass_bis";

                        tab_opc.Rows.Add(row);
                        fopc = true;
                    }
                    else
                        fopc = true;


                    // fopc is set true in both branches above, so this block always runs once the
                    // XML file exists.
                    if (fopc)
                    {
                        DataRow rx = tab_opc.Rows[0];

                        // The server, database, user and password fields pass through
                        // cv_proc.Decrypt with one shared key. The port is used exactly as stored.
                        msq_name = cv_proc.Decrypt(rx["sq_name"].ToString(), true, "1234");
                        msq_port = rx["sq_port"].ToString();
                        msq_baza = cv_proc.Decrypt(rx["sq_baza"].ToString(), true, "1234");
                        msq_user = cv_proc.Decrypt(rx["sq_user"].ToString(), true, "1234");
                        msq_pass = cv_proc.Decrypt(rx["sq_pass"].ToString(), true, "1234");

                        msq_name_bis = cv_proc.Decrypt(rx["sq_name_bis"].ToString(), true, "1234");
                        msq_port_bis = rx["sq_port_bis"].ToString();
                        msq_baza_bis = cv_proc.Decrypt(rx["sq_baza_bis"].ToString(), true, "1234");
                        msq_user_bis = cv_proc.Decrypt(rx["sq_user_bis"].ToString(), true, "1234");
                        msq_pass_bis = cv_proc.Decrypt(rx["sq_pass_bis"].ToString(), true, "1234");

                        // Empty backup values fall back to the main ones. The database name gets a
                        // suffix instead, so a main database "firma" gives "firma_bis".
                        if (msq_name_bis.Length == 0)
                            msq_name_bis = msq_name;
                        if (msq_baza_bis.Length == 0)
                            msq_baza_bis = msq_baza + "_bis";
                        if (msq_port_bis.Length == 0)
                            msq_port_bis = msq_port;
                        if (msq_user_bis.Length == 0)
                            msq_user_bis = msq_user;
                        if (msq_pass_bis.Length == 0)
                            msq_pass_bis = msq_pass;

                        // This row is the decoded copy of the settings. It is added to tab_par
                        // only after the server values have been merged into it.
                        DataRow r = tab_par.NewRow();

                        r["line_adr1"] = cv_proc.Decrypt(rx["line_adr1"].ToString(), true, "1234");
                        r["line_adr2"] = cv_proc.Decrypt(rx["line_adr2"].ToString(), true, "1234");
                        r["line_adr3"] = cv_proc.Decrypt(rx["line_adr3"].ToString(), true, "1234");
                        r["line_nip"] = cv_proc.Decrypt(rx["line_nip"].ToString(), true, "1234");

                        r["sq_name"] = cv_proc.Decrypt(rx["sq_name"].ToString(), true, "1234");
                        r["sq_baza"] = cv_proc.Decrypt(rx["sq_baza"].ToString(), true, "1234");
                        r["sq_user"] = cv_proc.Decrypt(rx["sq_user"].ToString(), true, "1234");
                        r["sq_pass"] = cv_proc.Decrypt(rx["sq_pass"].ToString(), true, "1234");

                        r["sq_name_bis"] = cv_proc.Decrypt(rx["sq_name_bis"].ToString(), true, "1234");
                        r["sq_baza_bis"] = cv_proc.Decrypt(rx["sq_baza_bis"].ToString(), true, "1234");
                        r["sq_user_bis"] = cv_proc.Decrypt(rx["sq_user_bis"].ToString(), true, "1234");
                        r["sq_pass_bis"] = cv_proc.Decrypt(rx["sq_pass_bis"].ToString(), true, "1234");

                        // The Port clause is included only when a port is stored. Otherwise
                        // MySqlConnection uses its default port.
                        ConnectionString = "Server = '" + msq_name + "'; Database = '" + msq_baza + "'; Uid = '" + msq_user + "'; Pwd = '" + msq_pass + "';";
                        if (msq_port.Length > 0)
                            ConnectionString = "Server = '" + msq_name + "'; Port = " + msq_port + "; Database = '" + msq_baza + "'; Uid = '" + msq_user + "'; Pwd = '" + msq_pass + "';";

                        BackupConnectionString = "Server = '" + msq_name_bis + "'; Database = '" + msq_baza_bis + "'; Uid = '" + msq_user_bis + "'; Pwd = '" + msq_pass_bis + "';";
                        if (msq_port_bis.Length > 0)
                            BackupConnectionString = "Server = '" + msq_name_bis + "'; Port = " + msq_port_bis + "; Database = '" + msq_baza_bis + "'; Uid = '" + msq_user_bis + "'; Pwd = '" + msq_pass_bis + "';";


                        // This connection is used only to read the remote parameters and version.
                        // A failed Open is swallowed, and the Open check below skips both queries.
                        MySqlConnection cn_p = new MySqlConnection(ConnectionString);

                        try
                        {
                            cn_p.Open();
                        }
                        catch { }

                        if (cn_p.State == ConnectionState.Open)
                        {
                            // Only rows with a non-empty key and kod 0 are read. Keys are
                            // upper-cased before the switch, so matching ignores case. Unknown
                            // keys are ignored, and a repeated key keeps the value of the last row
                            // read.
                            MySqlDataAdapter da_opc = new MySqlDataAdapter("SELECT * FROM CV_PARAMS WHERE klucz<>'' AND kod=0", cn_p);

                            DataTable ta_opc = new DataTable();
                            da_opc.Fill(ta_opc);
                            da_opc.Dispose();

                            for (int f = 0; f < ta_opc.Rows.Count; f++)
                            {
                                DataRow rp = ta_opc.Rows[f];
                                string klp = rp["klucz"].ToString().ToUpper();
                                string whp = rp["wartosc"].ToString();

                                switch (klp)
                                {
                                    case "SQ_NAME0": r["sq_name0"] = whp; break;
                                    case "SQ_BAZA0": r["sq_baza0"] = whp; break;
                                    case "SQ_USER0": r["sq_user0"] = whp; break;
                                    case "SQ_PASS0": r["sq_pass0"] = whp; break;
                                    case "FTP_SERVER": r["ftp_server"] = whp; break;
                                    case "FTP_USER": r["ftp_user"] = whp; break;
                                    case "FTP_PASS": r["ftp_pass"] = whp; break;
                                    case "FTP_FOLDER": r["ftp_folder"] = whp; break;
                                }
                            }

                            MySqlCommand cmd_wer = new MySqlCommand("SELECT wersja FROM CV_VER", cn_p);

                            try
                            {
                                // If the query fails or returns no row, the exception is swallowed
                                // and wersja stays unset, so SystemVersion prints as an empty
                                // string.
                                r["wersja"] = cmd_wer.ExecuteScalar().ToString();
                            }
                            catch { }
                        }

                        cn_p.Close();
                        tab_par.Rows.Add(r);


                        // ------------------
                        msq_name0 = cv_proc.Decrypt(r["sq_name0"].ToString(), true, "1234");
                        // The *0 values come from CV_PARAMS through row r. The sq_*0 fields are
                        // decoded here the same way as the XML values, while the FTP fields are
                        // used as stored.
                        msq_port0 = r["sq_port0"].ToString();
                        msq_baza0 = cv_proc.Decrypt(r["sq_baza0"].ToString(), true, "1234");
                        msq_user0 = cv_proc.Decrypt(r["sq_user0"].ToString(), true, "1234");
                        msq_pass0 = cv_proc.Decrypt(r["sq_pass0"].ToString(), true, "1234");

                        ftp_server = r["ftp_server"].ToString();
                        ftp_user = r["ftp_user"].ToString();
                        ftp_pass = r["ftp_pass"].ToString();
                        ftp_folder = r["ftp_folder"].ToString();

                        SystemVersion = r["wersja"].ToString();

                        Console.WriteLine("CV_SYSTEM: " + SystemVersion);
                        Console.WriteLine();

                        Console.WriteLine("Folder_bazowy: " + head);
                        Console.WriteLine("Serwer: " + msq_name);
                        Console.WriteLine("Baza: " + msq_baza);
                        Console.WriteLine("User: " + msq_user);
                        Console.WriteLine();

                        // The menu answer is only parsed and echoed. Every path through it reaches
                        // a return, so this branch never deletes or transfers anything.
                        Console.WriteLine("1 - kasowanie, pozostaw pracowników i tabelę kursów");
                        Console.WriteLine("2 - kasowanie j.w + pozostaw katalog towarów, usług i pojazdy");
                        Console.WriteLine("0 - nic nie kasuj, zamknij program");

                        string sck = "";
                        sck = Console.ReadLine();

                        try
                        {
                            if (int.Parse(sck) == 0)
                            {
                                Console.WriteLine("Wybrano '0', zamykam program...");
                                return;
                            }

                            Console.WriteLine("scx=" + sck);
                            Console.WriteLine("Wciśnij enter żeby zamknąć program...");
                        }
                        catch
                        {
                            Console.WriteLine("Zamykam program...");
                        }
                    }
                }
                else
                {
                    // This branch runs when cv_opc.xml is missing and the argument count is
                    // neither zero nor nine. It only shows what was passed.
                    Console.WriteLine("Ilość parametrów: " + lpr.ToString() + "/9");

                    for (int f = 0; f < lpr; f++)
                    {
                        // Index 3 is masked because in the nine-argument layout it holds the
                        // database password.
                        Console.WriteLine("Parametr nr: " + f.ToString() + "  -  " + (f == 3 ? "*******" : args[f]));
                    }
                    Console.WriteLine();

                    Console.WriteLine("Wciśnij ENTER żeby zamknąć program...");
                    Console.ReadKey();
                    return;
                }
                return;
            }

            #endregion


            #region === odczyt parametrów transferu ===

            // The nine arguments, in order, are host, database, user, password, program code,
            // program data folder, history days, close flag (T or not) and mode text.
            string host = args[0];
            string baza = args[1];
            string user = args[2];
            string pass = args[3];
            string tr = args[4].Trim();
            string pth = args[5].Trim();

            Console.WriteLine("Serwer: " + host);
            Console.WriteLine("Baza danych: " + baza);
            Console.WriteLine("Użytkownik: " + user);
            Console.WriteLine("Hasło: **********");
            Console.WriteLine("Program: " + tr);
            Console.WriteLine("Folder programu: " + pth);

            // =======================
            string sql_host = host;
            string port = "";
            // The host may carry a port after a colon. "srv:3307" gives Server 'srv' with Port
            // 3307. Anything after a second colon is dropped by taking only spl[1].
            string conn_str = "Server = '" + host + "'; Database = '" + baza + "'; Uid = '" + user + "'; Pwd = '" + pass + "';";

            if (sql_host.Contains(":"))
            {
                string[] spl = sql_host.Split(':');

                sql_host = spl[0];
                port = spl[1];
                conn_str = "Server = '" + sql_host + "'; Port = " + port + "; Database = '" + baza + "'; Uid = '" + user + "'; Pwd = '" + pass + "';";
            }
            // =======================

            int lic_m = Convert.ToInt32(args[6]);
            // args[6] counts days back from now. 30 puts the history start 30 days before the
            // current date and time, and Convert.ToInt32 throws on non-numeric text.
            pocz_historii = DateTime.Now.AddDays(-lic_m);
            Console.WriteLine("Transfer historii od dnia: " + pocz_historii.ToShortDateString());

            Console.WriteLine("Zamknij po zakończeniu: " + (args[7] == "T" ? "TAK" : "NIE"));
            // Only an exact "T" counts as true. When set, the ENTER waits below are skipped so the
            // program can finish unattended.
            to_close = args[7] == "T";

            #region tryb specjalny any 10 znaków
            //************************************

            string trs = args[8].PadRight(10).Substring(2).Trim();
            // The mode text is args[8] without its first two characters. "23MAG2" pads to "23MAG2
            // ", then Substring(2) and Trim give "MAG2".
            Console.WriteLine("Tryb specjalny: " + trs);

            try
            {
                // The first two characters are read as a number. If args[8] is shorter or they are
                // not digits, the exception is swallowed and glob_vat keeps its previous value.
                glob_vat = Convert.ToInt32(args[8].Substring(0, 2));
            }
            catch { }

            // Each flag is a plain substring test, so one mode text can turn on several flags, for
            // example "KOMIS ID" sets both CommissionMode and id_only.
            id_only = trs.Contains("ID");
            tryb_spec = trs;
            tryb_drop = trs.Contains("SKASUJ");
            CommissionMode = trs.Contains("KOMIS");
            EvbMode = trs.Contains("EVB");
            FtrOnly = trs.Contains("O_FTR");

            // MAG must be at the start of the mode text, followed by one digit. That gives a
            // warehouse number from 0 to 9. "MAG0" leaves nr_magazynu at 0, which the check
            // below treats as no warehouse limit.
            if (trs.PadRight(10).Substring(0, 3) == "MAG" && "0123456789".Contains(trs.PadRight(10).Substring(3, 1)))
                nr_magazynu = Convert.ToInt32(trs.PadRight(10).Substring(3, 1));

            // With a mode of "23MAG2", nr_magazynu is 2 and this line is printed.
            if (nr_magazynu > 0)
                Console.WriteLine("Ceny pobieraj tylko z magazynu nr: " + nr_magazynu.ToString());
            //************************************
            #endregion

            #endregion


            trace.zap_linia("START --- " + (tryb_drop ? "usuwanie tabel" : tr) + " --- START v." + Version);
            // The log records the raw host argument, including any ":port", and the database name.
            trace.zap_linia("("+args[0] + ") " + args[1]);
            
            // This connection serves the status check, the table check and the CV_PRA read. The
            // transfer methods get conn_str and open their own connections.
            MySqlConnection cn = new MySqlConnection(conn_str);

            try
            {
                cn.Open();
            }
            catch { }

            #region stan połączenia
            Console.WriteLine();
            Console.WriteLine("Status połączenia: " + cn.State.ToString());

            // When the connection fails, STOP is logged right after START, and no OK or ERROR line
            // is written.
            if (cn.State != ConnectionState.Open)
            {
                Console.WriteLine();
                Console.WriteLine("Wciśnij ENTER żeby zamknąć program...");
                if (!to_close)
                    Console.ReadKey();

                trace.zap_linia("STOP ---- " + (tryb_drop ? "usuwanie tabel" : tr) + " ---- STOP\n\n.");
                return;
            }
            #endregion


            string infb = "";

            // ====================================================
            // weryfikacja bazy
            // ====================================================

            if (!tryb_drop)
            {
                // If tb_baz throws, bzz stays empty, every required table then counts as missing,
                // and the transfer below is skipped.
                ArrayList bzz = new ArrayList();
                Console.Write("\nWeryfikacja bazy (1)... ");

                try
                {
                    bzz = test_bazy.tb_baz(conn_str);
                }
                catch
                {
                    Console.Write("Nie udało się... ");
                }

                string[] tbl = test_bazy.tablice();
                string br;

                // Names are compared in upper case. infb keeps the last missing name found, and
                // only that one is shown.
                for (int i = 0; i < tbl.Length; i++)
                {
                    br = tbl[i].ToUpper();
                    bool jest = false;

                    for (int b = 0; b < bzz.Count; b++)
                    {
                        if (bzz[b].ToString().ToUpper() == br)
                            jest = true;
                    }

                    if (!jest)
                        infb = br;
                }

                // This Close runs only in normal mode. In SKASUJ mode the check is skipped and the
                // connection stays open until after the CV_PRA read.
                cn.Close(); /// zamknięcie połączenia
                
                // An empty infb means every table from test_bazy.tablice() exists. That same test
                // later decides whether the transfer runs at all.
                if (infb.Length == 0)
                {
                    Console.WriteLine("ok...\n");
                }
                else
                {
                    // When a table is missing, the transfer block below is skipped, and only this
                    // note and the STOP line reach the log.
                    trace.zap_linia("Baza: (" + args[1] + ") na serwrze: (" + sql_host + ") jest niekompletna, uruchom na chwilę CV_SYSTEM żeby ją odbudować");

                    Console.WriteLine(infb + " - baza niekompletna, wciśnij ENTER...\n");
                    if (!to_close)
                        Console.ReadKey();
                }
            }

            // ==================================
            
            MySqlDataAdapter trd = new MySqlDataAdapter("SELECT kod, old_kod_dr, old_kod_mc, old_kod_pr FROM CV_PRA", cn);
            // CV_PRA is read in both modes and before the missing-table check takes effect, so
            // tab_pra is filled even when no transfer follows.
            try
            {
                // If CV_PRA cannot be read, tab_pra is left empty and the transfer still
                // runs.
                trd.Fill(tab_pra);
            }
            catch { }
            // In SKASUJ mode the connection is still open from the start.
            cn.Close();



            // mt0 is taken before kill_all, so the start time in the final message covers that
            // step as well.
            DateTime mt0 = DateTime.Now;
            if (infb.Length == 0)
            {

                Console.WriteLine('\n' + mt0.ToString());

                // kill_all gets the same connection string as the selected operation and runs
                // before both the drop and the transfer.
                kill_all(conn_str);
                bool tr_ok = false;

                if (tryb_drop)
                {
                    Console.WriteLine("Czyszczenie bazy - usuwanie tabel\n" + mt0.ToString());
                    // SKASUJ mode calls drop_all and ignores the program code for the work done.
                    // The code still appears in the final message.
                    tr_ok = drop_all(conn_str);
                }
                else
                {
                    // An unknown program code leaves tr_ok false, so it is logged as ERROR and
                    // reported as a failed transfer.
                    switch (tr)
                    {
                        // Each trans_ method gets the program data folder from args[5] and the
                        // connection string, and returns whether it succeeded.
                        case "MGZ": tr_ok = trans_MGZ(pth, conn_str); break;
                        case "SRV": tr_ok = trans_SRV(pth, conn_str); break;
                        case "SPS": tr_ok = trans_SPS(pth, conn_str); break;
                        case "FTR": tr_ok = trans_FTR(pth, conn_str); break;
                        case "PRD": tr_ok = trans_PRD(pth, conn_str); break;
                        case "KASA": tr_ok = trans_KAS(pth, conn_str); break;
                        case "EST": tr_ok = trans_EST(pth, conn_str); break;
                        default: break;
                    }
                }
                string log_end = "";

                // true is reported as completed and logged as OK.
                if (tr_ok)
                    log_end = "\nStart: " + mt0.ToString() + ", Stop: " + DateTime.Now.ToString() + "  Transfer " + tr + " zakończony, wciśnij ENTER...";
                else
                    log_end = "\nStart: " + mt0.ToString() + ", Stop: " + DateTime.Now.ToString() + "  Transfer " + tr + " nieudany(!), wciśnij ENTER...";

                // The log gets only OK or ERROR. The console line adds the start and stop times.
                trace.zap_linia(tr_ok ? "OK" : "ERROR");
                Console.WriteLine(log_end);
                if (!to_close)
                    Console.ReadKey();
            }

            // This STOP line is written whether the transfer ran or was skipped for a missing
            // table.
            trace.zap_linia("STOP ---- " + (tryb_drop ? "usuwanie tabel" : tr) + " ---- STOP\n\n.");
        }
    }
}
