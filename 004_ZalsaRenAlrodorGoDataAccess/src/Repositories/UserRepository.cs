/*
 * Maps employees and their mobile login rows to UserEntity objects, and writes mobile email,
 * password and password-history rows back. Reads go through the entity context and join each
 * Employee to its MobileEmployee row by EmpSysNbr, with one extra query per employee. UpdateUser
 * works inside a context transaction. It then uses a plain SqlClient connection, with names from
 * the constructor or the registry, to add an empty MobileOldPasswords row. CheckPrevPassword runs
 * the given password through the repeating-key XOR in EncryptDecrypt and compares the result with
 * the stored history levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.Entities;
using System.Data.SqlClient;
using System.Data;
using ZalsaRen.AlrodorGo.Common.Helper;

namespace ZalsaRen.AlrodorGo.DataAccess.Repositories
{
    public class UserRepository
    {
        /// <summary>
        /// Shared entity context. The GetUserData methods wrap it in using and dispose it, so after
        /// one GetUserData call this instance cannot query again.
        /// </summary>
        private readonly AlrodorUtilityEntities _context = null;
        /// <summary>
        /// Only the two-string constructor sets these. UpdateUser falls back to the registry when
        /// the database name is null or blank.
        /// </summary>
        private readonly string _serverName;
        private readonly string _databaseName;

        /// <summary>
        /// Builds the context from the registry's default server and database, but leaves
        /// _serverName and _databaseName null.
        /// </summary>
        public UserRepository()
        {
            ApplicationDetails psa = new RegistryHelper().GetAlrodorSecureKey();
            _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(psa.ServerName, psa.DatabaseName));
        }

        public UserRepository(string serverName,string databaseName)
        {
            _serverName = serverName;
            _databaseName = databaseName;
            _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(serverName, databaseName));
        }

        /// <summary>
        /// The GetUserData overloads dispose the given context, so callers should not use it again
        /// after calling one of them.
        /// </summary>
        public UserRepository(AlrodorUtilityEntities context)
        {
            _context = context;
        }

        public List<UserEntity> GetUserData()
        {
            return GetUserData(_context.Employees);
        }

        /// <summary>
        /// Keeps only the employee whose EmpSysNbr equals UserID. An unknown ID gives an empty
        /// list.
        /// </summary>
        public List<UserEntity> GetUserData(int UserID)
        {
            return GetUserData(from x in _context.Employees
                               where x.EmpSysNbr == UserID
                               select x);
        }

        /// <summary>
        /// For each employee, looks up the first MobileEmployee row with the same EmpSysNbr and
        /// copies its password. Password stays unset when there is no such row. The query is
        /// enumerated inside the using block, so it must come from this instance's context.
        /// </summary>
        private List<UserEntity> GetUserData(IQueryable<Employee> employees)
        {
            List<UserEntity> users = new List<UserEntity>();
            try
            {

                using (_context)
                {

                    foreach (var user in employees)
                    {
                        
                        var employeeRow = _context.MobileEmployees.Where(x => x.MEEmpSysNbr == user.EmpSysNbr).FirstOrDefault();
                        UserEntity userEntity = new UserEntity { User_ID = user.EmpSysNbr, User_name = user.EmpID, User_Description = user.EmpName, MobileEmailAddr = user.EmpEmail};
                        
                        if(employeeRow!=null)
                        {
                            userEntity.Password = employeeRow.MEMobilePassword;
                        }
                        users.Add(userEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return users;
        }

        /// <summary>
        /// A searchType of 0 matches names or IDs that start with searchData; any other value
        /// matches them anywhere. Both keep only employees whose EmpValidAsTkpr is "Y", unlike the
        /// other GetUserData overloads, which do not filter.
        /// </summary>
        public List<UserEntity> GetUserData(string searchData, int searchType)
        {
            List<UserEntity> users = new List<UserEntity>();
            try
            {

                using (_context)
                {
                    IQueryable<Employee> queryResult = null;

                    if (searchType == 0)
                    {
                         queryResult = from x in _context.Employees
                                      where (x.EmpValidAsTkpr == "Y") && (x.EmpName.StartsWith(searchData) || x.EmpID.StartsWith(searchData))
                                      select x;
                    }
                    else
                    {
                         queryResult = from x in _context.Employees
                                      where (x.EmpValidAsTkpr == "Y" ) && (x.EmpName.Contains(searchData) || x.EmpID.Contains(searchData))
                                      select x;
                    }

                    foreach (var user in queryResult)
                    {
                        var employeeRow = _context.MobileEmployees.Where(x => x.MEEmpSysNbr == user.EmpSysNbr).FirstOrDefault();
                        UserEntity userEntity = new UserEntity();
                        userEntity.User_ID = user.EmpSysNbr;
                        userEntity.User_name = user.EmpID;
                        userEntity.User_Description = user.EmpName;
                        userEntity.MobileEmailAddr = user.EmpEmail;
                        
                        if (employeeRow != null)
                        {
                            userEntity.Password = employeeRow.MEMobilePassword;
                        }
                        users.Add(userEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return users;
        }

        /// <summary>
        /// XORs each character of pwd with a key character, cycling through the key, so applying it
        /// twice returns the input. For a 1-based position i and key length l, the index is i mod
        /// l, or l when that is zero, minus one. With l = 3, positions 1, 2, 3 and 4 use indices 0,
        /// 1, 2 and 0.
        /// </summary>
        private string EncryptDecrypt(string pwd)
        {
            string decpwd = pwd;
            string encpwd = string.Empty;
            string Key = "KEY_PLACEHOLDER";
            int ival = 0;
            int l = Key.Length;
            int sum = 0;
            int i;
            for (i = 1; i <= decpwd.Length; i++)
            {
                int mod = (i) % l;
                int neg = 0;
                if(mod == 0)
                {
                    neg = -1;
                }
                else
                {
                    neg = 0;
                }
                sum = mod - (l * neg);
                ival = Convert.ToInt32(Key[(sum-1)]);
                encpwd += Convert.ToChar(Convert.ToInt32(decpwd[i - 1]) ^ ival).ToString();
            }
            return encpwd;
        }

        /// <summary>
        /// Updates the users one at a time, each in its own UpdateUser transaction. A failure stops
        /// the loop, and users already processed stay committed.
        /// </summary>
        public void UpdateUsers(List<UserEntity> userList)
        {
            foreach (var user in userList)
            {
                UpdateUser(user);
            }
        }

        private static byte[] GetBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Writes the user's email to Employee and MobileEmployee, and the password when one is
        /// given. It creates the MobileEmployee row if it is missing, then makes sure a
        /// password-history row exists. Context changes are committed together at the end; on any
        /// exception they are rolled back and the exception is rethrown.
        /// </summary>
        public void UpdateUser(UserEntity user)
        {
            using (var tran = _context.Database.BeginTransaction())
            {
                int mobileEmployeeId = 0;
                string conStr = string.Empty;

                try
                {
                    Employee employee = _context.Employees
                      .Where(data => data.EmpSysNbr == user.User_ID).SingleOrDefault();

                    // An unknown User_ID skips the Employee update but still creates or updates
                    // the mobile row.
                    if(employee!=null)
                    {
                        employee.EmpEmail = user.MobileEmailAddr;
                        _context.SaveChanges();
                    }

                    MobileEmployee mobileEmployee = _context.MobileEmployees
                      .Where(data => data.MEEmpSysNbr == user.User_ID).SingleOrDefault();


                    if (mobileEmployee != null)
                    {
                        mobileEmployeeId = mobileEmployee.MobileEmployeeID;
                        mobileEmployee.MEMobileEmail = user.MobileEmailAddr;

                        // A null or empty password keeps the stored one.
                        if (!string.IsNullOrEmpty(user.Password))
                        {
                            mobileEmployee.MEMobilePassword = user.Password;
                        }

                        // Every update resets the user-level mobility flag to "N" and sets the
                        // password creation date to today, even when no new password was given.
                        mobileEmployee.MEMobilityEnabledAtUserLvl = "N";
                        mobileEmployee.MEMPasswordCreatedDate = DateTime.Today;
                        _context.SaveChanges();
                    }
                    else
                    {
                        MobileEmployee mobileEmployeeData = new MobileEmployee();
                        // The new ID is the current maximum plus one. DefaultIfEmpty(0) makes it 1
                        // on an empty table, and with IDs 5 and 9 present the new row gets 10.
                        mobileEmployeeId = mobileEmployeeData.MobileEmployeeID = _context.MobileEmployees.Select(x => x.MobileEmployeeID).DefaultIfEmpty(0).Max() + 1;
                        mobileEmployeeData.MEEmpSysNbr = user.User_ID;
                        mobileEmployeeData.MEMobilityEnabledAtUserLvl = "N";
                        if (!string.IsNullOrEmpty(user.Password))
                        {
                            mobileEmployeeData.MEMobilePassword = user.Password;
                        }

                        mobileEmployeeData.MEMPasswordCreatedDate = DateTime.Today;
                        mobileEmployeeData.MEMobileEmail = user.MobileEmailAddr;
                        mobileEmployeeData.MEChangePasswordOnLogin = "N";
                        _context.MobileEmployees.Add(mobileEmployeeData);
                        _context.SaveChanges();

                    }

                    // The history check needs a raw connection string. When this instance was
                    // built without names, the registry supplies them.
                    if (!string.IsNullOrWhiteSpace(_databaseName))
                    {
                        conStr = ConnectionHelper.GetConStrAPI(_serverName, _databaseName);
                    }
                    else
                    {
                        var data = new RegistryHelper().GetAlrodorSecureKey();
                        conStr = ConnectionHelper.GetConStrAPI(data.ServerName, data.DatabaseName);
                    }


                        // This is a separate SqlConnection, not part of the context's transaction,
                        // so its statements are outside the commit and rollback below.
                        using (SqlConnection con = new SqlConnection(conStr))
                        {
                            int cnt = 0;
                            using (SqlCommand cmd1 = new SqlCommand("SELECT COUNT(*) FROM MobileOldPasswords WHERE ([MOPMEID] = @user)", con))
                            {
                                cmd1.Parameters.AddWithValue("@user", mobileEmployeeId);
                                con.Open();
                                cnt = (int)cmd1.ExecuteScalar();
                                con.Close();
                            }

                            // Only a user with no history row gets one, filled with five empty
                            // levels. An existing history row is left untouched.
                            if (cnt <= 0)
                            {
                                using (SqlCommand cmd = new SqlCommand())
                                {
                                    cmd.Connection = con;
                                    cmd.CommandType = CommandType.Text;
                                    cmd.CommandText = "insert into MobileOldPasswords(MOPMEID,MOPOldPasswordLvl1,MOPOldPasswordLvl2,MOPOldPasswordLvl3,MOPOldPasswordLvl4,MOPOldPasswordLvl5) VALUES(@param1,@param2,@param3,@param4,@param5,@param6)";

                                    cmd.Parameters.AddWithValue("@param1", mobileEmployeeId);

                                    cmd.Parameters.AddWithValue("@param2", string.Empty);
                                    cmd.Parameters.AddWithValue("@param3", string.Empty);
                                    cmd.Parameters.AddWithValue("@param4", string.Empty);
                                    cmd.Parameters.AddWithValue("@param5", string.Empty);
                                    cmd.Parameters.AddWithValue("@param6", string.Empty);
                                    try
                                    {
                                        con.Open();
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (SqlException ex)
                                    {
                                        throw ex;
                                    }
                                }
                            }
                        }
                    tran.Commit();
                    return;
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns true when the encoded pwd is found in one of history levels 2 to 5 but not in
        /// level 1 for this user. Contains matches substrings, and SingleOrDefault throws if
        /// several history rows match. A user with no MobileEmployee row gets ID 0 from
        /// FirstOrDefault, so only history rows with MOPMEID 0 are checked.
        /// </summary>
        public bool CheckPrevPassword(int userID, string pwd)
        {
            pwd = EncryptDecrypt(pwd);
            // The history is kept under the user's MobileEmployeeID (UpdateUser), the caller gives the EmpSysNbr.
            int mobileEmployeeId = _context.MobileEmployees.Where(x => x.MEEmpSysNbr == userID).Select(x => x.MobileEmployeeID).FirstOrDefault();

            var query = _context.MobileOldPasswords.Where(data => data.MOPMEID == mobileEmployeeId && !data.MOPOldPasswordLvl1.Contains(pwd) && (data.MOPOldPasswordLvl2.Contains(pwd) || data.MOPOldPasswordLvl3.Contains(pwd) ||
                data.MOPOldPasswordLvl4.Contains(pwd) || data.MOPOldPasswordLvl5.Contains(pwd))).SingleOrDefault();
            if (query != null)
                return true;
            else
                return false;
        }
    }
}
