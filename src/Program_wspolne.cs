/*
 * Holds shared static state and helper routines for Program: settings for three MySQL servers,
 * mode flags, lookup tables and small converters. The converters turn date and time text, old
 * employee numbers and contractor numbers into the values the system uses. cv_prac and cv_ktr_SPS
 * search tab_pra and tbo_SPS, so those tables must be filled before either is called; with no
 * match both return 0. kill_all and drop_all work directly on the server named by a connection
 * string, and kill_all sends each kill through KillMySqlProcess. one_koszt is a plain record for
 * one cost entry.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;


namespace elronex
{
    partial class Program
    {
        static public string Version = "4.64"; 
        static public DateTime pocz_historii = DateTime.MinValue;

        /// <summary>
        /// Three separate groups of server, database, user, password and port settings: the plain
        /// names, the _bis names and the 0-suffixed names.
        /// </summary>
        static string msq_name = "nazwa_serwera";
        static string msq_baza = "nazwa_bazy";
        static string msq_user = "user";
        static string msq_pass = "pass";
        static string msq_port = "3306";

        static string msq_name_bis = "nazwa_serwera";
        static string msq_baza_bis = "nazwa_bazy";
        static string msq_user_bis = "user";
        static string msq_pass_bis = "pass";
        static string msq_port_bis = "3306";

        static string msq_name0 = "serwer_centr.";
        static string msq_baza0 = "nazwa_bazy";
        static string msq_user0 = "user";
        static string msq_pass0 = "pass";
        static string msq_port0 = "3306";

        static string ftp_server = "serwer_ftp";
        static string ftp_user = "";
        static string ftp_pass = "";
        static string ftp_folder = "";

        static public bool to_close = false;
        static public bool id_only = false;
        static public bool EvbMode = false;
        static public string tryb_spec = "";
        static public bool tryb_drop = false;
        static public DataTable tab_pra = new DataTable();
        static public DataTable tbo_SPS = new DataTable();
        static DataTable tab_opc = new DataTable();
        static DataTable tab_par = new DataTable();
        static string ConnectionString = "";
        static string BackupConnectionString = "";
        /// <summary>
        /// Matches the date that ask_tm substitutes for any year before 1900.
        /// </summary>
        static public DateTime time_baz = new DateTime(1899, 12, 31);
        static public DateTime min_dat = new DateTime(1991, 1, 1);
        static public int glob_vat = 23;
        static public bool CommissionMode = false;
        static public int nr_magazynu = 0;
        static public bool FtrOnly = false;

        static string SystemVersion = "x.xx";
  
        
        /// <summary>
        /// Takes the day from rdt and reads hours from characters 0-1 and minutes from characters
        /// 3-4 of rgd's text, so "14:30" gives 14:30:00 on that day. An unreadable date falls back
        /// to DateTime.MinValue, and unreadable or too-short time text gives 0 for that part. If
        /// the combined value is invalid, for example hour 25, the result is DateTime.MinValue.
        /// </summary>
        private static DateTime cv_tot(object rdt, object rgd)
        {
            // łączy datę z TIME podany w tekście
            DateTime tmp;
            tmp = DateTime.MinValue;
            try { tmp = Convert.ToDateTime(rdt); }
            catch { };

            string tmt;
            tmt = rgd.ToString();
            int h = 0;
            try { h = Convert.ToInt16(tmt.Substring(0, 2)); }
            catch { };
            int m = 0;
            try { m = Convert.ToInt16(tmt.Substring(3, 2)); }
            catch { };

            DateTime ret = DateTime.MinValue;
            try { ret = new DateTime(tmp.Year, tmp.Month, tmp.Day, h, m, 0); }
            catch { }
            return ret;
        }

        /// <summary>
        /// Maps an old employee number to the row's kod. Types "M" and "D" match either old_kod_dr
        /// or old_kod_mc, and any other type matches old_kod_pr. When several rows match, the first
        /// one returned by Select wins.
        /// </summary>
        private static int cv_prac(string tp, int kdo)
        {
            //PRZELICZAMY NUMERY PRACOWNIKOW UZYWANE W PRZENOSZONYCH TABELACH NA NUMERY *
            //NOWE* UZYWANE W SYSTEMIE

            int ret = 0;
            DataRow[] dra;
            if (tp == "M" || tp == "D")
                dra = tab_pra.Select("old_kod_dr=" + kdo.ToString() + " OR old_kod_mc=" + kdo.ToString(), "");
            else
                dra = tab_pra.Select("old_kod_pr=" + kdo.ToString(), "");

            if (dra.Length > 0)
            {
                ret = Convert.ToInt32(dra[0]["kod"]);
            }
            return ret;


        }

        /// <summary>
        /// Returns kart_cent of the first tbo_SPS row whose kod equals kd.
        /// </summary>
        private static int cv_ktr_SPS(int kd)
        {
            //PRZELICZAMY NUMERY KONTRAHENTOW (SALDKPRO) NA WYNIKAJACE ZE SZCZEGOLOW
            int ret = 0;
            DataRow[] dra;
            dra = tbo_SPS.Select("kod=" + kd.ToString(), "");
            if (dra.Length > 0)
            {
                ret = Convert.ToInt32(dra[0]["kart_cent"]);
            }
            return ret;

        }

        /// <summary>
        /// Spins on the clock rather than sleeping, so the thread stays busy for the whole wait. If
        /// sec is 0 or less, the loop exits at once and the two beeps sound back to back.
        /// </summary>
        private static void wait(int sec)
        {
            DateTime dto0, dto1;
            dto0 = DateTime.Now;
            dto1 = dto0;
            Console.Beep(2000, 200);
            for (; (dto1 - dto0).TotalSeconds < sec; dto1 = DateTime.Now) ;
            Console.Beep(5000, 100);
        }

        /// <summary>
        /// Keeps only the digits, then the last nine of them: "+48 123-456-789" gives "48123456789"
        /// and so "123456789". With fewer than nine digits it returns "".
        /// </summary>
        private static string dig9_only(string src)
        {
            string ret = "";
            for (int i = 0; i < src.Length; i++)
                if ("0123456789".Contains(src.Substring(i, 1))) ret += src.Substring(i, 1);
            if (ret.Length >= 9) return ret.Substring(ret.Length - 9, 9);
            return "";
        }

        /// <summary>
        /// Scales the elapsed time by ila/il using integer tick arithmetic. For example, 10 minutes
        /// spent on 50 of 200 items gives 40 minutes, shown as "00:40:00". An il of 0 throws
        /// DivideByZeroException.
        /// </summary>
        private static string licz_czas(DateTime str, DateTime stp, int il, int ila)
        {
            DateTime dta;
            TimeSpan tsp = stp - str;
            long trk = tsp.Ticks / il * ila;
            dta = new DateTime(trk);
            return dta.Hour.ToString("00") + ":" + dta.Minute.ToString("00") + ":" + dta.Second.ToString("00");
        }

        /// <summary>
        /// Parses "hh:mm:ss" by fixed positions and clamps each part into range, so "08:75:10"
        /// becomes 08:59:10. A missing or unreadable part counts as 0.
        /// </summary>
        private static DateTime ask_tm(DateTime dt, string gd)
        {
            int d_y = dt.Year;
            int d_m = dt.Month;
            int d_d = dt.Day;

            // Years before 1900 are replaced by the whole date 1899-12-31, matching time_baz.
            if (d_y < 1900) { d_y = 1899; d_m = 12; d_d = 31; }

            int t_h = 0;
            try
            {
                t_h = Convert.ToInt16(gd.Substring(0, 2));
            }
            catch { };
            t_h = Math.Min(Math.Max(t_h, 0), 23);
            int t_m = 0;
            try
            {
                t_m = Convert.ToInt16(gd.Substring(3, 2));
            }
            catch { };
            t_m = Math.Min(Math.Max(t_m, 0), 59);
            int t_s = 0;
            try
            {
                t_s = Convert.ToInt16(gd.Substring(6, 2));
            }
            catch { };
            t_s = Math.Min(Math.Max(t_s, 0), 59);
            DateTime ret;
            ret = default(DateTime);

            try
            {
                ret = new DateTime(d_y, d_m, d_d, t_h, t_m, t_s);
            }
            catch
            {
                // On an invalid date the inputs are printed and default(DateTime), which is
                // DateTime.MinValue, is returned.
                Console.WriteLine("rok {0}, miesiąc {1}, dzień {2}, czyli {3} i {4}", d_y, d_m, d_d, dt, gd);
            }

            return ret;
        }

        /// <summary>
        /// Returns false if any step throws, including opening the connection, and true otherwise.
        /// </summary>
        private static bool kill_all(string cs)
        {
            // KILLS ALL MYSQL PROCESSES OVER 200 SEC. OR SLEEPING
            string qr;
            qr = "SHOW FULL PROCESSLIST";
            try
            {
                MySqlConnection mqc;
                mqc = new MySqlConnection(cs);
                mqc.Open();
                MySqlCommand cmd;
                cmd = new MySqlCommand(qr, mqc);
                MySqlDataReader dr;
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // In SHOW FULL PROCESSLIST output, column 0 is Id, column 4 is Command and
                        // column 5 is Time in seconds.
                        if (dr.GetInt32(5) > 200 || dr.GetString(4) == "Sleep")
                            KillMySqlProcess("KILL " + dr.GetInt32(0).ToString(), cs);
                    }
                }
                if (dr.IsClosed == false) dr.Close();
                mqc.Close();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opens a fresh connection for each statement and returns 0 on success or -1 on any
        /// failure.
        /// </summary>
        private static int KillMySqlProcess(string qs, string cs)
        {
            MySqlConnection mqc;
            mqc = new MySqlConnection(cs);
            try
            {
                mqc.Open();
                MySqlCommand cmd;
                cmd = new MySqlCommand(qs, mqc);
                cmd.ExecuteNonQuery();
                mqc.Close();
            }
            catch { mqc.Close(); return -1; }
            return 0;
        }

        /// <summary>
        /// Drops every name from test_bazy.tablice() except those in ski. The comparison is exact
        /// and case-sensitive.
        /// </summary>
        private static bool drop_all(string cs)
        {
            //MYSQL: DROP ALL

            string[] tbl;
            tbl = test_bazy.tablice();
            string[] ski;
            ski = new string[] { "CV_VER", "CV_PAR", "CV_PARAMS", "CV_PRA", "CV_PRA_LOG", "CV_PRA_DAYS",
                                 "CV_TBK", "CV_LANG", "SRV_GRAF_DEF", "SRV_STAWKI", "MGZ_KATS", "MGZ_CEN1", "MGZ_CEN2", "MGZ_CEN3"};

            MySqlCommand com;
            MySqlConnection mcd;

            mcd = new MySqlConnection(cs);
            try { mcd.Open(); }
            catch { }
            // Returns false only when the connection cannot be opened. A failed DROP for a single
            // table is ignored and the loop moves on.
            if (mcd.State == ConnectionState.Open)
            {
                for (int i = 0; i < tbl.Length; i++)
                {
                    string tt;
                    tt = tbl[i];
                    bool drp;
                    drp = true;
                    for (int j = 0; j < ski.Length; j++)
                    {
                        string tj = ski[j];
                        if (tt == tj) { drp = false; break; }
                    }
                    if (drp)
                    {
                        com = new MySqlCommand("DROP TABLE " + tt, mcd);
                        try { com.ExecuteNonQuery(); }
                        catch { }
                    }
                }
                mcd.Close();
            }
            else
                return false;

            return true;
        }
    }

    /// <summary>
    /// Plain data holder for one cost entry: DateTime fields default to DateTime.MinValue and
    /// rodzaj to "".
    /// </summary>
    class one_koszt
    {
        public int num_ewid;
        public decimal koszt_usl;
        public DateTime data = DateTime.MinValue;
        public DateTime time_rej = DateTime.MinValue;
        public int kontrahent;
        public string rodzaj = "";
    }
}
