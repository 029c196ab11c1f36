/*
 * EF6 context for the management database, exposing one DbSet per TBL_UTS_Manage_* table.
 */
using System.Data.Entity;

namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 管理库（连接字符串 Uts_Manage），表由 db/ 建立
    /// </summary>
    public class Uts_ManageEntities : DbContext
    {
        static Uts_ManageEntities()
        {
            // A null initializer stops EF from creating, migrating or checking the schema, so the
            // tables must already exist.
            Database.SetInitializer<Uts_ManageEntities>(null);
        }

        /// <summary>
        /// Reads the Uts_Manage entry from connectionStrings; if that entry is missing, EF throws
        /// rather than creating a database by convention.
        /// </summary>
        public Uts_ManageEntities() : base("name=Uts_Manage")
        {
        }

        public DbSet<TBL_UTS_Manage_User> TBL_UTS_Manage_User { get; set; }
        public DbSet<TBL_UTS_Manage_DBList> TBL_UTS_Manage_DBList { get; set; }
        public DbSet<TBL_UTS_Manage_Company> TBL_UTS_Manage_Company { get; set; }
        public DbSet<TBL_UTS_Manage_UserAuth_Operation> TBL_UTS_Manage_UserAuth_Operation { get; set; }
        public DbSet<TBL_UTS_Manage_SearchKey> TBL_UTS_Manage_SearchKey { get; set; }
        public DbSet<TBL_UTS_Manage_DataServiceList> TBL_UTS_Manage_DataServiceList { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would look for pluralized table names such as TBL_UTS_Manage_Users.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
        }
    }
}
