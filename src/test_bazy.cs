/*
 * Provides two lists of database table names: a fixed list of the names the program defines,
 * grouped by module, and the list a MySQL server reports for the database named in a connection
 * string. The two methods share no state and can be called in any order. The second method opens
 * and closes its own connection on each call.
 */
using MySql.Data.MySqlClient;

namespace elronex
{
    class test_bazy
    {
        // TABELE BAZY
        public static string[] tablice()
        {
            string[] tb;
            // A new array is built on every call, so a caller that changes an element does not
            // affect later calls. The names are grouped by module prefix: CV, FTR, MGZ, SRV, SPS,
            // PRD and KAS.
            tb = new string[]{
            // BD PARAMETOW CENTRUM
            "CV_VER",
            "CV_PARAMS",
            "CV_LOGO",
            "CV_PRA",
            "CV_PRA_LOG",
            "CV_PRA_DAYS",
            "CV_ODB",
            "CV_DST",
            "CV_KTK",
            "CV_STREFY",
            "CV_IMG",
            "CV_TBK",
            "CV_LANG",
            "CV_ZALICZKI",
            "CV_KONTRAKT",
            "CV_CRM",
            "CV_CRMK",
            "CV_CHATS",
		    // BD SYSTEMU FIRMA
            "FTR_FAKTURY",
            "FTR_FAK_TMP",
            "FTR_VAT",
            "FTR_OBROTY",
            "FTR_OBR_TMP",
            "FTR_KOSZTY",
            "FTR_OBR_K",
            "FTR_USLUGI",
            "FTR_KATALOGI",
            "FTR_TYPY",
            "FTR_WPLATY",
            "FTR_UMOWY",
            "FTR_UM_PART",
            // BD SYSTEMU MAGAZYN
            "MGZ_MAGS",
            "MGZ_KATS",
            "MGZ_KATDOK",
            "MGZ_CLA",
            "MGZ_KATALOG",
            "MGZ_KLUCZE",
            "MGZ_MAGAZYN",
            "MGZ_REJESTR",
            "MGZ_FAKTURY",
            "MGZ_FAK_TMP",
            "MGZ_VAT",
            "MGZ_OBROTY",
            "MGZ_OBR_TMP",
            "MGZ_DOSTAWY",
            "MGZ_WPLATY",
            "MGZ_RAB_GR",
            "MGZ_DEPOZYTY",
            "MGZ_ZAM_ARCH",
            "MGZ_ZAM_PART",
            "MGZ_ZAMIEN",
            "MGZ_REMANENT",
            "MGZ_CEN1",
            "MGZ_CEN2",
            "MGZ_CEN3",
            "MGZ_PARAGONY",
            "MGZ_ZLECENIA",
            "MGZ_OZNACZ",
            // BD SYSTEMU SERWIS
            "SRV_SERWISY",
            "SRV_DEKS",
            "SRV_KATALOG",
            "SRV_JEDNOST",
            "SRV_STAWKI",
            "SRV_POJAZDY",
            "SRV_ZLECENIA",
            "SRV_ZLEC_DET",
            "SRV_FAKTURY",
            "SRV_VAT",
            "SRV_OBROTY",
            "SRV_WPLATY",
            "SRV_GRAFIK",
            "SRV_GRAF_DEF",
            "SRV_RTC",
            "SRV_RTC_KOM",
            "SRV_UBE",
            "SRV_PAKIETY",
            "SRV_SPADY",
            "SRV_ZWROTY",
            // BD SYSTEMU SPRZEDAZ POJAZDOW
            "SPS_KATALOG",
            "SPS_POJAZDY",
            "SPS_REZERW",
            "SPS_KLASY",
            "SPS_ODB",
            "SPS_FAKTURY",
            "SPS_VAT",
            "SPS_OBROTY",
            "SPS_WPLATY",
            "SPS_MAGS",
            "SPS_NUMS",
            "SPS_KATSZ",
            "SPS_TYPY",
            "SPS_TRIM",
            "SPS_KOLOR",
            "SPS_KATEG",
            "SPS_KOSZTY",
            "SPS_KALK",
            "SPS_EWID_POJ",
            "SPS_UMOWY",
            "SPS_UMDEF",
            "SPS_ZAMSRV",
            "SPS_ZAMDEF",
            // BD SYSTEMU PRODUKCJA
            "PRD_WYDZIALY",
            "PRD_ZLECENIA",
            "PRD_ZLEC_DET",
            "PRD_KATALOG",
            "PRD_STANOWISKA",
            "PRD_ZESTAWY",
            "PRD_ZWROTY",
            // BD SYSTEMU KASA
            "KAS_KS",
            "KAS_BO",
            "KAS_OP",
            "KAS_BN",
            "KAS_WB",
            "KAS_FAKTURY"
            };

            return tb;
        }

        /// <summary>
        /// Returns the name of every table in the database that the connection string selects, with
        /// one entry per row of SHOW TABLES in the order the server sends them. An empty database
        /// gives an empty list.
        /// </summary>
        public static System.Collections.ArrayList tb_baz(string con_s)
        {
            System.Collections.ArrayList tab_ = new System.Collections.ArrayList();
            // Each call uses its own connection, which is closed on both the success path and the
            // failure path below.
            MySqlConnection con = new MySqlConnection(con_s);

            string ss = "SHOW TABLES";

            // A failure to connect or read closes the connection and is passed on to the caller.
            try
            {
                con.Open();
                MySqlDataReader rdr = new MySqlCommand(ss, con).ExecuteReader();
                while (rdr.Read())
                {
                    // Column 0 holds the table name. It is stored as the reader's object value
                    // without conversion, so a caller that compares entries with the strings from
                    // tablice must treat them as objects.
                    tab_.Add(rdr[0]);
                }
                con.Close();
            }
            catch
            {
                con.Close();
                // A bare throw passes on the original exception with its stack trace intact.
                throw;
            }
            return tab_;
        }
    }
}
