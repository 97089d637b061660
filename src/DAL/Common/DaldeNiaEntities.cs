/*
 * Builds the Entity Framework model of the registration database by convention rather than by
 * mapping each entity. OnModelCreating first replaces the naming rules: no pluralizing, table
 * names taken from the class and its direct base, and foreign keys matched by
 * UnderscoreIdForeignKeyConvention. It then sets by hand the links those rules cannot settle: an
 * optional-to-optional pair, links with no navigation on one side, and the cascading deletes. The
 * DbSet properties are the entry points for queries.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// The generated database context: one set per table, each table named after its entity
    /// with "Set" appended (a kind of operation keeps its own columns in OperationSet_&lt;Kind&gt;); a link is stored in the column &lt;Navigation&gt;_Id.
    /// </summary>
    public partial class DaldeNiaEntities : DbContext
    {
        /// <summary>
        /// Takes either a connection string or "name=..." naming a configured one; UnitOfWork
        /// passes its static ConnectionString here.
        /// </summary>
        public DaldeNiaEntities(string nameOrConnectionString) : base(nameOrConnectionString) { }

        /// <summary>
        /// EF runs this once per context type and caches the model, so the rules below hold for
        /// every instance.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names are set explicitly below; removing this keeps EF from pluralizing any
            // name it still derives on its own.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // This convention is placed before the multiplicity convention, so the keys it finds
            // already exist when EF decides, for example, that a link with a non-nullable key is
            // required.
            modelBuilder.Conventions.AddBefore<ForeignKeyAssociationMultiplicityConvention>(new UnderscoreIdForeignKeyConvention());
            // A type derived directly from object maps to <Name>Set, e.g. Car to CarSet. A derived
            // type maps to its direct base's name plus "Set_" plus its own name, e.g.
            // TransitIssuance under Operation maps to OperationSet_TransitIssuance, so each kind
            // of operation keeps its own table.
            modelBuilder.Types().Configure(t => t.ToTable(t.ClrType.BaseType == typeof(object)
                ? t.ClrType.Name + "Set"
                : t.ClrType.BaseType.Name + "Set_" + t.ClrType.Name));
            // EF cannot tell which end of an optional-to-optional link holds the key. This call
            // makes CarArrival the dependent, so the key column lies in CarArrival's table.
            modelBuilder.Entity<CarArrival>().HasOptional(x => x.CarDeparture).WithOptionalDependent(x => x.CarArrival);
            // The current leasing of a car and the car of a leasing are two links.
            modelBuilder.Entity<Car>().HasOptional(x => x.Leasing).WithMany();
            // The documents of a car or an operation are deleted with it, as in the database.
            modelBuilder.Entity<Leasing>().HasOptional(x => x.Car).WithMany().WillCascadeOnDelete();
            // The key here is Osago's own Car_Id property rather than a column hidden from the
            // class.
            modelBuilder.Entity<Car>().HasMany(x => x.Osago).WithOptional(x => x.Car).HasForeignKey(x => x.Car_Id).WillCascadeOnDelete();
            // WithMany() with no argument means the car has no collection of these documents, so
            // they are reached only from the document side; the same holds for the aggregate and
            // submitted documents below.
            modelBuilder.Entity<OwnershipDocument>().HasOptional(x => x.Car).WithMany().WillCascadeOnDelete();
            modelBuilder.Entity<AggregateDocument>().HasOptional(x => x.CarOperation).WithMany().WillCascadeOnDelete();
            // LeasingRemoval has no navigation back to its leasing; its Leasing_Id property is
            // named as the key.
            modelBuilder.Entity<Leasing>().HasMany(x => x.LeasingRemoval).WithOptional().HasForeignKey(x => x.Leasing_Id).WillCascadeOnDelete();
            // This link and the next are configured on the base Operation, so they apply to every
            // kind of operation derived from it.
            modelBuilder.Entity<Registration.Operation>().HasMany(x => x.OperationSpecialDocument).WithOptional(x => x.Operation).WillCascadeOnDelete();
            modelBuilder.Entity<Registration.Operation>().HasMany(x => x.PaidAction).WithOptional(x => x.Operation).WillCascadeOnDelete();
            modelBuilder.Entity<SubmittedDocument>().HasOptional(x => x.Operation).WithMany().WillCascadeOnDelete();
            modelBuilder.Entity<MortgageOperation>().HasMany(x => x.MortgagedCar).WithOptional(x => x.MortgageOperation).WillCascadeOnDelete();
            modelBuilder.Entity<MortgageOperation>().HasMany(x => x.MortgageRemoval).WithOptional(x => x.MortgageOperation).WillCascadeOnDelete();
            // HasRequired makes Operation_Id mandatory: a charge reference cannot be saved without
            // an operation, and it is deleted along with that operation.
            modelBuilder.Entity<GISGMPChargeReference>().HasRequired(x => x.Operation).WithMany().HasForeignKey(x => x.Operation_Id).WillCascadeOnDelete();
        }

        /// <summary>
        /// Takes a property &lt;Navigation&gt;_Id (or &lt;Principal type&gt;_Id where the dependent has
        /// no navigation) as the foreign key of the link.
        /// </summary>
        private class UnderscoreIdForeignKeyConvention : ForeignKeyDiscoveryConvention
        {
            /// <summary>
            /// Lets the convention also run between two types joined by more than one link, such as
            /// Car and Leasing, which the base class would otherwise skip.
            /// </summary>
            protected override bool SupportsMultipleAssociations { get { return true; } }

            /// <summary>
            /// Called for each candidate property of the dependent; returning true marks that
            /// property as the key of this link. Example: Osago has the navigation Car and Car's
            /// key is Id, so Car_Id matches.
            /// </summary>
            protected override bool MatchDependentKeyProperty(AssociationType associationType, AssociationEndMember dependentAssociationEnd,
                EdmProperty dependentProperty, EntityType principalEntityType, EdmProperty principalKeyProperty)
            {
                // Collects the names of the dependent's navigations that belong to this very link,
                // not to other links with the same principal.
                var navigations = dependentAssociationEnd.GetEntityType().NavigationProperties
                    .Where(x => x.RelationshipType == associationType).Select(x => x.Name).ToList();
                // When the dependent has no navigation, the principal type's name stands in, e.g.
                // Leasing_Id on LeasingRemoval.
                if (navigations.Count == 0)
                    navigations.Add(principalEntityType.Name);
                // Plain == is case-sensitive, so car_Id or Car_ID would not match.
                return navigations.Any(x => dependentProperty.Name == x + "_" + principalKeyProperty.Name);
            }
        }

        public virtual DbSet<AdmonishmentObjectViolation> AdmonishmentObjectViolationSet { get; set; }
        public virtual DbSet<AggregateDocument> AggregateDocumentSet { get; set; }
        public virtual DbSet<AggregateDocumentType> AggregateDocumentTypeSet { get; set; }
        public virtual DbSet<AggregateType> AggregateTypeSet { get; set; }
        public virtual DbSet<Attraction> AttractionSet { get; set; }
        public virtual DbSet<CarArrival> CarArrivalSet { get; set; }
        public virtual DbSet<CarChangeReason> CarChangeReasonSet { get; set; }
        public virtual DbSet<CarConstraintCarConstraintType> CarConstraintCarConstraintTypeSet { get; set; }
        public virtual DbSet<CarConstraintRegister> CarConstraintRegisterSet { get; set; }
        public virtual DbSet<CarConstraintRemoval> CarConstraintRemovalSet { get; set; }
        public virtual DbSet<CarConstraint> CarConstraintSet { get; set; }
        public virtual DbSet<CarConstraintType> CarConstraintTypeSet { get; set; }
        public virtual DbSet<CarDeparture> CarDepartureSet { get; set; }
        public virtual DbSet<CarName> CarNameSet { get; set; }
        public virtual DbSet<Car> CarSet { get; set; }
        public virtual DbSet<CarTaxRate> CarTaxRateSet { get; set; }
        public virtual DbSet<CarType> CarTypeSet { get; set; }
        public virtual DbSet<Category> CategorySet { get; set; }
        public virtual DbSet<Certification> CertificationSet { get; set; }
        public virtual DbSet<CheckupResultForNote> CheckupResultForNoteSet { get; set; }
        public virtual DbSet<CheckupResult> CheckupResultSet { get; set; }
        public virtual DbSet<Country> CountrySet { get; set; }
        public virtual DbSet<DeregistrationReason> DeregistrationReasonSet { get; set; }
        public virtual DbSet<EPGURegistrationCar> EPGURegistrationCarSet { get; set; }
        public virtual DbSet<EngineModel> EngineModelSet { get; set; }
        public virtual DbSet<EngineType> EngineTypeSet { get; set; }
        public virtual DbSet<EquipmentType> EquipmentTypeSet { get; set; }
        public virtual DbSet<GISGMPChargeReference> GISGMPChargeReferenceSet { get; set; }
        public virtual DbSet<ImnsExport> ImnsExportSet { get; set; }
        public virtual DbSet<Inspector> InspectorSet { get; set; }
        /// <summary>
        /// Inspectorate comes from the platform's data namespace; the naming rule and key
        /// convention apply to it as to the rest.
        /// </summary>
        public virtual DbSet<Inspectorate> InspectorateSet { get; set; }
        public virtual DbSet<IdentityDocumentType> IdentityDocumentTypeSet { get; set; }
        public virtual DbSet<InsuranceCompany> InsuranceCompanySet { get; set; }
        public virtual DbSet<InternalSubtype> InternalSubtypeSet { get; set; }
        public virtual DbSet<LeasingCompany> LeasingCompanySet { get; set; }
        public virtual DbSet<LeasingRemoval> LeasingRemovalSet { get; set; }
        public virtual DbSet<Leasing> LeasingSet { get; set; }
        public virtual DbSet<LogSelect> LogSelectSet { get; set; }
        public virtual DbSet<MarkGroup> MarkGroupSet { get; set; }
        public virtual DbSet<MarkOriginFactory> MarkOriginFactorySet { get; set; }
        public virtual DbSet<Mark> MarkSet { get; set; }
        public virtual DbSet<MortgageCompany> MortgageCompanySet { get; set; }
        public virtual DbSet<MortgageRemoval> MortgageRemovalSet { get; set; }
        public virtual DbSet<MortgagedCar> MortgagedCarSet { get; set; }
        /// <summary>
        /// Querying this set returns operations of every derived kind; OfType&lt;T&gt;() narrows
        /// the query to one kind, with EF joining that kind's OperationSet_ table.
        /// </summary>
        public virtual DbSet<Registration.Operation> OperationSet { get; set; }
        public virtual DbSet<OperationSpecialDocumentPurpose> OperationSpecialDocumentPurposeSet { get; set; }
        public virtual DbSet<OperationSpecialDocument> OperationSpecialDocumentSet { get; set; }
        public virtual DbSet<OperationType> OperationTypeSet { get; set; }
        public virtual DbSet<OriginFactory> OriginFactorySet { get; set; }
        public virtual DbSet<OsagoAttraction> OsagoAttractionSet { get; set; }
        public virtual DbSet<Osago> OsagoSet { get; set; }
        public virtual DbSet<OwnershipDocument> OwnershipDocumentSet { get; set; }
        public virtual DbSet<OwnershipDocumentType> OwnershipDocumentTypeSet { get; set; }
        public virtual DbSet<PaidAction> PaidActionSet { get; set; }
        public virtual DbSet<Person> PersonSet { get; set; }
        public virtual DbSet<Photocopy> PhotocopySet { get; set; }
        public virtual DbSet<PrescriptionObjectViolation> PrescriptionObjectViolationSet { get; set; }
        public virtual DbSet<PresentmentObjectViolation> PresentmentObjectViolationSet { get; set; }
        public virtual DbSet<RegionOption> RegionOptionSet { get; set; }
        public virtual DbSet<SetOfParameters> SetOfParametersSet { get; set; }
        public virtual DbSet<SpecialDocumentBlock> SpecialDocumentBlockSet { get; set; }
        public virtual DbSet<SpecialDocument> SpecialDocumentSet { get; set; }
        public virtual DbSet<SpecialDocumentType> SpecialDocumentTypeSet { get; set; }
        public virtual DbSet<Stealing> StealingSet { get; set; }
        public virtual DbSet<StealingSpecialDocument> StealingSpecialDocumentSet { get; set; }
        public virtual DbSet<SubmittedDocument> SubmittedDocumentSet { get; set; }
        public virtual DbSet<Subtype> SubtypeSet { get; set; }
        public virtual DbSet<TempRegistrationLeasing> TempRegistrationLeasingSet { get; set; }
        public virtual DbSet<TempRegistrationOwner> TempRegistrationOwnerSet { get; set; }
    }
}
