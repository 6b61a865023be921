using System;
using System.IO;
using Xunit;
using static cvtransfer.Tests.Cv;

namespace cvtransfer.Tests
{
    public class MgzTests
    {

        const string PolaKontr = "kod N(6,0); strefa N(3,0); przydzial N(4,0); vip N(1,0); nazwa C(60); nazwa_1 C(60); nazwa_2 C(60); nazwa_3 C(60); nazwa_4 C(60); info C(254); archiw C(1); nip C(20); nip_0 C(20); "
            + "kod_bis C(20); kod_lit C(20); status C(1); kraj C(2); ext_id C(20); system C(10); system_opr C(10); dost_plat C(10); dost_gwar C(10); bank_3 C(40); bank_2 C(40); time_rej T; time_upd T; data_opr D; dost_spos C(3)";
        const string PolaOdbiorcy = PolaKontr + "; platnik N(6,0); termin N(3,0); kredyt_1 N(12,2); kredyt_2 N(12,2); rabat N(6,2); rabat_2 N(6,2); zgoda C(1); zgoda_2 C(1); forma C(1); kod_ceny C(2); "
            + "tel_1 C(20); tel_2 C(20); e_mail C(50); odbiera C(40); kontakt C(40)";
        const string PolaCennik = "indeks N(8,0); dostawca N(6,0); dostawa N(2,0); vat N(2,0); grupa_zam N(2,0); grupa_rem N(2,0); waga N(10,3); opak_jedn N(10,3); marza N(6,2); marza_2 N(6,2); kod_prod C(25); nazwa C(60); "
            + "nazwa_brd C(60); producent C(25); kod_dostaw C(25); pkwiu C(25); jedn_miary C(5); jedn_m2 C(5); zamiennik C(25); info_1 C(40); info_2 C(40); info_3 C(40); info_4 C(40); info_5 C(40); info_6 C(40); uzup C(4); "
            + "status_1 C(1); status_2 C(1); status_3 C(1); status_4 C(1); status_5 C(1); status_6 C(1); zestaw C(1); typ_zest C(1); kat_tow C(3); certyfikat C(20); kod_nc C(10); kat_1 C(10); kat_2 C(10); "
            + "user_rej C(10); user_upd C(10); data_cert D; time_rej T; time_upd T";
        const string PolaMagazyn = "indeks N(8,0); stan N(12,3); stan_dp N(12,3); stan_wz N(12,3); cenaz N(12,2); cenad N(12,2); cenas N(12,2); stan_min N(12,3); stan_max N(12,3); stan_opt N(12,3); roznice_m N(12,3); "
            + "remanent N(12,3); stan_pr N(12,3); stan_pr_wz N(12,3); typ_zam C(3); lokal C(10); lokal_rez C(10); first_op D; data_d D";
        const string PolaDepozyty = "num_ewid N(8,0); kontrah N(8,0); pozycja N(8,0); indeks N(8,0); wartosc N(12,2); cenas N(12,2); ilosc N(12,3); status C(1); kod_prod C(25); nazwa C(60); jedn_miary C(5); "
            + "opis_1 C(60); opis_2 C(60); opis_3 C(60); opis_4 C(60); opis_5 C(60); uwagi_1 C(60); uwagi_2 C(60); lokal C(10); lokal_rez C(10); rodzaj C(1); magazyn N(2,0); kontr_naz C(60); waluta C(3); waluta_s C(3); "
            + "termin D; data D; godzina C(8); data_rej D; godz_rej C(8); data_zwr D; godz_zwr C(8); data_sks D; godz_sks C(8); data_pot D; godz_pot C(8); data_mm D; godz_mm C(8)";
        const string PolaCrm = "time_rej T; termin D; termin_g C(5); czas N(4,0); kontrahent N(8,0); kategoria N(3,0); sub_kat N(3,0); zlecenie N(8,0); pracownik N(4,0); prac_rej N(4,0); prac_upd N(4,0); prac_akt N(4,0); "
            + "prac_del N(4,0); prac_kon N(4,0); time_upd T; time_akt T; time_del T; time_kon T; status C(1); typ_kontr C(1); dotyczy C(60); zgoda C(1); zgoda_2 C(1); not_flup C(1); poziom C(1); wizyta C(10); "
            + "kontr_kat C(10); klasa_1 C(1); klasa_2 C(1); klasa_3 C(1); klasa_4 C(1); klasa_5 C(1); osoba C(40); tel_osoba C(20); em_osoba C(60); tresc M; tresc_kon M";
        const string PolaFaktury = "magazyn N(2,0); nabywca N(8,0); odbiorca N(8,0); platnik N(8,0); faktura N(8,0); rok N(4,0); punkty_in N(8,0); punkty_out N(8,0); num_ewid N(8,0); zal_proc N(2,0); prac_rej N(4,0); "
            + "wartosc N(12,2); vat N(12,2); zaplacono N(12,2); doplata N(12,2); zal_kwt N(12,2); zal_vat N(12,2); dnia D; termin D; time_rej T; data D; data_s D; platnosc C(1); opis C(60); opis_dod C(60); "
            + "rejestr C(1); stat_fisk C(1); kontr_kat C(10); sprzedawca C(10); rodzaj C(1); format C(10); stat_ue C(1); uwagi_7 C(60)";
        const string PolaDostawy = "magazyn N(2,0); dostawca N(8,0); faktura N(8,0); rok N(4,0); prac_rej N(4,0); num_ewid N(8,0); num_wewn N(8,0); rok_wewn N(4,0); wartosc_z N(12,2); zaplacono N(12,2); doplata N(12,2); "
            + "dnia D; termin D; time_rej T; data D; data_wp D; z_dnia D; platnosc C(1); opis C(60); opis_dod C(60); rejestr C(1); kontr_kat C(10); dokument C(30); stat_ue C(1)";
        const string PolaZamArc = "magazyn N(2,0); num_ewid N(8,0); zamowienie N(8,0); rok N(4,0); kontrahent N(8,0); platnik N(8,0); prac_rej N(4,0); prac_upd N(4,0); prac_exp N(4,0); data D; termin D; data_rez D; "
            + "crm T; time_rej T; time_upd T; time_exp T; transfer T; sms_ready T; sms_sent T; godzina C(8); opis C(60); nr_vin C(17); kontr_kat C(10); zam_ktr C(20); priorytet C(3); blok C(1); osoba C(40); "
            + "tel_osoba C(20); info C(60); waluta_s C(3); waluta_r C(3); dost_data D; dost_baza C(20); dost_spos C(3); dost_plat C(10); dost_gwar C(10); dost_inne C(20); sms_blok C(1)";
        const string PolaWydania = "magazyn N(2,0); num_ewid N(8,0); wydanie N(8,0); rok N(4,0); kontrahent N(8,0); platnik N(8,0); prac_rej N(4,0); prac_upd N(4,0); data D; time_rej T; time_upd T; godzina C(8); "
            + "opis C(60); kontr_kat C(10); numer_dost C(20); priorytet C(3); blok C(1)";
        const string PolaRejestr = "num_ewid N(8,0); kontrahent N(8,0); time_rej T; data D; wart_z N(12,2); wart_r N(12,2); wart_s N(12,2); wart_r_23 N(12,2); wart_r_22 N(12,2); wart_r_19 N(12,2); wart_r_8 N(12,2); "
            + "wart_r_7 N(12,2); wart_r_6 N(12,2); wart_r_5 N(12,2); wart_r_3 N(12,2); wart_r_0 N(12,2); wart_r_zw N(12,2); wart_r_np N(12,2); vat_23 N(12,2); vat_22 N(12,2); vat_19 N(12,2); vat_8 N(12,2); vat_7 N(12,2); "
            + "vat_6 N(12,2); vat_5 N(12,2); vat_3 N(12,2); rodzaj C(2); dokument C(20); dokument_k C(20); z_dnia D; vin C(17); komis C(10); nr_rej C(10); kontr_kat C(10); konto_1 C(20); konto_2 C(20); user C(10)";
        const string PolaObroty = "indeks N(8,0); num_ewid N(8,0); kontrahent N(8,0); vat N(2,0); ilosc N(12,3); stan N(12,3); cenaz N(12,2); cenar N(12,2); cenas N(12,2); rodzaj C(2); typ_rek C(1); kontr_kat C(10); "
            + "data D; time_rej T; data_prod D; bar_code C(20)";
        const string PolaDosPart = "indeks N(8,0); num_ewid N(8,0); dostawca N(8,0); cenaz N(12,2); weszlo N(12,3); zeszlo N(12,3); stan N(12,3); taryfa C(12); lokal C(10); seria C(20); kom_zwol C(20); kraj C(2); "
            + "kontr_kat C(10); data D; data_waz D; time_rej T";
        const string PolaZamPar = "num_ewid N(8,0); indeks N(8,0); licz_porz N(4,0); wskaznik N(1,0); prac_rej N(4,0); prac_upd N(4,0); prac_del N(4,0); data D; data_real D; time_rej T; time_upd T; time_del T; "
            + "cenar N(12,2); cenas N(12,2); cenaz N(12,2); ilosc N(12,3); rezerwacja N(12,3); realizacja N(12,3); godzina C(8); priorytet C(3); waluta_s C(3); waluta_r C(3); kontr_kat C(10); komentarz C(60)";
        const string PolaWydPart = "num_ewid N(8,0); indeks N(8,0); licz_porz N(4,0); wskaznik N(1,0); data D; data_real D; cenar N(12,2); cenas N(12,2); cenaz N(12,2); ilosc N(12,3); rezerwacja N(12,3); "
            + "realizacja N(12,3); godzina C(8); priorytet C(3); kontr_kat C(10)";
        const string PolaWplaty = "data D; status C(3); magazyn N(2,0); num_ewid N(8,0); faktura N(8,0); kontrahent N(8,0); kwota N(12,2); kwota_dew N(12,2); data_dok D; godz_dok C(8); data_rej D; godzina C(8); "
            + "typ_kontr C(1); kierunek C(1); opis C(60); waluta C(3); f_zal_vat N(12,2); f_zal_vad N(12,2); f_zal_proc N(2,0); f_zal_nr N(8,0); f_zal_rk N(4,0); f_zal_op C(60); f_zal_opd C(60); f_zal_op_1 C(60); f_zal_dt D";

        static void Magazyn(string dir, int nr, decimal cena, decimal stan_wz)
        {
            string mag = Path.Combine(dir, "mag_" + nr.ToString("00"));
            Dbf.Baza(mag, "MGZ_" + nr.ToString("00") + ".DBC");
            Dbf.TabelaW(mag, "magazyn", PolaMagazyn,
                Dbf.W("indeks", 1001, "stan", 10.0, "stan_wz", stan_wz, "cenaz", cena - 2, "cenas", cena, "stan_min", 2.0, "stan_max", 20.0, "stan_opt", 8.0, "typ_zam", "A", "lokal", "R" + nr, "data_d", D(20), "stan_pr", 9.0),
                Dbf.W("indeks", 1002, "stan", -3.0, "cenas", 0, "first_op", D(400)),
                Dbf.W("indeks", 1003, "stan", 0, "stan_wz", 0, "first_op", D(400), "data_d", D(400)));
            if (nr == 1)
            {
                Dbf.TabelaW(mag, "rejestr", PolaRejestr,
                    Dbf.W("num_ewid", 500, "kontrahent", 5, "time_rej", T(10, "10:15:00"), "data", D(10), "wart_s", 123.0, "wart_r", 123.0, "wart_z", 80.0, "wart_r_23", 100.0, "vat_23", 23.0, "wart_r_8", 50.0, "vat_8", 4.0,
                        "rodzaj", "FV", "dokument", "FV 11/2024", "dokument_k", "000123 SRV 000045  2", "kontr_kat", "DETAL"),
                    Dbf.W("num_ewid", 501, "kontrahent", 7, "time_rej", T(9, "09:00:00"), "data", D(9), "wart_z", 200.0, "wart_r_23", 200.0, "vat_23", 46.0, "rodzaj", "PZ", "dokument", "PZ 3", "dokument_k", "FZ 77/2024"),
                    Dbf.W("num_ewid", 502, "time_rej", T(9, "09:30:00"), "data", D(9), "rodzaj", "NV", "dokument", "NV 1", "dokument_k", "          "));
                Dbf.TabelaW(mag, "obroty", PolaObroty,
                    Dbf.W("indeks", 1001, "num_ewid", 500, "kontrahent", 5, "vat", 23, "ilosc", -2.0, "stan", 8.0, "cenaz", 8.0, "cenar", 50.0, "cenas", 50.0, "rodzaj", "FV", "data", D(10), "time_rej", T(10, "10:15:00"), "bar_code", "590123"),
                    Dbf.W("indeks", 1002, "num_ewid", 599, "vat", 23, "ilosc", -1.0, "cenar", 1.0, "rodzaj", "FV", "data", D(10), "time_rej", T(10, "11:00:00")));
                Dbf.TabelaW(mag, "dos_part", PolaDosPart,
                    Dbf.W("indeks", 1001, "num_ewid", 501, "dostawca", 7, "cenaz", 8.0, "weszlo", 25.0, "stan", 5.0, "taryfa", "T1", "kraj", "PL", "data", D(9), "time_rej", T(9, "09:00:00")),
                    Dbf.W("indeks", 1002, "num_ewid", 598, "dostawca", 7, "cenaz", 1.0, "weszlo", 1.0, "stan", 0, "data", D(9)),
                    Dbf.W("indeks", 1003, "num_ewid", 597, "dostawca", 7, "cenaz", 1.0, "weszlo", 1.0, "stan", 1.0, "data", D(9)));
                Dbf.TabelaW(mag, "zam_paro", PolaZamPar,
                    Dbf.W("num_ewid", 600, "indeks", 1001, "licz_porz", 1, "wskaznik", 3, "data", D(8), "godzina", "10:00:00", "cenar", 50.0, "ilosc", 4.0, "rezerwacja", 2.0, "prac_rej", 3, "komentarz", "pilne"),
                    Dbf.W("num_ewid", 699, "indeks", 1002, "licz_porz", 1, "data", D(8), "godzina", "11:00:00", "ilosc", 1.0));
                Dbf.TabelaW(mag, "zam_pard", PolaZamPar,
                    Dbf.W("num_ewid", 610, "indeks", 1002, "licz_porz", 1, "data", D(7), "godzina", "12:00:00", "cenaz", 1.5, "ilosc", 10.0));
                Dbf.TabelaW(mag, "wyd_part", PolaWydPart,
                    Dbf.W("num_ewid", 620, "indeks", 1001, "licz_porz", 1, "data", D(6), "godzina", "13:00:00", "cenar", 50.0, "ilosc", 1.0));
            }
            else
            {
                Dbf.TabelaW(mag, "rejestr", PolaRejestr);
                Dbf.TabelaW(mag, "obroty", PolaObroty);
                Dbf.TabelaW(mag, "dos_part", PolaDosPart);
                Dbf.TabelaW(mag, "zam_paro", PolaZamPar);
                Dbf.TabelaW(mag, "zam_pard", PolaZamPar);
                Dbf.TabelaW(mag, "wyd_part", PolaWydPart);
            }
        }

        static string Folder()
        {
            string dir = Dbf.Folder("MGZ.DBC");
            Dbf.TabelaW(dir, "dostawcy", PolaKontr,
                Dbf.W("kod", 7, "nazwa", "Hurtownia Łożysk", "nip", "525-00-00-000", "bank_3", "12345", "dost_spos", "KUR", "time_rej", T(200, "08:00:00")));
            Dbf.TabelaW(dir, "odbiorcy", PolaOdbiorcy,
                Dbf.W("kod", 5, "nazwa", "Warsztat Źdźbło", "forma", "P", "termin", 21, "rabat", 3.0, "tel_1", "601 601", "tel_2", "601", "e_mail", "biuro@zdzblo.pl", "kontakt", "Ewa", "dost_spos", "OSB"),
                Dbf.W("kod", 1200, "nazwa", "Drugi klient", "dost_spos", "   "));
            Dbf.TabelaW(dir, "kontakty", "kod N(6,0); rodzaj C(1); imie C(30); nazwisko C(40); plec C(1); tytul C(20); kod_poczt C(10); miasto C(40); adres C(60); telefon C(20); komorka C(20); e_mail C(60); "
                + "prezes C(1); hobbys C(60); pj_kat C(10); pj_num C(20); dw_num C(20); data_ur D; data_im D; pj_dat D; dw_dat D; time_rej T; time_upd T",
                Dbf.W("kod", 5, "rodzaj", "K", "imie", "Ewa", "nazwisko", "Źdźbło", "komorka", "600 700 800", "e_mail", "ewa@zdzblo.pl", "data_ur", "1980-05-06"));
            Dbf.TabelaW(dir, "magazyny", "magazyn N(2,0); nazwa C(40); konto_dcap C(20); lokaliz C(20)",
                Dbf.W("magazyn", 1, "nazwa", "Główny", "konto_dcap", "330-1"), Dbf.W("magazyn", 2, "nazwa", "Filia"));
            Dbf.TabelaW(dir, "strefy", "kod N(3,0); nazwa C(40)", Dbf.W("kod", 1, "nazwa", "Północ"), Dbf.W("kod", 0, "nazwa", "brak"));
            Dbf.TabelaW(dir, "cennik", PolaCennik,
                Dbf.W("indeks", 1001, "kod_prod", "LOZ-6204", "nazwa", "Łożysko 6204", "jedn_miary", "", "vat", 23, "dostawca", 7, "info_1", "5901234567890", "info_4", "#ab", "uzup", "AN07", "status_1", "P", "status_2", "T", "zestaw", "Z", "typ_zest", "K"),
                Dbf.W("indeks", 1002, "kod_prod", "SMAR-1", "nazwa", "", "jedn_miary", "kg", "vat", 8),
                Dbf.W("indeks", 1003, "kod_prod", "STARY", "nazwa", "Wycofany", "status_5", "X"));
            Dbf.TabelaW(dir, "CENY_DEW", "indeks N(8,0); cenar N(12,2); cenat N(12,2); waluta_r C(3); waluta C(3); taryfa C(12); jak_rej C(1); jak_upd C(1); time_rej T; time_upd T",
                Dbf.W("indeks", 1002, "cenar", 15.5, "cenat", 3.5, "waluta_r", "EUR", "waluta", "USD", "taryfa", "TAR-1", "jak_rej", "A", "time_rej", T(30, "10:00:00")));
            Dbf.TabelaW(dir, "depozyty", PolaDepozyty,
                Dbf.W("num_ewid", 1, "kontrah", 5, "pozycja", 1, "indeks", 1001, "ilosc", 4.0, "wartosc", 200.0, "cenas", 50.0, "status", "A", "kod_prod", "LOZ-6204", "nazwa", "Łożysko", "uwagi_1", "do odbioru",
                    "uwagi_2", "w piątek", "magazyn", 1, "data", D(15), "godzina", "14:20:30", "termin", D(-15)));
            Dbf.TabelaW(dir, "ceny_spe", "indeks N(8,0); kontrahent N(8,0); cenas N(12,2); cenar N(12,2); waluta_s C(3); waluta_r C(3); time_rej T; data_str D; data_waz D",
                Dbf.W("indeks", 1001, "kontrahent", 5, "cenas", 45.0, "cenar", 44.0, "waluta_s", "PLN", "waluta_r", "PLN", "data_str", D(30), "data_waz", D(-30)));
            Dbf.TabelaW(dir, "crm", PolaCrm,
                Dbf.W("time_rej", T(3, "08:00:00"), "termin", D(-2), "termin_g", "10:15", "kontrahent", 5, "pracownik", 3, "status", "N", "tresc", "Oferta na łożyska"));
            Dbf.TabelaW(dir, "faktury", PolaFaktury,
                Dbf.W("magazyn", 1, "nabywca", 5, "odbiorca", 5, "platnik", 5, "faktura", 11, "rok", DateTime.Today.AddDays(-10).Year, "num_ewid", 500, "wartosc", 123.0, "vat", 27.0, "zaplacono", 50.0,
                    "zal_kwt", 12.3, "zal_vat", 2.3, "zal_proc", 23, "time_rej", T(10, "10:15:00"), "data", D(10), "data_s", D(10), "termin", D(-4), "dnia", D(10), "platnosc", "G", "opis", "Sprzedaż łożysk",
                    "rodzaj", "S", "sprzedawca", "AK", "uwagi_7", "zaliczka"));
            Dbf.TabelaW(dir, "dostawy", PolaDostawy,
                Dbf.W("magazyn", 1, "dostawca", 7, "faktura", 77, "num_ewid", 501, "wartosc_z", 246.0, "time_rej", T(9, "09:00:00"), "data", D(9), "z_dnia", D(11), "dokument", "FZ 77/2024", "platnosc", "P"));
            Dbf.TabelaW(dir, "zam_arco", PolaZamArc,
                Dbf.W("magazyn", 1, "num_ewid", 600, "zamowienie", 31, "kontrahent", 5, "data", D(8), "godzina", "10:00:00", "prac_rej", 3, "opis", "Zamówienie klienta", "priorytet", "PIL", "blok", "N", "dost_spos", "KUR"));
            Dbf.TabelaW(dir, "zam_arcd", PolaZamArc,
                Dbf.W("magazyn", 1, "num_ewid", 610, "zamowienie", 32, "kontrahent", 7, "data", D(7), "godzina", "12:00:00", "blok", "X", "dost_spos", "   "));
            Dbf.TabelaW(dir, "wydania", PolaWydania,
                Dbf.W("magazyn", 1, "num_ewid", 620, "wydanie", 33, "kontrahent", 5, "data", D(6), "godzina", "13:00:00", "blok", "N"));
            Dbf.TabelaW(dir, "wplaty", PolaWplaty,
                Dbf.W("data", D(10), "status", "", "magazyn", 1, "num_ewid", 500, "faktura", 11, "kontrahent", 5, "kwota", 50.0, "data_dok", D(10), "godz_dok", "10:15:00", "data_rej", D(5), "godzina", "12:00:00",
                    "typ_kontr", "O", "kierunek", "P", "opis", "Wpłata gotówką"),
                Dbf.W("data", D(4), "status", "OLD", "magazyn", 1, "num_ewid", 700, "kontrahent", 5, "kwota", 12.3, "f_zal_vat", 2.3, "f_zal_proc", 23, "f_zal_nr", 9, "f_zal_rk", 2024, "data_dok", D(4),
                    "godz_dok", "08:00:00", "data_rej", D(4), "godzina", "08:05:00", "typ_kontr", "O", "kierunek", "P", "f_zal_op", "Zaliczka", "f_zal_dt", D(4)));
            Dbf.TabelaW(dir, "rab_gr", "kontrahent N(8,0); indeks N(8,0); grupa_1 N(8,3); grupa_2 N(8,3); grupa_3 N(8,3); grupa_4 N(8,3); grupa_5 N(8,3); grupa_6 N(8,3); grupa_7 N(8,3); grupa_8 N(8,3); grupa_9 N(8,3); "
                + "marza_1 N(8,3); marza_2 N(8,3); marza_3 N(8,3); rabat_1 N(8,3); rabat_2 N(8,3); rabat_3 N(8,3); oznaczenie C(20); nazwa C(60)",
                Dbf.W("kontrahent", 5, "indeks", 150, "nazwa", "poza zakresem"),
                Dbf.W("kontrahent", 5, "indeks", 7, "grupa_1", 5.0, "rabat_1", 2.5, "oznaczenie", "G7", "nazwa", "Łożyska"));
            Dbf.TabelaW(dir, "ksh_dek", "kod N(4,0); symbol C(10); nazwa C(60); konto C(20); konto_4 C(20); konto_5 C(20); archiw C(1)",
                Dbf.W("kod", 1, "symbol", "FV", "nazwa", "Faktura sprzedaży", "konto", "200"));
            Dbf.TabelaW(dir, "zamien", "kod_prod C(25); kod_prod_z C(25)",
                Dbf.W("kod_prod", "LOZ-6204", "kod_prod_z", "LOZ-6204-2RS"), Dbf.W("kod_prod", "A+B", "kod_prod_z", "C"), Dbf.W("kod_prod", "", "kod_prod_z", "D"));
            Dbf.TabelaW(dir, "zestawy", "indeks N(8,0); indeks_bis N(8,0); ilosc N(12,3)", Dbf.W("indeks", 1001, "indeks_bis", 1002, "ilosc", 0.5));
            Magazyn(dir, 1, 10.0m, 3.0m);
            Magazyn(dir, 2, 12.0m, 4.0m);
            return dir;
        }

        static string Uruchom(string db, string dir, string tryb)
        {
            Cv.Exec(db, "INSERT INTO CV_PRA (kod, old_kod_dr, old_kod_mc, old_kod_pr) VALUES (31, 90, 91, 3)");
            return Transfer("MGZ", db, dir, "30", tryb);
        }

        [Fact]
        public void TransferMgzWypelniaTabele()
        {
            string db = Cv.NewDatabase("cvt_mgz");
            string o = Uruchom(db, Folder(), "23");

            // kartoteki
            Assert.Equal("7|Hurtownia Łożysk|KUR", S(db, "SELECT CONCAT_WS('|', kod, nazwa, dost_spos) FROM CV_DST"));
            Assert.Equal("5:Warsztat Źdźbło:P:21,1200:Drugi klient::0", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', kod, nazwa, forma, termin) ORDER BY kod) FROM CV_ODB"));
            Assert.Equal("K:Źdźbło:600700800:1980-05-06,O:Ewa:601601601:", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', rodzaj, nazwisko, komorka_0, IFNULL(data_ur, '')) ORDER BY rodzaj) FROM CV_KTK"));
            Assert.Equal("1:Główny,2:Filia", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', magazyn, nazwa) ORDER BY magazyn) FROM MGZ_MAGS"));
            Assert.Equal("1:Północ", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', kod, nazwa)) FROM CV_STREFY"));

            // katalog: cena z ostatniego magazynu, cennik dewizowy, towar X pominięty
            Assert.Equal("1001:Łożysko 6204:szt.:5901234567890:07:AB:K:12.00:PLN,1002:brak nazwy:kg::00:::15.50:EUR",
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', indeks, nazwa, jedn_miary, bar_code, grupa, TRIM(kat_tow), zestaw, cenas, waluta_s) ORDER BY indeks) FROM MGZ_KATALOG"));
            Assert.Equal("1:1001:3.000:R1,2:1001:4.000:R2", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', magazyn, indeks, stan_wz, lokal) ORDER BY magazyn) FROM MGZ_MAGAZYN"));
            Assert.Contains("Magazyn nr: 1 - wartość: 3.000", o);
            Assert.Contains("Magazyn nr: 2 - wartość: 4.000", o);

            Assert.Equal("AKT|5|200.00|" + T(15, "14:20:30") + "|do odbioru\nw piątek", S(db, "SELECT CONCAT_WS('|', status, kontrahent, wartosc, data, REPLACE(uwagi, '\n', '\\n')) FROM MGZ_DEPOZYTY"));
            Assert.Equal("5|1001|45.00|" + D(30) + "|" + D(-30), S(db, "SELECT CONCAT_WS('|', kontrahent, indeks, cenas, time_start, time_stop) FROM MGZ_CEN_SP"));
            Assert.Equal("5|31|" + T(-2, "10:15:00"), S(db, "SELECT CONCAT_WS('|', kontrahent, pracownik, termin) FROM CV_CRM"));

            // dokumenty powiązane z rejestrem przez rej_id, VAT pomniejszony o zaliczkę
            Assert.Equal("S:500:1:123.00:27.00,Z:501:2:246.00:0.00", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', typ_fakt, f.num_ewid, r.num_ewid - 499, f.wartosc, f.vat) ORDER BY typ_fakt) FROM MGZ_FAKTURY f JOIN MGZ_REJESTR r ON r.rej_id=f.rej_id"));
            Assert.Equal("FV:SRV:2:123:45:27.00:27.00,PZ::0:0:0:46.00:46.00", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', rodzaj, system, pozycja, zlecenie, serwis, vat, vat_pln) ORDER BY num_ewid) FROM MGZ_REJESTR"));
            Assert.Equal("S:23:90.00:20.70,S:8:50.00:4.00,Z:23:200.00:46.00",
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', v.rodzaj, v.stawka, v.netto, v.vat) ORDER BY v.num_ewid, v.stawka DESC) FROM MGZ_VAT v JOIN MGZ_FAKTURY f ON f.fak_id=v.fak_id AND f.rej_id=v.rej_id"));
            Assert.Equal("500:1001:-2.000:590123", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', o.num_ewid, o.indeks, o.ilosc, o.seria)) FROM MGZ_OBROTY o JOIN MGZ_REJESTR r ON r.rej_id=o.rej_id"));
            Assert.Equal("0", S(db, "SELECT COUNT(*) FROM MGZ_OBROTY WHERE rej_id=0"));
            // dostawa bez rejestru zostaje tylko ze stanem
            Assert.Equal("501:1,597:0", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', num_ewid, rej_id > 0) ORDER BY num_ewid) FROM MGZ_DOSTAWY"));

            // zamówienia O, D i wydania W z pozycjami przez zama_id; pozycja bez nagłówka usunięta
            Assert.Equal("O:600:31:31:PIL:T,D:610:32:0::,W:620:33:0::",
                S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', a.rodzaj, a.num_ewid, a.numer, p.prac_rej, TRIM(a.typ_zam), p.ulok) ORDER BY a.num_ewid) FROM MGZ_ZAM_ARCH a JOIN MGZ_ZAM_PART p ON p.zama_id=a.zama_id AND p.rodzaj=a.rodzaj"));
            Assert.Equal("0", S(db, "SELECT COUNT(*) FROM MGZ_ZAM_PART WHERE num_ewid=699"));

            // wpłata z pustym statusem do MGZ_WPLATY (z fakturą), ze statusem do CV_ZALICZKI
            Assert.Equal("500|50.00|1|1", S(db, "SELECT CONCAT_WS('|', w.num_ewid, w.kwota, w.rej_id > 0, w.fak_id = f.fak_id) FROM MGZ_WPLATY w JOIN MGZ_FAKTURY f ON f.num_ewid=500"));
            Assert.Equal("700|OLD|NEW|12.30|2.30|23|MGZ", S(db, "SELECT CONCAT_WS('|', num_ewid, status, status_old, kwota, vat, stawka, system_trg) FROM CV_ZALICZKI"));

            // rabaty tylko dla grup poniżej 100, zamienniki bez pustych i z '+', zestawy
            Assert.Equal("5:07:G7:5.000:2.50", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', kontrahent, grupa, oznaczenie, grupa_1, rabat_1)) FROM MGZ_RAB_GR"));
            Assert.Equal("FV:1:Faktura sprzedaży:200", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', symbol, kod, nazwa, konto)) FROM MGZ_KATDOK"));
            Assert.Equal("LOZ-6204:LOZ-6204-2RS", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', kod_prod, kod_prod_z)) FROM MGZ_ZAMIEN"));
            Assert.Equal("1001:1002:0.500", S(db, "SELECT GROUP_CONCAT(CONCAT_WS(':', indeks, indeks_bis, ilosc)) FROM PRD_ZESTAWY"));
        }

        [Fact]
        public void OdrzuconeZamowieniaNieZatrzymujaTransferu()
        {
            string db = Cv.NewDatabase("cvt_mgz_zam");
            Cv.Exec(db, "ALTER TABLE MGZ_ZAM_ARCH ADD CONSTRAINT zam_o CHECK (rodzaj <> 'O'); ALTER TABLE MGZ_ZAM_PART ADD CONSTRAINT zam_d CHECK (rodzaj <> 'D')");
            string o = Run("", Host, db, User, Pass, "MGZ", Folder(), "30", "T", "23");
            Assert.Contains("Transfer MGZ zakończony", o);
            // nagłówki O i pozycje D odrzucone przez serwer, reszta zamówień, wpłaty i rabaty przeniesione dalej
            Assert.Equal("D,W|W|1|1", S(db, "SELECT CONCAT_WS('|', (SELECT GROUP_CONCAT(rodzaj ORDER BY num_ewid) FROM MGZ_ZAM_ARCH), (SELECT GROUP_CONCAT(rodzaj) FROM MGZ_ZAM_PART), (SELECT COUNT(*) FROM MGZ_WPLATY), (SELECT COUNT(*) FROM MGZ_RAB_GR))"));
        }

        [Fact]
        public void TrybMAGnIO_FTR()
        {
            string db = Cv.NewDatabase("cvt_mgz_mag1");
            string o = Uruchom(db, Folder(), "23MAG1 O_FTR");
            Assert.Contains("Ceny pobieraj tylko z magazynu nr: 1", o);
            // ceny tylko z magazynu 1; O_FTR pomija odbiorców, dostawcy zostają
            Assert.Equal("10.00", S(db, "SELECT cenas FROM MGZ_KATALOG WHERE indeks=1001"));
            Assert.Equal("0|1", S(db, "SELECT CONCAT_WS('|', (SELECT COUNT(*) FROM CV_ODB), (SELECT COUNT(*) FROM CV_DST))"));
        }

        [Fact]
        public void TrybEVBBezStanowIDokumentow()
        {
            string db = Cv.NewDatabase("cvt_mgz_evb");
            Uruchom(db, Folder(), "23EVB");
            Assert.Equal("2|2", S(db, "SELECT CONCAT_WS('|', (SELECT COUNT(*) FROM CV_ODB), (SELECT COUNT(*) FROM MGZ_KATALOG))"));
            Assert.Equal("0", S(db, "SELECT (SELECT COUNT(*) FROM MGZ_MAGAZYN) + (SELECT COUNT(*) FROM MGZ_FAKTURY) + (SELECT COUNT(*) FROM MGZ_REJESTR) + (SELECT COUNT(*) FROM MGZ_WPLATY)"));
        }

        [Fact]
        public void TrybIDTylkoWeryfikacja()
        {
            string db = Cv.NewDatabase("cvt_mgz_id");
            Cv.Exec(db, "INSERT INTO MGZ_OBROTY (rej_id, num_ewid, indeks) VALUES (0, 1, 1); INSERT INTO MGZ_ZAM_PART (zama_id, num_ewid) VALUES (0, 1)");
            string o = Uruchom(db, Folder(), "23ID");
            Assert.Contains("Weryfikacja danych", o);
            Assert.Equal("0", S(db, "SELECT (SELECT COUNT(*) FROM MGZ_OBROTY) + (SELECT COUNT(*) FROM MGZ_ZAM_PART) + (SELECT COUNT(*) FROM CV_DST) + (SELECT COUNT(*) FROM MGZ_KATALOG)"));
        }
    }
}
