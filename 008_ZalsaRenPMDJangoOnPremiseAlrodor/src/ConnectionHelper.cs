using System;
using System.Data.Entity.Core.EntityClient;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// Connection strings of a firm's database for the AlrodorEntities model.
    /// </summary>
    public static class ConnectionHelper
    {
        private const string Provider = "System.Data.SqlClient";
        /// <summary>
        /// The model resources, named in this assembly: a res://*/ search of every loaded assembly
        /// asks System.Web's hosting environment when System.Web is loaded, which under Mono
        /// replaces the process's configuration (its appSettings read empty from then on).
        /// </summary>
        private const string Metadata = @"res://ZalsaRen.PM.DJango.OnPremise.Alrodor.Service/AlrodorEntities.csdl|res://ZalsaRen.PM.DJango.OnPremise.Alrodor.Service/AlrodorEntities.ssdl|res://ZalsaRen.PM.DJango.OnPremise.Alrodor.Service/AlrodorEntities.msl";

        /// <summary>
        /// The connection string of the firm whose registry company key is named firmId: an entity
        /// connection string, or with entityConnection false the SQL Server one.
        /// </summary>
        public static string GetConStrSQL(string firmId, bool entityConnection = true)
        {
            var firm = new RegistryHelper().GetAlrodorSecureKey(firmId);
            if (firm == null)
            {
                throw new ArgumentException("No Alrodor company is registered as " + firmId, nameof(firmId));
            }

            return entityConnection ? GetConStrSQL(firm.ServerName, firm.DatabaseName) : ZalsaRen.AlrodorGo.Common.Helper.ConnectionHelper.GetConStrAPI(firm.ServerName, firm.DatabaseName);
        }

        /// <summary>
        /// The entity connection string of a database on a server (with multiple active result
        /// sets, as ZalsaRen.AlrodorGo.Common's ConnectionHelper builds it).
        /// </summary>
        public static string GetConStrSQL(string serverName, string dbName)
        {
            var paramBuilder = new EntityConnectionStringBuilder
            {
                Provider = Provider,
                ProviderConnectionString = ZalsaRen.AlrodorGo.Common.Helper.ConnectionHelper.GetConStrAPI(serverName, dbName),
                Metadata = Metadata
            };
            return paramBuilder.ToString();
        }
    }
}
