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

-- Car register: one row per car (Id = Car_Id) as it stands now, with the latest change date (fnGetCar).
CREATE VIEW [dbo].[vwCar] AS
SELECT * FROM [dbo].[fnGetCar](NULL, NULL, 0, 0);
GO

-- Cars on the register (not archived), with their current unit numbers.
CREATE VIEW [dbo].[vwCarActual] AS
SELECT * FROM [dbo].[vwCar] WHERE [IsArchive] = 0;
GO

-- Cars whose plate was issued through the "by plate" register (IsGetByGRZ), as they stand now.
CREATE VIEW [dbo].[vwGetByGRZ] AS
SELECT * FROM [dbo].[vwCar] WHERE [IsGetByGRZ] = 1;
GO

-- Car register now with the name and birth date of natural-person owners, for the searches of outside services.
CREATE VIEW [dbo].[vwCarForSearch] AS
SELECT * FROM [dbo].[fnGetCarForSearch](NULL);
GO

-- Registered cars with the next checkup due and their latest departure and its arrival.
CREATE VIEW [dbo].[vwCarForEisOati] AS
SELECT c.*, d.[DepartureDate], a.[ArrivalDate]
FROM [dbo].[vwCar] c
LEFT JOIN (SELECT dd.[Id], dd.[Car_Id], dd.[DepartureDate], ROW_NUMBER() OVER (PARTITION BY dd.[Car_Id] ORDER BY dd.[DepartureDate] DESC, dd.[Id] DESC) AS [Row]
    FROM [dbo].[CarDepartureSet] dd) d ON d.[Car_Id] = c.[Car_Id] AND d.[Row] = 1
LEFT JOIN [dbo].[CarArrivalSet] a ON a.[CarDeparture_Id] = d.[Id]
WHERE c.[IsArchive] = 0;
GO

-- Transit register: each transit plate issuance with the owner's number, the deregistered car's work number, the PSM
-- ("AB 000123") and the plate's series, number and code.
CREATE VIEW [dbo].[vwTransitIssuance] AS
SELECT o.[Id], i.[Inspectorate_Id], o.[OperationDate], p.[Number] AS [PersonNumber], car.[WorkNumber], t.[CarDeregistrationOperation_Id],
    CASE WHEN t.[PsmNumber] IS NULL THEN NULL ELSE CONCAT(t.[PsmSerie], ' ', RIGHT(CONCAT('000000', t.[PsmNumber]), 6)) END AS [Psm],
    t.[TransitSerie] AS [SpecialDocumentSerie], t.[TransitNumber] AS [SpecialDocumentNumber], CAST(t.[TransitCode] AS int) AS [SpecialDocumentCode]
FROM [dbo].[OperationSet_TransitIssuance] t
JOIN [dbo].[OperationSet] o ON o.[Id] = t.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
LEFT JOIN [dbo].[OperationSet_CarDeregistrationOperation] d ON d.[Id] = t.[CarDeregistrationOperation_Id]
LEFT JOIN [dbo].[vwCar] car ON car.[Car_Id] = d.[Car_Id];
GO

-- Persons by id with their number.
CREATE VIEW [dbo].[vwPersonLight] AS
SELECT p.[Id], p.[Number] FROM [dbo].[PersonSet] p;
GO

-- Temporary registrations (IsCheckup = 0) and records of checkups for other inspectorates (IsCheckup = 1), with the
-- owner's number, the inspectorate of the inspector and the checkup made for the registration.
CREATE VIEW [dbo].[vwTempRegistration] AS
SELECT o.[Id], o.[OperationDate], i.[Inspectorate_Id], p.[Number] AS [PersonNumber], t.[IsCheckup], t.[StartDate], t.[DeregistrationDate],
    (SELECT MAX(c.[Id]) FROM [dbo].[OperationSet_CheckupTempRegistrationCarOperation] c WHERE c.[TempRegistrationOperation_Id] = t.[Id]) AS [CheckupTempRegistration_Id],
    t.[GRZNumber], t.[Mark], t.[CarName], t.[WorkNumber], t.[EngineNumber], t.[TransmissionNumber], t.[MainAxleNumber], t.[OtherAxleNumber], t.[Color],
    t.[DiscardSvrSerie], t.[DiscardSvrNumber], t.[DiscardSvrIssueDate], t.[DiscardSvrIssued], t.[Note]
FROM [dbo].[OperationSet_TempRegistrationOperation] t
JOIN [dbo].[OperationSet] o ON o.[Id] = t.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id];
GO

-- Checkups of registered cars and of temporary registrations (IsTempRegistration; IsCheckupForOtherInsp for the
-- records of checkups made for other inspectorates), with the result, the certificate (SpecialDocument*), the act
-- (ActSerieNumber), the next checkup due a year after a passed one, the plate and work number of the car, and
-- IsCheckupInOtherRegion for checkups of cars registered in another region than the inspectorate that checked them.
CREATE VIEW [dbo].[vwCheckupOperation] AS
SELECT c.*, (SELECT MAX(CONCAT(b.[Serie], ' ', d.[Number])) FROM [dbo].[OperationSpecialDocumentSet] osd
        JOIN [dbo].[SpecialDocumentSet] d ON d.[Id] = osd.[SpecialDocument_Id]
        JOIN [dbo].[SpecialDocumentBlockSet] b ON b.[Id] = d.[SpecialDocumentBlock_Id]
        WHERE osd.[Operation_Id] = c.[Id] AND osd.[SpecialDocumentType_Id] IN (5, 6)) AS [ActSerieNumber]
FROM (
    SELECT o.[Id], o.[Id] AS [Operation_Id], o.[OperationType_Id], ot.[Name] AS [OperationTypeName], o.[OperationDate], i.[Inspectorate_Id], ins.[Code] AS [InspectorateCode],
        i.[Name] AS [InspectorName], i.[Name] AS [CheckupPerformedInspectorName], p.[Number] AS [PersonNumber],
        ch.[CheckupResult_Id] AS [CheckupResultId], r.[Name] AS [ResultName], ch.[CheckupResultNote] AS [Note], ch.[SpecialMarks],
        ch.[CheckupSerie], ch.[CheckupNumber], ch.[CheckupSerie] AS [SpecialDocumentSerie], ch.[CheckupNumber] AS [SpecialDocumentNumber], ch.[NumberOfAct],
        CASE WHEN ch.[CheckupResult_Id] = 1 THEN DATEADD(year, 1, o.[OperationDate]) END AS [NextCheckupDate],
        co.[Car_Id], ch.[CarOperation_Id], CAST(NULL AS bigint) AS [TempRegistration_Id],
        CAST(0 AS bit) AS [IsTempRegistration], CAST(0 AS bit) AS [IsCheckupForOtherInsp],
        CASE WHEN co.[GrzNumber] IS NULL THEN NULL ELSE CONCAT(RIGHT(CONCAT('0000', co.[GrzNumber]), 4), ' ', co.[GrzSerie], ' ', co.[GrzCode]) END AS [Grz], co.[WorkNumber],
        CAST(CASE WHEN cins.[RegionCode] <> ins.[RegionCode] THEN 1 ELSE 0 END AS bit) AS [IsCheckupInOtherRegion]
    FROM [dbo].[OperationSet_CheckupRegisteredCarOperation] ch
    JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = ch.[CarOperation_Id]
    JOIN [dbo].[OperationSet] coo ON coo.[Id] = co.[Id]
    JOIN [dbo].[InspectorSet] ci ON ci.[Id] = coo.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] cins ON cins.[Id] = ci.[Inspectorate_Id]
    JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
    JOIN [dbo].[OperationTypeSet] ot ON ot.[Id] = o.[OperationType_Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
    LEFT JOIN [dbo].[CheckupResultSet] r ON r.[Id] = ch.[CheckupResult_Id]
    UNION ALL
    SELECT o.[Id], o.[Id], o.[OperationType_Id], ot.[Name], o.[OperationDate], i.[Inspectorate_Id], ins.[Code],
        i.[Name], i.[Name], p.[Number],
        ch.[CheckupResult_Id], r.[Name], ch.[CheckupResultNote], ch.[SpecialMarks],
        ch.[CheckupSerie], ch.[CheckupNumber], ch.[CheckupSerie], ch.[CheckupNumber], ch.[NumberOfAct],
        CASE WHEN ch.[CheckupResult_Id] = 1 THEN DATEADD(year, 1, o.[OperationDate]) END,
        NULL, NULL, t.[Id],
        CAST(CASE WHEN t.[IsCheckup] = 1 THEN 0 ELSE 1 END AS bit), t.[IsCheckup],
        t.[GRZNumber], t.[WorkNumber], CAST(0 AS bit)
    FROM [dbo].[OperationSet_CheckupTempRegistrationCarOperation] ch
    JOIN [dbo].[OperationSet_TempRegistrationOperation] t ON t.[Id] = ch.[TempRegistrationOperation_Id]
    JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
    JOIN [dbo].[OperationTypeSet] ot ON ot.[Id] = o.[OperationType_Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
    LEFT JOIN [dbo].[CheckupResultSet] r ON r.[Id] = ch.[CheckupResult_Id]
) c;
GO

-- Checkup journal: every checkup of vwCheckupOperation.
CREATE VIEW [dbo].[vwCheckupOperationRegister] AS
SELECT * FROM [dbo].[vwCheckupOperation];
GO

-- Checkups of temporary registrations, for this inspectorate's or for other inspectorates.
CREATE VIEW [dbo].[vwCheckupOperationTemp] AS
SELECT * FROM [dbo].[vwCheckupOperation] WHERE [TempRegistration_Id] IS NOT NULL;
GO

-- Pledge register: pledges with the owner's number, the inspectorate of the inspector, the mortgage company, the
-- certificates, the number of pledged cars and whether the pledge has been removed.
CREATE VIEW [dbo].[vwMortgageOperation] AS
SELECT o.[Id], o.[OperationDate], i.[Inspectorate_Id], p.[Number] AS [PersonNumber], mc.[Name] AS [Mortgagee],
    m.[MortgageeSerie], m.[MortgageeNumber], m.[DepositorSerie], m.[DepositorNumber],
    (SELECT COUNT(*) FROM [dbo].[MortgagedCarSet] c WHERE c.[MortgageOperation_Id] = m.[Id]) AS [CarCount],
    CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[MortgageRemovalSet] r WHERE r.[MortgageOperation_Id] = m.[Id]) THEN 1 ELSE 0 END AS bit) AS [IsRemoved]
FROM [dbo].[OperationSet_MortgageOperation] m
JOIN [dbo].[OperationSet] o ON o.[Id] = m.[Id]
JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
LEFT JOIN [dbo].[MortgageCompanySet] mc ON mc.[Id] = m.[Mortgagee_Id];
GO

-- Mark groups of each car name: the top group (Level1_Id) and the subgroup (Level2_Id), NULL where there is none.
CREATE VIEW [dbo].[vwMarkGroup] AS
SELECT cn.[Id], cn.[Id] AS [CarName_Id], ISNULL(g.[Parent_Id], g.[Id]) AS [Level1_Id], CASE WHEN g.[Parent_Id] IS NULL THEN NULL ELSE g.[Id] END AS [Level2_Id]
FROM [dbo].[CarNameSet] cn
LEFT JOIN [dbo].[MarkGroupSet] g ON g.[Id] = cn.[MarkGroup_Id];
GO

-- Every version of every person (natural or legal) with the columns common to both and the name of its group.
CREATE VIEW [dbo].[vwPersonCommon] AS
SELECT p.[Id], p.[Number], p.[Name], p.[Address], p.[Inn], p.[Kpp], p.[Ogrn], p.[District], p.[PersonGroup_Id], pg.[Name] AS [PersonGroupName], p.[IsActive], p.[Version]
FROM [dbo].[PersonSet] p
LEFT JOIN [dbo].[PersonGroupSet] pg ON pg.[Id] = p.[PersonGroup_Id];
GO
