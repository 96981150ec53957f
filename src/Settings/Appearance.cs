/*
 * Registers the message timestamp setting with the short time format "t" as its default. Its
 * description is a help text that pairs each DateTime format string with a sample of its output.
 */
namespace QUARATRO.Settings {
    using System.Text;
 
    internal class Appearance : SettingsClass
    {
        public Appearance(string section) : base(section)
        {
        }

        public override void Load()
        {
            // The help text is built one line per format, so each option shows with the same
            // sample date.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Timestamp showed in messages");
            sb.AppendLine("d :08/17/2000");
            sb.AppendLine("D :Thursday, August 17, 2000");
            sb.AppendLine("f :Thursday, August 17, 2000 16:32");
            sb.AppendLine("F :Thursday, August 17, 2000 16:32:32");
            sb.AppendLine("g :08/17/2000 16:32");
            sb.AppendLine("G :08/17/2000 16:32:32");
            sb.AppendLine("m :August 17");
            sb.AppendLine("r :Thu, 17 Aug 2000 23:32:32 GMT");
            sb.AppendLine("s :2000-08-17T16:32:32");
            sb.AppendLine("t :16:32");
            sb.AppendLine("T :16:32:32");
            sb.AppendLine("u :2000-08-17 23:32:32Z");
            sb.AppendLine("U :Thursday, August 17, 2000 23:32:32");
            sb.AppendLine("y :August, 2000");
            sb.AppendLine("dddd, MMMM dd yyyy :Thursday, August 17 2000");
            sb.AppendLine("ddd, MMM d \"'\"yy :Thu, Aug 17 '00");
            sb.AppendLine("dddd, MMMM dd :Thursday, August 17");
            sb.AppendLine("M/yy :8/00");
            sb.AppendLine("dd-MM-yy :17-08-00");  
            // Registered as an editable string, neither read-only nor expandable, under this
            // object's section. The stored value is the format string itself, not a formatted
            // time.
            setting.AddProperty("TimeStamp", "t", sb.ToString(), sectionName, typeof(string), false, false);
        }
    }
}
