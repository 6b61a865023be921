using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cvtransfer.Tests
{
    /// <summary>
    /// Uruchamia zbudowany cvtransfer.exe pod Mono tak jak użytkownik i daje dostęp do bazy testowej.
    /// </summary>
    static class Cv
    {
        public static string Host = Environment.GetEnvironmentVariable("CV_TEST_HOST") ?? "127.0.0.1";
        public static string User = Environment.GetEnvironmentVariable("CV_TEST_USER") ?? "cvtest";
        public static string Pass = Environment.GetEnvironmentVariable("CV_TEST_PASS") ?? "cvtest";

        public static string ExeDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Ustawienia regionalne (LANG), pod którymi działa program.</summary>
        public static string Lang = "C.UTF-8";

        public static string Run(string input, params string[] args)
        {
            return RunIn(ExeDir, input, args);
        }

        public static string RunIn(string dir, string input, params string[] args)
        {
            var psi = new ProcessStartInfo("mono");
            var sb = new StringBuilder("\"" + Path.Combine(dir, "cvtransfer.exe") + "\"");
            foreach (string a in args)
                sb.Append(" \"" + a + "\"");
            psi.Arguments = sb.ToString();
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.StandardOutputEncoding = Encoding.UTF8;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["LANG"] = Lang;
            psi.EnvironmentVariables["TERM"] = "dumb";
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(300000), "cvtransfer.exe nie skończył się");
                return output + err.Result;
            }
        }

        /// <summary>Transfer programu z folderu danych; kończy się powodzeniem i bez błędów SQL (ERR).</summary>
        public static string Transfer(string program, string db, string dir, string dni, string tryb)
        {
            string o = Run("", Host, db, User, Pass, program, dir, dni, "T", tryb);
            Assert.True(o.Contains("Transfer " + program + " zakończony") && !o.Contains("ERR"), o);
            return o;
        }

        /// <summary>Tworzy pustą bazę o podanej nazwie i wczytuje do niej sql/schema.sql.</summary>
        public static string NewDatabase(string name)
        {
            using (var c = Open(""))
            {
                new MySqlCommand("DROP DATABASE IF EXISTS " + name, c).ExecuteNonQuery();
                new MySqlCommand("CREATE DATABASE " + name + " CHARACTER SET utf8mb4", c).ExecuteNonQuery();
            }
            string schema = File.ReadAllText(Path.Combine(Root, "sql", "schema.sql"));
            using (var c = Open(name))
                new MySqlCommand(schema, c).ExecuteNonQuery();
            return name;
        }

        public static MySqlConnection Open(string db)
        {
            var c = new MySqlConnection("Server=" + Host + ";Database=" + db + ";Uid=" + User + ";Pwd=" + Pass
                + ";Pooling=false;AllowUserVariables=true;CharSet=utf8mb4");
            c.Open();
            return c;
        }

        /// <summary>Data sprzed podanej liczby dni jako rrrr-MM-dd.</summary>
        public static string D(int dni) { return DateTime.Today.AddDays(-dni).ToString("yyyy-MM-dd"); }

        /// <summary>Data sprzed podanej liczby dni z godziną.</summary>
        public static string T(int dni, string godz) { return D(dni) + " " + godz; }

        /// <summary>Pierwsza wartość wyniku zapytania jako tekst.</summary>
        public static string S(string db, string sql) { return Convert.ToString(Scalar(db, sql)); }

        public static object Scalar(string db, string sql)
        {
            using (var c = Open(db))
                return new MySqlCommand(sql, c).ExecuteScalar();
        }

        public static void Exec(string db, string sql)
        {
            using (var c = Open(db))
                new MySqlCommand(sql, c).ExecuteNonQuery();
        }

        public static string Root
        {
            get
            {
                string d = ExeDir;
                while (!File.Exists(Path.Combine(d, "sql", "schema.sql")) && Path.GetDirectoryName(d.TrimEnd('/')) != null)
                    d = Path.GetDirectoryName(d.TrimEnd('/'));
                return d;
            }
        }
    }
}
