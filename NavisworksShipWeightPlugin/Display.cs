/*
 * Shows modal error and server-prompt dialogs. The prompt repeats until a SQL Server connection to
 * the entered name opens with Windows authentication, or until the dialog leaves its Tag false.
 */
using System.Windows.Forms;

namespace NavisworksShipWeightPlugin
{
    internal static class Display
    {
        public static DialogResult DisplayError(string errorString)
        {
            var errorBox = new ErrorBox {error_text = {Text = errorString}};
            return errorBox.ShowDialog();
        }

        public static bool GetServerFromUser(string errorString, out string server)
        {
            var s = new UserServer {error_label = {Text = errorString}, Tag = true};
            var bFoundServer = false;
            server = "_server_not_found_";
            while (!bFoundServer && (bool) s.Tag)
            {
                // Tag is cleared before each showing, so a Tag still false after ShowDialog ends
                // the prompt with false and leaves server as the placeholder.
                s.Tag = false;
                s.ShowDialog();
                if (!((bool) s.Tag)) return false;
                bFoundServer = true;
                System.Data.SqlClient.SqlConnection conn = null;
                try
                {
                    var builder = new System.Data.SqlClient.SqlConnectionStringBuilder
                    {
                        InitialCatalog = "master",
                        DataSource = s.ServerName.Text,
                        IntegratedSecurity = true
                    };
                    var connString = builder.ConnectionString;
                    conn = new System.Data.SqlClient.SqlConnection(connString);
                    // Opening the master database only proves the server is reachable; any
                    // exception marks it not found and shows the dialog again.
                    conn.Open();
                }
                catch
                {
                    bFoundServer = false;
                }
                finally
                {
                    if (conn != null) conn.Close();
                }
                if (bFoundServer) server = s.ServerName.Text;
            }

            return bFoundServer;
        }
    }
}
