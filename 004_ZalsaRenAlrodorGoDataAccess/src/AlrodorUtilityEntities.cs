/*
 * Entity Framework context over one database with seven entity sets. The model is not built from
 * these classes; it must come from mapping metadata that the connection string names.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class AlrodorUtilityEntities : DbContext
    {
        /// <summary>
        /// constr goes unchanged to DbContext, which accepts it as a connection string or as a
        /// connection string name. It must name the model metadata, or OnModelCreating runs and
        /// throws.
        /// </summary>
        public AlrodorUtilityEntities(string constr)
            : base(constr)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model by convention from the
            // entity classes.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<SysParam> SysParams {get; set;}
        public virtual DbSet<MobileEmployee> MobileEmployees {get; set;}
        public virtual DbSet<OrganizationalUnitEmployee> OrganizationalUnitEmployees { get; set; }
        public virtual DbSet<OrganizationalUnitPermission> OrganizationalUnitPermissions { get; set; }
        public virtual DbSet<OrganizationalUnitPermissionDefinition> OrganizationalUnitPermissionDefinitions { get; set; }
        public virtual DbSet<MobileOldPassword> MobileOldPasswords { get; set; }
    }
}
