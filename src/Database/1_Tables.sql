-- Tables of the registration database (SQL Server). Each entity set is a table named <Entity>Set; a link to
-- another table is the column <Navigation>_Id.

-- Inspectorates (regional offices); code 0 stands for all inspectorates.
CREATE TABLE [dbo].[InspectorateSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] int NOT NULL,
    [RegionCode] int NOT NULL
);
GO

-- Inspectors (officials) of an inspectorate.
CREATE TABLE [dbo].[InspectorSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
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
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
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
    [Low] decimal(18, 2) NOT NULL
);
GO

-- Checkup results.
CREATE TABLE [dbo].[CheckupResultSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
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

-- Cars (self-propelled machines and trailers); UpdateTimestamp grows with every change of the row.
CREATE TABLE [dbo].[CarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueYear] int NULL,
    [UpdateTimestamp] rowversion NOT NULL
);
GO

-- Departures of cars to other inspectorates.
CREATE TABLE [dbo].[CarDepartureSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Car_Id] bigint NULL CONSTRAINT [FK_CarDeparture_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [Inspector_Id] bigint NULL CONSTRAINT [FK_CarDeparture_Inspector] REFERENCES [dbo].[InspectorSet] ([Id])
);
GO

-- Arrivals of cars, each after its departure.
CREATE TABLE [dbo].[CarArrivalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarDeparture_Id] bigint NULL CONSTRAINT [FK_CarArrival_CarDeparture] REFERENCES [dbo].[CarDepartureSet] ([Id])
);
GO

-- Persons (owners).
CREATE TABLE [dbo].[PersonSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY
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

-- Operations done by inspectors; the data of each kind of operation is in OperationSet_<Kind>, keyed by the same Id.
CREATE TABLE [dbo].[OperationSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OperationDate] datetime NULL,
    [Inspector_Id] bigint NOT NULL CONSTRAINT [FK_Operation_Inspector] REFERENCES [dbo].[InspectorSet] ([Id])
);
GO

-- Registrations of cars and changes of their data, with the machine passport (PSM) and registration certificate (SVR) issued.
CREATE TABLE [dbo].[OperationSet_CarOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CarOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [Car_Id] bigint NULL CONSTRAINT [FK_CarOperation_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [WorkNumber] nvarchar(50) NULL,
    [PsmSerie] nvarchar(10) NULL,
    [PsmNumber] int NULL,
    [SvrSerie] nvarchar(10) NULL,
    [SvrNumber] int NULL
);
GO

-- Deregistrations of cars.
CREATE TABLE [dbo].[OperationSet_CarDeregistrationOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_CarDeregistrationOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id]),
    [Car_Id] bigint NULL CONSTRAINT [FK_CarDeregistrationOperation_Car] REFERENCES [dbo].[CarSet] ([Id])
);
GO

-- Pledges of cars.
CREATE TABLE [dbo].[OperationSet_MortgageOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_MortgageOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id])
);
GO

-- Temporary registrations of cars.
CREATE TABLE [dbo].[OperationSet_TempRegistrationOperation] (
    [Id] bigint NOT NULL PRIMARY KEY CONSTRAINT [FK_TempRegistrationOperation_Operation] REFERENCES [dbo].[OperationSet] ([Id])
);
GO

-- Removals of pledges, by inspectorate.
CREATE TABLE [dbo].[MortgageRemovalSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MortgageOperation_Id] bigint NULL CONSTRAINT [FK_MortgageRemoval_MortgageOperation] REFERENCES [dbo].[OperationSet_MortgageOperation] ([Id]),
    [Inspectorate_Id] bigint NOT NULL CONSTRAINT [FK_MortgageRemoval_Inspectorate] REFERENCES [dbo].[InspectorateSet] ([Id])
);
GO

-- Cars pledged by a pledge, each as registered by a car operation.
CREATE TABLE [dbo].[MortgagedCarSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_MortgagedCar_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]),
    [MortgageOperation_Id] bigint NULL CONSTRAINT [FK_MortgagedCar_MortgageOperation] REFERENCES [dbo].[OperationSet_MortgageOperation] ([Id])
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
    [Car_Id] bigint NULL CONSTRAINT [FK_Leasing_Car] REFERENCES [dbo].[CarSet] ([Id]),
    [LeasingCompany_Id] bigint NULL CONSTRAINT [FK_Leasing_LeasingCompany] REFERENCES [dbo].[LeasingCompanySet] ([Id]),
    [StartDate] datetime NOT NULL
);
GO

-- Documents of car aggregates (units) in car operations: issued, or shown by the owner (IsShown).
CREATE TABLE [dbo].[AggregateDocumentSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CarOperation_Id] bigint NULL CONSTRAINT [FK_AggregateDocument_CarOperation] REFERENCES [dbo].[OperationSet_CarOperation] ([Id]),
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
