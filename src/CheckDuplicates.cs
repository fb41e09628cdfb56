/*
 * Checks whether a model, manufacturer, vehicle or client row already exists by running a
 * parameterized COUNT(*) query and returning true when the count is above zero. All four checks
 * share one connection and the sql, command and dataReader fields. Each check opens the connection
 * only if it is closed and closes it afterwards, so concurrent calls on one instance would
 * overwrite each other's command and reader. A SqlException is shown in a message box and yields
 * false, so a failed check looks the same to callers as "no match".
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DorleLia
{
    class CheckDuplicates
    {
        /// <summary>
        /// This instance initializer can read connectionString because static fields are set before
        /// any instance is built, and the setting is read from configuration once per process.
        /// </summary>
        SqlConnection connection = new SqlConnection(connectionString);
        public static string connectionString = ConfigurationManager.ConnectionStrings["DorleLia.Properties.Settings.DBCalveTixConnectionString"].ConnectionString;
        string sql = "";
        SqlCommand command;
        SqlDataReader dataReader;
        /// <summary>
        /// Compares the given name with tblModel.Name using SQL equality, so the column's collation
        /// decides matching.
        /// </summary>
        public bool modelExist(string modelName)
        {
            try
            {
                int modelCount = 0;

                sql = "SELECT COUNT(*) FROM tblModel WHERE Name = @model_name";
                command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@model_name", modelName);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                // COUNT(*) returns exactly one row even when nothing matches, so a single Read
                // positions on it without checking its result.
                dataReader = command.ExecuteReader();
                dataReader.Read();

                // The boxed count is turned into text and parsed back to an int.
                modelCount = int.Parse(dataReader[0].ToString());

                dataReader.Close();
                connection.Close();

                // Any nonzero count means a duplicate, e.g. three rows named alike give 3 and
                // return true, while 0 falls through to false.
                if (modelCount != 0)
                {
                    return true;
                }

            }
            catch (SqlException e)
            {
                // The reader is null only if no check on this instance has reached ExecuteReader,
                // so the null check avoids a second exception inside the handler.
                dataReader?.Close();
                connection.Close();
                MessageBox.Show("Error: " + e.Message, "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Same flow as modelExist, applied to tblManufacturer.Name.
        /// </summary>
        public bool manufacturerExist(string manufacturerName)
        {
            try
            {
                int manufacturerCount = 0;

                sql = "SELECT COUNT(*) FROM tblManufacturer WHERE Name = @manufacturer_name";
                command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@manufacturer_name", manufacturerName);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                dataReader = command.ExecuteReader();
                dataReader.Read();

                manufacturerCount = int.Parse(dataReader[0].ToString());

                dataReader.Close();
                connection.Close();

                if (manufacturerCount != 0)
                {
                    return true;
                }

            }
            catch (SqlException e)
            {
                dataReader?.Close();
                connection.Close();
                MessageBox.Show("Error: " + e.Message, "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        public bool vehicleExist(int manufacturerID, int modelID)
        {
            try
            {
                int vehicleCount = 0;

                // Both IDs must match in the same row, so a manufacturer paired with a different
                // model counts as 0.
                sql = "SELECT COUNT(*) FROM tblVehicle WHERE Manufacturer_ID = @manufacturer_id AND Model_ID = @model_id";
                command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@manufacturer_id", manufacturerID);
                command.Parameters.AddWithValue("@model_id", modelID);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                dataReader = command.ExecuteReader();
                dataReader.Read();

                vehicleCount = int.Parse(dataReader[0].ToString());

                dataReader.Close();
                connection.Close();

                if (vehicleCount != 0)
                {
                    return true;
                }

            }
            catch (SqlException e)
            {
                dataReader?.Close();
                connection.Close();
                MessageBox.Show("Error: " + e.Message, "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        public bool clientExist(string clientName, string clientSurname)
        {
            try
            {
                int clientCount = 0;

                sql = "SELECT COUNT(*) FROM tblClient WHERE Last_Name = @last_name  AND First_Name = @first_name";
                command = new SqlCommand(sql, connection);
                // clientSurname binds to Last_Name and clientName to First_Name, so callers must
                // pass the first name before the surname.
                command.Parameters.AddWithValue("@last_name", clientSurname);
                command.Parameters.AddWithValue("@first_name", clientName);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                dataReader = command.ExecuteReader();
                dataReader.Read();

                clientCount = int.Parse(dataReader[0].ToString());

                dataReader.Close();
                connection.Close();

                if (clientCount != 0)
                {
                    return true;
                }

            }
            catch (SqlException e)
            {
                dataReader?.Close();
                connection.Close();
                MessageBox.Show("Error: " + e.Message, "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached when the count is 0 or after a SqlException was reported.
            return false;
        }
    }
}
