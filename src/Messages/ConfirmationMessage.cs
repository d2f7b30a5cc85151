/*
 * Stores a confirmation reply as one row of the confirmation table. The caller sets the
 * properties, then calls WriteToDatabase with a connection it has already opened. That connection
 * stays open afterwards.
 */
using System;

namespace EETCli.Messages
{
    using iAnywhere.Data.SQLAnywhere;

    class ConfirmationMessage : IEetMessage
    {
        public Guid Uuid { get; set; }
        public SAConnection Connection { get; set; }
        public DateTime DateAdoption { get; set; }
        public string Fik { get; set; }

        public void WriteToDatabase(SAConnection connection)
        {
            string query = @"INSERT INTO dba.cis00eet_potvrzeni(uuid, dat_prij, fik) 
                                VALUES(?, ?, ?)";

            // Only the command is disposed here. Any database error from ExecuteNonQuery reaches
            // the caller.
            using (SACommand command = new SACommand(query, connection))
            {
                command.Parameters.Add(new SAParameter("uuid", Uuid));
                command.Parameters.Add(new SAParameter("dat_prij", DateAdoption));
                command.Parameters.Add(new SAParameter("fik", Fik));

                command.ExecuteNonQuery();
            }
        }
    }
}
