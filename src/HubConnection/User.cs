using System.Windows.Forms;
using QUARATRO.GUI;

namespace QUARATRO.HubConnection
{
    /// <summary>
    /// One user of a hub and the user-list row that shows it.
    /// </summary>
    public class User
    {
        private UserInfo info = new UserInfo();
        private bool op;
        private ListViewItem item;

        public User(string username)
        {
            info.UserName = username;
        }

        public string UserName { get { return info.UserName; } }
        public string ID { get { return info.ID; } }

        public bool OP
        {
            get { return op || info.OP; }
            set { op = value; }
        }

        /// <summary>
        /// Setting the info merges it into what is known and refreshes the row.
        /// </summary>
        public UserInfo UserInfo
        {
            get { return info; }
            set
            {
                info.Update(value);
                updateView();
            }
        }

        public void getListViewItem(ListViewItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Fills the row: nick, description, tag, connection, share in bytes and the operator image.
        /// </summary>
        public void updateView()
        {
            if (item == null)
                return;
            string tag = info.Tag;
            if (tag == null && info.taginfo != null)
                tag = info.taginfo.ToString();
            string[] columns = { info.UserName, info.Description, tag, info.Connection, info.Share };
            item.Text = columns[0] ?? "";
            for (int i = 1; i < columns.Length; i++)
            {
                if (item.SubItems.Count <= i)
                    item.SubItems.Add("");
                item.SubItems[i].Text = columns[i] ?? "";
            }
            item.ImageIndex = OP ? Resources.OPPos : Resources.UserPos;
        }
    }
}
