/*
 * Advanced settings section: Load registers one bool and two string properties under the section
 * name passed to the constructor; the two strings differ from the bool in their sixth argument.
 */
namespace QUARATRO.Settings
{
    class Advanced : SettingsClass
    {
        public Advanced(string section) : base(section){}
        public override void Load()
        {
            this.setting.AddProperty("Auto Follow Redirects", false, "If you set this to true. Client will auto connect to the next hub.", this.sectionName, typeof(bool), false, false);
            this.setting.AddProperty("ADC Private ID", "", "", this.sectionName, typeof(string), true, false);
            this.setting.AddProperty("ADC Client ID", "", "", this.sectionName, typeof(string), true, false);

        }
    }
}
