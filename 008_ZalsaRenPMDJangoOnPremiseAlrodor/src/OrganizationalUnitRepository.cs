/*
 * Reads what a user may do from the firm's database: it joins the user's unit memberships to those
 * units' permissions, then turns the matching resource keys into time and expense flags.
 */
using ZalsaRen.PM.DJango.Contracts;
using System;
using System.Linq;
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
        /// What the organizational units the user (by EmpID) belongs to permit: time entry with the
        /// permission AlrodorGo.CanUseTime, expense entry with AlrodorGo.CanUseExpense, each
        /// granted by a unit's permission of a type other than 0.
        /// </summary>
        public async Task<FirmUnitPermission> GetUserPermission(DJangoRequest request, User loginUser)
        {
            var response = new FirmUnitPermission();

            try
            {
                await Task.Run(() =>
                {
                    // The connection string is built from the request header's FirmID, so the
                    // query runs against the data for that firm.
                    using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // A user in several units can get the same key once per matching row, so
                        // the list may hold duplicates, which Contains ignores; a user with no
                        // memberships yields an empty list and both flags stay false.
                        var permissions = (from e in context.OrganizationalUnitEmployees
                                           join p in context.OrganizationalUnitPermissions on e.OrganizationalUnitID equals p.OrganizationalUnitId
                                           where e.EmployeeID == loginUser.UserId && p.PermissionType != 0
                                           select p.OrganizationalUnitPermissionDefinition.PermissionResourceKey).ToList();

                        response.CanUseTime = permissions.Contains("AlrodorGo.CanUseTime");
                        response.CanUseExpense = permissions.Contains("AlrodorGo.CanUseExpense");
                    }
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
