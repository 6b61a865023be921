/*
 * Builds a folder of source DBF tables, seeds a fresh database, runs the SRV transfer in a given
 * mode and checks what lands in the target tables. Folder writes every fixture table, and
 * Przygotuj must run on the database before Uruchom, because expected employee codes and hourly
 * prices come from its inserts. Dates are built with D and T, the same helpers the assertions use
 * for expected values. The second test reuses one folder for two databases so only the mode
 * differs between runs.
 */
using System;
using Xunit;
using static cvtransfer.Tests.Cv;

namespace cvtransfer.Tests
{
    public class SrvTests
    {

        /// <summary>
        /// Field lists in dBase notation (name, type, width and decimals), passed as table schemas
        /// to Dbf.TabelaW. Fields a row does not set are left to the writer's defaults.
        /// </summary>
        const string PolaOdbiorcy = "kod N(8,0); platnik N(8,0); strefa N(8,0); przydzial N(8,0); termin N(3,0); vip N(1,0); kredyt_1 N(12,2); kredyt_2 N(12,2); rabat N(6,2); rabat_2 N(6,2); nazwa C(60); nazwa_1 C(60); "
            + "nazwa_2 C(60); nazwa_3 C(60); nazwa_4 C(60); nip C(20); nip_0 C(20); kod_bis C(10); kod_lit C(10); status C(10); kraj C(3); ext_id C(20); bank_3 C(40); system C(10); tel_1 C(20); tel_2 C(20); e_mail C(60); "
            + "odbiera C(40); kontakt C(40); zgoda C(1); zgoda_2 C(1); forma C(1); kod_ceny C(10); system_opr C(20); time_rej T; time_upd T; data_opr T";
        const string PolaMain = "pozycja N(8,0); nr_komis N(10,0); pojemnosc N(5,0); rok_prod N(4,0); wlasciciel N(8,0); uzytkownik N(8,0); kierowca N(8,0); rabat_t N(6,2); rabat_u N(6,2); nr_nadwoz C(25); nr_silnika C(25); "
            + "nr_skrzyni C(25); nr_kabiny C(25); nr_rej_pl C(15); marka C(20); model C(30); wersja C(30); model_typ C(20); kod_bis C(10); paliwo C(10); olej C(20); opony C(20); kluczyk C(10); radio C(10); rodzaj C(10); "
            + "rodz_poj C(10); kod_cen_u C(10); zgoda_2 C(1); karta_kli C(20); klasa C(10); info C(254); um_ser C(20); licencja C(20); car_src C(10); ubezp_oc C(20); ubezp_ac C(20); user_rej C(10); user_upd C(10); "
            + "system C(10); c_model C(10); c_version C(10); c_serie C(10); osoba C(40); tel_osoba C(20); wlasny C(1); dat_rej_pl D; nast_przeg D; data_prz D; karta_dat D; um_ser_dat D; data_wn D; data_pd D; "
            + "data_oc D; data_ak D; data_op D; data_tc D; nast_olej D; start_gwar D; time_rej T; time_upd T";
        const string PolaZlecenia = "zlecenie N(8,0); zlec_main N(8,0); pozycja N(8,0); serwis N(3,0); licznik N(8,0); kod_sp N(8,0); wlasciciel N(8,0); nabywca N(8,0); platnik N(8,0); prac_myj N(4,0); paliwo N(2,0); "
            + "dtr_kto N(4,0); dtr_i1 N(3,0); dtr_i2 N(3,0); dtr_i3 N(3,0); dtr_i4 N(3,0); mechanik N(4,0); doradca_2 N(4,0); mistrz N(4,0); rabat N(7,2); rabat_2 N(7,2); rabat_3 N(7,2); koszt_dmax N(12,2); koszt_nap N(12,2); "
            + "data D; f_upd D; time_myj T; time_del T; data_start D; godz_start C(5); data_stop D; godz_stop C(5); data_przyj D; godz_przyj C(5); termin D; termin_g C(5); data_wydan D; godz_wydan C(5); "
            + "data_rej D; godz_rej C(5); data_upd D; godz_upd C(5); nr_rej_pl C(15); status C(1); stat_obs C(1); typ_zlec C(2); sub_zlec C(2); typ_cen C(10); kod_ceny C(10); user_start C(10); user_stop C(10); "
            + "user_del C(10); osoba C(40); tel_osoba C(20); em_osoba C(60); uwagi C(254); stan_opis C(254); diagnoza C(254); info C(254); uste C(1); uste_dec C(1); old_parts C(1); jazd_pr C(1); tel_po C(1); "
            + "plan_form C(1); plan_dok C(1); depo_kg C(1); depo_dr C(1); depo_oc C(1); kl_czeka C(1); aktyw_prz C(1); aktyw_wyd C(1); dtr C(1); dtr_nr C(10); dtr_cel C(40); dtr_n1 C(20); dtr_k1 C(20); dtr_n2 C(20); "
            + "dtr_k2 C(20); dtr_n3 C(20); dtr_k3 C(20); dtr_n4 C(20); dtr_k4 C(20); dtr_dow C(20); dtr_dok C(20); dtr_opis C(254); um_ser C(20); f_up C(1); wizyta C(10); lev C(1); lev_opis C(60); akc_mark C(1); "
            + "szkoda C(20); ubezp C(20); num_zam C(20)";
        /// <summary>
        /// Shared by zlec_op and zlec_dod. It has no trailing separator, so callers append their
        /// extra fields starting with "; ".
        /// </summary>
        const string PolaLinii = "zlecenie N(8,0); pozycja N(8,0); licz_porz N(8,0); udzial_2 N(3,0); udzial_3 N(3,0); udzial_4 N(3,0); udzial_5 N(3,0); mechanik N(4,0); mech_2 N(4,0); mech_3 N(4,0); mech_4 N(4,0); "
            + "mech_5 N(4,0); doradca N(4,0); rabat_dod N(6,2); jednostki N(10,3); wskaznik N(12,2); jednost_m N(10,3); ryczalt C(1); jedn_miary C(3); typ_oper C(1); stawka C(2); not_hist C(1); stawka_m C(2); ssl C(10); "
            + "stat_hd C(1); data_start D; godz_start C(5); data_stop D; godz_stop C(5); data_rej D; godz_rej C(5); data_upd D; godz_upd C(5)";
        const string PolaRezerw = "zlecenie N(8,0); pozycja N(8,0); licz_porz N(8,0); indeks N(8,0); magazyn N(2,0); doradca N(4,0); rabat_dod N(6,2); wart_z N(12,2); cenaz N(12,2); cenar N(12,2); cenas N(12,2); "
            + "ilosc N(10,3); rezerwacja N(10,3); gotowe N(10,3); zamowiono N(10,3); realizacja N(10,3); zwrot N(10,3); kod_prod C(20); nazwa C(60); jedn_miary C(5); uwagi C(60); lokal C(20); ext_op C(20); ssl C(10); "
            + "stat_hd C(1); stat_sp C(1); data_rej D; godz_rej C(5); data_upd D; godz_upd C(5)";
        const string PolaFaktury = "time_rej T; data D; data_s D; termin D; dnia D; wns_data D; num_ewid N(8,0); faktura N(8,0); nabywca N(8,0); odbiorca N(8,0); platnik N(8,0); platnik_2 N(8,0); typ_plat N(2,0); kod_sp N(8,0); "
            + "kod_rw N(3,0); punkty_in N(8,0); punkty_out N(8,0); zlecenie N(8,0); pozycja N(8,0); serwis N(3,0); zal_proc N(2,0); rozl_ne N(1,0); logo_nr N(2,0); rok N(4,0); wartosc N(12,2); wart_r_23 N(12,2); "
            + "wart_r_22 N(12,2); wart_r_8 N(12,2); wart_r_7 N(12,2); wart_r_0 N(12,2); wart_r_zw N(12,2); wart_r_np N(12,2); wart_m_23 N(12,2); wart_m_22 N(12,2); wart_m_8 N(12,2); wart_m_7 N(12,2); wart_m_0 N(12,2); "
            + "wart_m_zw N(12,2); wart_m_np N(12,2); wart_r_obc N(12,2); wart_m_pom N(12,2); wart_m_lak N(12,2); koszt_usl N(12,2); vat_23 N(12,2); vat_22 N(12,2); vat_8 N(12,2); vat_7 N(12,2); rabat N(6,2); platn_2 N(12,2); "
            + "zaplacono N(12,2); doplata N(12,2); zal_kwt N(12,2); zal_vat N(12,2); wart_gw_r N(12,2); wart_gw_o N(12,2); wart_gw_m N(12,2); wart_gw_a N(12,2); opis C(60); opis_dod C(60); num_dcap C(20); zal_opis C(60); "
            + "rodzaj C(1); kontr_kat C(10); rejestr C(1); stat_fisk C(1); status C(1); typ_zlec C(2); sprzedawca C(20); format C(10); opis_ust C(254); platnosc C(1); unia C(1); uwagi C(254); zbiorcza C(1); um_ser C(20); "
            + "wns_nr C(20); info C(254); opis_1 C(254); opis_2 C(254)";
        const string PolaObroty = "data D; time_rej T; vat N(3,0); n_vat N(3,0); num_ewid N(8,0); kontrahent N(8,0); indeks N(8,0); udzial_2 N(3,0); udzial_3 N(3,0); udzial_4 N(3,0); udzial_5 N(3,0); magazyn N(2,0); typ_rek N(1,0); "
            + "licz_porz N(8,0); mechanik N(4,0); mech_2 N(4,0); mech_3 N(4,0); mech_4 N(4,0); mech_5 N(4,0); doradca N(4,0); ilosc N(10,3); cenar N(12,2); cenas N(12,2); cenaz N(12,2); n_ilosc N(10,3); n_cenar N(12,2); "
            + "n_cenaz N(12,2); stawka N(12,2); koszt_op N(12,2); rabat N(6,2); rabat_dod N(6,2); ilosc_m N(10,3); cenar_m N(12,2); n_ilosc_m N(10,3); n_cenar_m N(12,2); stawka_m N(12,2); rbg N(10,3); kod C(20); opis C(60); "
            + "opis_2 C(60); typ_oper C(1); kategoria C(10); jedn_miary C(3); kod_stawki C(2); ryczalt C(1); ssl C(10); stat_hd C(1); kontr_kat C(10); rodzaj C(2); kod_staw_m C(2)";
        const string PolaSchedul = "data D; godzina C(5); czas N(4,0); klient N(8,0); pozycja N(8,0); zlecenie N(8,0); vip N(1,0); pracownik N(4,0); zlec_time T; time_rej T; time_upd T; time_pot T; time_sks T; status C(1); "
            + "wizyta C(10); typ_zap C(1); crm C(10); znak C(1); typ C(1); oznaczenie C(20); opis C(254); osoba C(40); tel_osoba C(20)";
        const string PolaCrm = "time_rej T; termin D; termin_g C(5); czas N(4,0); kontrahent N(8,0); kategoria N(3,0); sub_kat N(3,0); zlecenie N(8,0); pracownik N(4,0); prac_rej N(4,0); prac_upd N(4,0); prac_akt N(4,0); "
            + "prac_del N(4,0); prac_kon N(4,0); time_upd T; time_akt T; time_del T; time_kon T; status C(1); typ_kontr C(1); dotyczy C(60); zgoda C(1); zgoda_2 C(1); not_flup C(1); poziom C(1); wizyta C(10); "
            + "kontr_kat C(10); klasa_1 C(1); klasa_2 C(1); klasa_3 C(1); klasa_4 C(1); klasa_5 C(1); osoba C(40); tel_osoba C(20); em_osoba C(60); tresc M; tresc_kon M";

        /// <summary>
        /// Long text for dtr_opis, a C(254) field. The assertion on SRV_ZLECENIA expects it back
        /// unchanged, Polish letters included.
        /// </summary>
        const string OpisDowozu = "Dowóz klienta do pracy i odbiór po naprawie: Kraków, ul. Długa 12 - Wieliczka, ul. Krótka 3; kierowca zabiera kluczyki zapasowe i dowód rejestracyjny pojazdu";

        /// <summary>
        /// Writes each source table into a new "SRV.DBC" folder and returns its path. Rows are
        /// name/value pairs, and each row is chosen so one assertion in the tests can trace its
        /// conversion.
        /// </summary>
        static string Folder()
        {
            string dir = Dbf.Folder("SRV.DBC");
            // Codes 5 and 1500 fall into different 1000-code windows. Customer 1500 has forma "X",
            // and the test expects an empty forma and 0.00 discounts for it. Customer 5 keeps "G"
            // and its rabat/rabat_2 as rabat_t/rabat_u.
            Dbf.TabelaW(dir, "odbiorcy", PolaOdbiorcy,
                Dbf.W("kod", 5, "nazwa", "Jan Kowalski", "nazwa_1", "ul. Długa 5", "nip", "111-22-33-444", "kraj", "PL", "tel_1", "601 202", "tel_2", "303", "e_mail", "jan@example.pl", "kontakt", "Jan", "forma", "G",
                    "rabat", 5.0, "rabat_2", 2.0, "termin", 14, "time_rej", T(300, "10:00:00")),
                Dbf.W("kod", 1500, "nazwa", "Firma Żółw sp. z o.o.", "forma", "X"));
            // Vehicle 1 is expected with nr_nadwoz upper-cased and spaces removed, nr_rej also
            // without the hyphen, and nr_komis 7 padded to ten digits. In KOMIS mode 7 goes to
            // kod_bis as "007" instead, while 12345 (above 999) stays in nr_komis.
            Dbf.TabelaW(dir, "main", PolaMain,
                Dbf.W("pozycja", 1, "nr_komis", 7, "kod_bis", "", "marka", "Fiat", "model", "Punto", "nr_nadwoz", "zfa 188 0000", "nr_rej_pl", "wa 12-345", "rok_prod", 2015, "wlasciciel", 5, "uzytkownik", 5, "rabat_t", 3.0, "dat_rej_pl", D(3000)),
                Dbf.W("pozycja", 2, "nr_komis", 12345, "marka", "Opel", "model", "Astra", "wlasciciel", 1500));
            Dbf.TabelaW(dir, "jednost", "model_typ C(20); operacja C(10); jednostki N(8,2); kwota N(12,2); stawka C(2); stawka_m C(2)",
                Dbf.W("model_typ", "PUNTO", "operacja", "OL01", "jednostki", 1.5, "kwota", 225.0, "stawka", "A", "stawka_m", "B"));
            // typy_zl "PS" is expected to show as T in typ_p and typ_s and empty in typ_g, and
            // konto comes back as konto_u.
            Dbf.TabelaW(dir, "deks", "kod N(3,0); kod_rw N(3,0); rabat N(6,2); opis C(40); konto C(20); konto_c C(20); konto_o C(20); konto_rw1 C(20); konto_rw2 C(20); konto_prt C(20); konto_kuo C(20); konto_brt C(20); "
                + "dopisek C(60); lista_sr C(60); sys_kst C(10); gwr_aks C(10); to_koszt C(1); archiw C(1); typy_zl C(10)",
                Dbf.W("kod", 1, "opis", "Naprawa bieżąca", "konto", "701", "typy_zl", "PS", "rabat", 10.0));
            // For OL01, opis_1 and opis_2 are expected joined with a space in SRV_KATALOG. That
            // joined text also fills order lines whose opis_bis is empty.
            Dbf.TabelaW(dir, "operacje", "kod C(10); opis_1 C(60); opis_2 C(60); status C(1); max_rab N(6,2); stawka C(2); stawka_m C(2); ryczalt C(1)",
                Dbf.W("kod", "OL01", "opis_1", "Wymiana oleju", "opis_2", "silnikowego", "status", "A", "max_rab", 10.0, "stawka", "A"),
                Dbf.W("kod", "PRZ", "opis_1", "Przegląd", "ryczalt", "T"));
            // Order 10 has serwis 0, which is expected as 1, and employee codes that are mapped
            // through CV_PRA. Mechanik 3 becomes doradca_1 22, doradca_2 4 becomes 21 and mistrz
            // 1003 becomes 24. Order 1200 sets no employees, so all three are expected as 0. Each
            // godz_* time is expected combined with its date into time_start, time_stop and
            // termin.
            Dbf.TabelaW(dir, "zlecenia", PolaZlecenia,
                Dbf.W("zlecenie", 10, "pozycja", 1, "serwis", 0, "licznik", 120000, "wlasciciel", 5, "nabywca", 5, "platnik", 5, "mechanik", 3, "doradca_2", 4, "mistrz", 1003, "rabat", 5.0, "rabat_2", 2.0,
                    "data", D(5), "data_start", D(5), "godz_start", "08:15", "data_stop", D(4), "godz_stop", "16:40", "termin", D(3), "termin_g", "12:00", "nr_rej_pl", "wa 12-345", "status", "Z", "typ_zlec", "N",
                    "uwagi", "Klient czeka", "dtr_opis", OpisDowozu, "data_rej", D(6), "godz_rej", "09:00"),
                Dbf.W("zlecenie", 1200, "pozycja", 2, "serwis", 2, "wlasciciel", 1500, "data", D(2), "status", "O"));
            Dbf.TabelaW(dir, "zlec_op", PolaLinii + "; kod C(10); opis_bis C(60)",
                Dbf.W("zlecenie", 10, "pozycja", 1, "licz_porz", 1, "kod", "OL01", "opis_bis", "", "jednostki", 1.5, "stawka", "A", "mechanik", 3, "mech_2", 5, "udzial_2", 40, "doradca", 4, "typ_oper", "",
                    "data_start", D(5), "godz_start", "09:00", "data_rej", D(5), "godz_rej", "09:00"),
                Dbf.W("zlecenie", 10, "pozycja", 1, "licz_porz", 2, "kod", "PRZ", "opis_bis", " dodatkowy", "jednostki", 300.0, "ryczalt", "T", "mechanik", 3));
            // An extra line whose oper_mb becomes the kod and whose two descriptions are joined.
            // Stawka B gives cenar 120.00, and koszt_op 15 is expected as cenaz.
            Dbf.TabelaW(dir, "zlec_dod", PolaLinii + "; oper_mb C(10); opis_1 C(60); opis_2 C(60); koszt_op N(12,2)",
                Dbf.W("zlecenie", 10, "pozycja", 1, "licz_porz", 3, "oper_mb", "MYJ", "opis_1", "Mycie", "opis_2", "auta", "jednostki", 0.5, "stawka", "B", "typ_oper", "", "koszt_op", 15.0, "mechanik", 3));
            Dbf.TabelaW(dir, "rezerw", PolaRezerw,
                Dbf.W("zlecenie", 10, "pozycja", 1, "licz_porz", 4, "indeks", 777, "magazyn", 1, "doradca", 4, "kod_prod", "FILTR-01", "nazwa", "Filtr oleju", "jedn_miary", "szt", "ilosc", 1.0, "rezerwacja", 1.0,
                    "cenaz", 20.0, "cenar", 35.0, "cenas", 35.0, "wart_z", 20.0, "data_rej", D(5), "godz_rej", "10:30"));
            // Invoice 900 for order 10, expected with rodzaj FS. Its expected vat 114.75 is 111.55
            // + 3.20, and wart_u 490.00 is 450 + 40. The 23% VAT row nets 450 + 35 = 485.00.
            // koszt_usl 20 is expected as a separate KOSZTY turnover row. rok is computed at run
            // time from the date four days back.
            Dbf.TabelaW(dir, "faktury", PolaFaktury,
                Dbf.W("time_rej", T(4, "17:00:00"), "data", D(4), "data_s", D(4), "termin", D(-10), "dnia", D(4), "num_ewid", 900, "faktura", 44, "nabywca", 5, "odbiorca", 5, "platnik", 5, "zlecenie", 10,
                    "serwis", 1, "rok", DateTime.Today.AddDays(-4).Year, "wartosc", 646.5, "wart_r_23", 450.0, "wart_m_23", 35.0, "wart_r_8", 40.0, "vat_23", 111.55, "vat_8", 3.2, "koszt_usl", 20.0,
                    "rodzaj", "S", "status", "Z", "platnosc", "G", "opis", "Faktura za naprawę", "zaplacono", 646.5, "opis_1", "Naprawa          silnika"));
            // The first two rows belong to invoice 900. The second carries both current and n_
            // values and is expected twice, as typ_rek 1 at 35.00 and typ_rek 2 at 40.00. The
            // third row points to num_ewid 901, which has no invoice, and is expected to be
            // dropped.
            Dbf.TabelaW(dir, "obroty", PolaObroty,
                Dbf.W("data", D(4), "time_rej", T(4, "17:00:00"), "num_ewid", 900, "kontrahent", 5, "vat", 23, "typ_rek", 1, "licz_porz", 1, "mechanik", 3, "ilosc", 1.5, "cenar", 225.0, "cenas", 225.0,
                    "stawka", 150.0, "kod", "OL01", "opis", "Wymiana oleju", "typ_oper", "U", "jedn_miary", "h", "rodzaj", "FS"),
                Dbf.W("data", D(4), "time_rej", T(4, "17:00:00"), "num_ewid", 900, "kontrahent", 5, "vat", 23, "n_vat", 8, "typ_rek", 2, "licz_porz", 2, "ilosc", 1.0, "cenar", 35.0, "n_ilosc", 1.0, "n_cenar", 40.0,
                    "kod", "FILTR-01", "opis", "Filtr oleju", "indeks", 777, "rodzaj", "FS"),
                Dbf.W("data", D(4), "time_rej", T(4, "18:00:00"), "num_ewid", 901, "vat", 23, "typ_rek", 1, "ilosc", 1.0, "cenar", 10.0, "kod", "X", "rodzaj", "FS"));
            // Employee 3 is expected as typ_prac M with pracownik 3, and 1004 as typ_prac D with
            // pracownik 4. Neither goes through the CV_PRA mapping used for orders.
            Dbf.TabelaW(dir, "schedul", PolaSchedul,
                Dbf.W("data", D(1), "godzina", "10:30", "czas", 60, "klient", 5, "pozycja", 1, "pracownik", 3, "zlec_time", T(1, "10:30:00"), "status", "P", "opis", "Wymiana opon", "osoba", "Jan"),
                Dbf.W("data", D(1), "godzina", "12:00", "czas", 30, "klient", 5, "pracownik", 1004, "zlec_time", T(1, "12:00:00"), "opis", "Konsultacja"));
            // pracownik and prac_rej 3 are expected as 23 through the old_kod_pr mapping. The
            // unset prac_upd and prac_akt are expected as 0, and termin is merged with termin_g.
            Dbf.TabelaW(dir, "crm", PolaCrm,
                Dbf.W("time_rej", T(2, "11:00:00"), "termin", D(-5), "termin_g", "09:30", "kontrahent", 5, "pracownik", 3, "prac_rej", 3, "status", "N", "dotyczy", "Przypomnienie o przeglądzie", "tresc", "Zadzwonić"));
            // The second clock entry has an empty stop, and SRV_RTC is expected to give it a
            // data_stop equal to its start.
            Dbf.TabelaW(dir, "LISTA_ZL", "dnia D; start C(5); stop C(5); zlecenie N(8,0); czynnosc N(8,0); mechanik N(4,0)",
                Dbf.W("dnia", D(5), "start", "09:00", "stop", "10:30", "zlecenie", 10, "czynnosc", 1, "mechanik", 3),
                Dbf.W("dnia", D(5), "start", "11:00", "stop", "", "zlecenie", 10, "czynnosc", 2, "mechanik", 3));
            return dir;
        }

        /// <summary>
        /// Seeds the employee mapping and hourly rates the expectations depend on. Old code 3
        /// appears twice: under old_kod_mc it maps to 22 (mechanics, advisors on orders, the clock)
        /// and under old_kod_pr to 23 (CRM). Rate codes A and B supply the 150.00 and 120.00 line
        /// prices.
        /// </summary>
        static void Przygotuj(string db)
        {
            Cv.Exec(db, "INSERT INTO CV_PRA (kod, old_kod_dr) VALUES (21, 4); INSERT INTO CV_PRA (kod, old_kod_mc) VALUES (22, 3), (24, 1003); INSERT INTO CV_PRA (kod, old_kod_pr) VALUES (23, 3); "
                + "INSERT INTO SRV_STAWKI (kod, cenas) VALUES ('0', 100), ('A', 150), ('B', 120)");
        }

        /// <summary>
        /// Runs the transfer and returns its captured output. It fails the test as soon as the
        /// output contains "ERO", before any data assertion runs.
        /// </summary>
        static string Uruchom(string db, string dir, string tryb)
        {
            string o = Transfer("SRV", db, dir, "30", tryb);
            Assert.DoesNotContain("ERO", o);
            return o;
        }

        /// <summary>
        /// Full run in mode "23": every source table is transferred and checked field by field in
        /// its target table.
        /// </summary>
        [Fact]
        public void TransferSrvWypelniaTabele()
        {
            string db = Cv.NewDatabase("cvt_srv");
            Przygotuj(db);
            Uruchom(db, Folder(), "23");

            // klienci w oknach po 1000 kodów, kontakt z telefonem
            Assert.Equal("5:Jan Kowalski:G:5.00:2.00,1500:Firma Żółw sp. z o.o.::0.00:0.00", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', kod, nazwa, forma, rabat_t, rabat_u) ORDER BY kod) FROM CV_ODB"));
            // The two phone fields are expected concatenated in komorka, and again without the
            // space in komorka_0.
            Assert.Equal("5|Jan|601 202303|601202303|jan@example.pl", S(db, "SELECT CONCAT_WS('|', kod, nazwisko, komorka, komorka_0, email) FROM CV_KTK"));

            Assert.Equal("ZFA1880000|WA12345|0000000007||5", S(db, "SELECT CONCAT_WS('|', nr_nadwoz, nr_rej, nr_komis, kod_bis, wlasciciel) FROM SRV_POJAZDY WHERE pozycja=1"));
            Assert.Equal("PUNTO|OL01|1.500|225.00|A", S(db, "SELECT CONCAT_WS('|', model_typ, kod, jednostki, kwota, stawka) FROM SRV_JEDNOST"));
            Assert.Equal("Naprawa bieżąca|701|T|T|", S(db, "SELECT CONCAT_WS('|', opis, konto_u, typ_p, typ_s, typ_g) FROM SRV_DEKS"));
            Assert.Equal("Wymiana oleju silnikowego|10.00", S(db, "SELECT CONCAT_WS('|', opis, max_rab) FROM SRV_KATALOG WHERE kod='OL01'"));

            // zlecenia w oknach po 1000 numerów, pracownicy przez CV_PRA, serwis 0 to 1
            Assert.Equal("10:1:22:21:24:WA12345,1200:2:0:0:0:", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', zlecenie, serwis, doradca_1, doradca_2, mistrz, nr_rej) ORDER BY zlecenie) FROM SRV_ZLECENIA"));
            // Each expected value is a date from D combined with the order's HH:mm field and
            // seconds set to 00.
            Assert.Equal(T(5, "08:15:00") + "|" + T(4, "16:40:00") + "|" + T(3, "12:00:00") + "|" + OpisDowozu, S(db, "SELECT CONCAT_WS('|', time_start, time_stop, termin, dtr_opis) FROM SRV_ZLECENIA WHERE zlecenie=10"));

            // pozycje zlecenia: stawka godzinowa z SRV_STAWKI, ryczałt, dodatki i części; pusty numer pracownika zostaje 0
            Assert.Equal("1:U:OL01:Wymiana oleju silnikowego:1.500:150.00:22:0:0:0:0:21",
                S(db, "SELECT CONCAT_WS(':', licz_porz, typ_oper, kod, opis, ilosc, cenar, mech_1, mech_2, mech_3, mech_4, mech_5, doradca) FROM SRV_ZLEC_DET WHERE licz_porz=1"));
            // Lump-sum line: ilosc becomes 1 and the source units move to rbg.
            Assert.Equal("2:T:1.000:300.00", S(db, "SELECT CONCAT_WS(':', licz_porz, ryczalt, ilosc, rbg) FROM SRV_ZLEC_DET WHERE licz_porz=2"));
            Assert.Equal("3:MYJ:Mycie auta:120.00:15.00", S(db, "SELECT CONCAT_WS(':', licz_porz, kod, opis, cenar, cenaz) FROM SRV_ZLEC_DET WHERE licz_porz=3"));
            Assert.Equal("4:C:FILTR-01:777:35.00:20.00:21", S(db, "SELECT CONCAT_WS(':', licz_porz, typ_oper, kod, indeks, cenar, cenaz, doradca) FROM SRV_ZLEC_DET WHERE licz_porz=4"));

            // faktura, VAT i obroty powiązane fak_id; obrót bez faktury usunięty, koszt usług jako wiersz KOSZTY
            string fak = S(db, "SELECT fak_id FROM SRV_FAKTURY WHERE num_ewid=900");
            Assert.Equal("FS|646.50|114.75|490.00|35.00|10", S(db, "SELECT CONCAT_WS('|', rodzaj, wartosc, vat, wart_u, wart_m, zlecenie) FROM SRV_FAKTURY"));
            Assert.Equal("23:485.00:111.55,8:40.00:3.20", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', stawka, netto, vat) ORDER BY stawka DESC) FROM SRV_VAT WHERE fak_id=" + fak));
            Assert.Equal("1::OL01:225.00:22:1.50,2:1:FILTR-01:35.00:0:0.00,2:2:FILTR-01:40.00:0:0.00,999::KOSZTY:0.00:0:0.00",
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', licz_porz, typ_rek, kod, cenar, mech_1, rbg) ORDER BY licz_porz, typ_rek) FROM SRV_OBROTY WHERE fak_id=" + fak));
            Assert.Equal("20.00|20.00|23", S(db, "SELECT CONCAT_WS('|', cenaz, koszt_op, vat) FROM SRV_OBROTY WHERE kod='KOSZTY'"));
            // Checks both that the row for invoice 901 is gone and that no turnover is left
            // unlinked with fak_id 0.
            Assert.Equal("0", S(db, "SELECT COUNT(*) FROM SRV_OBROTY WHERE num_ewid=901 OR fak_id=0"));

            // grafik, CRM i zegar czasu pracy
            Assert.Equal("M:3:" + T(1, "10:30:00") + ",D:4:" + T(1, "12:00:00"), S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', typ_prac, pracownik, data) ORDER BY data) FROM SRV_GRAFIK"));
            Assert.Equal("5|23|23|0|0|" + T(-5, "09:30:00") + "|Zadzwonić", S(db, "SELECT CONCAT_WS('|', kontrahent, pracownik, prac_rej, prac_upd, prac_akt, termin, tresc) FROM CV_CRM"));
            Assert.Equal("1:22:" + T(5, "09:00:00") + ":" + T(5, "10:30:00") + ",2:22:" + T(5, "11:00:00") + ":" + T(5, "11:00:00"),
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', czynnosc, mechanik, data_start, data_stop) ORDER BY czynnosc) FROM SRV_RTC"));
        }

        /// <summary>
        /// One source folder, two databases. The first run uses modes EVB and KOMIS; the second
        /// uses ID.
        /// </summary>
        [Fact]
        public void TrybyKOMIS_EVB_ID()
        {
            string dir = Folder();
            string db = Cv.NewDatabase("cvt_srv_evb");
            Przygotuj(db);
            Uruchom(db, dir, "23EVB KOMIS");
            // komis: numer 1..999 przechodzi do kod_bis
            Assert.Equal("0000000000|007,0000012345|", S(db, "SELECT GROUP_CONCAT(CONCAT_WS('|', nr_komis, kod_bis) ORDER BY pozycja) FROM SRV_POJAZDY"));
            // EVB: kartoteki i zlecenia tak, faktury, grafik, CRM i zegar nie
            Assert.Equal("2", S(db, "SELECT COUNT(*) FROM SRV_ZLECENIA"));
            // EVB mode is expected to skip invoices, schedule, CRM and the work clock. Cards and
            // orders are still transferred.
            Assert.Equal("0", S(db, "SELECT (SELECT COUNT(*) FROM SRV_FAKTURY) + (SELECT COUNT(*) FROM SRV_GRAFIK) + (SELECT COUNT(*) FROM CV_CRM) + (SELECT COUNT(*) FROM SRV_RTC)"));

            // A new database, so counts from the EVB run cannot leak into this check.
            db = Cv.NewDatabase("cvt_srv_id");
            Przygotuj(db);
            Uruchom(db, dir, "23ID");
            // Mode "23ID" is expected to leave customers, orders, invoices and schedule empty.
            Assert.Equal("0", S(db, "SELECT (SELECT COUNT(*) FROM CV_ODB) + (SELECT COUNT(*) FROM SRV_ZLECENIA) + (SELECT COUNT(*) FROM SRV_FAKTURY) + (SELECT COUNT(*) FROM SRV_GRAFIK)"));
        }
    }
}
