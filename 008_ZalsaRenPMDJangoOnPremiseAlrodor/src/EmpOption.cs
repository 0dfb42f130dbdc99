namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// The firm's employee options. Listing time entries takes them but reads none, so none are
    /// held.
    /// </summary>
    public class EmpOption
    {
        public static EmpOption GetEmpOption(AlrodorEntities context)
        {
            return new EmpOption();
        }
    }
}
