/*
 * Entity Framework context for one firm's on-premise database, built from a connection string
 * chosen by the caller and exposing a DbSet for each mapped entity, from matters and clients to
 * time, expense, approval and organizational-unit tables. Code-first model building is refused, so
 * the model must come from mapping metadata that the connection string supplies. InquiryRepository
 * creates one instance per inquiry and disposes it after use.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// Callers also use its underlying Database.Connection to run stored procedures, so one
    /// connection serves both LINQ queries and raw commands.
    /// </summary>
    public class AlrodorEntities : DbContext
    {
        /// <summary>
        /// The string goes straight to DbContext, which accepts either a full connection string or
        /// a name. InquiryRepository passes the value from ConnectionHelper.GetConStrSQL for the
        /// request's FirmID, so each firm can point at its own database.
        /// </summary>
        public AlrodorEntities(string constr)
            : base(constr)
        {
        }

        /// <summary>
        /// Throwing UnintentionalCodeFirstException stops Entity Framework from inferring a model
        /// by convention. If the connection string lacks the mapping metadata, the first use of the
        /// context fails here rather than building a schema from the classes.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// The sets are virtual, so a derived context can override them. The base DbContext fills
        /// each settable DbSet property when the context is constructed.
        /// </summary>
        public virtual DbSet<ActivityCode> ActivityCodes { get; set; }
        public virtual DbSet<Client> Clients { get; set; }
        public virtual DbSet<DocumentTree> DocumentTrees { get; set; }
        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<Matter> Matters { get; set; }
        public virtual DbSet<SysParam> SysParams { get; set; }
        public virtual DbSet<TaskCode> TaskCodes { get; set; }
        public virtual DbSet<TimeBatch> TimeBatches { get; set; }
        public virtual DbSet<TimeBatchDetail> TimeBatchDetails { get; set; }
        public virtual DbSet<TkprRate> TkprRates { get; set; }
        public virtual DbSet<PersTypRate> PersTypRates { get; set; }
        public virtual DbSet<TaskCodeRate> TaskCodeRates { get; set; }
        public virtual DbSet<TimeEntry> TimeEntries { get; set; }
        public virtual DbSet<TimeEntryLink> TimeEntryLinks { get; set; }
        public virtual DbSet<MobileEmployee> MobileEmployees { get; set; }
        public virtual DbSet<ActivityCodeFavorite> ActivityCodeFavorites { get; set; }
        public virtual DbSet<ActivityCodeMostRecent> ActivityCodeMostRecents { get; set; }
        public virtual DbSet<ClientFavorite> ClientFavorites { get; set; }
        public virtual DbSet<ClientMostRecent> ClientMostRecents { get; set; }
        public virtual DbSet<MatterFavorite> MatterFavorites { get; set; }
        public virtual DbSet<MatterMostRecent> MatterMostRecents { get; set; }
        public virtual DbSet<TaskCodeFavorite> TaskCodeFavorites { get; set; }
        public virtual DbSet<TaskCodeMostRecent> TaskCodeMostRecents { get; set; }
        public virtual DbSet<TextCode> TextCodes { get; set; }
        public virtual DbSet<TextCodeFavorite> TextCodeFavorites { get; set; }
        public virtual DbSet<TextCodeMostRecent> TextCodeMostRecents { get; set; }
        public virtual DbSet<OrganizationalUnit> OrganizationalUnits { get; set; }
        public virtual DbSet<OrganizationalUnitEmployee> OrganizationalUnitEmployees { get; set; }
        public virtual DbSet<OrganizationalUnitSetting> OrganizationalUnitSettings { get; set; }
        public virtual DbSet<OrganizationalUnitSettingDefinition> OrganizationalUnitSettingDefinitions { get; set; }
        public virtual DbSet<Attachment> Attachments { get; set; }
        public virtual DbSet<ExpBatchDetail> ExpBatchDetails { get; set; }
        public virtual DbSet<ExpenseBatch> ExpenseBatches { get; set; }
        public virtual DbSet<ExpenseCode> ExpenseCodes { get; set; }
        public virtual DbSet<ExpenseCodeFavorite> ExpenseCodeFavorites { get; set; }
        public virtual DbSet<ExpenseCodeMostRecent> ExpenseCodeMostRecents { get; set; }
        public virtual DbSet<ExpenseEntry> ExpenseEntries { get; set; }
        public virtual DbSet<ExpenseEntryAttachment> ExpenseEntryAttachments { get; set; }
        public virtual DbSet<OrganizationalUnitPermission> OrganizationalUnitPermissions { get; set; }
        public virtual DbSet<OrganizationalUnitPermissionDefinition> OrganizationalUnitPermissionDefinitions { get; set; }
        public virtual DbSet<ExpSchRate> ExpSchRates { get; set; }
        public virtual DbSet<ExpenseEntryApproval> ExpenseEntryApprovals { get; set; }
        public virtual DbSet<ExpenseEntryLink> ExpenseEntryLinks { get; set; }
        public virtual DbSet<TimeEntryApproval> TimeEntryApprovals { get; set; }
        public virtual DbSet<ActngPeriod> ActngPeriods { get; set; }
        public virtual DbSet<ActngYear> ActngYears { get; set; }
        /// <summary>
        /// The set is exposed as Users, although its element type is AlrodorUser.
        /// </summary>
        public virtual DbSet<AlrodorUser> Users { get; set; }
        public virtual DbSet<ExternalEntry> ExternalEntries { get; set; }
    }
}
