using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// The generated database context: one set per table, each table named after its entity
    /// with "Set" appended.
    /// </summary>
    public partial class DaldeNiaEntities : DbContext
    {
        public DaldeNiaEntities(string nameOrConnectionString) : base(nameOrConnectionString) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Types().Configure(t => t.ToTable(t.ClrType.Name + "Set"));
        }

        public virtual DbSet<AggregateDocumentType> AggregateDocumentTypeSet { get; set; }
        public virtual DbSet<AggregateType> AggregateTypeSet { get; set; }
        public virtual DbSet<CarChangeReason> CarChangeReasonSet { get; set; }
        public virtual DbSet<CarConstraintType> CarConstraintTypeSet { get; set; }
        public virtual DbSet<CarTaxRate> CarTaxRateSet { get; set; }
        public virtual DbSet<CarType> CarTypeSet { get; set; }
        public virtual DbSet<CheckupResult> CheckupResultSet { get; set; }
        public virtual DbSet<CheckupResultForNote> CheckupResultForNoteSet { get; set; }
        public virtual DbSet<DeregistrationReason> DeregistrationReasonSet { get; set; }
        public virtual DbSet<EngineType> EngineTypeSet { get; set; }
        public virtual DbSet<EquipmentType> EquipmentTypeSet { get; set; }
        public virtual DbSet<Inspectorate> InspectorateSet { get; set; }
        public virtual DbSet<OwnershipDocumentType> OwnershipDocumentTypeSet { get; set; }
        public virtual DbSet<SetOfParameters> SetOfParametersSet { get; set; }
    }
}
