/*
 * Settings section whose Load registers no properties, so it stays empty.
 */
namespace QUARATRO.Settings
{
    class Update : SettingsClass
    {
        public Update(string section) : base(section) { }

        public override void Load()
        {
        }
    }
}
