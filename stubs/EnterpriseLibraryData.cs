// Stand-in for the two members of the Enterprise Library data block (Microsoft.Practices.EnterpriseLibrary.Data)
// that the page calls; it hands the work on to Npgsql and PostgreSQL.
using System.Data;
using System.Linq;
using Npgsql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string connectionString, bool unused)
        {
            return new Database(connectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Runs the stored routine with the values in order as its parameters; its rows are the first table.</summary>
        public DataSet ExecuteDataSet(string routineName, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("SELECT * FROM " + routineName + "("
                + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")", connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                DataSet ds = new DataSet();
                new NpgsqlDataAdapter(command).Fill(ds);
                return ds;
            }
        }
    }
}
