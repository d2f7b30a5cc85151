using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EETCli.Tests
{
    /// <summary>
    /// Each job run as a user runs it: the built EETCli.exe under Mono, against PostgreSQL and,
    /// for the sending jobs, the EET stand-in.
    /// </summary>
    public class JobTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Read from EETCli.exe's own config file, so the tests and the program see the same
        /// database.
        /// </summary>
        private static readonly string ConnectionString = ConfigurationManager.OpenExeConfiguration(Path.Combine(Dir, "EETCli.exe"))
            .ConnectionStrings.ConnectionStrings["EETCli"].ConnectionString;

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            var (exitCode, output) = Run("");
            Assert.Equal(1, exitCode);
            Assert.Contains("Pouziti: ", output);
            Assert.Contains(" --guid <uuid_zadosti>", output);
        }

        [Theory]
        [InlineData("--uuid {0}")]
        [InlineData("--guid 12345")]
        [InlineData("--guid")]
        public void WrongArgumentsStoreNothing(string arguments)
        {
            // Each form is wrong in a different way: an unknown option, a value that is not a
            // GUID, or no value at all. string.Format fills {0} only in the first. In every case
            // the request row must keep a NULL BKP and get no error row.
            Guid uuid = InsertRequest("CZ00000019", false, false);
            var (exitCode, output) = Run(string.Format(arguments, uuid));
            Assert.Equal(255, exitCode);
            Assert.Contains("Error : ", output);
            AssertNothingStored(uuid);
        }

        [Fact]
        public void UnknownRequestIsRefused()
        {
            var (exitCode, output) = Run("--guid " + Guid.NewGuid());
            Assert.Equal(255, exitCode);
            Assert.Contains("Error : Pro predane GUID nebyl nalezen zaznam !", output);
        }

        [Fact]
        public void ConfirmedRequestIsNotSentAgain()
        {
            Guid uuid = InsertRequest("CZ00000019", false, false);
            // The existing confirmation row, given positionally as uuid, time and fik, is what
            // makes the program refuse to send again.
            Query("INSERT INTO dba.cis00eet_potvrzeni VALUES (@uuid, now(), 'fik')", uuid);
            // The option is written as --GUID; reaching the refusal message shows the upper-case
            // name is accepted, unlike --uuid.
            var (exitCode, output) = Run("--GUID " + uuid);
            Assert.Equal(255, exitCode);
            Assert.Contains("Error : Trzba byla jiz jednou odeslana vcetne prideleni FIK !", output);
            AssertNothingStored(uuid);
        }

        [Fact]
        public void BlockedRequestIsStoredAs998WithItsPkp()
        {
            Guid uuid = InsertRequest("CZ00000019", false, true);
            var (exitCode, output) = Run("--guid " + uuid);
            Assert.Equal(255, exitCode);
            Assert.Contains("Error : Blokace", output);
            object[] error = ErrorRow(uuid);
            Assert.Equal(998, error[0]);
            Assert.Equal("Blokace", error[1]);
            // The stored BKP is the SHA-1 of the PKP, in five upper-case groups of eight.
            string hash = BitConverter.ToString(SHA1.Create().ComputeHash(Convert.FromBase64String((string)error[2]))).Replace("-", "");
            Assert.Equal(string.Join("-", Enumerable.Range(0, 5).Select(i => hash.Substring(i * 8, 8))), StoredBkp(uuid));
        }

        [Fact]
        public void AcceptedSaleStoresFikAndWarnings()
        {
            Guid uuid = InsertRequest("CZ1212121218", false, false);
            var (exitCode, output) = RunWithStandIn("--guid " + uuid);
            Assert.Equal(0, exitCode);
            string fik = (string)Query("SELECT fik FROM dba.cis00eet_potvrzeni WHERE uuid = @uuid", uuid).Single()[0];
            Assert.Matches("^[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12}-[0-9a-f]{2}$", fik);
            Assert.Contains("Trzbe byl pridelen FIK: " + fik, output);
            Assert.NotNull(StoredBkp(uuid));
            // dic_popl differs from the certificate's DIC (code 1); the PKP verifies (no code 3).
            Assert.Equal(new object[] { 1 }, Query("SELECT kod_varov FROM dba.cis00eet_varovani WHERE uuid = @uuid", uuid).Select(r => r[0]));
            Assert.Empty(Query("SELECT * FROM dba.cis00eet_chyba WHERE uuid = @uuid", uuid));
        }

        [Fact]
        public void RejectedSaleStoresTheAnswersError()
        {
            Guid uuid = InsertRequest("CZ00000019", true, false);
            var (exitCode, output) = RunWithStandIn("--guid " + uuid);
            Assert.Equal(255, exitCode);
            object[] error = ErrorRow(uuid);
            Assert.Equal(0, error[0]);
            Assert.Contains("Error : " + error[1], output);
            Assert.NotEmpty((string)error[2]);
            Assert.Empty(Query("SELECT * FROM dba.cis00eet_potvrzeni WHERE uuid = @uuid", uuid));
        }

        [Fact]
        public void TransportFailureIsStoredAs999()
        {
            Guid uuid = InsertRequest("CZ00000019", false, false);
            var (exitCode, output) = Run("--guid " + uuid);
            Assert.Equal(255, exitCode);
            object[] error = ErrorRow(uuid);
            Assert.Equal(999, error[0]);
            Assert.Contains("Error : " + error[1], output);
            Assert.NotNull(StoredBkp(uuid));
        }

        private static (int, string) RunWithStandIn(string arguments)
        {
            using (Process standIn = Start("EetService.exe", ""))
            {
                standIn.StandardOutput.ReadLine(); // listening
                try
                {
                    return Run(arguments);
                }
                finally
                {
                    // Killed in finally so the address is free for the next test even when the run
                    // throws; WaitForExit waits until the process is gone.
                    standIn.Kill();
                    standIn.WaitForExit();
                }
            }
        }

        private static (int, string) Run(string arguments)
        {
            using (Process process = Start("EETCli.exe", arguments))
            {
                // Reading the output to the end before waiting keeps a child that fills the pipe
                // buffer from blocking both processes.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static Process Start(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo("mono", program + " " + arguments)
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
        }

        private static Guid InsertRequest(string dicPopl, bool overeni, bool blokace)
        {
            Guid uuid = Guid.NewGuid();
            // Some optional amounts stay NULL and are then left out of the message.
            Query(@"INSERT INTO dba.cis00eet_zadost (uuid, dat_odesl, prvni_zaslani, overeni, dic_popl, id_provoz, id_pokl,
                porad_cis, dat_trzby, celk_trzba, zakl_dan1, dan1, blokace) VALUES (@uuid, now(), true, @overeni, @dic_popl, 273,
                '/5546/RO24', '0/6460/ZQ42', now(), 34113.00, 28192.56, 5920.44, @blokace)",
                uuid, new NpgsqlParameter("overeni", overeni), new NpgsqlParameter("dic_popl", dicPopl), new NpgsqlParameter("blokace", blokace));
            return uuid;
        }

        private static string StoredBkp(Guid uuid)
        {
            // as string turns a NULL bkp, read as DBNull, into null, which AssertNothingStored
            // checks for. Single throws unless exactly one request row has the uuid.
            return Query("SELECT bkp FROM dba.cis00eet_zadost WHERE uuid = @uuid", uuid).Single()[0] as string;
        }

        private static object[] ErrorRow(Guid uuid)
        {
            return Query("SELECT kod, chyba, pkp FROM dba.cis00eet_chyba WHERE uuid = @uuid", uuid).Single();
        }

        private static void AssertNothingStored(Guid uuid)
        {
            Assert.Null(StoredBkp(uuid));
            Assert.Empty(Query("SELECT * FROM dba.cis00eet_chyba WHERE uuid = @uuid", uuid));
        }

        /// <summary>
        /// Rows are copied into arrays so the connection can close before returning. Values keep
        /// the types Npgsql gives them, so a check like Assert.Equal(998, error[0]) passes only
        /// when the column reads back as a boxed int.
        /// </summary>
        private static List<object[]> Query(string sql, Guid uuid, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("uuid", uuid);
                command.Parameters.AddRange(parameters);
                List<object[]> rows = new List<object[]>();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                return rows;
            }
        }
    }
}
