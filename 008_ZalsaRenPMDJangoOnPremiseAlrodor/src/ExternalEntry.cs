namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// Text an outside system attached to an expense entry, keyed by the entry's EntryID.
    /// </summary>
    public class ExternalEntry
    {
        public int EntryID { get; set; }
        public string EmergencyServices { get; set; }
    }
}
