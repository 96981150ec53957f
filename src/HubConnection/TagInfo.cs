namespace QUARATRO.HubConnection
{
    /// <summary>
    /// The client facts an ADC user sends as separate INF fields instead of an NMDC tag text.
    /// -1 and null mean the field was not sent, so a partial INF update leaves it alone.
    /// </summary>
    public class TagInfo
    {
        private bool adc;
        public int Slots = -1;
        public int Normal = -1;
        public int Regged = -1;
        public int OP = -1;
        public string Version = null;

        public TagInfo(bool adc)
        {
            this.adc = adc;
        }

        /// <summary>
        /// Copies every field the update carries.
        /// </summary>
        public void Update(TagInfo update)
        {
            if (update.Slots >= 0) Slots = update.Slots;
            if (update.Normal >= 0) Normal = update.Normal;
            if (update.Regged >= 0) Regged = update.Regged;
            if (update.OP >= 0) OP = update.OP;
            if (update.Version != null) Version = update.Version;
        }

        /// <summary>
        /// The facts written as a tag, e.g. "&lt;uhub 0.4.1,H:1/0/0,S:3&gt;"; empty for NMDC users, whose
        /// tag is the text they send.
        /// </summary>
        public override string ToString()
        {
            if (!adc)
                return "";
            return "<" + Version + ",H:" + System.Math.Max(Normal, 0) + "/" + System.Math.Max(Regged, 0) + "/" + System.Math.Max(OP, 0) + ",S:" + System.Math.Max(Slots, 0) + ">";
        }
    }
}
