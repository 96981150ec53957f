/*
 * Builds a fixed-size form of labelled fields and copies a HubFavorite into them, then copies them
 * back into the same object when Save is pressed. InitializeComponent lays out the rows through
 * AddRow, and the constructor fills them from the favourite. button_save_Click writes them back
 * through SetAddress, which the import window also uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARATRO.Containers;
using QUARATRO.Settings;

namespace QUARATRO.GUI
{
    /// <summary>
    /// Modal dialog that edits a favourite hub in place, or makes a new one when opened with null.
    /// Save closes it with OK, Cancel with Cancel and no change.
    /// </summary>
    public class GUI_HubFavoriteProperties : Form
    {
        /// <summary>
        /// The caller reads this after the dialog closes; when the dialog was opened with null, it
        /// is still null unless Save was pressed.
        /// </summary>
        public HubFavorite favhub;

        private GroupBox groupBox_hub;
        private GroupBox groupBox_user;
        private TextBox textBox_name;
        private TextBox textBox_address;
        private TextBox textBox_description;
        private TextBox textBox_nick;
        private TextBox textBox_password;
        private TextBox textBox_userdescription;
        private CheckBox checkBox_autoconnect;
        private ComboBox comboBox_protocol;
        private Button button_save;
        private Button button_cancel;

        public GUI_HubFavoriteProperties(HubFavorite fav)
        {
            this.favhub = fav;
            InitializeComponent();
            if (fav != null)
            {
                textBox_name.Text = fav.Name;
                textBox_address.Text = fav.Address + ":" + fav.Port;
                textBox_description.Text = fav.Description;
                textBox_nick.Text = fav.NickName;
                textBox_password.Text = fav.Password;
                textBox_userdescription.Text = fav.UserDescription;
                checkBox_autoconnect.Checked = fav.AutoConnect;
                // Protocol values -1, 0 and 1 map to list indexes 0, 1 and 2; any other value
                // keeps the index 0 set in InitializeComponent.
                if (fav.Protocol >= -1 && fav.Protocol <= 1)
                    comboBox_protocol.SelectedIndex = fav.Protocol + 1;
            }
        }

        private void InitializeComponent()
        {
            this.groupBox_hub = new GroupBox();
            this.groupBox_user = new GroupBox();
            this.textBox_name = new TextBox();
            this.textBox_address = new TextBox();
            this.textBox_description = new TextBox();
            this.textBox_nick = new TextBox();
            this.textBox_password = new TextBox();
            this.textBox_userdescription = new TextBox();
            this.checkBox_autoconnect = new CheckBox();
            this.comboBox_protocol = new ComboBox();
            this.button_save = new Button();
            this.button_cancel = new Button();

            this.groupBox_hub.Text = Language.get("Hub");
            this.groupBox_hub.SetBounds(8, 8, 376, 150);
            AddRow(this.groupBox_hub, 0, Language.get("Hub Name"), this.textBox_name);
            AddRow(this.groupBox_hub, 1, Language.get("Hub Adress:Port"), this.textBox_address);
            AddRow(this.groupBox_hub, 2, Language.get("Description"), this.textBox_description);
            AddRow(this.groupBox_hub, 3, Language.get("Protocol"), this.comboBox_protocol);
            this.comboBox_protocol.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_protocol.Items.AddRange(new object[] { Language.get("Unknown"), Language.get("NMDC"), Language.get("ADC") });
            this.comboBox_protocol.SelectedIndex = 0;
            this.checkBox_autoconnect.Text = Language.get("Auto Connect");
            this.checkBox_autoconnect.SetBounds(120, 124, 240, 20);
            this.groupBox_hub.Controls.Add(this.checkBox_autoconnect);

            this.groupBox_user.Text = Language.get("Identification");
            this.groupBox_user.SetBounds(8, 164, 376, 100);
            AddRow(this.groupBox_user, 0, Language.get("User Name"), this.textBox_nick);
            AddRow(this.groupBox_user, 1, Language.get("User Password"), this.textBox_password);
            AddRow(this.groupBox_user, 2, Language.get("User Description"), this.textBox_userdescription);
            this.textBox_password.PasswordChar = '*';

            this.button_save.Text = Language.get("Save");
            this.button_save.SetBounds(228, 272, 75, 23);
            this.button_save.Click += new EventHandler(this.button_save_Click);
            this.button_cancel.Text = Language.get("Cancel");
            this.button_cancel.SetBounds(309, 272, 75, 23);
            this.button_cancel.DialogResult = DialogResult.Cancel;

            this.Text = Language.get("Hub Properties");
            this.ClientSize = new Size(392, 303);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.button_save;
            this.CancelButton = this.button_cancel;
            this.Controls.AddRange(new Control[] { this.groupBox_hub, this.groupBox_user, this.button_save, this.button_cancel });
        }

        /// <summary>
        /// Places one label and its field on the given row, with rows 26 pixels apart. The field
        /// sits 2 pixels above its label, so row 3 puts the label at y 98 and the field at y 96.
        /// </summary>
        private static void AddRow(GroupBox box, int row, string text, Control field)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(8, 20 + row * 26, 108, 20);
            field.SetBounds(120, 18 + row * 26, 244, 20);
            box.Controls.Add(label);
            box.Controls.Add(field);
        }

        /// <summary>
        /// Reads "host:port" into the favourite, as Connection.FollowRedirect reads addresses:
        /// without a readable port the port is 411.
        /// </summary>
        internal static void SetAddress(HubFavorite fav, string text)
        {
            // "host:1412" splits into two parts and gives port 1412. "host", "a:b:c" and "host:x"
            // all fall back to the default port, and the text before the first colon is kept as
            // the address.
            string[] address = text.Trim().Split(':');
            int port;
            fav.Address = address[0];
            fav.Port = (address.Length == 2 && Int32.TryParse(address[1], out port)) ? port : 411;
        }

        /// <summary>
        /// Writes the fields into the favourite.
        /// </summary>
        private void button_save_Click(object sender, EventArgs e)
        {
            // The new favourite is only created here, so pressing Cancel on a new favourite leaves
            // favhub null.
            if (favhub == null)
                favhub = new HubFavorite();
            favhub.Name = textBox_name.Text;
            SetAddress(favhub, textBox_address.Text);
            favhub.Description = textBox_description.Text;
            favhub.NickName = textBox_nick.Text;
            favhub.Password = textBox_password.Text;
            favhub.UserDescription = textBox_userdescription.Text;
            favhub.AutoConnect = checkBox_autoconnect.Checked;
            // Reverses the mapping in the constructor: indexes 0, 1 and 2 become -1, 0 and 1.
            favhub.Protocol = comboBox_protocol.SelectedIndex - 1;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
