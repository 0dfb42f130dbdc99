/*
 * Reads and writes application settings kept as named rows in the SysParams table: the
 * registration URL and three LDN entries (active flag, frequency, last run time). Each instance
 * works against one database, which comes from the registry details given by RegistryHelper, from
 * an explicit server and database name, or from a supplied context. Updates look for the row by
 * SpName, change it or insert a new one, and then call SaveChanges. The two-argument lookups do
 * not use the instance's context; they open their own context for the given server and database
 * and dispose it afterwards.
 */
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.Common.Helper;
using ZalsaRen.AlrodorGo.Entities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalsaRen.AlrodorGo.DataAccess.Repositories
{
    public class ControlRepository
    {
        /// <summary>
        /// Entity context used by the find-or-insert methods. Every constructor sets it.
        /// </summary>
        private readonly AlrodorUtilityEntities _context = null;
        /// <summary>
        /// Registry details for the default database. Only the parameterless constructor fills
        /// this, so it stays null after the other two.
        /// </summary>
        public ApplicationDetails ApplicationDetails { get; set; }
        public const string REGURL = "REGURL";
        public const string DBID = "DBID";
        /// <summary>
        /// Server and database names that AlterTable uses to build its own SqlClient connection
        /// string. They stay null when the context-only constructor is used.
        /// </summary>
        private readonly string _serverName;
        private readonly string _dbName;


        public ControlRepository()
        {           

            // The registry lookup must run first, because the names it returns build the
            // connection string for the context below.
            ApplicationDetails = GetApplicationDetails();
            _serverName = ApplicationDetails.ServerName;
            _dbName = ApplicationDetails.DatabaseName;
            _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(_serverName, _dbName));
        }

        /// <summary>
        /// Uses the given context as it is. The server and database names are not set, so
        /// AlterTable, and through it AddUpdateRegUrl, builds its connection string from null
        /// names.
        /// </summary>
        public ControlRepository(AlrodorUtilityEntities context)
        {
            _context = context;
        }

        public ControlRepository(string serverName, string dbName)
        {
            _serverName = serverName;
            _dbName = dbName;
            _context = _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(serverName, dbName));
        }


        /// <summary>
        /// Runs AlterTable first, then inserts or updates the single SysParams row named RegURL
        /// with the given value. If either ALTER statement throws, the exception propagates before
        /// the lookup and the URL is not saved.
        /// </summary>
        public void AddUpdateRegUrl(string regURL)
        {
            try
            {
                AlterTable(); 
                // SingleOrDefault throws if more than one RegURL row exists. A null result means
                // no row yet, and the else branch inserts one.
                SysParam regURLParam = _context.SysParams.Where(data => data.SpName ==  "RegURL").SingleOrDefault();
                if (regURLParam != null)
                {
                    regURLParam.SpTxtValue = regURL;
                    _context.SaveChanges();
                }
                else
                {
                    SysParam sp = new SysParam();
                    sp.SpName = "RegURL";
                    sp.SpTxtValue = regURL;
                    _context.SysParams.Add(sp);
                    _context.SaveChanges();
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Widens MEMobilePassword to varchar(255) on both MobileEmployee and MobileEmployee_Log.
        /// It goes through the API connection string rather than the entity context. Each statement
        /// opens and closes the same connection in turn.
        /// </summary>
        private void AlterTable()
        {
            string query = "ALTER table MobileEmployee ALTER COLUMN  MEMobilePassword varchar(255);";
            string queryLog = "ALTER table MobileEmployee_Log ALTER COLUMN  MEMobilePassword varchar(255);";

            try
            {
                using (SqlConnection con = new SqlConnection(ConnectionHelper.GetConStrAPI(_serverName, _dbName)))
                {
                    using (SqlCommand cmd = new SqlCommand(query, con))
                    {
                        con.Open();
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }

                    using (SqlCommand cmdlog = new SqlCommand(queryLog, con))
                    {
                        con.Open();
                        cmdlog.ExecuteNonQuery();
                        con.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public bool GetAdvanceSecuritySetting()
        {
            Boolean advanceSecurity = true;

            return advanceSecurity;
        }

        public List<ControlEntity> GetControlData()
        {
            List<ControlEntity> controlDataList = new List<ControlEntity>();

            return controlDataList;
        }


        /// <summary>
        /// Reads the default server and database from the registry through RegistryHelper. Only the
        /// parameterless constructor calls it.
        /// </summary>
        private ApplicationDetails GetApplicationDetails()
        {
            var reg = new RegistryHelper();
            var psa = reg.GetAlrodorSecureKey();

            return psa;
        }

        /// <summary>
        /// Returns every application entry that RegistryHelper reads from the registry, where
        /// GetApplicationDetails returns a single one.
        /// </summary>
        public List<ApplicationDetails> GetAllApplicationDetails()
        {
            var reg = new RegistryHelper();
            var ptyDetails = reg.GetAllAlrodorSecureKey();

            return ptyDetails;
        }

        /// <summary>
        /// Returns the RegURL text from this instance's context, or an empty string when no such
        /// row exists. Duplicate RegURL rows make SingleOrDefault throw.
        /// </summary>
        public string GetRegisteredURL()
        {
            SysParam regURLParam = _context.SysParams.Where(data => data.SpName == "RegURL").SingleOrDefault();
            if (regURLParam != null)
                return regURLParam.SpTxtValue;

            return string.Empty;

        }

        /// <summary>
        /// Does the same lookup against another database. A local context with the field's name
        /// shadows the field; it is built from the given names and disposed when the using block
        /// ends.
        /// </summary>
        public string GetRegisteredURL(string serverName,string databaseName)
        {
            using (AlrodorUtilityEntities _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(serverName, databaseName)))
            {
                SysParam regURLParam = _context.SysParams.Where(data => data.SpName == "RegURL").SingleOrDefault();
                if (regURLParam != null)
                    return regURLParam.SpTxtValue;

                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the LDNIsActive, LDNFrequency and LDNLastRunTime rows into SysParamEntity
        /// objects, so nothing tied to the disposed context is returned. The list is empty when
        /// none of those rows exist.
        /// </summary>
        public List<SysParamEntity> GetLDNSysParams(string serverName, string databaseName)
        {
            List<SysParamEntity> sysParamEntities = new List<SysParamEntity>();

            using (AlrodorUtilityEntities _context = new AlrodorUtilityEntities(ConnectionHelper.GetConStrSQL(serverName, databaseName)))
            {
                var sysParams = _context.SysParams.Where(data => data.SpName == "LDNIsActive" || data.SpName == "LDNFrequency" || data.SpName == "LDNLastRunTime").ToList();
                if (sysParams.Any())
                {
                    sysParamEntities = sysParams.Select(a => new SysParamEntity
                    {
                        SpName = a.SpName,
                        SpNbrValue = a.SpNbrValue,
                        SpTxtValue = a.SpTxtValue
                    }).ToList();
                }
            }

            return sysParamEntities;

        }

        /// <summary>
        /// Saves the LDN settings as text rows, with a separate SaveChanges after each step, so a
        /// failure in a later step leaves the earlier ones stored. Returns true on success. Any
        /// failure is rethrown, so the method never returns false.
        /// </summary>
        public bool AddUpdateLDNSettings(bool isActive, string frequency)
        {
            bool isSaved = false;
            try
            {
                SysParam LDNIsActiveParam = _context.SysParams.Where(data => data.SpName == "LDNIsActive").SingleOrDefault();
                if (LDNIsActiveParam != null)
                {
                    // bool.ToString stores the text "True" or "False".
                    LDNIsActiveParam.SpTxtValue = isActive.ToString();
                }
                else
                {
                    SysParam LDNIsActiveParams = new SysParam
                    {
                        SpName = "LDNIsActive",
                        SpTxtValue = isActive.ToString()
                    };
                    _context.SysParams.Add(LDNIsActiveParams);
                }

                _context.SaveChanges();

                // A null or whitespace frequency leaves the stored LDNFrequency value unchanged.
                if (!string.IsNullOrWhiteSpace(frequency))
                {
                    SysParam LDNFrequencyParam = _context.SysParams.Where(data => data.SpName == "LDNFrequency").SingleOrDefault();
                    if (LDNFrequencyParam != null)
                    {
                        LDNFrequencyParam.SpTxtValue = frequency;
                    }
                    else
                    {
                        SysParam LDNFrequencyParams = new SysParam
                        {
                            SpName = "LDNFrequency",
                            SpTxtValue = frequency
                        };

                        _context.SysParams.Add(LDNFrequencyParams);
                    }

                    _context.SaveChanges();
                }

                // Activating resets LDNLastRunTime to the current local time, written to the
                // millisecond. Deactivating leaves the stored time as it was.
                if (isActive)
                {
                    SysParam LDNLastRunTimeParam = _context.SysParams.Where(data => data.SpName == "LDNLastRunTime").SingleOrDefault();
                    if (LDNLastRunTimeParam == null)
                    {
                        SysParam LDNLastRunTimeParams = new SysParam
                        {
                            SpName = "LDNLastRunTime",
                            SpTxtValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                        };

                        _context.SysParams.Add(LDNLastRunTimeParams);
                    }
                    else
                    {
                        LDNLastRunTimeParam.SpTxtValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }

                    _context.SaveChanges();
                }

                isSaved = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSaved;
        }
    }
}
