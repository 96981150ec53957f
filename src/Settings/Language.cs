/*
 * Looks up translated interface text in the language settings section.
 */
using QUARATRO.Settings;

namespace QUARATRO.Settings
{
    public class Language
    {

        public static string get(string setting)
        {
            return Setting.get(Setting.SETTINGS.LANGUAGE, setting);
        }
    }
}
