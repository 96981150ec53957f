/*
 * Holds an update interval as a count, 1 by default, and a unit label taken from TYPESTRING,
 * Minute(s) by default; a PropertyGrid edits the unit through UpdateConverter.
 */
using System.ComponentModel;

namespace QUARATRO.Settings
{
    #region UpdateInterval
    public class UpdateInterval
    {
       static string[] TYPESTRING = new string[]{ "Minute(s)", "Hour(s)", "Day(s)" };
       public enum INTERVAL
       {
           MINUTES = 0,
           HOURS = 1,
           DAYS = 2,
       }

       int interval = 1;
       /// <summary>
       /// INTERVAL values index TYPESTRING, so MINUTES (0) gives "Minute(s)" and DAYS (2) gives
       /// "Day(s)".
       /// </summary>
       string type = TYPESTRING[(int)INTERVAL.MINUTES];
        public UpdateInterval()
        {
            this.interval = 1;
        }
        public int Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
            }
        }
        [Category("Document Settings"), TypeConverter(typeof(UpdateConverter))]
        public string IntervalType
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
    }
    #endregion
}
