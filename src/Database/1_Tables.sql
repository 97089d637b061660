-- Tables of the registration database (SQL Server). Each entity set is a table named <Entity>Set; a link to
-- another table is the column <Navigation>_Id. The documents of a car or an operation go with it (ON DELETE CASCADE).

-- Inspectorates (regional offices); code 0 stands for all inspectorates.
CREATE TABLE [dbo].[InspectorateSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] int NOT NULL,
    [RegionCode] int NOT NULL,
    [Name] nvarchar(255) NULL
);
GO

-- Inspectors (officials) of an inspectorate.
CREATE TABLE [dbo].[InspectorSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_Inspector_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Types of car aggregates (units).
CREATE TABLE [dbo].[AggregateTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL
);
GO

-- Types of aggregate documents.
CREATE TABLE [dbo].[AggregateDocumentTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL
);
GO

-- Reasons for a change of car data.
CREATE TABLE [dbo].[CarChangeReasonSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL
);
GO

-- Types of constraints imposed on cars.
CREATE TABLE [dbo].[CarConstraintTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Car types.
CREATE TABLE [dbo].[CarTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Tax-rate bands of a car type, each from the power Low.
CREATE TABLE [dbo].[CarTaxRateSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarType_Id] bigint NOT NULL CONSTRAINT [FK_CarTaxRate_CarType] REFERENCES [dbo].[CarTypeSet] ([Id]),
    [Low] decimal(18, 2) NOT NULL,
    [Rate] decimal(18, 2) NOT NULL DEFAULT 0
);
GO

-- Checkup results (1: passed).
CREATE TABLE [dbo].[CheckupResultSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Notes attached to a checkup result.
CREATE TABLE [dbo].[CheckupResultForNoteSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CheckupResult_Id] bigint NOT NULL CONSTRAINT [FK_CheckupResultForNote_CheckupResult] REFERENCES [dbo].[CheckupResultSet] ([Id])
);
GO

-- Reasons for a deregistration.
CREATE TABLE [dbo].[DeregistrationReasonSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL
);
GO

-- Engine types.
CREATE TABLE [dbo].[EngineTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Equipment types.
CREATE TABLE [dbo].[EquipmentTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Types of ownership documents; Order sorts the list.
CREATE TABLE [dbo].[OwnershipDocumentTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Order] int NOT NULL,
    [Name] nvarchar(max) NULL
);
GO

-- Named templates of search parameters, per inspectorate.
CREATE TABLE [dbo].[SetOfParametersSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL,
    [Note] nvarchar(max) NULL,
    [Parameters] nvarchar(max) NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_SetOfParameters_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Insurance companies of an inspectorate; a removed one only loses IsActive.
CREATE TABLE [dbo].[InsuranceCompanySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL,
    [IsActive] bit NOT NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_InsuranceCompany_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Leasing companies of an inspectorate; a removed one only loses IsActive.
CREATE TABLE [dbo].[LeasingCompanySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL,
    [IsActive] bit NOT NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_LeasingCompany_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Mortgage (pledge-holder) companies of an inspectorate; a removed one only loses IsActive.
CREATE TABLE [dbo].[MortgageCompanySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL,
    [IsActive] bit NOT NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_MortgageCompany_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Owners of temporarily registered cars, per inspectorate; a removed one only loses IsActive.
CREATE TABLE [dbo].[TempRegistrationOwnerSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(max) NULL,
    [Address] nvarchar(max) NULL,
    [IsActive] bit NOT NULL,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_TempRegistrationOwner_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Amusement rides (attractions).
CREATE TABLE [dbo].[AttractionSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Insurance policies of attractions.
CREATE TABLE [dbo].[OsagoAttractionSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [InsuranceCompany_Id] bigint NULL CONSTRAINT [FK_OsagoAttraction_InsuranceCompany] REFERENCES [dbo].[InsuranceCompanySet] ([Id]),
    [Attraction_Id] bigint NULL CONSTRAINT [FK_OsagoAttraction_Attraction] REFERENCES [dbo].[AttractionSet] ([Id])
);
GO

-- Scans attached to a row of another table, named by ObjectType and Object_Id.
CREATE TABLE [dbo].[PhotocopySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Object_Id] bigint NOT NULL,
    [ObjectType] nvarchar(50) NULL
);
GO

-- Types of operations.
CREATE TABLE [dbo].[OperationTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Categories of machines (licence categories).
CREATE TABLE [dbo].[CategorySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Mover types of marks (wheeled, caterpillar).
CREATE TABLE [dbo].[MoverTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Groups of marks: a hierarchy, GroupLevel 1 at the top, each lower group under its Parent.
CREATE TABLE [dbo].[MarkGroupSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL,
    [GroupLevel] int NOT NULL,
    [Parent_Id] bigint NULL CONSTRAINT [FK_MarkGroup_Parent] REFERENCES [dbo].[MarkGroupSet] ([Id]),
    [CarType_Id] bigint NULL CONSTRAINT [FK_MarkGroup_CarType] REFERENCES [dbo].[CarTypeSet] ([Id])
);
GO

-- Names of car models, each in a mark group.
CREATE TABLE [dbo].[CarNameSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL,
    [MarkGroup_Id] bigint NULL CONSTRAINT [FK_CarName_MarkGroup] REFERENCES [dbo].[MarkGroupSet] ([Id])
);
GO

-- Marks (models) of cars, per inspectorate, with the mover type and mass.
CREATE TABLE [dbo].[MarkSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL,
    [CarName_Id] bigint NULL CONSTRAINT [FK_Mark_CarName] REFERENCES [dbo].[CarNameSet] ([Id]),
    [Inspectorate_Id] bigint NULL CONSTRAINT [FK_Mark_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id]),
    [MoverType_Id] bigint NULL CONSTRAINT [FK_Mark_MoverType] REFERENCES [dbo].[MoverTypeSet] ([Id]),
    [Mass] decimal(18, 2) NOT NULL
);
GO

-- Factories of origin.
CREATE TABLE [dbo].[OriginFactorySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Factories that made cars of a mark.
CREATE TABLE [dbo].[MarkOriginFactorySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Mark_Id] bigint NULL CONSTRAINT [FK_MarkOriginFactory_Mark] REFERENCES [dbo].[MarkSet] ([Id]),
    [OriginFactory_Id] bigint NULL CONSTRAINT [FK_MarkOriginFactory_OriginFactory] REFERENCES [dbo].[OriginFactorySet] ([Id])
);
GO

-- Countries.
CREATE TABLE [dbo].[CountrySet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
);
GO

-- Engine models of each mark, with their power (kW and hp) and volume.
CREATE TABLE [dbo].[EngineModelSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Mark_Id] bigint NOT NULL CONSTRAINT [FK_EngineModel_Mark] REFERENCES [dbo].[MarkSet] ([Id]),
    [Name] nvarchar(255) NULL,
    [PowerKW] decimal(10, 2) NULL,
    [PowerLS] decimal(10, 2) NULL,
    [Volume] decimal(10, 2) NULL
);
GO

-- Types of special documents (blank forms): plate, machine passport, registration certificate...
CREATE TABLE [dbo].[SpecialDocumentTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Subtypes of blank forms, each of a special document type.
CREATE TABLE [dbo].[SubtypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL,
    [SpecialDocumentType_Id] bigint NULL CONSTRAINT [FK_Subtype_SpecialDocumentType] REFERENCES [dbo].[SpecialDocumentTypeSet] ([Id])
);
GO

-- Internal subtypes of blank-form blocks: region code and subtype type.
CREATE TABLE [dbo].[InternalSubtypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(10) NULL,
    [SubtypeType] int NULL
);
GO

-- Blocks of blank forms, one series each.
CREATE TABLE [dbo].[SpecialDocumentBlockSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Serie] nvarchar(10) NULL,
    [InternalSubtype_Id] bigint NULL CONSTRAINT [FK_SpecialDocumentBlock_InternalSubtype] REFERENCES [dbo].[InternalSubtypeSet] ([Id]),
    [Subtype_Id] bigint NULL CONSTRAINT [FK_SpecialDocumentBlock_Subtype] REFERENCES [dbo].[SubtypeSet] ([Id])
);
GO

-- Blank forms (special documents): a number in a block.
CREATE TABLE [dbo].[SpecialDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SpecialDocumentBlock_Id] bigint NULL CONSTRAINT [FK_SpecialDocument_SpecialDocumentBlock] REFERENCES [dbo].[SpecialDocumentBlockSet] ([Id]),
    [Number] int NULL,
    [Serie] nvarchar(10) NULL
);
GO

-- Purposes of special documents in operations.
CREATE TABLE [dbo].[OperationSpecialDocumentPurposeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Theft register: stolen cars with their numbers, until returned (DateReturn).
CREATE TABLE [dbo].[StealingSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VIN] nvarchar(50) NULL,
    [WorkNumber] nvarchar(50) NULL,
    [EngineNumber] nvarchar(50) NULL,
    [TransmissionNumber] nvarchar(50) NULL,
    [MainAxleNumber] nvarchar(50) NULL,
    [OtherAxleNumber] nvarchar(50) NULL,
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [SvrSerie] nvarchar(10) NULL,
    [SvrNumber] int NULL,
    [OwnerName] nvarchar(255) NULL,
    [GrzNumber] nvarchar(20) NULL,
    [Mark] nvarchar(255) NULL,
    [DateReturn] datetime NULL
);
GO

-- Stolen blocks of blank forms: series and number range of a subtype, until returned.
CREATE TABLE [dbo].[StealingSpecialDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Subtype_Id] bigint NULL CONSTRAINT [FK_StealingSpecialDocument_Subtype] REFERENCES [dbo].[SubtypeSet] ([Id]),
    [Serie] nvarchar(10) NULL,
    [StartNumber] int NOT NULL,
    [EndNumber] int NOT NULL,
    [DateReturn] datetime NULL
);
GO

-- Register of car constraints from outside bodies, until removed (DateRemoval).
CREATE TABLE [dbo].[CarConstraintRegisterSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VIN] nvarchar(50) NULL,
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [SvrSerie] nvarchar(10) NULL,
    [SvrNumber] int NULL,
    [OwnerName] nvarchar(255) NULL,
    [GrzNumber] nvarchar(20) NULL,
    [Mark] nvarchar(255) NULL,
    [DateRemoval] datetime NULL
);
GO

-- Settings of the region, by number.
CREATE TABLE [dbo].[RegionOptionSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Value] nvarchar(255) NULL
);
GO

-- Cars (self-propelled machines and trailers) with their current numbers; UpdateTimestamp grows with every change of the row. Leasing_Id is the current leasing, and the Leasing* columns
-- keep a copy of its data (fnGetCar computes them; LeasingDAO.UpdateCacheCar copies them here).
CREATE TABLE [dbo].[CarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Number] bigint NULL,
    [Mark_Id] bigint NULL CONSTRAINT [FK_Car_Mark] REFERENCES [dbo].[MarkSet] ([Id]),
    [MarkOriginFactory_Id] bigint NULL CONSTRAINT [FK_Car_MarkOriginFactory] REFERENCES [dbo].[MarkOriginFactorySet] ([Id]),
    [Country_Id] bigint NULL CONSTRAINT [FK_Car_Country] REFERENCES [dbo].[CountrySet] ([Id]),
    [Leasing_Id] bigint NULL,
    [LastDateEdit] datetime NULL,
    [IsGetByGRZ] bit NOT NULL DEFAULT 0,
    [VIN] nvarchar(50) NULL,
    [IssueYear] int NULL,
    [Grz] nvarchar(20) NULL,
    [DiscardGRZ] nvarchar(20) NULL,
    [Psm] nvarchar(20) NULL,
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [DiscardPsmSerie] nvarchar(10) NULL,
    [DiscardPsmNumber] int NULL,
    [SvrSerie] nvarchar(10) NULL,
    [SvrNumber] int NULL,
    [DiscardSvrSerie] nvarchar(10) NULL,
    [DiscardSvrNumber] int NULL,
    [Color] nvarchar(100) NULL,
    [LeasingCompany] nvarchar(500) NULL,
    [LeasingIsMortgagee] bit NULL,
    [LeasingContractNumber] nvarchar(100) NULL,
    [LeasingStartDate] datetime NULL,
    [LeasingEndDate] datetime NULL,
    [LeasingNote] nvarchar(max) NULL,
    [LeasingRemovalDate] datetime NULL,
    [LeasingRemovalReason] nvarchar(max) NULL,
    [UpdateTimestamp] rowversion NOT NULL
);
GO

-- Departures of cars to other inspectorates.
CREATE TABLE [dbo].[CarDepartureSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_CarDeparture_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_CarDeparture_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [DepartureDate] datetime NULL
);
GO

-- Arrivals of cars, each after its departure.
CREATE TABLE [dbo].[CarArrivalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarDeparture_Id] bigint NULL CONSTRAINT [FK_CarArrival_CarDeparture] REFERENCES [dbo].[CarDepartureSet] ([Id]),
    [ArrivalDate] datetime NULL
);
GO

-- Groups of persons (natural person, legal entity, sole trader...).
CREATE TABLE [dbo].[PersonGroupSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Persons (owners); a change of a person is a new row (Version) with the same Number, the active row is the current one.
CREATE TABLE [dbo].[PersonSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Number] bigint NOT NULL DEFAULT 0,
    [Name] nvarchar(500) NULL,
    [Address] nvarchar(1000) NULL,
    [Inn] nvarchar(12) NULL,
    [Kpp] nvarchar(9) NULL,
    [Ogrn] nvarchar(15) NULL,
    [OkatoCode] nvarchar(11) NULL,
    [District] nvarchar(255) NULL,
    [PersonGroup_Id] bigint NULL CONSTRAINT [FK_Person_PersonGroup] REFERENCES [dbo].[PersonGroupSet] ([Id]),
    [ActivityType_Id] bigint NULL,
    [IsActive] bit NOT NULL DEFAULT 1,
    [Version] int NOT NULL DEFAULT 0,
    [RegistrationDate] datetime NULL,
    [RegistrationPlace] nvarchar(1000) NULL,
    [FactualAddress] nvarchar(1000) NULL,
    [Email] nvarchar(255) NULL,
    [PhoneNumber] nvarchar(50) NULL,
    [LastDateEdit] datetime NULL
);
GO

-- Certifications (attestations) of persons.
CREATE TABLE [dbo].[CertificationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CreationDate] datetime NOT NULL,
    [Person_Id] bigint NULL CONSTRAINT [FK_Certification_Person] REFERENCES [dbo].[PersonSet] ([Id]),
    [Inspectorate_Id] bigint NULL CONSTRAINT [FK_Certification_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Constraints (restrictions, arrests) imposed on cars: of one type, or of several held in CarConstraintCarConstraintTypeSet.
CREATE TABLE [dbo].[CarConstraintSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NOT NULL CONSTRAINT [FK_CarConstraint_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [CarConstraintType_Id] bigint NULL CONSTRAINT [FK_CarConstraint_CarConstraintType] REFERENCES [dbo].[CarConstraintTypeSet] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_CarConstraint_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [Inspectorate_Id] bigint NULL CONSTRAINT [FK_CarConstraint_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id]),
    [ConstraintDate] datetime NOT NULL,
    [ConstraintReason] nvarchar(max) NULL
);
GO

-- Types held by a constraint of several types, each removed on its own.
CREATE TABLE [dbo].[CarConstraintCarConstraintTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarConstraint_Id] bigint NOT NULL CONSTRAINT [FK_CarConstraintCarConstraintType_CarConstraint] REFERENCES [dbo].[CarConstraintSet] ([Id]),
    [CarConstraintType_Id] bigint NOT NULL CONSTRAINT [FK_CarConstraintCarConstraintType_CarConstraintType] REFERENCES [dbo].[CarConstraintTypeSet] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_CarConstraintCarConstraintType_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [IsRemoved] bit NOT NULL,
    [RemovalDate] datetime NULL,
    [RemovalReason] nvarchar(max) NULL
);
GO

-- Removals (liftings) of car constraints.
CREATE TABLE [dbo].[CarConstraintRemovalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarConstraint_Id] bigint NULL CONSTRAINT [FK_CarConstraintRemoval_CarConstraint] REFERENCES [dbo].[CarConstraintSet] ([Id]),
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_CarConstraintRemoval_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_CarConstraintRemoval_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [RemovalDate] datetime NULL,
    [RemovalReason] nvarchar(max) NULL
);
GO

-- Operations done by inspectors for persons; the data of each kind of operation is in OperationSet_<Kind>, keyed by the same Id.
CREATE TABLE [dbo].[OperationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OperationDate] datetime NULL,
    [OperationType_Id] bigint NOT NULL CONSTRAINT [FK_Operation_OperationType] REFERENCES [dbo].[OperationTypeSet] ([Id]),
    [Inspector_Id] bigint NOT NULL CONSTRAINT [FK_Operation_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [Person_Id] bigint NULL CONSTRAINT [FK_Operation_Person] REFERENCES [dbo].[PersonSet] ([Id]),
    [EPGUStatement_Id] nvarchar(50) NULL
);
GO

-- Registrations of cars and changes of their data: unit numbers, engine, and the plate (GRZ), machine passport (PSM) and registration certificate (SVR) issued.
CREATE TABLE [dbo].[OperationSet_CarOperation] (
[Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CarOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [Car_Id] bigint NULL CONSTRAINT [FK_CarOperation_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [EngineType_Id] bigint NULL CONSTRAINT [FK_CarOperation_EngineType] REFERENCES [dbo].[EngineTypeSet] ([Id]),
    [Category_Id] bigint NULL CONSTRAINT [FK_CarOperation_Category] REFERENCES [dbo].[CategorySet] ([Id]),
    [WorkNumber] nvarchar(50) NULL,
    [EngineNumber] nvarchar(50) NULL,
    [TransmissionNumber] nvarchar(50) NULL,
    [MainAxleNumber] nvarchar(50) NULL,
    [OtherAxleNumbers] nvarchar(255) NULL,
    [EngineModelName] nvarchar(255) NULL,
    [EnginePowerKW] decimal(10, 2) NULL,
    [EnginePowerLS] decimal(10, 2) NULL,
    [EngineVolume] decimal(10, 2) NULL,
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [SvrSerie] nvarchar(10) NULL,
    [SvrNumber] int NULL,
    [GrzSerie] nvarchar(10) NULL,
    [GrzNumber] int NULL,
    [GrzCode] nvarchar(10) NULL,
    [SubtypeTypeGRZ] int NULL,
    [GrzIssueDate] datetime NULL,
    [ReissueGRZ] nvarchar(20) NULL,
    [RegistrationEndDate] datetime NULL
);
GO

-- Deregistrations of cars.
CREATE TABLE [dbo].[OperationSet_CarDeregistrationOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CarDeregistrationOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [Car_Id] bigint NULL CONSTRAINT [FK_CarDeregistrationOperation_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [DeregistrationReason_Id] bigint NULL CONSTRAINT [FK_CarDeregistrationOperation_DeregistrationReason] REFERENCES [dbo].[DeregistrationReasonSet] ([Id]),
    [OwnershipDocument_Id] bigint NULL
);
GO

-- Issuances of transit plates for deregistered cars, with the plate's series, number and code.
CREATE TABLE [dbo].[OperationSet_TransitIssuance] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_TransitIssuance_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [CarDeregistrationOperation_Id] bigint NOT NULL CONSTRAINT [FK_TransitIssuance_CarDeregistrationOperation] REFERENCES [dbo].[OperationSet_CarDeregistrationOperation] ([Id]),
    [MarkOriginFactory_Id] bigint NULL CONSTRAINT [FK_TransitIssuance_MarkOriginFactory] REFERENCES [dbo].[MarkOriginFactorySet] ([Id]),
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [TransitSerie] nvarchar(10) NULL,
    [TransitNumber] int NULL,
    [TransitCode] nvarchar(10) NULL
);
GO

-- Types of identity documents.
CREATE TABLE [dbo].[IdentityDocumentTypeSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(255) NULL
);
GO

-- Taxi permits issued (operation type 52) and their cancellation.
CREATE TABLE [dbo].[OperationSet_Taxi] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_Taxi_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [CancellationDate] datetime NULL
);
GO

-- Protocols of administrative offences (operation type 36) and the fine imposed.
CREATE TABLE [dbo].[OperationSet_Protocol] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_Protocol_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [FineSum] decimal(18, 2) NULL
);
GO

-- Pledges of cars.
CREATE TABLE [dbo].[OperationSet_MortgageOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_MortgageOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [Mortgagee_Id] bigint NULL CONSTRAINT [FK_MortgageOperation_Mortgagee] REFERENCES [dbo].[MortgageCompanySet] ([Id]),
    [MortgageeEmpoweredIdentityDocumentType_Id] bigint NULL CONSTRAINT [FK_MortgageOperation_MortgageeIdentityDocumentType] REFERENCES [dbo].[IdentityDocumentTypeSet] ([Id]),
    [DepositorEmpoweredIdentityDocumentType_Id] bigint NULL CONSTRAINT [FK_MortgageOperation_DepositorIdentityDocumentType] REFERENCES [dbo].[IdentityDocumentTypeSet] ([Id]),
    [MortgageeSerie] nvarchar(10) NULL,
    [MortgageeNumber] int NULL,
    [DepositorSerie] nvarchar(10) NULL,
    [DepositorNumber] int NULL
);
GO

-- Temporary registrations of cars.
CREATE TABLE [dbo].[OperationSet_TempRegistrationOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_TempRegistrationOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [IsCheckup] bit NOT NULL,
    [StartDate] datetime NULL,
    [DeregistrationDate] datetime NULL,
    [TempRegistrationOwner_Id] bigint NULL CONSTRAINT [FK_TempRegistrationOperation_TempRegistrationOwner] REFERENCES [dbo].[TempRegistrationOwnerSet] ([Id]),
    [InsuranceCompany_Id] bigint NULL CONSTRAINT [FK_TempRegistrationOperation_InsuranceCompany] REFERENCES [dbo].[InsuranceCompanySet] ([Id]),
    [Category_Id] bigint NULL CONSTRAINT [FK_TempRegistrationOperation_Category] REFERENCES [dbo].[CategorySet] ([Id]),
    [MarkGroup_Id] bigint NULL CONSTRAINT [FK_TempRegistrationOperation_MarkGroup] REFERENCES [dbo].[MarkGroupSet] ([Id]),
    [Mark] nvarchar(255) NULL,
    [CarName] nvarchar(255) NULL,
    [GRZNumber] nvarchar(20) NULL,
    [WorkNumber] nvarchar(50) NULL,
    [EngineNumber] nvarchar(50) NULL,
    [TransmissionNumber] nvarchar(50) NULL,
    [MainAxleNumber] nvarchar(50) NULL,
    [OtherAxleNumber] nvarchar(255) NULL,
    [Color] nvarchar(100) NULL,
    [DiscardSvrSerie] nvarchar(10) NULL,
    [DiscardSvrNumber] int NULL,
    [DiscardSvrIssueDate] datetime NULL,
    [DiscardSvrIssued] nvarchar(255) NULL,
    [Note] nvarchar(max) NULL,
    [Person_Id_Cache] bigint NULL,
    [EPGUStatement_Id_Cache] nvarchar(50) NULL
);
GO

-- Checkups of temporarily registered cars.
CREATE TABLE [dbo].[OperationSet_CheckupTempRegistrationCarOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CheckupTempRegistrationCarOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [TempRegistrationOperation_Id] bigint NOT NULL CONSTRAINT [FK_CheckupTempRegistrationCarOperation_TempRegistrationOperation] REFERENCES [dbo].[OperationSet_TempRegistrationOperation] ([Id]),
    [CheckupResult_Id] bigint NULL CONSTRAINT [FK_CheckupTempRegistrationCarOperation_CheckupResult] REFERENCES [dbo].[CheckupResultSet] ([Id]),
    [CheckupSerie] nvarchar(10) NULL,
    [CheckupNumber] int NULL,
    [CheckupResultNote] nvarchar(max) NULL,
    [NumberOfAct] nvarchar(50) NULL,
    [SpecialMarks] nvarchar(max) NULL
);
GO
GO

-- Checkups (technical inspections) of registered cars, each on a car operation.
CREATE TABLE [dbo].[OperationSet_CheckupRegisteredCarOperation] (
[Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CheckupRegisteredCarOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_CheckupRegisteredCarOperation_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]),
    [CheckupResult_Id] bigint NULL CONSTRAINT [FK_CheckupRegisteredCarOperation_CheckupResult] REFERENCES [dbo].[CheckupResultSet] ([Id]),
    [CheckupSerie] nvarchar(10) NULL,
    [CheckupNumber] int NULL,
    [CheckupResultNote] nvarchar(max) NULL,
    [NumberOfAct] nvarchar(50) NULL,
    [SpecialMarks] nvarchar(max) NULL,
    [Person_Id_Cache] bigint NULL,
    [EPGUStatement_Id_Cache] nvarchar(50) NULL
);
GO

-- Natural persons, with their identity document.
CREATE TABLE [dbo].[PersonSet_PhysicalPerson] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_PhysicalPerson_Person] REFERENCES [dbo].[PersonSet] ([Id]),
    [IdentityDocumentType_Id] bigint NOT NULL CONSTRAINT [FK_PhysicalPerson_IdentityDocumentType] REFERENCES [dbo].[IdentityDocumentTypeSet] ([Id]),
    [IdentityDocumentNumber] nvarchar(50) NULL,
    [Surname] nvarchar(255) NULL,
    [Firstname] nvarchar(255) NULL,
    [Middlename] nvarchar(255) NULL,
    [BirthDate] datetime NULL,
    [Sex] nvarchar(10) NULL,
    [BirthPlace] nvarchar(1000) NULL,
    [Snils] nvarchar(14) NULL,
    [Citizenship] nvarchar(255) NULL
);
GO

-- Juridical persons (organisations).
CREATE TABLE [dbo].[PersonSet_JuridicalPerson] (
[Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_JuridicalPerson_Person] REFERENCES [dbo].[PersonSet] ([Id]),
    [FullEmpoweredName] nvarchar(255) NULL
);
GO

-- Special documents (blank forms) used in operations, with their type and purpose.
CREATE TABLE [dbo].[OperationSpecialDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Operation_Id] bigint NULL CONSTRAINT [FK_OperationSpecialDocument_Operation] REFERENCES [dbo].[OperationSet] ([Id]) ON DELETE CASCADE,
    [SpecialDocument_Id] bigint NULL CONSTRAINT [FK_OperationSpecialDocument_SpecialDocument] REFERENCES [dbo].[SpecialDocumentSet] ([Id]),
    [SpecialDocumentType_Id] bigint NULL CONSTRAINT [FK_OperationSpecialDocument_SpecialDocumentType] REFERENCES [dbo].[SpecialDocumentTypeSet] ([Id]),
    [OperationSpecialDocumentPurpose_Id] bigint NULL CONSTRAINT [FK_OperationSpecialDocument_OperationSpecialDocumentPurpose] REFERENCES [dbo].[OperationSpecialDocumentPurposeSet] ([Id])
);
GO

-- Paid actions (fees) of operations, each paid by a payment document.
CREATE TABLE [dbo].[PaidActionSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Operation_Id] bigint NULL CONSTRAINT [FK_PaidAction_Operation] REFERENCES [dbo].[OperationSet] ([Id]) ON DELETE CASCADE,
    [PaymentDocument_Id] bigint NULL
);
GO

-- Documents submitted for operations.
CREATE TABLE [dbo].[SubmittedDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Operation_Id] bigint NULL CONSTRAINT [FK_SubmittedDocument_Operation] REFERENCES [dbo].[OperationSet] ([Id]) ON DELETE CASCADE
);
GO

-- Links of operations to their charges in the state payment system GIS GMP.
CREATE TABLE [dbo].[GISGMPChargeReferenceSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Operation_Id] bigint NOT NULL CONSTRAINT [FK_GISGMPChargeReference_Operation] REFERENCES [dbo].[OperationSet] ([Id]) ON DELETE CASCADE,
    [Charge_Id] bigint NOT NULL
);
GO

-- Car registration applications from the public-services portal (EPGU), with the operation made from each.
CREATE TABLE [dbo].[EPGURegistrationCarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Operation_Id] bigint NULL CONSTRAINT [FK_EPGURegistrationCar_Operation] REFERENCES [dbo].[OperationSet] ([Id])
);
GO

-- Removals of pledges, by inspectorate.
CREATE TABLE [dbo].[MortgageRemovalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MortgageOperation_Id] bigint NULL CONSTRAINT [FK_MortgageRemoval_MortgageOperation] REFERENCES [dbo].[OperationSet_MortgageOperation] ([Id]) ON DELETE CASCADE,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_MortgageRemoval_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Cars pledged by a pledge, each as registered by a car operation.
CREATE TABLE [dbo].[MortgagedCarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_MortgagedCar_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]),
    [MortgageOperation_Id] bigint NULL CONSTRAINT [FK_MortgagedCar_MortgageOperation] REFERENCES [dbo].[OperationSet_MortgageOperation] ([Id]) ON DELETE CASCADE
);
GO

-- Leasings of temporarily registered cars.
CREATE TABLE [dbo].[TempRegistrationLeasingSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TempRegistrationOperation_Id] bigint NULL CONSTRAINT [FK_TempRegistrationLeasing_TempRegistrationOperation] REFERENCES [dbo].[OperationSet_TempRegistrationOperation] ([Id])
);
GO

-- Leasings of cars from leasing companies.
CREATE TABLE [dbo].[LeasingSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_Leasing_Car] REFERENCES [dbo].[CarSet] ([Id]) ON DELETE CASCADE,
    [LeasingCompany_Id] bigint NULL CONSTRAINT [FK_Leasing_LeasingCompany] REFERENCES [dbo].[LeasingCompanySet] ([Id]),
    [ContractNumber] nvarchar(100) NULL,
    [StartDate] datetime NOT NULL,
    [EndDate] datetime NULL,
    [Note] nvarchar(max) NULL,
    [IsMortgagee] bit NOT NULL DEFAULT 0
);
GO

-- Removals (ends) of leasings, by inspectorate.
CREATE TABLE [dbo].[LeasingRemovalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Leasing_Id] bigint NULL CONSTRAINT [FK_LeasingRemoval_Leasing] REFERENCES [dbo].[LeasingSet] ([Id]) ON DELETE CASCADE,
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_LeasingRemoval_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id]),
    [RemovalDate] datetime NULL,
    [RemovalReason] nvarchar(max) NULL
);
GO

-- Insurance policies (OSAGO) of cars.
CREATE TABLE [dbo].[OsagoSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_Osago_Car] REFERENCES [dbo].[CarSet] ([Id]) ON DELETE CASCADE,
    [InsuranceCompany_Id] bigint NULL CONSTRAINT [FK_Osago_InsuranceCompany] REFERENCES [dbo].[InsuranceCompanySet] ([Id])
);
GO

-- Documents of ownership of cars.
CREATE TABLE [dbo].[OwnershipDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_OwnershipDocument_Car] REFERENCES [dbo].[CarSet] ([Id]) ON DELETE CASCADE
);
GO

-- Admonishments issued about cars.
CREATE TABLE [dbo].[AdmonishmentObjectViolationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_AdmonishmentObjectViolation_Car] REFERENCES [dbo].[CarSet] ([Id])
);
GO

-- Prescriptions issued about cars.
CREATE TABLE [dbo].[PrescriptionObjectViolationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_PrescriptionObjectViolation_Car] REFERENCES [dbo].[CarSet] ([Id])
);
GO

-- Presentments issued about cars.
CREATE TABLE [dbo].[PresentmentObjectViolationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_PresentmentObjectViolation_Car] REFERENCES [dbo].[CarSet] ([Id])
);
GO

-- Documents of car aggregates (units) in car operations: issued, or shown by the owner (IsShown).
CREATE TABLE [dbo].[AggregateDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_AggregateDocument_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]) ON DELETE CASCADE,
    [AggregateType_Id] bigint NULL CONSTRAINT [FK_AggregateDocument_AggregateType] REFERENCES [dbo].[AggregateTypeSet] ([Id]),
    [IsShown] bit NOT NULL
);
GO

-- Car operations exported to the tax service (IMNS), with the errors its protocols returned.
CREATE TABLE [dbo].[ImnsExportSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_ImnsExport_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_ImnsExport_Inspector] REFERENCES [dbo].[InspectorSet] ([Id]),
    [ImnsExportDate] datetime NULL,
    [FileName] nvarchar(255) NULL,
    [Document_Id] uniqueidentifier NULL,
    [DateOperation] datetime NULL,
    [DateAccept] datetime NULL,
    [DateImportProtocol] datetime NULL,
    [Error] nvarchar(max) NULL,
    [IsErrorCorrected] bit NOT NULL
);
GO

-- Log of register reads: the register, the filter, when and by which inspector.
CREATE TABLE [dbo].[LogSelectSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RegisterName] nvarchar(100) NULL,
    [Message] nvarchar(max) NULL,
    [Date] datetime NOT NULL,
    [Inspector_Id] bigint NOT NULL
);
GO

-- Checkup applications from the public-services portal (EPGU), by plate.
CREATE TABLE [dbo].[EPGUCheckupCarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Grz] nvarchar(20) NULL
);
GO

-- The person and portal statement of a checkup or temporary registration are kept beside it for the statement
-- searches, refreshed whenever its row is written.
CREATE TRIGGER [dbo].[trCheckupRegisteredCarOperationCache] ON [dbo].[OperationSet_CheckupRegisteredCarOperation] AFTER INSERT, UPDATE
AS
UPDATE [dbo].[OperationSet_CheckupRegisteredCarOperation]
SET [Person_Id_Cache] = (SELECT o.[Person_Id] FROM [dbo].[OperationSet] o WHERE o.[Id] = [OperationSet_CheckupRegisteredCarOperation].[Id]),
    [EPGUStatement_Id_Cache] = (SELECT o.[EPGUStatement_Id] FROM [dbo].[OperationSet] o WHERE o.[Id] = [OperationSet_CheckupRegisteredCarOperation].[Id])
WHERE [Id] IN (SELECT [Id] FROM inserted);
GO

CREATE TRIGGER [dbo].[trTempRegistrationOperationCache] ON [dbo].[OperationSet_TempRegistrationOperation] AFTER INSERT, UPDATE
AS
UPDATE [dbo].[OperationSet_TempRegistrationOperation]
SET [Person_Id_Cache] = (SELECT o.[Person_Id] FROM [dbo].[OperationSet] o WHERE o.[Id] = [OperationSet_TempRegistrationOperation].[Id]),
    [EPGUStatement_Id_Cache] = (SELECT o.[EPGUStatement_Id] FROM [dbo].[OperationSet] o WHERE o.[Id] = [OperationSet_TempRegistrationOperation].[Id])
WHERE [Id] IN (SELECT [Id] FROM inserted);
GO
