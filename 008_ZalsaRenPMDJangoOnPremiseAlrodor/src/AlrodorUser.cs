namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// A user's system number and name, as the Users set lists them. Named apart from the
    /// contract User, which the service and repositories use under the simple name.
    /// </summary>
    public class AlrodorUser
    {
        public int SystemNumber { get; set; }
        public string Name { get; set; }
    }
}
