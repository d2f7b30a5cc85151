/*
 * Stores one rejection as a row of the error table: message uuid, rejection time, numeric code,
 * error text and pkp value. WriteToDatabase needs a connection that is already open, and it leaves
 * that connection open.
 */
namespace EETCli.Messages
{
    using iAnywhere.Data.SQLAnywhere;
    using System;

    class ErrorMessage : IEetMessage
    {
        public Guid Uuid { get; set; }
        public DateTime DateDenial { get; set; }
        public int Code { get; set; }
        public string ErrorText { get; set; }
        public string Pkp { get; set; }

        public void WriteToDatabase(SAConnection connection)
        {
            string query = @"INSERT INTO dba.cis00eet_chyba(uuid, dat_odmit, kod, chyba, pkp) 
                VALUES(?, ?, ?, ?, ?)";

            // The ? markers are filled by position, so the Add calls must keep the same order as
            // the column list.
            using (SACommand command = new SACommand(query, connection))
            {
                command.Parameters.Add(new SAParameter("uuid", Uuid));
                command.Parameters.Add(new SAParameter("dat_odmit", DateDenial));
                command.Parameters.Add(new SAParameter("kod", Code));
                command.Parameters.Add(new SAParameter("chyba", ErrorText));
                command.Parameters.Add(new SAParameter("pkp", Pkp));

                command.ExecuteNonQuery();
            }
        }
    }
}
