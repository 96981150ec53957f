namespace QUARATRO.Settings
{
    /// <summary>
    /// General settings section: the connection type sent in the NMDC $MyINFO and the folder whose
    /// files other users may download.
    /// </summary>
    class General : SettingsClass
    {
        public General(string section) : base(section) { }
        public override void Load()
        {
            this.setting.AddProperty("Connection", "DSL", "Connection type shown to other users on NMDC hubs.", this.sectionName, typeof(string), false, false);
            this.setting.AddProperty("Shared Folder", "", "Folder whose files other users may download. Empty shares nothing.", this.sectionName, typeof(string), false, false);
        }
    }
}
