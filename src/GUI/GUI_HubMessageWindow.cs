using System;
using System.Windows.Forms;
using QUARATRO.HubConnection;

namespace QUARATRO.GUI
{
    /// <summary>
    /// What fills a chat tab: the chat text and a one-line message box. Enter sends the box: a
    /// "/command param" is handled here and handed to the plugins, other text goes to the hub.
    /// </summary>
    public class GUI_HubMessageWindow : UserControl
    {
        /// <summary>
        /// Raised for every command typed in any chat.
        /// </summary>
        public static event DelegateProcessCommand event_ProcessCommand;

        public bool isMainChat = false;
        private GUI_Hub hub;
        private Message message;
        private RichTextBox textBox_chat;
        private TextBox textBox_send;

        public GUI_HubMessageWindow(GUI_Hub hub, Message message)
        {
            this.hub = hub;
            this.message = message;
            this.textBox_chat = new RichTextBox();
            this.textBox_send = new TextBox();
            this.SuspendLayout();
            this.textBox_chat.Dock = DockStyle.Fill;
            this.textBox_chat.ReadOnly = true;
            this.textBox_chat.BackColor = System.Drawing.SystemColors.Window;
            this.textBox_send.Dock = DockStyle.Bottom;
            this.textBox_send.KeyDown += new KeyEventHandler(this.textBox_send_KeyDown);
            this.Controls.Add(this.textBox_chat);
            this.Controls.Add(this.textBox_send);
            this.ResumeLayout(false);
        }

        public void AddText(string line)
        {
            if (textBox_chat.TextLength > 0)
                textBox_chat.AppendText("\n");
            textBox_chat.AppendText(line);
        }

        public void setSendText(string text)
        {
            textBox_send.Text = text;
            textBox_send.SelectionStart = text.Length;
            textBox_send.Focus();
        }

        private void textBox_send_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            e.SuppressKeyPress = true;
            string text = textBox_send.Text;
            textBox_send.Text = "";
            Send(text);
        }

        /// <summary>
        /// Sends what was typed. /pass answers the hub's password request and /follow follows its
        /// redirect; every command also goes to the plugins.
        /// </summary>
        public void Send(string text)
        {
            if (text.Length == 0)
                return;
            if (text.StartsWith("/") && !text.ToLower().StartsWith("/me "))
            {
                string command = text.Substring(1);
                string param = "";
                int space = command.IndexOf(' ');
                if (space != -1)
                {
                    param = command.Substring(space + 1);
                    command = command.Substring(0, space);
                }
                switch (command.ToLower())
                {
                    case "pass":
                        if (hub.ADC)
                            hub.sendRaw(ADC_sendprotocol.PAS(null, param, hub.GPA));
                        else
                            hub.sendRaw("$MyPass " + param + "|");
                        break;
                    case "follow":
                        // Like the hub button's Follow entry, only while there is an address.
                        if (hub.FollowRedirectURL != null)
                            hub.FollowRedirect();
                        break;
                }
                if (event_ProcessCommand != null)
                    event_ProcessCommand(isMainChat, command, param, message);
                return;
            }
            if (isMainChat)
            {
                hub.SendMessage(text);
            }
            else
            {
                hub.SendPM(text, message.ID);
                message.AddText("<" + hub.YourNick + "> " + text);
            }
        }
    }
}
