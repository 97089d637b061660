-- Tables of the registration database (SQL Server). Each entity set is a table named <Entity>Set; a link to
-- another table is the column <Navigation>_Id.

-- Inspectorates (regional offices); code 0 stands for all inspectorates.
CREATE TABLE [dbo].[InspectorateSet] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] int NOT NULL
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
