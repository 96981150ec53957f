/*
 * Lets the user pick a favourites file and parses it with the static Read into new HubFavorite
 * objects. Each one is handed to FavoriteHubs.AddHub only after the whole file has parsed. The
 * browse button only fills the path box. The import button reads the file, reports any exception
 * in a message box and keeps the window open, closing it once every hub has been added. Read
 * reuses GUI_HubFavoriteProperties.SetAddress, so imported addresses follow the same host and port
 * rules as typed ones.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using QUARATRO.Containers;
using QUARATRO.Settings;
using QUARATRO.HubConnection;

namespace QUARATRO.GUI
{
    /// <summary>
    /// Imports favourite hubs from another client's favourites file. The one type offered is
    /// DC++'s Favorites.xml, the format Direct Connect clients share:
    /// &lt;Favorites&gt;&lt;Hubs&gt;&lt;Hub Name="" Connect="0|1" Description="" Nick="" Password=""
    /// Server="[dchub://|adc://]host[:port]" UserDescription=""/&gt;&lt;/Hubs&gt;&lt;/Favorites&gt;.
    /// </summary>
    public class GUI_HubFavoritesImport : Form
    {
        private Label label_type;
        private ComboBox comboBox_type;
        private TextBox textBox_file;
        private Button button_browse;
        private Button button_import;

        public GUI_HubFavoritesImport()
        {
            this.label_type = new Label();
            this.comboBox_type = new ComboBox();
            this.textBox_file = new TextBox();
            this.button_browse = new Button();
            this.button_import = new Button();

            this.label_type.Text = Language.get("FavoriteType");
            this.label_type.SetBounds(8, 8, 376, 20);
            this.comboBox_type.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_type.Items.Add("DC++ (Favorites.xml)");
            this.comboBox_type.SelectedIndex = 0;
            this.comboBox_type.SetBounds(8, 30, 376, 21);
            this.textBox_file.SetBounds(8, 60, 296, 20);
            this.button_browse.Text = "...";
            this.button_browse.SetBounds(310, 58, 74, 23);
            this.button_browse.Click += new EventHandler(this.button_browse_Click);
            this.button_import.Text = Language.get("ImportHubFavorites");
            this.button_import.SetBounds(270, 92, 114, 23);
            this.button_import.Click += new EventHandler(this.button_import_Click);

            this.Text = Language.get("ImportHubFavorites");
            this.ClientSize = new Size(392, 124);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Controls.AddRange(new Control[] { this.label_type, this.comboBox_type, this.textBox_file, this.button_browse, this.button_import });
        }

        /// <summary>
        /// Reads the hubs of a favourites file. A file that is not of that form throws, so nothing
        /// is added from it.
        /// </summary>
        public static ArrayList Read(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs and external entities named in the file are not fetched while
            // it loads.
            doc.XmlResolver = null;
            doc.Load(filename);
            // Both the root name and the Hubs element are checked, so an XML file of another kind
            // is rejected instead of giving an empty list. A Hubs element with no Hub children
            // still gives an empty list.
            if (doc.DocumentElement.Name != "Favorites" || doc.SelectSingleNode("Favorites/Hubs") == null)
                throw new FormatException("No <Favorites><Hubs> in " + filename);
            ArrayList hubs = new ArrayList();
            foreach (XmlElement node in doc.SelectNodes("Favorites/Hubs/Hub"))
            {
                string server = node.GetAttribute("Server");
                // GetAttribute returns an empty string for a missing attribute, so an absent
                // Server lands here, and one such hub rejects the whole file.
                if (server.Length == 0)
                    throw new FormatException("A hub without Server in " + filename);
                HubFavorite fav = new HubFavorite();
                // A Server with neither prefix leaves Protocol as a new HubFavorite sets it.
                if (server.StartsWith("dchub://"))
                    fav.Protocol = (int)Protocol_Code.NMDC;
                else if (server.StartsWith("adc://"))
                    fav.Protocol = (int)Protocol_Code.ADC;
                int scheme = server.IndexOf("://");
                GUI_HubFavoriteProperties.SetAddress(fav, server.Substring(scheme == -1 ? 0 : scheme + 3).TrimEnd('/'));
                fav.Name = node.GetAttribute("Name");
                // Only the exact text "1" turns auto connect on; "0", "true" or a missing
                // attribute all leave it off.
                fav.AutoConnect = node.GetAttribute("Connect") == "1";
                fav.Description = node.GetAttribute("Description");
                fav.NickName = node.GetAttribute("Nick");
                fav.Password = node.GetAttribute("Password");
                fav.UserDescription = node.GetAttribute("UserDescription");
                hubs.Add(fav);
            }
            return hubs;
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Two filter entries: .xml files first, then all files.
            dialog.Filter = "Favorites.xml|*.xml|*.*|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
                textBox_file.Text = dialog.FileName;
            dialog.Dispose();
        }

        /// <summary>
        /// Adds every hub of the chosen file to the favourites, or says why the file cannot be read.
        /// </summary>
        private void button_import_Click(object sender, EventArgs e)
        {
            ArrayList hubs;
            try
            {
                // Read also throws for a missing or empty path and for malformed XML, so every
                // failure reaches the catch below.
                hubs = Read(textBox_file.Text);
            }
            catch (Exception ex)
            {
                // Shows only the exception's message and returns, leaving the window open so
                // another file can be tried.
                MessageBox.Show(this, ex.Message, Language.get("ImportHubFavorites"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Reached only after the whole file has parsed, so no hub from a file is added unless
            // all of its hubs parsed.
            foreach (HubFavorite fav in hubs)
                FavoriteHubs.AddHub(fav);
            this.Close();
        }
    }
}
