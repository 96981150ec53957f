namespace QUARATRO.Containers
{
    /// <summary>
    /// One favourite hub as FavoriteHubs keeps it. Protocol is -1 until it is known, then 0 for
    /// NMDC and 1 for ADC.
    /// </summary>
    public class HubFavorite
    {
        private string name = "";
        private string address = "";
        private int port = 411;
        private string description = "";
        private string nickname = "";
        private string password = "";
        private string userdescription = "";
        private int protocol = (int)HubConnection.Protocol_Code.UNKNOWN;
        private bool autoconnect = false;

        public string Name { get { return name; } set { name = value; } }
        public string Address { get { return address; } set { address = value; } }
        public int Port { get { return port; } set { port = value; } }
        public string Description { get { return description; } set { description = value; } }
        public string NickName { get { return nickname; } set { nickname = value; } }
        public string Password { get { return password; } set { password = value; } }
        public string UserDescription { get { return userdescription; } set { userdescription = value; } }
        public int Protocol { get { return protocol; } set { protocol = value; } }
        public bool AutoConnect { get { return autoconnect; } set { autoconnect = value; } }

        /// <summary>
        /// Writes the whole favourites file, so a changed field such as a detected protocol is kept.
        /// </summary>
        public void Save()
        {
            QUARATRO.Settings.FavoriteHubs.Save(1);
        }
    }
}
