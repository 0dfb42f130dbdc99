using System.Collections.Generic;
using System.Data.SqlClient;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.Common.Helper;
using ZalsaRen.AlrodorGo.Entities;

namespace Tests.AlrodorGo
{
    /// <summary>
    /// The test firm that the SQL Server stand-in's setup command makes (the default company in the registry),
    /// and the rows these tests seed in it: employees 100-199.
    /// </summary>
    internal static class TestFirm
    {
        internal static ApplicationDetails Details => new RegistryHelper().GetAlrodorSecureKey();

        internal static object Scalar(string sql, params object[] values)
        {
            var firm = Details;
            using (var con = new SqlConnection(ConnectionHelper.GetConStrAPI(firm.ServerName, firm.DatabaseName)))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Removes the employees 100-199 with their mobile rows and adds the given ones (id, EmpID, name, timekeeper flag).</summary>
        internal static void SeedEmployees(params (int Id, string EmpId, string Name, string Tkpr)[] employees)
        {
            Scalar("DELETE FROM MobileOldPasswords WHERE MOPMEID IN (SELECT MobileEmployeeID FROM MobileEmployee WHERE MEEmpSysNbr BETWEEN 100 AND 199)");
            Scalar("DELETE FROM MobileEmployee WHERE MEEmpSysNbr BETWEEN 100 AND 199");
            Scalar("DELETE FROM Employee WHERE EmpSysNbr BETWEEN 100 AND 199");
            foreach (var e in employees)
                Scalar("INSERT INTO Employee (EmpSysNbr, EmpID, EmpName, EmpValidAsUser, EmpValidAsTkpr, EmpBudHrsDay, EmpBudTargetRate, EmpEmail) VALUES (@p0, @p1, @p2, 'Y', @p3, 8, 0, @p4)",
                    e.Id, e.EmpId, e.Name, e.Tkpr, e.EmpId.ToLower() + "@firm.example");
        }

        /// <summary>The SysParam rows of these names as they are now; Restore puts them back after a test changes them.</summary>
        internal static List<object[]> SaveSysParams(params string[] names)
        {
            var rows = new List<object[]>();
            var firm = Details;
            using (var con = new SqlConnection(ConnectionHelper.GetConStrAPI(firm.ServerName, firm.DatabaseName)))
            {
                con.Open();
                foreach (var name in names)
                    using (var cmd = new SqlCommand("SELECT SpName, SpNbrValue, SpTxtValue FROM SysParam WHERE SpName = @p0", con))
                    {
                        cmd.Parameters.AddWithValue("@p0", name);
                        using (var reader = cmd.ExecuteReader())
                            rows.Add(reader.Read() ? new object[] { reader[0], reader[1], reader[2] } : new object[] { name });
                    }
            }
            return rows;
        }

        internal static void RestoreSysParams(List<object[]> rows)
        {
            foreach (var row in rows)
            {
                Scalar("DELETE FROM SysParam WHERE SpName = @p0", row[0]);
                if (row.Length > 1)
                    Scalar("INSERT INTO SysParam (SpName, SpNbrValue, SpTxtValue) VALUES (@p0, @p1, @p2)", row);
            }
        }
    }
}
