/*
 * Opens a new connection for each call from the PFConnection string in the application
 * configuration, runs one query with the given parameters and returns all result rows in a
 * DataTable that stays usable after the connection is disposed.
 */
using System.Configuration;
using System.Data;
using Npgsql;

namespace Cylaza.Mediware.CAS.Domain
{
    /// <summary>
    /// Runs one query against the database named by the PFConnection connection string.
    /// </summary>
    internal static class Database
    {
        public static DataTable GetTable(string sql, params NpgsqlParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PFConnection"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                // Load reads every row before the reader and connection close.
                using (NpgsqlDataReader reader = command.ExecuteReader())
                    table.Load(reader);
            }
            return table;
        }
    }
}
