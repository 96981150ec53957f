namespace QUARATRO.HubConnection
{
    /// <summary>
    /// What a hub says about one user. A null text means the hub did not send that field.
    /// </summary>
    public class UserInfo
    {
        public string UserName { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// 0 active, 1 passive, 2 socks.
        /// </summary>
        public int Mode { get; set; }
        public string Connection { get; set; }
        public string Email { get; set; }
        public string Share { get; set; }
        public TagInfo taginfo;
        public string SID { get; set; }
        public string CID { get; set; }
        public string IP { get; set; }
        public bool OP { get; set; }

        public UserInfo()
        {
            Mode = -1;
        }

        /// <summary>
        /// The key the hub window finds the user by: the session ID on ADC, else the nick.
        /// </summary>
        public string ID
        {
            get { return string.IsNullOrEmpty(SID) ? UserName : SID; }
        }

        /// <summary>
        /// Copies every field the update carries, so an ADC INF with only the changed fields keeps
        /// the rest.
        /// </summary>
        public void Update(UserInfo update)
        {
            if (update.UserName != null) UserName = update.UserName;
            if (update.Description != null) Description = update.Description;
            if (update.Tag != null) Tag = update.Tag;
            if (update.Mode >= 0) Mode = update.Mode;
            if (update.Connection != null) Connection = update.Connection;
            if (update.Email != null) Email = update.Email;
            if (update.Share != null) Share = update.Share;
            if (update.SID != null) SID = update.SID;
            if (update.CID != null) CID = update.CID;
            if (update.IP != null) IP = update.IP;
            if (update.OP) OP = true;
            if (update.taginfo != null)
            {
                if (taginfo == null)
                    taginfo = update.taginfo;
                else
                    taginfo.Update(update.taginfo);
            }
        }
    }
}
