/*
 * Stores one warning as a row keyed by the message uuid. Several warnings for one message can each
 * be written as their own row with that uuid.
 */
namespace EETCli.Messages
{
    using iAnywhere.Data.SQLAnywhere;
    using System;

    class WarningMessage : IEetMessage
    {
        public Guid Uuid { get; set; }
        public int WarningCode { get; set; }
        public string WarningText { get; set; }

        public void WriteToDatabase(SAConnection connection)
        {
            string query = @"INSERT INTO dba.cis00eet_varovani(uuid, kod_varov, varovani) 
                VALUES(?, ?, ?)";

            // Parameters fill the ? markers in the order they are added. The connection passed in
            // is neither opened nor closed here.
            using (SACommand command = new SACommand(query, connection))
            {
                command.Parameters.Add(new SAParameter("uuid", Uuid));
                command.Parameters.Add(new SAParameter("kod_varov", WarningCode));
                command.Parameters.Add(new SAParameter("varovani", WarningText));

                command.ExecuteNonQuery();
            }
        }
    }
}
