/*
 * Reads one request row chosen by the GUID on the command line and copies its columns into an
 * EetBuilder header and data block. It then computes the codes, stores Bkp back on the row and
 * sends the sale unless the row is blocked. An accepted reply writes a confirmation row and one
 * row per warning. A rejection, a blocked row or a WebException becomes an EetException that
 * escapes Main into UnhandledExceptionHandler, which writes the error row and exits with -1. Main
 * and the handler share the static db connection, so it must be created before any EetException
 * can be thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using EETCli.EETProxy;
using EETCli.Library;
using iAnywhere.Data.SQLAnywhere;
using System.Configuration;
using System.Data;
using EETCli.Messages;

namespace EETCli
{
    /// <summary>
    /// Carries what the handler stores in the error row: the request Uuid, the denial date, a
    /// numeric Code and the Pkp value. Codes 998 (blocked row) and 999 (transport failure) are set
    /// in Main; other codes come from the reply's error block.
    /// </summary>
    public class EetException : Exception
    {
        public EetException() { }

        /// <summary>
        /// The message is passed to the base Exception, and the handler saves its Message as
        /// ErrorText.
        /// </summary>
        public EetException(Guid uuid, DateTime dateDenial, int code, string message, string pkp) : base(message)
        {
            Uuid = uuid;
            DateDenial = dateDenial;
            Code = code;
            Pkp = pkp;
        }

        public Guid Uuid { get; set; }
        public DateTime DateDenial { get; set; }
        public int Code { get; set; }
        public string Pkp { get; set; }
    }

    static class Program
    {
        private const string WSVersion = "3.1.1";

        /// <summary>
        /// Shared by Main and the handler. While it is null, the failure happened before the
        /// database was reached, so the handler writes no error row and only prints and exits.
        /// </summary>
        private static DatabaseConnection db;

        static void Main(string[] args)
        {
            // Registered first so every exception, including those thrown on purpose below to
            // report failures, ends in the handler's log-and-exit path.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            bool Blokace;
            ConsoleColor defColor = Console.ForegroundColor;
            Console.WriteLine(string.Format("{0} verze {1} [spec: {3}]\n(C) {2} Contoso Labs. Vsechna prava vyhrazena.\n", Process.GetCurrentProcess().ProcessName, Assembly.GetExecutingAssembly().GetName().Version, DateTime.Now.Year, Program.WSVersion));
            // With no arguments, print usage and exit with code 1 before the database is touched.
            if (args.Length == 0)
            {
                Console.WriteLine("Pouziti: " + Process.GetCurrentProcess().ProcessName + " --guid <uuid_zadosti>");
                Environment.Exit(1);
            }

            // The switch is upper-cased so "--guid" matches in any letter case. The GUID text is
            // upper-cased as well, and that form is later sent as uuid_zpravy.
            string valueOfSwitch = args[0].Trim().ToUpper(CultureInfo.CurrentUICulture);
            string valueGUID = args.Length > 1 ? args[1].Trim().ToUpper(CultureInfo.CurrentUICulture) : null;
            Guid GUID;

            // The tests short-circuit, so a missing second argument (null) fails the emptiness
            // test before Guid.TryParse runs. Any failure throws while db is still null, so
            // nothing is written.
            if ((valueOfSwitch != "--GUID") || (valueGUID.IsNullOrEmptyOrWhiteSpace()) || !Guid.TryParse(valueGUID, out GUID))
            {
                throw new Exception("Chybne zadane parametry !");
            }

            db = new DatabaseConnection(); //jedno spojeni pro cely program ...
            EetBuilder eet = new EetBuilder();

            // The column order in this SELECT fixes the ordinals used below, from 0 (uuid) to 24
            // (blokace). Inserting or moving a column shifts every GetValue index after it.
            using (SACommand cmd = new SACommand(@"SELECT uuid,dat_odesl,prvni_zaslani,overeni,dic_popl,dic_poverujiciho,id_provoz,id_pokl,porad_cis,dat_trzby,celk_trzba,zakl_nepodl_dph,zakl_dan1,dan1,zakl_dan2,dan2,zakl_dan3,dan3,cest_sluz,pouzit_zboz1,pouzit_zboz2,pouzit_zboz3,urceno_cerp_zuct,cerp_zuct,blokace FROM dba.cis00eet_zadost WITH (NOLOCK) WHERE uuid = ?", db.Connection))
            {
                cmd.Parameters.Add(new SAParameter("uuid", GUID));
                SADataReader record = cmd.ExecuteReader();
                // One row is expected per uuid. Read moves to it, and HasRows then decides whether
                // any row matched.
                record.Read();

                if (!record.HasRows)
                    throw new Exception("Pro predane GUID nebyl nalezen zaznam !");

                using (SACommand DoubleInsert = new SACommand(@"SELECT count(*) FROM dba.cis00eet_potvrzeni WITH (NOLOCK) WHERE uuid = ?", db.Connection))
                {
                    DoubleInsert.Parameters.Add(new SAParameter("uuid", GUID));
                    // A confirmation row for this uuid means a FIK was already assigned, so a
                    // count of 1 stops the run before anything is sent.
                    int CountData = (int)DoubleInsert.ExecuteScalar();

                    if (CountData == 1)
                        throw new Exception("Trzba byla jiz jednou odeslana vcetne prideleni FIK !");
                }

                eet.UrlAddress = new Uri(ConfigurationManager.AppSettings["EETServiceUrlAddress"]);

                eet.Proxy = ConfigurationManager.AppSettings["ProxyUrlAddress"];
                // int.Parse throws if ConnectionTimeout is missing or not a number, and that
                // exception goes to the handler without an error row.
                eet.ConnectionTimeout = int.Parse(ConfigurationManager.AppSettings["ConnectionTimeout"]);

                eet.Hlavicka.uuid_zpravy = valueGUID;
                eet.Hlavicka.dat_odesl = EetUtil.FormatDate(record.GetDateTime(1));
                eet.Hlavicka.prvni_zaslani = (Boolean)record.GetValue(2);
                eet.Hlavicka.overeniSpecified = true;
                eet.LoadCertificate(ConfigurationManager.AppSettings["IssuerSubString"]);

                // The cast requires a non-NULL boolean; a DBNull here throws an
                // InvalidCastException.
                if ((Boolean)record.GetValue(3) == true)
                    eet.Hlavicka.overeni = true;
                else
                    eet.Hlavicka.overeni = false;

                eet.Data.dic_popl = record.GetString(4).Trim().ToUpper(CultureInfo.CurrentUICulture);
                // A NULL column comes back as DBNull, so the is-string test leaves
                // dic_poverujiciho unset instead of failing on GetString.
                if (record.GetValue(5) is string)
                    eet.Data.dic_poverujiciho = record.GetString(5).Trim().ToUpper(CultureInfo.CurrentUICulture);
                eet.Data.id_provoz = record.GetInt32(6);
                eet.Data.id_pokl = record.GetString(7).Trim();
                eet.Data.porad_cis = record.GetString(8).Trim();
                eet.Data.dat_trzby = EetUtil.FormatDate(record.GetDateTime(9));
                eet.Data.celk_trzba = EetUtil.FormatMoney(record.GetDecimal(10));
                // The same pattern covers columns 11 to 23. An amount is set only when the column
                // holds a decimal, together with its Specified flag. With XmlSerializer proxies a
                // false Specified flag omits the field, so a NULL amount is left out of the
                // message rather than sent as zero.
                if (record.GetValue(11) is decimal)
                {
                    eet.Data.zakl_nepodl_dphSpecified = true;
                    eet.Data.zakl_nepodl_dph = EetUtil.FormatMoney(record.GetDecimal(11));
                }

                if (record.GetValue(12) is decimal)
                {
                    eet.Data.zakl_dan1Specified = true;
                    eet.Data.zakl_dan1 = EetUtil.FormatMoney(record.GetDecimal(12));
                }

                if (record.GetValue(13) is decimal)
                {
                    eet.Data.dan1Specified = true;
                    eet.Data.dan1 = EetUtil.FormatMoney(record.GetDecimal(13));
                }

                if (record.GetValue(14) is decimal)
                {
                    eet.Data.zakl_dan2Specified = true;
                    eet.Data.zakl_dan2 = EetUtil.FormatMoney(record.GetDecimal(14));
                }

                if (record.GetValue(15) is decimal)
                {
                    eet.Data.dan2Specified = true;
                    eet.Data.dan2 = EetUtil.FormatMoney(record.GetDecimal(15));
                }

                if (record.GetValue(16) is decimal)
                {
                    eet.Data.zakl_dan3Specified = true;
                    eet.Data.zakl_dan3 = EetUtil.FormatMoney(record.GetDecimal(16));
                }

                if (record.GetValue(17) is decimal)
                {
                    eet.Data.dan3Specified = true;
                    eet.Data.dan3 = EetUtil.FormatMoney(record.GetDecimal(17));
                }

                if (record.GetValue(18) is decimal)
                {
                    eet.Data.cest_sluzSpecified = true;
                    eet.Data.cest_sluz = EetUtil.FormatMoney(record.GetDecimal(18));
                }

                if (record.GetValue(19) is decimal)
                {
                    eet.Data.pouzit_zboz1Specified = true;
                    eet.Data.pouzit_zboz1 = EetUtil.FormatMoney(record.GetDecimal(19));
                }

                if (record.GetValue(20) is decimal)
                {
                    eet.Data.pouzit_zboz2Specified = true;
                    eet.Data.pouzit_zboz2 = EetUtil.FormatMoney(record.GetDecimal(20));
                }

                if (record.GetValue(21) is decimal)
                {
                    eet.Data.pouzit_zboz3Specified = true;
                    eet.Data.pouzit_zboz3 = EetUtil.FormatMoney(record.GetDecimal(21));
                }

                if (record.GetValue(22) is decimal)
                {
                    eet.Data.urceno_cerp_zuctSpecified = true;
                    eet.Data.urceno_cerp_zuct = EetUtil.FormatMoney(record.GetDecimal(22));
                }

                if (record.GetValue(23) is decimal)
                {
                    eet.Data.cerp_zuctSpecified = true;
                    eet.Data.cerp_zuct = EetUtil.FormatMoney(record.GetDecimal(23));
                }

                // Blokace is read here because the reader closes next. It is checked only after
                // Bkp has been saved.
                Blokace = (Boolean)record.GetValue(24);

                record.Close();
            }

            // Runs after every data field is filled. The Bkp update below reads eet.Bkp, and each
            // EetException below carries eet.Pkp.
            eet.VypoctiPkpaBkp();
            Console.WriteLine("--- REPORT ---");

            try
            {
                // Bkp is written before the block check and the send, so the row holds it even
                // when the sale is blocked or rejected.
                using (SACommand updateBkp = new SACommand("UPDATE dba.cis00eet_zadost SET bkp = ? WHERE uuid = ?", db.Connection))
                {
                    updateBkp.Parameters.Add(new SAParameter("bkp", eet.Bkp));
                    updateBkp.Parameters.Add(new SAParameter("uuid", GUID));
                    updateBkp.ExecuteNonQuery();
                }

                // A blocked row is never sent. It is reported through the handler with code 998
                // and the current time as the denial date.
                if (Blokace == true)
                    throw new EetException(GUID, EetUtil.FormatDate(DateTime.Now), 998, "Blokace", eet.Pkp);

                // On acceptance the reply date and FIK are printed, then the confirmation row is
                // written, then each warning. Warnings are stored only for accepted sales.
                if (eet.OdeslaniTrzby())
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine(string.Format("Trzba byla prijata: {0}", eet.OdpovedHlavicka.dat_prij));
                    Console.WriteLine(string.Format("Trzbe byl pridelen FIK: {0}\n", eet.OdpovedPotvrzeni.fik));
                    Console.ForegroundColor = defColor;
                
                    var confirmationMessage = new ConfirmationMessage
                    {
                        Uuid = GUID,
                        DateAdoption = eet.OdpovedHlavicka.dat_prij,
                        Fik = eet.OdpovedPotvrzeni.fik
                    };
                    confirmationMessage.WriteToDatabase(db.Connection);

                    List<OdpovedVarovaniType> ListOfWarnings = eet.OdpovedVarovani;

                    if (ListOfWarnings.Count > 0)
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        foreach (OdpovedVarovaniType ListOfWarningsItem in ListOfWarnings)
                        {
                            // The warning text is joined once and reused for both the console line
                            // and the database row.
                            string warningText = EetUtil.ConcatText(ListOfWarningsItem.Text);
                            Console.WriteLine(warningText);
                            var warningMessage = new WarningMessage
                            {
                                Uuid = GUID,
                                WarningCode = ListOfWarningsItem.kod_varov,
                                WarningText = warningText
                            };
                            warningMessage.WriteToDatabase(db.Connection);
                        }
                        Console.ForegroundColor = defColor;
                    }
                }
                else
                {
                    // A rejected reply uses the server's denial date, its error code and its
                    // joined error text.
                    throw new EetException(GUID, eet.OdpovedHlavicka.dat_odmit, eet.OdpovedChyba.kod, EetUtil.ConcatText(eet.OdpovedChyba.Text), eet.Pkp);
                }

            }
            catch (WebException ex)
            {
                // Only a WebException is turned into code 999. An EetException thrown inside the
                // try passes through unchanged. Any other exception type reaches the handler
                // without an error row.
                throw new EetException(GUID, EetUtil.FormatDate(DateTime.Now), 999, ex.Message, eet.Pkp);
            }
            finally
            {
                // Disposes the connection on every path out of the try. The handler reopens it
                // when it has an error row to write.
                db.Dispose();
            }
        }

        /// <summary>
        /// Writes an error row only for an EetException, and only once db exists. It then prints
        /// the message in red with diacritics removed and ends the process with exit code -1.
        /// </summary>
        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            ConsoleColor defColor = Console.ForegroundColor;
            Exception ex = (Exception)e.ExceptionObject;
            
            if (db != null)
            {
                if (e.ExceptionObject is EetException)
                {
                    EetException eetExObj = (EetException)e.ExceptionObject;
                    // Mono runs the finally block of Main, which closes the connection, before this
                    // handler; the error row still needs it.
                    if (db.Connection.State != ConnectionState.Open)
                        db.Connection.Open();

                    var errorMessage = new ErrorMessage
                    {
                        Uuid = eetExObj.Uuid,
                        DateDenial = eetExObj.DateDenial,
                        Code = eetExObj.Code,
                        ErrorText = eetExObj.Message,
                        Pkp = eetExObj.Pkp
                    };
                    errorMessage.WriteToDatabase(db.Connection);
                }
                // Runs for any exception type once db exists, whether or not an error row was
                // written.
                db.Dispose();
            }
            
            Console.ForegroundColor = ConsoleColor.Red;
            // Restores the saved foreground color afterwards so the console is left as it was
            // found.
            Console.WriteLine("\nError : {0}", ex.Message.RemoveDiacritics());

            Console.ForegroundColor = defColor;
            Environment.Exit(-1);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Null short-circuits before Trim is called, and whitespace such as "  " trims to "" and
        /// counts as empty.
        /// </summary>
        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            return String.IsNullOrEmpty(value) || String.IsNullOrEmpty(value.Trim());
        }

        /// <summary>
        /// FormD splits accented letters into a base letter plus combining marks; the marks
        /// (NonSpacingMark) are dropped and FormC recomposes the rest. For example, "é" becomes "e"
        /// followed by a combining acute accent, and only the "e" is kept.
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            return new
                string(text
                           .Normalize(NormalizationForm.FormD)
                           .Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                           .ToArray())
                .Normalize(NormalizationForm.FormC);
        }
    }
}
