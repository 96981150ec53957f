using System.ComponentModel;

namespace QUARATRO.Settings
{
    /// <summary>
    /// Offers UpdateInterval's three type strings as a drop-down in the property grid.
    /// </summary>
    public class UpdateConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new string[] { "Minute(s)", "Hour(s)", "Day(s)" });
        }
    }
}
