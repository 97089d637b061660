-- Views of the registration database (SQL Server).

-- Car types: one row per row of CarTypeSet.
CREATE VIEW [dbo].[vwCarType] AS
SELECT [Id] FROM [dbo].[CarTypeSet];
GO

-- Departures of cars, each with its arrival when the car has arrived.
CREATE VIEW [dbo].[vwCarDepartureArrival] AS
SELECT d.[Id], d.[Car_Id], a.[Id] AS [CarArrival_Id]
FROM [dbo].[CarDepartureSet] d
LEFT JOIN [dbo].[CarArrivalSet] a ON a.[CarDeparture_Id] = d.[Id];
GO

-- Register of certifications, with the code of the inspectorate that created each.
CREATE VIEW [dbo].[vwCertification] AS
SELECT c.[Id], c.[Inspectorate_Id], i.[Code] AS [InspectorateCode], c.[CreationDate]
FROM [dbo].[CertificationSet] c
LEFT JOIN [dbo].[InspectorateSet] i ON i.[Id] = c.[Inspectorate_Id];
GO

-- Register of car operations (registrations and changes), by the inspectorate of the inspector.
CREATE VIEW [dbo].[vwCarOperation] AS
SELECT o.[Id], i.[Inspectorate_Id], o.[OperationDate], x.[Car_Id]
FROM [dbo].[OperationSet_CarOperation] x
JOIN [dbo].[OperationSet] o ON o.[Id] = x.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id];
GO

-- Register of deregistrations, by the inspectorate of the inspector.
CREATE VIEW [dbo].[vwCarDeregistrationOperation] AS
SELECT o.[Id], i.[Inspectorate_Id], o.[OperationDate], x.[Car_Id]
FROM [dbo].[OperationSet_CarDeregistrationOperation] x
JOIN [dbo].[OperationSet] o ON o.[Id] = x.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id];
GO

-- Register of machine passports (PSM) issued in car operations.
CREATE VIEW [dbo].[vwPsmRegister] AS
SELECT o.[Id], i.[Inspectorate_Id], o.[OperationDate], x.[Car_Id], x.[PsmSerie], x.[PsmNumber]
FROM [dbo].[OperationSet_CarOperation] x
JOIN [dbo].[OperationSet] o ON o.[Id] = x.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
WHERE x.[PsmNumber] IS NOT NULL;
GO

-- Register of registration certificates (SVR) issued in car operations.
CREATE VIEW [dbo].[vwSvrRegister] AS
SELECT o.[Id], i.[Inspectorate_Id], o.[OperationDate], x.[Car_Id], x.[SvrSerie], x.[SvrNumber]
FROM [dbo].[OperationSet_CarOperation] x
JOIN [dbo].[OperationSet] o ON o.[Id] = x.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
WHERE x.[SvrNumber] IS NOT NULL;
GO

-- Register of aggregate documents issued in car operations.
CREATE VIEW [dbo].[vwAggregateDocumentRegister] AS
SELECT d.[Id], i.[Inspectorate_Id], o.[OperationDate], co.[Car_Id], d.[AggregateType_Id]
FROM [dbo].[AggregateDocumentSet] d
JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = d.[CarOperation_Id]
JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
WHERE d.[IsShown] = 0;
GO

-- Register of aggregate documents shown by owners in car operations.
CREATE VIEW [dbo].[vwShownAggregateDocumentRegister] AS
SELECT d.[Id], i.[Inspectorate_Id], o.[OperationDate], co.[Car_Id], d.[AggregateType_Id]
FROM [dbo].[AggregateDocumentSet] d
JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = d.[CarOperation_Id]
JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
WHERE d.[IsShown] = 1;
GO

-- Register of leasings: the inspectorate of the leasing company; the leasing takes effect (OperationDate) on its start.
CREATE VIEW [dbo].[vwLeasing] AS
SELECT l.[Id], c.[Inspectorate_Id], l.[StartDate] AS [OperationDate], l.[StartDate], l.[Car_Id], l.[LeasingCompany_Id]
FROM [dbo].[LeasingSet] l
JOIN [dbo].[LeasingCompanySet] c ON c.[Id] = l.[LeasingCompany_Id];
GO

-- Export feed of cars: each car with the stamp of its last change.
CREATE VIEW [dbo].[vwCarExport] AS
SELECT c.[Id], CAST(c.[UpdateTimestamp] AS bigint) AS [UpdateTimestamp], c.[IssueYear]
FROM [dbo].[CarSet] c;
GO

-- Records sent to the tax service (IMNS), by the inspectorate of the inspector who sent them.
CREATE VIEW [dbo].[vwSendItemImns] AS
SELECT e.[Id], i.[Inspectorate_Id], e.[ImnsExportDate], e.[FileName], e.[CarOperation_Id]
FROM [dbo].[ImnsExportSet] e
JOIN [dbo].[InspectorSet] i ON i.[Id] = e.[Inspector_Id];
GO

-- Car register: one row per car (Id = Car_Id) with its registration and deregistration (IsArchive), the owner and
-- unit numbers of its latest car operation, the plate (IssuedGrz "0077 AB 50"), PSM (CurrentPsm "AB 000123") and SVR
-- of the latest operations that issued one, and whether it is stolen or under constraint.
CREATE VIEW [dbo].[vwCar] AS
SELECT c.[Id], c.[Id] AS [Car_Id], c.[Number], c.[Mark_Id], m.[Name] AS [Mark], cn.[Name] AS [CarName], c.[IssueYear], c.[VIN],
    reg.[OperationDate] AS [RegistrationDate], ri.[Inspectorate_Id] AS [RegisteredInspectorate_Id],
    dereg.[OperationDate] AS [DeregistrationDate], CAST(CASE WHEN dereg.[Id] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsArchive],
    li.[Inspectorate_Id], p.[Id] AS [Person_Id], p.[Number] AS [PersonNumber], p.[Name] AS [PersonName], p.[Address] AS [PersonAddress],
    p.[Inn] AS [INN], p.[Kpp] AS [KPP], p.[PersonGroup_Id],
    last.[WorkNumber], last.[EngineNumber], last.[TransmissionNumber], last.[MainAxleNumber], last.[OtherAxleNumbers],
    grz.[GrzSerie], grz.[GrzNumber], CAST(grz.[GrzCode] AS int) AS [GrzRegion],
    CASE WHEN grz.[Id] IS NULL THEN NULL ELSE CONCAT(RIGHT(CONCAT('0000', grz.[GrzNumber]), 4), ' ', grz.[GrzSerie], ' ', grz.[GrzCode]) END AS [IssuedGrz],
    psm.[PsmSerie], psm.[PsmNumber], CASE WHEN psm.[Id] IS NULL THEN NULL ELSE CONCAT(psm.[PsmSerie], ' ', RIGHT(CONCAT('000000', psm.[PsmNumber]), 6)) END AS [CurrentPsm],
    svr.[SvrSerie], svr.[SvrNumber], CASE WHEN svr.[Id] IS NULL THEN NULL ELSE CONCAT(svr.[SvrSerie], ' ', svr.[SvrNumber]) END AS [IssuedSvr],
    CASE WHEN c.[DiscardSvrNumber] IS NULL THEN NULL ELSE CONCAT(c.[DiscardSvrSerie], ' ', c.[DiscardSvrNumber]) END AS [DiscardSvr],
    CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[StealingSet] s WHERE s.[DateReturn] IS NULL AND (s.[VIN] = c.[VIN] OR s.[WorkNumber] = last.[WorkNumber])) THEN 1 ELSE 0 END AS bit) AS [IsInStealing],
    CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[CarConstraintSet] k WHERE k.[Car_Id] = c.[Id]
        AND NOT EXISTS (SELECT 1 FROM [dbo].[CarConstraintRemovalSet] r WHERE r.[CarConstraint_Id] = k.[Id])) THEN 1 ELSE 0 END AS bit) AS [IsInConstraint]
FROM [dbo].[CarSet] c
LEFT JOIN [dbo].[MarkSet] m ON m.[Id] = c.[Mark_Id]
LEFT JOIN [dbo].[CarNameSet] cn ON cn.[Id] = m.[CarName_Id]
LEFT JOIN (SELECT co.[Car_Id], o.[OperationDate], o.[Inspector_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate], o.[Id]) AS [Row]
    FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id] WHERE o.[OperationType_Id] = 8) reg ON reg.[Car_Id] = c.[Id] AND reg.[Row] = 1
LEFT JOIN [dbo].[InspectorSet] ri ON ri.[Id] = reg.[Inspector_Id]
LEFT JOIN (SELECT d.[Id], d.[Car_Id], o.[OperationDate], ROW_NUMBER() OVER (PARTITION BY d.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
    FROM [dbo].[OperationSet_CarDeregistrationOperation] d JOIN [dbo].[OperationSet] o ON o.[Id] = d.[Id]) dereg ON dereg.[Car_Id] = c.[Id] AND dereg.[Row] = 1
LEFT JOIN (SELECT co.*, o.[Person_Id], o.[Inspector_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
    FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]) last ON last.[Car_Id] = c.[Id] AND last.[Row] = 1
LEFT JOIN [dbo].[InspectorSet] li ON li.[Id] = last.[Inspector_Id]
LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = last.[Person_Id]
LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[GrzSerie], co.[GrzNumber], co.[GrzCode], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
    FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id] WHERE co.[GrzNumber] IS NOT NULL) grz ON grz.[Car_Id] = c.[Id] AND grz.[Row] = 1
LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[PsmSerie], co.[PsmNumber], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
    FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id] WHERE co.[PsmNumber] IS NOT NULL) psm ON psm.[Car_Id] = c.[Id] AND psm.[Row] = 1
LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[SvrSerie], co.[SvrNumber], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
    FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id] WHERE co.[SvrNumber] IS NOT NULL) svr ON svr.[Car_Id] = c.[Id] AND svr.[Row] = 1;
GO

-- Cars on the register (not archived), with their current unit numbers.
CREATE VIEW [dbo].[vwCarActual] AS
SELECT * FROM [dbo].[vwCar] WHERE [IsArchive] = 0;
GO
