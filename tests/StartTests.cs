/*
 * Runs the program through Cv.Run with piped console input and optional arguments. It checks the
 * prompts and exit messages when no arguments, or too few of them, are given.
 */
using Xunit;

namespace cvtransfer.Tests
{
    public class StartTests
    {
        [Fact]
        public void BezArgumentowWypisujeWymaganeParametry()
        {
            string o = Cv.Run("0\n");
            foreach (string s in new[] { "Serwer", "Baza", "Użytkownik", "Hasło", "Program", "Folder danych programu", "Początek historii", "Czy zamknąć po zakończeniu" })
                Assert.Contains(s + "\n", o);
            Assert.Contains("Wybrano '0', zamykam program...", o);

            // An empty input line also closes the program.
            Assert.Contains("Zamykam program...", Cv.Run("\n"));
        }

        [Fact]
        public void ZlaLiczbaArgumentowListujeJeZMaskowanymHaslem()
        {
            // With 4 of 9 arguments, each one is listed with its index, and the fourth (index 3)
            // is masked, so the plain text never appears.
            string o = Cv.Run("\n", "serwer", "baza", "uzytkownik", "tajne");
            Assert.Contains("Ilość parametrów: 4/9", o);
            Assert.Contains("Parametr nr: 0  -  serwer", o);
            Assert.Contains("Parametr nr: 3  -  *******", o);
            Assert.DoesNotContain("tajne", o);
        }
    }
}
