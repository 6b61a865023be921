/*
 * Builds PRD and KASA source folders of DBF tables in code, runs the transfer into a fresh
 * database, and checks target rows as CONCAT_WS strings. Zlecenie and Paragon each return one row
 * whose value order must match PolaZlecenia or PolaKasa. FolderPrd writes the catalogue, machine,
 * order, operation and material tables that the PRD test reads back. Each test creates its
 * database, calls Uruchom and only then queries. The expected strings therefore record the mapping
 * rules: eight-digit codes, dropped seconds, defaults for empty values, and the VAT rate chosen
 * for a receipt.
 */
using System;
using System.Collections.Generic;
using Xunit;
using static cvtransfer.Tests.Cv;

namespace cvtransfer.Tests
{
    public class PrdKasTests
    {


        /// <summary>
        /// Every PRD and KASA run in this class passes "23" as the last Transfer argument. Only the
        /// program, target database, source folder and day count vary.
        /// </summary>
        static void Uruchom(string program, string db, string dir, string dni)
        {
            Transfer(program, db, dir, dni, "23");
        }

        /// <summary>
        /// Fourteen columns. Zlecenie returns fourteen values in this same order, so a column added
        /// here needs a value added there.
        /// </summary>
        const string PolaZlecenia = "zlecenie N(8,0); numer N(8,0); data D; data_start D; status C(1); hidden L; opis M; info C(100); priorytet N(2,0); kontrahent N(8,0); stat_handl C(1); karta_tech C(20); num_zam C(20); time_kon T";

        static string FolderPrd(List<object[]> zlecenia)
        {
            // Each table below is filled with fixed values that the PRD test then finds again in
            // PRD_KATALOG, PRD_STANOWISKA, PRD_ZLECENIA and PRD_ZLEC_DET.
            string dir = Dbf.Folder("PRD.DBC");
            // The apostrophes in 'MIG' are expected to come out as backticks, and op_ind 42 as kod
            // 00000042.
            Dbf.Tabela(dir, "operacje", "op_ind N(8,0); ind_wyr N(8,0); nazwa C(60); jedn_miary C(5); bar_id C(20); czas_p N(8,0); czas_o N(8,0); info M",
                new object[] { 42, 1001, "Spawanie 'MIG'", "h", "OP42", 30, 5, "Stanowisko spawalnicze" },
                new object[] { 43, 1002, "Malowanie proszkowe", "h", "OP43", 60, 10, "" });
            Dbf.Tabela(dir, "maszyny", "ms_ind N(8,0); bar_id C(20); nazwa C(60); info C(100); serial_no C(30)",
                new object[] { 7, "MS7", "Spawarka Kemppi", "hala północna", "SN-777" });
            Dbf.Tabela(dir, "ZLECENIA", PolaZlecenia, zlecenia.ToArray());
            // Two operations of order 1. The first has machine 7, five workers and start 07:30:15.
            // The second has machine 0, a null data_start and an empty godz_start, which the test
            // expects as 00000000 and 1899-12-30 00:00:00.
            Dbf.Tabela(dir, "ZLEC_OP", "zlecenie N(8,0); operacja N(8,0); lp N(4,0); maszyna N(8,0); data D; data_start D; godz_start C(8); czas_nom N(8,0); czas_real N(8,0); czas_jedn N(8,0); "
                + "opis C(60); info C(100); ilosc N(12,3); jedn_miary C(5); gotowe N(12,3); pracownik N(6,0); prac_2 N(6,0); prac_3 N(6,0); prac_4 N(6,0); prac_5 N(6,0); indeks N(8,0)",
                new object[] { 1, 42, 1, 7, D(5), D(4), "07:30:15", 30, 35, 1, "Spawanie ramy", "", 10.0, "szt", 4.0, 11, 12, 13, 14, 15, 1001 },
                new object[] { 1, 43, 2, 0, D(5), null, "", 60, 0, 1, "Malowanie", "", 10.0, "szt", 0, 21, 0, 0, 0, 0, 1002 });
            // One material row. godz_upd 14:45:59 is expected as time_upd with seconds zeroed
            // (14:45:00), and godz_rej 08:05:00 is joined with data_rej.
            Dbf.Tabela(dir, "REZERW", "zlecenie N(8,0); indeks N(8,0); nazwa C(60); kod_prod C(25); jedn_miary C(5); stat_sp C(1); ilosc N(12,3); rezerwacja N(12,3); gotowe N(12,3); realizacja N(12,3); "
                + "wydano N(12,3); zwrot N(12,3); cenaz N(12,2); wart_z N(12,2); magazyn N(3,0); zestaw C(1); data_rej D; godz_rej C(8); data_upd D; godz_upd C(8)",
                new object[] { 1, 5001, "Profil stalowy 40x40", "PS-40/40", "mb", "S", 12.5, 12.5, 0, 6.0, 6.0, 0.5, 18.4, 230.0, 1, "N", D(6), "08:05:00", D(2), "14:45:59" });
            return dir;
        }

        /// <summary>
        /// numer is 100 + nr and priorytet is nr % 3. For nr = 1 that gives 101 and priority 1.
        /// info "uwagi 1" is read back as komentarz.
        /// </summary>
        static object[] Zlecenie(int nr, string opis, int kontrahent)
        {
            return new object[] { nr, 100 + nr, D(6), D(5), "R", false, opis, "uwagi " + nr, nr % 3, kontrahent, "H", "KT-" + nr, "ZAM/" + nr, null };
        }

        [Fact]
        public void TransferPrdWypelniaKatalogIZlecenia()
        {
            string dir = FolderPrd(new List<object[]> { Zlecenie(1, "Rama spawana żółta", 300), Zlecenie(2, "Drugie", 301) });
            string db = Cv.NewDatabase("cvt_prd");
            Uruchom("PRD", db, dir, "30");

            Assert.Equal("00000042|Spawanie `MIG`|OP42|Stanowisko spawalnicze|1001|30|5", S(db, "SELECT CONCAT_WS('|', kod, opis, bar_code, komentarz, indeks, czas_p, czas_o) FROM PRD_KATALOG WHERE indeks=1001"));
            Assert.Equal("00000007|Spawarka Kemppi|MS7|SN-777|hala północna", S(db, "SELECT CONCAT_WS('|', kod, nazwa, bar_code, serial_no, komentarz) FROM PRD_STANOWISKA"));
            // Column order here differs from the source: info becomes komentarz at the end, and
            // kontrahent 300 passes through unchanged.
            Assert.Equal("1|1|" + D(6) + "|Rama spawana żółta|1|ZAM/1|R|H|KT-1|300|uwagi 1", S(db, "SELECT CONCAT_WS('|', zlecenie, wydzial, data, opis, priorytet, num_zam, status, stat_handl, karta_tech, kontrahent, komentarz) FROM PRD_ZLECENIA WHERE zlecenie=1"));

            // czynności: numer z lp, kod i maszyna ośmiocyfrowe, pięciu pracowników, start z datą i godziną bez sekund
            Assert.Equal("1|00000042|00000007|Spawanie ramy|10.000|4.000|11|100.00|12|13|14|15|" + D(4) + " 07:30:00|PRD",
                S(db, "SELECT CONCAT_WS('|', licz_porz, kod, maszyna, opis, ilosc, gotowe, mech_1, udzial_1, mech_2, mech_3, mech_4, mech_5, time_start, system) FROM PRD_ZLEC_DET WHERE typ_oper='U' AND zlecenie=1 AND licz_porz=1"));
            // Machine 0 still gets eight digits. Unused worker slots are expected as 0, and the
            // missing start date as 1899-12-30.
            Assert.Equal("2|00000043|00000000|21|0|1899-12-30 00:00:00", S(db, "SELECT CONCAT_WS('|', licz_porz, kod, maszyna, mech_1, mech_2, time_start) FROM PRD_ZLEC_DET WHERE typ_oper='U' AND licz_porz=2"));

            // materiały: licz_porz 1, system MGZ, czasy rejestracji i zmiany
            Assert.Equal("1|PS-40/40|Profil stalowy 40x40|12.500|6.000|6.000|0.500|230.00|1|N|S|" + D(6) + " 08:05:00|" + D(2) + " 14:45:00|MGZ",
                S(db, "SELECT CONCAT_WS('|', licz_porz, kod, opis, ilosc, realizacja, wydano, zwrot, wart_z, magazyn, zestaw, stat_sp, time_rej, time_upd, system) FROM PRD_ZLEC_DET WHERE typ_oper='C'"));
        }

        [Fact]
        public void ZleceniaWJednymInsercieWiazaParametryZWierszami()
        {
            var z = new List<object[]>();
            // Twelve orders, each carrying values derived from its own number i: opis "Zlecenie
            // i", kontrahent 300 + i and num_zam "ZAM/i".
            for (int i = 1; i <= 12; i++) z.Add(Zlecenie(i, "Zlecenie " + i, 300 + i));
            string db = Cv.NewDatabase("cvt_prd_param");
            Uruchom("PRD", db, FolderPrd(z), "30");

            Assert.Equal("12", S(db, "SELECT COUNT(*) FROM PRD_ZLECENIA"));
            // Counts rows whose values do not match their own zlecenie number. Any value landing
            // on another order's row makes this nonzero.
            Assert.Equal("0", S(db, "SELECT COUNT(*) FROM PRD_ZLECENIA WHERE opis<>CONCAT('Zlecenie ', zlecenie) OR kontrahent<>300+zlecenie OR num_zam<>CONCAT('ZAM/', zlecenie)"));
        }

        /// <summary>
        /// Ten header columns, then seven net baskets, then four VAT baskets, then the remaining
        /// fields. Paragon appends its values in exactly this sequence.
        /// </summary>
        const string PolaKasa = "data D; data_rej D; godzina C(8); num_ewid N(8,0); faktura N(8,0); rok N(4,0); opis C(40); opis_dod C(40); rodzaj C(1); wartosc N(12,2); "
            + "netto_23 N(12,2); netto_22 N(12,2); netto_8 N(12,2); netto_7 N(12,2); netto_0 N(12,2); netto_zw N(12,2); netto_np N(12,2); vat_23 N(12,2); vat_22 N(12,2); vat_8 N(12,2); vat_7 N(12,2); "
            + "odbiorca N(8,0); platnik N(8,0); kart_cent N(8,0); kartoteka C(1); platnosc C(1); termin D; wart_t N(12,2); waluta C(3); kurs N(10,4); tab_num C(20); tab_dat D; oddzial N(3,0); "
            + "zaplacono N(12,2); doplata N(12,2); dnia D; sprzedawca C(10); uwaga_1 C(60); uwaga_2 C(60); uwaga_3 C(60); uwaga_4 C(60); uwaga_5 C(60); opis_1 C(60); opis_2 C(60)";

        // netto 23, 22, 8, 7, 0, zw, np i VAT 23, 22, 8, 7
        static object[] Paragon(int nr, int dni, string rodzaj, double[] netto, double[] vat, string kartoteka, string waluta)
        {
            // suma is the gross value: every net basket plus every VAT basket. Receipt 1 gives 100
            // + 23 = 123, receipt 2 gives 50 + 4 = 54, and receipt 3 gives 10 + 20 + 2.3 = 32.3.
            double suma = 0;
            foreach (double n in netto) suma += n;
            foreach (double v in vat) suma += v;
            // The year is taken from today minus dni days, the same offset given to D, so rok
            // agrees with the document date.
            var w = new List<object> { D(dni), D(dni), "09:41:27", 900 + nr, nr, DateTime.Today.AddDays(-dni).Year, "Paragon " + nr, "kasa 1", rodzaj, suma };
            foreach (double n in netto) w.Add(n);
            foreach (double v in vat) w.Add(v);
            // For a non-PLN receipt, wart_t is suma / 4 and kurs is 4.25; receipt 2 gets 54 / 4 =
            // 13.5. PLN gets kurs 0 and an empty table name, yet the test expects kurs 1.0000. The
            // five uwaga fields include two empty ones, which are expected to survive as blank
            // lines.
            w.AddRange(new object[] { 11, 12, 99, kartoteka, "G", D(dni - 7), waluta == "PLN" ? suma : suma / 4, waluta, waluta == "PLN" ? 0 : 4.25, waluta == "PLN" ? "" : "TAB 1", D(dni + 1), 1,
                suma, 0, D(dni), "AK", "pierwsza", "druga", "", "", "piąta", "Treść 1", "Treść 2" });
            return w.ToArray();
        }

        [Fact]
        public void TransferKasaRodzajeIStawki()
        {
            string dir = Dbf.Folder("KASA.DBC");
            // Receipts dated 3, 4, 5 and 60 days back. Only the last one lies outside a 30-day
            // window.
            Dbf.Tabela(dir, "faktury", PolaKasa,
                Paragon(1, 3, "S", new[] { 100.0, 0, 0, 0, 0, 0, 0 }, new[] { 23.0, 0, 0, 0 }, "O", "PLN"),
                Paragon(2, 4, "K", new[] { 0, 0, 50.0, 0, 0, 0, 0 }, new[] { 0, 0, 4.0, 0 }, "L", "EUR"),
                Paragon(3, 5, "S", new[] { 10.0, 0, 0, 0, 0, 20.0, 0 }, new[] { 2.3, 0, 0, 0 }, "O", "PLN"),
                Paragon(4, 60, "S", new[] { 1.0, 0, 0, 0, 0, 0, 0 }, new[] { 0.23, 0, 0, 0 }, "O", "PLN"));
            string db = Cv.NewDatabase("cvt_kasa");
            Uruchom("KASA", db, dir, "30");

            // Three rows, because the 60-day receipt falls outside the 30-day window.
            Assert.Equal("3", S(db, "SELECT COUNT(*) FROM KAS_FAKTURY"));
            // Receipt 1 with kartoteka O expects nabywca 12 and platnik 12 (the source platnik)
            // and odbiorca 11. uwaga_1 to uwaga_5 are joined with newlines, and opis_1 and opis_2
            // become tresc.
            Assert.Equal("FS|23.00|123.00|23.00|PLN|1.0000|12|11|12|G|" + D(3) + " 09:41:27|" + DateTime.Today.AddDays(-3).Month + "|Paragon 1|pierwsza\ndruga\n\n\npiąta|Treść 1\nTreść 2",
                S(db, "SELECT CONCAT_WS('|', rodzaj, stawka, wartosc_pln, vat, waluta, kurs, nabywca, odbiorca, platnik, forma, time_rej, v_miesiac, TRIM(opis), uwagi, tresc) FROM KAS_FAKTURY WHERE faktura=1"));
            // korekta z kartoteki L: kart_cent zamiast odbiorcy i płatnika; waluta z kursem i datą tabeli
            Assert.Equal("FK|8.00|99|99|99|EUR|4.2500|TAB 1|" + D(5) + "|13.50|54.00",
                S(db, "SELECT CONCAT_WS('|', rodzaj, stawka, nabywca, odbiorca, platnik, waluta, kurs, TRIM(tabela), tab_data, wartosc, wartosc_pln) FROM KAS_FAKTURY WHERE faktura=2"));
            // stawka z pierwszego niezerowego koszyka poza 23: zwolniona
            Assert.Equal("-1.00", S(db, "SELECT stawka FROM KAS_FAKTURY WHERE faktura=3"));

            // okno historii z liczby dni
            db = Cv.NewDatabase("cvt_kasa_okno");
            // Same folder with 90 days, so the receipt from 60 days back is included as well.
            Uruchom("KASA", db, dir, "90");
            Assert.Equal("4", S(db, "SELECT COUNT(*) FROM KAS_FAKTURY"));
        }
    }
}
