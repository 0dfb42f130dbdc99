/*
 * Builds SQL Server connection strings from a server name and a database name. GetConStrAPI
 * returns a plain ADO.NET string that uses SQL authentication, with its credentials decrypted from
 * Constant.Connection on every call. GetConStrSQL wraps that string in an Entity Framework
 * connection string together with the provider and model metadata.
 */
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using ZalsaRen.PM.DJango.Security;

namespace ZalsaRen.AlrodorGo.Common.Helper
{
    public class ConnectionHelper
    {
        //Connection string
        public static string GetConStrSQL(string serverName, string DBName)
        {
            var paramBuilder = new EntityConnectionStringBuilder
            {
                Provider = Constant.Connection.Provider,
                ProviderConnectionString = GetConStrAPI(serverName, DBName),
                Metadata = Constant.Connection.Metadata
            };            
            var conInfo = new EntityConnection(paramBuilder.ToString()).ConnectionString;
            return conInfo;
        }

        //Connection string
        public static string GetConStrAPI(string serverName, string DBName)
        {
            // IntegratedSecurity is false, so the decrypted user ID and password are used instead
            // of the Windows login. MultipleActiveResultSets lets several readers stay open on one
            // connection.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder()
            {
                DataSource = serverName,
                InitialCatalog = DBName,
                IntegratedSecurity = false,
                MultipleActiveResultSets = true,
                UserID = Encryption.DecryptFromHex(Constant.Connection.UserID, Constant.Connection.EncKey),
                Password = Encryption.DecryptFromHex(Constant.Connection.Password, Constant.Connection.EncKey)
            };
            return builder.ConnectionString;
        }
    }
}
