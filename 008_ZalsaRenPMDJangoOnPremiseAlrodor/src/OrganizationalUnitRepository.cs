using ZalsaRen.PM.DJango.Contracts;
using System;
using System.Threading.Tasks;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitRepository
    {
        OnPremiseLog auditLog = new OnPremiseLog();

        public OrganizationalUnitRepository()
        {
        }

        /// <summary>
        /// Always returns a new, empty FirmUnitPermission. The awaited task does no work.
        /// </summary>
        public async Task<FirmUnitPermission> GetUserPermission(DJangoRequest request, User loginUser)
        {
            var response = new FirmUnitPermission();

            try
            {
                await Task.Run(() =>
                {
                });
            }
            catch (Exception unitException)
            {
                throw unitException;
            }

            return response;
        }
    }
}
