/*
 * Reads the settings of every organizational unit the user belongs to, along with each setting's
 * resource key, and turns each stored byte array back into an object with BinaryFormatter.
 * FieldAccessSettings takes the first entry with a given key from this list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ZalsaRen.PM.DJango.Contracts;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public partial class CalendarRepository
    {
        /// <summary>
        /// The settings of the organizational units the user (by EmpID) belongs to, each value
        /// deserialized from its stored bytes (a binary-serialized Color, decimal, string, ...).
        /// </summary>
        public List<OrganizationUnitSettingDefn> GetSettingObject(string firmId, User loginUser)
        {
            // The context is disposed on return, so the result is fully built inside the block.
            using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(firmId)))
            {
                // Fetched with ToList first, because Deserialize cannot be translated to SQL. A
                // user in two units that both hold a setting gets two entries with the same key,
                // and the query sets no order between them.
                var settings = (from e in context.OrganizationalUnitEmployees
                                join s in context.OrganizationalUnitSettings on e.OrganizationalUnitID equals s.OrganizationalUnitID
                                where e.EmployeeID == loginUser.UserId
                                select new { s.Id, s.OrganizationalUnitID, s.SettingID, s.Value, s.OrganizationalUnitSettingDefinition.SettingResourceKey }).ToList();

                // A null Value stays null rather than being deserialized from an empty stream.
                return settings.Select(s => new OrganizationUnitSettingDefn
                {
                    Id = s.Id,
                    OrganizationalUnitID = s.OrganizationalUnitID,
                    SettingID = s.SettingID,
                    SettingResourceKey = s.SettingResourceKey,
                    Value = s.Value == null ? null : new BinaryFormatter().Deserialize(new MemoryStream(s.Value))
                }).ToList();
            }
        }
    }
}
