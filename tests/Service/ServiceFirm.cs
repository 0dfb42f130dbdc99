using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Tests.AlrodorGo;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using ZalsaRen.PM.DJango.Security;

namespace Tests.Service
{
    /// <summary>
    /// The test firm as the service sees it (FirmID = its registry company key, which the stand-in's setup names
    /// like the company), the rows these tests seed (users and organizational units 200-299) and requests signed as
    /// the app signs them.
    /// </summary>
    internal static class ServiceFirm
    {
        internal static string FirmID => TestFirm.Details.CustomerName;

        /// <summary>
        /// The service, with the test domain's appSettings in place. Under Mono, once anything asks System.Web's
        /// hosting environment (EF6 does when it searches res://*/ for a model with System.Web loaded), System.Web's
        /// configuration system takes over and the appSettings read empty; this lets that happen first and puts
        /// the settings of Tests.dll.config back.
        /// </summary>
        internal static MobilityDataService Service()
        {
            Type.GetType("System.Web.Hosting.HostingEnvironment, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")?.GetProperty("IsHosted").GetValue(null);
            if (ConfigurationManager.AppSettings["Version"] == null)
                foreach (var add in XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Descendants("appSettings").Elements("add"))
                    ConfigurationManager.AppSettings.Set((string)add.Attribute("key"), (string)add.Attribute("value"));
            return new MobilityDataService();
        }

        internal static string Email(int id) => "svc" + id + "@firm.example";

        /// <summary>Employee id (EmpID SVC&lt;id&gt;), a timekeeper, with a mobile row holding the password.</summary>
        internal static void SeedUser(int id, string password, string menuPermissions = null)
        {
            TestFirm.Scalar("DELETE FROM OrganizationalUnitEmployee WHERE EmployeeID = @p0", "SVC" + id);
            TestFirm.Scalar("DELETE FROM MobileEmployee WHERE MEEmpSysNbr = @p0 OR MobileEmployeeID = @p0", id);
            TestFirm.Scalar("DELETE FROM Employee WHERE EmpSysNbr = @p0", id);
            TestFirm.Scalar("INSERT INTO Employee (EmpSysNbr, EmpID, EmpName, EmpValidAsUser, EmpValidAsTkpr, EmpBudHrsDay, EmpBudTargetRate, EmpEmail, EmpMnuPerm) VALUES (@p0, @p1, @p2, 'Y', 'Y', 8, 0, @p3, @p4)",
                id, "SVC" + id, "Service User " + id, Email(id), (object)menuPermissions ?? DBNull.Value);
            TestFirm.Scalar("INSERT INTO MobileEmployee (MobileEmployeeID, MEEmpSysNbr, MEMobilePassword, MEMPasswordCreatedDate, MEFailedLogins) VALUES (@p0, @p0, @p1, @p2, 0)",
                id, password, new DateTime(2020, 1, 1));
        }

        /// <summary>Puts the user in organizational unit id (made anew) with the given settings and permissions.</summary>
        internal static void SeedUnit(int id, int userId, (string Key, object Value)[] settings, (string Key, int Type)[] permissions)
        {
            foreach (var table in new[] { "OrganizationalUnitSetting", "OrganizationalUnitSettingDefinition", "OrganizationalUnitPermission", "OrganizationalUnitPermissionDefinition", "OrganizationalUnitEmployee", "OrganizationalUnit" })
                TestFirm.Scalar("DELETE FROM " + table + " WHERE Id BETWEEN @p0 AND @p0 + 9", id);
            TestFirm.Scalar("INSERT INTO OrganizationalUnit (Id, Name, Code, Type) VALUES (@p0, @p1, @p1, 0)", id, "Unit" + id);
            TestFirm.Scalar("INSERT INTO OrganizationalUnitEmployee (Id, OrganizationalUnitID, EmployeeID) VALUES (@p0, @p0, @p1)", id, "SVC" + userId);
            for (int i = 0; i < settings.Length; i++)
            {
                var value = new MemoryStream();
                new BinaryFormatter().Serialize(value, settings[i].Value);
                TestFirm.Scalar("INSERT INTO OrganizationalUnitSettingDefinition (Id, SettingResourceKey) VALUES (@p0, @p1)", id + i, settings[i].Key);
                TestFirm.Scalar("INSERT INTO OrganizationalUnitSetting (Id, OrganizationalUnitID, SettingID, Value) VALUES (@p0, @p1, @p0, @p2)", id + i, id, value.ToArray());
            }
            for (int i = 0; i < permissions.Length; i++)
            {
                TestFirm.Scalar("INSERT INTO OrganizationalUnitPermissionDefinition (Id, PermissionResourceKey) VALUES (@p0, @p1)", id + i, permissions[i].Key);
                TestFirm.Scalar("INSERT INTO OrganizationalUnitPermission (Id, OrganizationalUnitId, PermissionId, PermissionType) VALUES (@p0, @p1, @p0, @p2)", id + i, id, permissions[i].Type);
            }
        }

        /// <summary>
        /// A request as the app sends it: BodyHash over the content, MessageHash over the header fields with the
        /// password in the place of Header.Password.
        /// </summary>
        internal static DJangoRequest Request(string email, string password, string content, string bodyHash = null)
        {
            var token = new TokenHelper();
            var header = new RequestHeader { MessageType = "Test", MessageId = Guid.NewGuid().ToString(), Timestamp = "1700000000", Email = email, FirmID = FirmID };
            header.BodyHash = bodyHash ?? token.GenerateToken(new List<string> { content });
            header.MessageHash = token.GenerateToken(new List<string> { header.MessageType, header.MessageId, header.Timestamp, header.Email, password, header.BodyHash });
            return new DJangoRequest { Header = header, Body = new RequestBody { MessageContent = content } };
        }
    }
}
