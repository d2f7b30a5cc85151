// Stand-in for SAP SQL Anywhere's ADO.NET provider (iAnywhere.Data.SQLAnywhere), which no package
// registry serves. It holds only the members that EETCli calls and hands the work to PostgreSQL
// through Npgsql, bridging what SQL Anywhere does and PostgreSQL does not.
namespace iAnywhere.Data.SQLAnywhere
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text.RegularExpressions;
    using Npgsql;

    public class SAConnection
    {
        internal readonly NpgsqlConnection Inner;

        public SAConnection(string connectionString)
        {
            Inner = new NpgsqlConnection(connectionString);
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }
    }

    public class SAParameter
    {
        // The name is not used: SQL Anywhere binds ? placeholders by position.
        public SAParameter(string name, object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class SACommand : IDisposable
    {
        private readonly NpgsqlCommand command;

        public SACommand(string commandText, SAConnection connection)
        {
            // PostgreSQL has no table hints, numbers its placeholders ($1, $2, ...) and types
            // COUNT(*) as bigint, where SQL Anywhere gives INT.
            string sql = Regex.Replace(commandText, @"\s+WITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"count\(\*\)", "CAST(COUNT(*) AS INT)", RegexOptions.IgnoreCase);
            int position = 0;
            sql = Regex.Replace(sql, @"\?", m => "$" + ++position);
            command = new NpgsqlCommand(sql, connection.Inner);
        }

        public List<SAParameter> Parameters { get; } = new List<SAParameter>();

        public SADataReader ExecuteReader()
        {
            // SQL Anywhere lets a reader stay open while other commands run on the connection;
            // the rows are loaded here so that the underlying reader can be closed at once.
            using (NpgsqlDataReader reader = Prepare().ExecuteReader())
            {
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return new SADataReader(rows);
            }
        }

        public object ExecuteScalar()
        {
            return Prepare().ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return Prepare().ExecuteNonQuery();
        }

        public void Dispose()
        {
            command.Dispose();
        }

        private NpgsqlCommand Prepare()
        {
            command.Parameters.Clear();
            foreach (SAParameter parameter in Parameters)
                command.Parameters.Add(new NpgsqlParameter { Value = parameter.Value ?? DBNull.Value });
            return command;
        }
    }

    public class SADataReader
    {
        private readonly List<object[]> rows;
        private int current = -1;

        internal SADataReader(List<object[]> rows)
        {
            this.rows = rows;
        }

        public bool HasRows
        {
            get { return rows.Count > 0; }
        }

        public bool Read()
        {
            return ++current < rows.Count;
        }

        public object GetValue(int i)
        {
            return rows[current][i];
        }

        public string GetString(int i)
        {
            return (string)GetValue(i);
        }

        public int GetInt32(int i)
        {
            return Convert.ToInt32(GetValue(i));
        }

        public decimal GetDecimal(int i)
        {
            return Convert.ToDecimal(GetValue(i));
        }

        public DateTime GetDateTime(int i)
        {
            return (DateTime)GetValue(i);
        }

        public void Close()
        {
        }
    }
}
