/*
 * Builds an SPS source folder of DBF tables plus two text files, runs the SPS transfer into fresh
 * databases, and checks each target table through CONCAT_WS and GROUP_CONCAT strings. The Pola
 * constants define the column layouts. Folder fills them with a small linked data set: client 10
 * with central code 5010, client 11 without one, vehicle position 1, and documents 100 to 102 that
 * point to these clients. Uruchom first inserts a CV_PRA row so that source worker 3 is expected
 * as 7 in most targets. The other tests reuse Folder and vary the mode, add a rejecting
 * constraint, or replace rejestr rows.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using static cvtransfer.Tests.Cv;

namespace cvtransfer.Tests
{
    public class SpsTests
    {

        /// <summary>
        /// Client columns. Folder fills only a few of them through Dbf.W and leaves the rest at
        /// their defaults.
        /// </summary>
        const string PolaOdbiorcy = "kod N(9,0); kart_cent N(9,0); ext_id C(20); archiw C(1); nazwa C(100); nazwisko C(40); imie C(40); kod_poczt C(10); miasto C(40); adres C(60); adres_dod C(60); nip C(20); nip_0 C(20); "
            + "telefon C(30); fax C(30); komorka C(30); email C(60); dowod C(20); klient C(1); flota C(1); branza C(20); leasing C(1); nazwisko2 C(40); imie2 C(40); kod_poczt2 C(10); miasto2 C(40); adres2 C(60); "
            + "telefon2 C(30); fax2 C(30); komorka2 C(30); email2 C(60); dw_num C(20); pj_kat C(10); pj_num C(20); status C(1); kraj C(3); bank_konto C(32); plec C(1); prezes C(40); zgoda C(1); zgoda_2 C(1); "
            + "regon C(30); podmiot C(1); not_flup C(1); vip N(1,0); zrodlo N(3,0); data_ur D; dw_dat D; pj_dat D; time_rej T; time_upd T; prac_rej N(4,0); prac_upd N(4,0); prac_spso N(4,0); prac_spsd N(4,0); prac_spsc N(4,0); prac_spsu N(4,0)";
        const string PolaPojazdy = "pozycja N(9,0); status C(1); marka C(30); model C(30); wersja C(30); baumuster C(20); rodzaj C(1); rodz_poj C(10); kolor C(20); tapicerka C(20); paliwo C(10); kluczyk C(10); radio C(10); typ_poj C(10); "
            + "klasa C(10); oznaczenie C(20); nadwozie C(20); c_marka C(10); c_model C(10); c_version C(10); c_serie C(10); magazyn C(10); karta_poj C(20); homolog C(20); uzywany C(1); opis C(254); stat_zam C(1); numer_zam C(20); odprawa C(1); "
            + "nr_podw C(20); nr_siln C(20); nr_rej_pl C(10); wyposaz_1 C(254); wyposaz_2 C(254); nr_komis N(10,0); silnik N(7,1); nacisk_1 N(7,1); nacisk_2 N(7,1); przyczep1 N(7,1); przyczep2 N(7,1); nacisk_osi N(7,1); moc_siln N(7,1); "
            + "akcyza N(12,2); cena_p N(12,2); cena_w N(12,2); cena_z N(12,2); cena_min N(12,2); wart_wyp N(12,2); czynsz_wyp N(12,2); rok_prod N(4,0); rok_model N(4,0); licznik N(7,0); ciezar N(7,0); dop_lad N(7,0); masa_c N(7,0); "
            + "masa_cz N(7,0); ilosc_m N(2,0); predkosc N(3,0); rabat_p N(3,0); rabat_w N(3,0); rabat_z N(3,0); gwar_km N(7,0); ewid_licz1 N(7,0); ewid_licz2 N(7,0); wlasciciel N(9,0); odbiorca N(9,0); pracownik N(4,0); "
            + "ewid_prac N(4,0); ewid_prac1 N(4,0); ewid_prac2 N(4,0); waluta_p C(3); waluta_w C(3); waluta_z C(3); waluta_ww C(3); waluta_cw C(3); ass_un C(20); stat_um C(1); num_um C(20); typ_fak C(1); blok_rw C(1); lokal C(10); "
            + "gwar_info C(60); ewid_stat C(1); ewid_akt C(1); ewid_poj C(1); dat_rej_pl D; start_gwar D; data_odpr D; gwar_start D; gwar_term D; ass_term D; time_rej T; time_upd T; ewid_time T; ewid_start T; ewid_stop T";
        const string PolaCrm = "time_rej T; termin D; termin_g C(5); czas N(4,0); kontr_cen N(9,0); kontrahent N(9,0); kategoria N(3,0); sub_kat N(3,0); zlecenie N(9,0); pracownik N(4,0); prac_rej N(4,0); prac_upd N(4,0); "
            + "prac_akt N(4,0); prac_del N(4,0); prac_kon N(4,0); status C(1); typ_kontr C(1); dotyczy C(60); zgoda C(1); zgoda_2 C(1); not_flup C(1); poziom C(1); wizyta C(1); kontr_kat C(10); klasa_1 C(1); klasa_2 C(1); "
            + "klasa_3 C(1); klasa_4 C(1); klasa_5 C(1); osoba C(40); tel_osoba C(30); em_osoba C(60); tresc M; tresc_kon M; time_upd T; time_akt T; time_del T; time_kon T";
        /// <summary>
        /// Document register layout. DokumentyZCalychLatOdRokuPoczatkuHistorii rewrites this table
        /// with the same layout.
        /// </summary>
        const string PolaRejestr = "data D; num_ewid N(9,0); magazyn C(10); rodzaj C(2); wlasciciel N(9,0); kontrahent N(9,0); faktura N(9,0); rok N(4,0); oddzial N(3,0); pozycja N(9,0); importer N(9,0); zal_proc N(2,0); pracownik N(4,0); "
            + "wart_n23 N(14,2); wart_n22 N(14,2); wart_n8 N(14,2); wart_n7 N(14,2); wart_n0 N(14,2); wart_nzw N(14,2); wart_nnp N(14,2); vat_23 N(14,2); vat_22 N(14,2); vat_8 N(14,2); vat_7 N(14,2); zal_kwt N(14,2); zal_vat N(14,2); "
            + "wart_b N(14,2); wart_r N(14,2); rabat N(6,2); zaplacono N(14,2); doplata N(14,2); cesja N(14,2); kurs N(10,4); wart_t N(14,2); wart_nt N(14,2); wart_vt N(14,2); zal_kwd N(14,2); zal_vad N(14,2); waluta C(3); "
            + "stat_ktr C(1); opis C(60); opis_dod C(60); zal_fak C(20); dokument_k C(20); platnosc C(1); status C(1); kategoria C(10); karta_poj C(20); stat_fisk C(1); typ_spr C(10); typ_zak C(10); unia C(1); stat_mr C(1); "
            + "uzywany C(1); klasa C(10); inf_dod C(100); wedlug C(20); pods_kor C(60); osoba C(40); tel_osoba C(30); dok_head C(254); dok_foot C(254); dok_sklad C(254); konto_bn C(32); kontr_kat C(10); user C(10); godz_rej C(8); "
            + "data_s D; z_dnia D; termin D; dnia D; data_rej D; time_rej T";
        const string PolaObroty = "data D; num_ewid N(9,0); wlasciciel N(9,0); kontrahent N(9,0); vat N(2,0); oddzial N(3,0); pozycja N(9,0); cenaz N(14,2); cenar N(14,2); cenas N(14,2); kurs N(10,4); cenat N(14,2); magazyn C(10); rodzaj C(2); waluta C(3); kontr_kat C(10); time_rej T";
        /// <summary>
        /// Payments layout. A blank status sends a row to SPS_WPLATY, while a non-blank status with
        /// the f_zal fields sends it to CV_ZALICZKI.
        /// </summary>
        const string PolaWplaty = "data_kp D; status C(3); num_ewid N(9,0); pozycja N(9,0); odbiorca N(9,0); faktura N(9,0); kart_cent N(9,0); prac_rej N(4,0); data_dok D; data_rej D; godz_dok C(5); godzina C(5); kwota N(12,2); kwota_zl N(12,2); "
            + "waluta C(3); kierunek C(1); opis C(60); opis_2 C(60); stat_old C(3); f_zal_vat N(12,2); f_zal_vad N(12,2); f_zal_proc N(2,0); f_zal_nr N(9,0); f_zal_rk N(4,0); f_zal_op C(60); f_zal_opd C(60); f_zal_op_1 C(60); f_zal_op_2 C(60); f_zal_dt D";
        /// <summary>
        /// One layout shared by rej_kost (costs) and rej_przy (income).
        /// </summary>
        const string PolaKoszty = "data D; pozycja N(9,0); oddzial N(3,0); indeks N(4,0); num_koszt N(4,0); id N(9,0); kwota N(12,2); opis_1 C(60); opis_2 C(60); transakcja C(20); kategoria C(10); rodzaj C(2); blokada C(1)";
        const string PolaKalkulac = "time_rej T; time_akc T; pozycja N(9,0); prac_rej N(4,0); prac_akc N(4,0); cena_p N(12,2); kurs_p N(10,4); cena_w N(12,2); kurs_w N(10,4); cena_z N(12,2); kurs_z N(10,4); rabat_dp N(12,2); rabat_dw N(12,2); "
            + "rabat_dz N(12,2); rabat_kp N(12,2); rabat_kw N(12,2); rabat_kz N(12,2); cena_zak N(12,2); cena_spr N(12,2); koszt_dod N(12,2); koszt_dod2 N(12,2); przy_dod N(12,2); przy_dod2 N(12,2); koszty N(12,2); przychody N(12,2); "
            + "wynik N(12,2); marza N(12,2); narzut N(12,2); cena_s N(12,2); bon_prc N(12,2); bon_kw N(12,2); waluta_p C(3); waluta_w C(3); waluta_z C(3); typ_koszt C(1); typ_przy C(1); status C(1); kalk_src C(10); bonus C(1); "
            + "finans C(1); finans_pro C(10); wyprzedaz C(1)";
        const string PolaEwid = "time_rej T; time_upd T; data D; data_po D; prac_rej N(4,0); prac_upd N(4,0); pozycja N(9,0); licznik N(7,0); ilosc_km N(7,0); licznik_po N(7,0); paliwo N(3,0); paliwo_po N(3,0); kod_kier N(9,0); oddzial N(3,0); "
            + "nr_rej C(10); vin C(17); cel_wyj C(60); trasa_od C(60); trasa_do C(60); typ_kier C(1); kier_opis C(60); uwagi C(254)";

        /// <summary>
        /// Builds 18 fixed columns, then px_01 to px_99 and py_10 to py_20, 110 more C(10) columns.
        /// The "00" format gives two-digit suffixes, so k = 1 yields px_01.
        /// </summary>
        static string PolaUmowy()
        {
            var s = new StringBuilder("data D; pozycja N(9,0); kontrahent N(9,0); oddzial N(3,0); numer C(20); typ C(1); umowa C(20); umowa_z C(20); nazwa_uz C(40); info C(254); status C(3); blokada C(1); godzina C(8); rodzaj C(1); data_rej D; time_rej T; time_blk T; time_del T");
            for (int k = 1; k <= 99; k++) s.Append("; px_" + k.ToString("00") + " C(10)");
            for (int k = 10; k <= 20; k++) s.Append("; py_" + k.ToString("00") + " C(10)");
            return s.ToString();
        }

        /// <summary>
        /// Twenty space-separated codes, with ten more in Wyposaz2. The expected wyposazenie
        /// replaces spaces with commas and appends the second field right after the first.
        /// </summary>
        const string Wyposaz1 = "1AT 2FA 3CX 4GF 5KA 6NF 7LP 8QL 9ZE PJ1 PK2 QE3 QH4 RA5 SD6 TC7 UB8 VF9 WL1 XA2";
        const string Wyposaz2 = "YB3 ZC4 1DE 2EF 3FG 4GH 5HI 6IJ 7JK 8KL";
        /// <summary>
        /// At 114 characters this exceeds 100 but fits dok_head C(254). The test expects it stored
        /// whole in SPS_FAKTURY.
        /// </summary>
        const string Naglowek = "Faktura VAT marża - sprzedaż samochodu używanego zgodnie z art. 120 ustawy o podatku od towarów i usług, procedura";

        static string Folder()
        {
            string dir = Dbf.Folder("SPS.DBC");
            // Client 10 has central code 5010 and becomes kod 5010. Client 11 has kart_cent 0, so
            // kod stays 0; its podmiot T moves regon 85010112345 to pesel. zgoda_C is expected as
            // the opposite of not_flup in both rows.
            Dbf.TabelaW(dir, "odbiorcy", PolaOdbiorcy,
                Dbf.W("kod", 10, "kart_cent", 5010, "nazwa", "Auto-Serwis Łęczyca", "nazwisko", "Żak", "imie", "Paweł", "miasto", "Łódź", "nip", "727-00-00-000", "regon", "123456789", "podmiot", "N", "not_flup", "T",
                    "vip", 1, "zrodlo", 3, "kraj", "PL", "zgoda", "T", "time_rej", T(100, "10:00:00"), "prac_rej", 3, "prac_spso", 3),
                Dbf.W("kod", 11, "kart_cent", 0, "nazwa", "Osoba prywatna", "regon", "85010112345", "podmiot", "T", "not_flup", "N"));
            // Raw identifiers in lower case with spaces and a hyphen. The test expects them upper
            // case with these characters removed (for example "kr 123-ab" becomes KR123AB).
            // nr_komis 4711 is expected as the ten-digit 0000004711.
            Dbf.TabelaW(dir, "pojazdy", PolaPojazdy,
                Dbf.W("pozycja", 1, "status", "S", "marka", "Škoda", "model", "Octavia", "nr_podw", "tmb aa11 z", "nr_siln", "cxs 123", "nr_rej_pl", "kr 123-ab", "nr_komis", 4711, "silnik", 1598.0,
                    "rok_prod", 2024, "wlasciciel", 10, "odbiorca", 0, "pracownik", 3, "cena_p", 99000.0, "waluta_p", "PLN", "wyposaz_1", Wyposaz1, "wyposaz_2", Wyposaz2,
                    "time_rej", T(40, "08:30:00"), "time_upd", T(2, "16:00:00"), "start_gwar", D(30)));
            // kontrahent 10 is expected as 5010 in CV_CRM, with 10 kept in ktr_sps. termin D(1)
            // and termin_g 14:30 combine to T(1, "14:30:00").
            Dbf.TabelaW(dir, "crm", PolaCrm,
                Dbf.W("time_rej", T(5, "09:00:00"), "termin", D(1), "termin_g", "14:30", "czas", 30, "kontr_cen", 0, "kontrahent", 10, "pracownik", 3, "status", "A", "dotyczy", "Jazda próbna", "tresc", "Klient zainteresowany"));
            // Three documents: FV 100 for client 10, PZ 101 for client 11, and KP 102 for client
            // 10. The expected typ_fakt is S, Z and I. Only FV and PZ produce SPS_VAT rows,
            // although KP also has a net amount.
            Dbf.TabelaW(dir, "rejestr", PolaRejestr,
                Dbf.W("data", D(10), "num_ewid", 100, "magazyn", "S1", "rodzaj", "FV", "wlasciciel", 10, "kontrahent", 0, "faktura", 55, "rok", DateTime.Today.AddDays(-10).Year, "pracownik", 3,
                    "wart_n23", 1000.0, "vat_23", 230.0, "wart_n8", 100.0, "vat_8", 8.0, "wart_b", 1338.0, "zaplacono", 1338.0, "waluta", "", "opis", "Sprzedaż Octavii", "dok_head", Naglowek, "klasa", "NOWY", "kontr_kat", "FLOTA",
                    "data_s", D(11), "termin", D(-4), "time_rej", T(10, "11:11:00")),
                Dbf.W("data", D(9), "num_ewid", 101, "magazyn", "S1", "rodzaj", "PZ", "wlasciciel", 11, "faktura", 7, "wart_n23", 500.0, "vat_23", 115.0, "wart_b", 615.0, "time_rej", T(9, "12:00:00")),
                Dbf.W("data", D(8), "num_ewid", 102, "magazyn", "S1", "rodzaj", "KP", "wlasciciel", 10, "faktura", 8, "wart_n23", 10.0, "wart_b", 12.3, "time_rej", T(8, "12:00:00")));
            // The FV line (cenar 1000) is expected with ilosc 1. The PZ line (cenar -500) is
            // expected with ilosc -1 and cenar 500.00.
            Dbf.TabelaW(dir, "obroty", PolaObroty,
                Dbf.W("data", D(10), "num_ewid", 100, "wlasciciel", 10, "vat", 23, "pozycja", 1, "cenaz", 800.0, "cenar", 1000.0, "cenas", 1000.0, "magazyn", "S1", "rodzaj", "FV", "waluta", "PLN", "time_rej", T(10, "11:11:00")),
                Dbf.W("data", D(9), "num_ewid", 101, "wlasciciel", 11, "vat", 23, "pozycja", 2, "cenaz", 500.0, "cenar", -500.0, "cenas", -500.0, "magazyn", "S1", "rodzaj", "PZ", "waluta", "PLN", "time_rej", T(9, "12:00:00")));
            // Rows 100 and 110 have a blank status and go to SPS_WPLATY. The EUR row keeps kwota
            // 28941.18 alongside kwota_pln 123000. Row 120 with status NEW, kart_cent 7777 and
            // f_zal data is expected only in CV_ZALICZKI, with status BLK.
            Dbf.TabelaW(dir, "wplaty", PolaWplaty,
                Dbf.W("data_kp", D(7), "status", "", "num_ewid", 100, "pozycja", 1, "odbiorca", 10, "faktura", 55, "prac_rej", 3, "data_dok", D(7), "data_rej", D(7), "godz_dok", "10:20", "godzina", "10:25",
                    "kwota", 1338.0, "kwota_zl", 1338.0, "waluta", "PLN", "kierunek", "P", "opis", "Wpłata gotówką"),
                Dbf.W("data_kp", D(7), "status", "", "num_ewid", 110, "pozycja", 1, "odbiorca", 10, "faktura", 56, "prac_rej", 3, "data_dok", D(7), "data_rej", D(7), "godz_dok", "11:00", "godzina", "11:05",
                    "kwota", 28941.18, "kwota_zl", 123000.0, "waluta", "EUR", "kierunek", "P", "opis", "Przelew w euro"),
                Dbf.W("data_kp", D(6), "status", "NEW", "num_ewid", 120, "pozycja", 1, "odbiorca", 11, "kart_cent", 7777, "data_dok", D(6), "data_rej", D(6), "godz_dok", "09:00", "godzina", "09:05",
                    "kwota", 1230.0, "kwota_zl", 1230.0, "waluta", "PLN", "kierunek", "P", "stat_old", "", "f_zal_vat", 230.0, "f_zal_proc", 23, "f_zal_nr", 3, "f_zal_rk", 2024, "f_zal_op", "Zaliczka",
                    "f_zal_op_1", "na samochód", "f_zal_op_2", "Octavia", "f_zal_dt", D(6)));
            // The second cost row, id 2, is absent from the expected SPS_KOSZTY result. Only id 1
            // remains as K.
            Dbf.TabelaW(dir, "rej_kost", PolaKoszty,
                Dbf.W("data", D(5), "pozycja", 1, "kwota", 250.0, "opis_1", "Przegląd przedsprzedażny", "opis_2", "", "kategoria", "SERW", "rodzaj", "K", "id", 1),
                Dbf.W("data", D(5), "pozycja", 1, "kwota", 99.0, "opis_1", "Zlecenie: (12/2024)", "transakcja", "ZS 12", "id", 2));
            // The income row is expected in SPS_KOSZTY with typ_koszt P next to the costs.
            Dbf.TabelaW(dir, "rej_przy", PolaKoszty,
                Dbf.W("data", D(4), "pozycja", 1, "kwota", 400.0, "opis_1", "Bonus importera", "rodzaj", "P", "id", 3));
            Dbf.TabelaW(dir, "kalkulac", PolaKalkulac,
                Dbf.W("time_rej", T(6, "13:00:00"), "time_akc", T(5, "13:00:00"), "pozycja", 1, "prac_rej", 3, "cena_p", 99000.0, "kurs_p", 1.0, "cena_zak", 80000.0, "cena_spr", 95000.0, "wynik", 15000.0, "waluta_p", "PLN", "status", "A"));
            // licznik 1200 plus ilosc_km 85 gives licznik_po 1285. The test reads back only
            // ilosc_km, and nr_rej normalised like the vehicle number.
            Dbf.TabelaW(dir, "ewid_poj", PolaEwid,
                Dbf.W("time_rej", T(3, "07:00:00"), "time_upd", T(3, "18:00:00"), "data", D(3), "data_po", D(3), "prac_rej", 3, "pozycja", 1, "licznik", 1200, "ilosc_km", 85, "licznik_po", 1285,
                    "nr_rej", "kr 123-ab", "vin", "TMBAA11Z", "cel_wyj", "Jazda próbna", "trasa_od", "Kraków", "trasa_do", "Wieliczka", "oddzial", 1));
            // UM/1 fills px_01, px_99, py_10 and py_20 and stays AKT. UM/2 has time_blk and is
            // expected as BLK. UM/3 has both time_blk and time_del and is expected as DEL.
            Dbf.TabelaW(dir, "umowy", PolaUmowy(),
                Dbf.W("data", D(12), "pozycja", 1, "kontrahent", 10, "oddzial", 1, "numer", "UM/1", "typ", "S", "umowa", "sprzedaż", "status", "AKT", "px_01", "Octavia", "px_99", "ostatni", "py_10", "p10", "py_20", "p20",
                    "time_rej", T(12, "10:00:00")),
                Dbf.W("data", D(11), "pozycja", 1, "kontrahent", 11, "numer", "UM/2", "status", "AKT", "time_rej", T(11, "10:00:00"), "time_blk", T(10, "10:00:00")),
                Dbf.W("data", D(11), "pozycja", 1, "kontrahent", 11, "numer", "UM/3", "status", "AKT", "time_rej", T(11, "10:00:00"), "time_blk", T(10, "10:00:00"), "time_del", T(9, "10:00:00")));
            // Only the typ_op S row is expected in SPS_KATSZ; the X row does not appear.
            Dbf.TabelaW(dir, "typy_spr", "typ_op C(1); typ_spr C(10); opis C(60); konto_kst C(20); konto_spr C(20); konto_mag C(20); konto_bn C(20); typ_num N(2,0); num_koszt N(4,0)",
                Dbf.W("typ_op", "S", "typ_spr", "NOWE", "opis", "Sprzedaż nowych", "konto_spr", "731"),
                Dbf.W("typ_op", "X", "typ_spr", "INNE", "opis", "pominięty"));
            Dbf.TabelaW(dir, "kolory", "kod C(10); opis C(40)", Dbf.W("kod", "B1", "opis", "Biały"));
            Dbf.TabelaW(dir, "trim", "kod C(10); opis C(40)", Dbf.W("kod", "T1", "opis", "Skóra"));
            Dbf.TabelaW(dir, "typy", "typ_poj C(10); opis C(40)", Dbf.W("typ_poj", "OS", "opis", "Osobowy"));
            // Both files are written in code page 1250. The numbers expected in SPS_UMDEF are the
            // digits of the file names: 12, and 7 from "7b".
            File.WriteAllText(Path.Combine(dir, "umowa_12.txt"), "Umowa sprzedaży pojazdu - wzór ąę", Encoding.GetEncoding(1250));
            File.WriteAllText(Path.Combine(dir, "umowa_7b.txt"), "Druga umowa", Encoding.GetEncoding(1250));
            return dir;
        }

        static string Uruchom(string db, string dir, string tryb, string dni = "30")
        {
            // Maps source worker 3 (old_kod_pr) to code 7. The expected prac_rej and pracownik
            // values of 7 depend on this row existing before Transfer runs.
            Cv.Exec(db, "INSERT INTO CV_PRA (kod, old_kod_dr, old_kod_mc, old_kod_pr) VALUES (7, 0, 0, 3)");
            return Transfer("SPS", db, dir, dni, tryb);
        }

        [Fact]
        public void TransferSpsWypelniaTabele()
        {
            string db = Cv.NewDatabase("cvt_sps");
            // Full run in mode "23" with the default 30-day window.
            Uruchom(db, Folder(), "23");

            // klienci: kod centralny z kart_cent, podmiot T przenosi regon do pesel, pracownik przez CV_PRA
            Assert.Equal("5010|Auto-Serwis Łęczyca|123456789||N|7|7", S(db, "SELECT CONCAT_WS('|', kod, nazwa, regon, pesel, zgoda_C, prac_rej, prac_os) FROM SPS_ODB WHERE kod_SPS=10"));
            // Client 11 has no central code, so kod is 0; regon is emptied and its value appears
            // in pesel.
            Assert.Equal("0||85010112345|T", S(db, "SELECT CONCAT_WS('|', kod, regon, pesel, zgoda_C) FROM SPS_ODB WHERE kod_SPS=11"));

            // pojazd: właściciel mapowany przez cv_ktr_SPS, odbiorca 0 bierze właściciela, czasy ze źródła
            Assert.Equal("TMBAA11Z|CXS123|KR123AB|0000004711|5010|5010|10|7|" + T(40, "08:30:00") + "|" + T(2, "16:00:00"),
                S(db, "SELECT CONCAT_WS('|', nr_nadwoz, nr_silnika, nr_rej, nr_komis, wlasciciel, odbiorca, wlc_SPS, pracownik, time_rej, time_upd) FROM SPS_POJAZDY"));

            // wyposażenie z dwóch pól i długi nagłówek faktury zapisane w całości
            Assert.Equal("1AT,2FA,3CX,4GF,5KA,6NF,7LP,8QL,9ZE,PJ1,PK2,QE3,QH4,RA5,SD6,TC7,UB8,VF9,WL1,XA2YB3,ZC4,1DE,2EF,3FG,4GH,5HI,6IJ,7JK,8KL", S(db, "SELECT wyposazenie FROM SPS_POJAZDY"));
            // Compares with the 114-character constant, so any truncation fails here.
            Assert.Equal(Naglowek, S(db, "SELECT dok_head FROM SPS_FAKTURY WHERE fak_id=100"));

            Assert.Equal("5010|10|7|" + T(1, "14:30:00") + "|Klient zainteresowany", S(db, "SELECT CONCAT_WS('|', kontrahent, ktr_sps, pracownik, termin, tresc) FROM CV_CRM"));

            // dokumenty: FV sprzedaż, PZ zakup, KP inny; VAT tylko FV i PZ
            Assert.Equal("100:S:5010:10:1338.00:NOWY,101:Z:0:11:615.00:,102:I:5010:10:12.30:", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', fak_id, typ_fakt, nabywca, nbc_SPS, wartosc, komentarz) ORDER BY fak_id) FROM SPS_FAKTURY"));
            // data_v comes from the source data_s, one day earlier than the document date.
            Assert.Equal(D(11), S(db, "SELECT CONCAT(data_v) FROM SPS_FAKTURY WHERE fak_id=100"));
            // FV 100 yields one VAT row per non-zero rate (23 and 8), and PZ 101 one row at 23;
            // ordering by stawka DESC fixes the sequence.
            Assert.Equal("S:23:1000.00:230.00,S:8:100.00:8.00,Z:23:500.00:115.00", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', rodzaj, stawka, netto, vat) ORDER BY fak_id, stawka DESC) FROM SPS_VAT"));
            // Document 101 belongs to client 11, whose central code is 0, so the expected
            // kontrahent is 0.
            Assert.Equal("100:1.000:1000.00:5010,101:-1.000:500.00:0", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', fak_id, ilosc, cenar, kontrahent) ORDER BY fak_id) FROM SPS_OBROTY"));

            // wpłaty z pustym statusem do SPS_WPLATY, z niepustym (zaliczki) do CV_ZALICZKI
            Assert.Equal("100|5010|1338.00|PLN|1338.00|" + T(7, "10:20:00") + "|7,110|5010|28941.18|EUR|123000.00|" + T(7, "11:00:00") + "|7",
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS('|', fak_id, kontrahent, kwota, waluta, kwota_pln, time_dok, prac_rej) ORDER BY fak_id) FROM SPS_WPLATY"));
            // The advance takes kontrahent from kart_cent 7777 and ktr_SPS from odbiorca 11.
            // faktura comes from f_zal_nr 3, and f_zal_op_1 and f_zal_op_2 are joined by "\n\r"
            // into opis_oper.
            Assert.Equal("120|BLK|7777|11|1230.00|230.00|23|3|na samochód\n\rOctavia", S(db, "SELECT CONCAT_WS('|', num_ewid, status, kontrahent, ktr_SPS, kwota, vat, stawka, faktura, opis_oper) FROM CV_ZALICZKI"));

            // koszty bez kosztów zleceń serwisowych, przychody jako P
            Assert.Equal("K:250.00:1,P:400.00:3", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', typ_koszt, kwota, id) ORDER BY id) FROM SPS_KOSZTY"));
            // prac_rej stays 3 here, unlike the other tables where the CV_PRA mapping turns 3 into
            // 7.
            Assert.Equal("80000.00|95000.00|15000.00|3", S(db, "SELECT CONCAT_WS('|', cena_zak, cena_spr, wynik, prac_rej) FROM SPS_KALK"));
            // prac_rej here is expected as 7, through the CV_PRA row.
            Assert.Equal("KR123AB|85|7|" + T(3, "18:00:00"), S(db, "SELECT CONCAT_WS('|', nr_rej, ilosc_km, prac_rej, time_upd) FROM SPS_EWID_POJ"));

            // umowy: zablokowana i usunięta dostają status BLK/DEL, pola px/py
            Assert.Equal("UM/1:AKT:10:Octavia:ostatni:p20,UM/2:BLK:11:::,UM/3:DEL:11:::", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', TRIM(numer), status, ktr_SPS, TRIM(px_01), TRIM(px_99), TRIM(py_20)) ORDER BY numer) FROM SPS_UMOWY"));

            // Only one row is expected; GROUP_CONCAT would show the X row if it were loaded.
            Assert.Equal("NOWE|Sprzedaż nowych|731", S(db, "SELECT GROUP_CONCAT(CONCAT_WS('|', kod, opis, konto_spr)) FROM SPS_KATSZ"));
            Assert.Equal("Biały|Skóra|Osobowy", S(db, "SELECT CONCAT_WS('|', (SELECT opis FROM SPS_KOLOR), (SELECT opis FROM SPS_TRIM), (SELECT opis FROM SPS_TYPY WHERE kod='OS'))"));

            // numer umowy to cyfry z nazwy pliku, treść w stronie 1250
            Assert.Equal("7:Druga umowa,12:Umowa sprzedaży pojazdu - wzór ąę", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', numer, tresc) ORDER BY numer) FROM SPS_UMDEF"));
        }

        [Fact]
        public void OdrzuconeWplatyNieZatrzymujaTransferu()
        {
            string db = Cv.NewDatabase("cvt_sps_wpl");
            // Any non-PLN payment now violates this CHECK constraint, so the EUR payment 110
            // cannot be inserted.
            Cv.Exec(db, "ALTER TABLE SPS_WPLATY ADD CONSTRAINT wpl_pln CHECK (waluta = 'PLN')");
            // Calls Run directly instead of Uruchom, so no CV_PRA row is inserted; this test
            // checks only row counts. The output must still report the SPS transfer as finished.
            string o = Run("", Host, db, User, Pass, "SPS", Folder(), "30", "T", "23");
            Assert.Contains("Transfer SPS zakończony", o);
            // partia wpłat odrzucona (wpłata w EUR), zaliczki, koszty i umowy przeniesione dalej
            Assert.Equal("0|1|2|2", S(db, "SELECT CONCAT_WS('|', (SELECT COUNT(*) FROM SPS_WPLATY), (SELECT COUNT(*) FROM CV_ZALICZKI), (SELECT COUNT(*) FROM SPS_KOSZTY), (SELECT COUNT(*) FROM SPS_UMDEF))"));
        }

        /// <summary>
        /// Mode "23ID" is expected to fill SPS_UMDEF from the two text files while clients,
        /// vehicles, documents and sale types stay empty.
        /// </summary>
        [Fact]
        public void TrybIDWczytujeTylkoDefinicjeUmow()
        {
            string db = Cv.NewDatabase("cvt_sps_id");
            Uruchom(db, Folder(), "23ID");
            Assert.Equal("2", S(db, "SELECT COUNT(*) FROM SPS_UMDEF"));
            // One sum over four tables; any row loaded in this mode makes it nonzero.
            Assert.Equal("0", S(db, "SELECT (SELECT COUNT(*) FROM SPS_ODB) + (SELECT COUNT(*) FROM SPS_POJAZDY) + (SELECT COUNT(*) FROM SPS_FAKTURY) + (SELECT COUNT(*) FROM SPS_KATSZ)"));
        }

        [Fact]
        public void DokumentyZCalychLatOdRokuPoczatkuHistorii()
        {
            string dir = Folder();
            int rok = DateTime.Today.Year;
            // Replaces the register with two FV documents on either side of the new year: 200 on 1
            // January of this year and 199 on 31 December of last year.
            Dbf.TabelaW(dir, "rejestr", PolaRejestr,
                Dbf.W("data", rok + "-01-01", "num_ewid", 200, "rodzaj", "FV", "wlasciciel", 10, "wart_n23", 10.0, "vat_23", 2.3, "wart_b", 12.3),
                Dbf.W("data", (rok - 1) + "-12-31", "num_ewid", 199, "rodzaj", "FV", "wlasciciel", 10, "wart_n23", 10.0, "vat_23", 2.3, "wart_b", 12.3));
            string db = Cv.NewDatabase("cvt_sps_rok");
            // A day count of 0 still brings in document 200 from 1 January, so the window reaches
            // back at least to the start of the current year.
            Uruchom(db, dir, "23", "0");
            // Only 200 is expected, so last year's document 199 is excluded from both documents
            // and VAT.
            Assert.Equal("200", S(db, "SELECT GROUP_CONCAT(fak_id) FROM SPS_FAKTURY"));
            Assert.Equal("200", S(db, "SELECT GROUP_CONCAT(fak_id) FROM SPS_VAT"));
        }
    }
}
