/*
 * Opens MySQL connections from the configured "POSMySQL" connection string and reads a language's
 * material quantity format into a FormatClass over an already-open connection.
 */
using System.Configuration;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            // The connection is returned open; the caller owns it and must dispose it.
            conn.Open();
            return conn;
        }
    }

    public class FormatClass
    {
        public string MaterialQtyFormat;
    }

    public class UtilityFunction
    {
        public void FormatParam(ref FormatClass formatClass, int langId, MySqlConnection conn)
        {
            using (MySqlCommand cmd = new MySqlCommand("SELECT MaterialQtyFormat FROM FormatParam WHERE LangID = @langId", conn))
            {
                cmd.Parameters.AddWithValue("@langId", langId);
                // If no row matches, the result is null, so the format becomes null.
                formatClass.MaterialQtyFormat = (string)cmd.ExecuteScalar();
            }
        }
    }
}
