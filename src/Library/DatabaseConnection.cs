namespace EETCli.Library
{
    using System;
    using System.Configuration;
    using iAnywhere.Data.SQLAnywhere;

    /// <summary>
    /// The one database connection of the program, opened from the connection string in App.config.
    /// </summary>
    public class DatabaseConnection : IDisposable
    {
        public DatabaseConnection()
        {
            Connection = new SAConnection(ConfigurationManager.ConnectionStrings["EETCli"].ConnectionString);
            Connection.Open();
        }

        public SAConnection Connection { get; private set; }

        public void Dispose()
        {
            Connection.Close();
        }
    }
}
