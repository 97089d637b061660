-- Functions of the registration database (SQL Server).

-- History of a car found by its work number and issue year (any year when null): its registration and change operations.
CREATE FUNCTION [dbo].[fnGetCarHistory] (@workNumber nvarchar(50), @issueYear int)
RETURNS TABLE
AS
RETURN (
    SELECT o.[Id], o.[OperationDate], co.[Car_Id], i.[Inspectorate_Id]
    FROM [dbo].[OperationSet_CarOperation] co
    JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[CarSet] c ON c.[Id] = co.[Car_Id]
    WHERE co.[WorkNumber] = @workNumber AND (@issueYear IS NULL OR c.[IssueYear] = @issueYear)
);
GO

-- Plate re-issues: the car operations of the inspectorate (all when null) from @dateFrom up to, not including, @dateTo
-- that re-issued a plate (ReissueGRZ).
CREATE FUNCTION [dbo].[fnReissueGRZ] (@inspectorate_Id bigint, @dateFrom datetime, @dateTo datetime)
RETURNS TABLE
AS
RETURN (
    SELECT o.[Id], o.[OperationDate], co.[Car_Id], co.[ReissueGRZ], i.[Inspectorate_Id]
    FROM [dbo].[OperationSet_CarOperation] co
    JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    WHERE co.[ReissueGRZ] IS NOT NULL AND i.[Inspectorate_Id] = ISNULL(@inspectorate_Id, i.[Inspectorate_Id])
        AND o.[OperationDate] >= @dateFrom AND o.[OperationDate] < @dateTo
);
GO

-- Checkups of a year by owner: each owner (Id) of the inspectorate (all when null) and person group (all when null)
-- with the number of checkups of the owner's cars in that year.
CREATE FUNCTION [dbo].[fnReportChechupOnYear] (@inspectorate_Id bigint, @year int, @personGroup_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT p.[Id], COUNT(*) AS [CheckupCount]
    FROM [dbo].[OperationSet_CheckupRegisteredCarOperation] ch
    JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
    WHERE YEAR(o.[OperationDate]) = @year AND i.[Inspectorate_Id] = ISNULL(@inspectorate_Id, i.[Inspectorate_Id])
        AND (@personGroup_Id IS NULL OR p.[PersonGroup_Id] = @personGroup_Id)
    GROUP BY p.[Id]
);
GO

-- State of every car as of @date (NULL: with every operation): its registration and deregistration (IsArchive) on or
-- before the date, the owner and unit numbers of its latest car operation, the plate (IssuedGrz "0077 AB 50"), PSM
-- (CurrentPsm "AB 000123") and SVR of the latest operations that issued one, whether it is stolen or under
-- constraint, and its current leasing. One row per car (Car_Id); the register functions below add the row Id.
CREATE FUNCTION [dbo].[fnGetCarState] (@date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT c.[Id] AS [Car_Id], c.[Number], c.[Mark_Id], m.[Name] AS [Mark], cn.[Name] AS [CarName], c.[IssueYear], c.[VIN], c.[Color], c.[IsGetByGRZ],
        reg.[OperationDate] AS [RegistrationDate], ri.[Inspectorate_Id] AS [RegisteredInspectorate_Id],
        dereg.[OperationDate] AS [DeregistrationDate], CAST(CASE WHEN dereg.[Id] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsArchive],
        li.[Inspectorate_Id], p.[Id] AS [Person_Id], p.[Number] AS [PersonNumber], p.[Name] AS [PersonName], p.[Address] AS [PersonAddress],
        p.[Inn] AS [INN], p.[Kpp] AS [KPP], p.[PersonGroup_Id],
        last.[WorkNumber], last.[EngineNumber], last.[TransmissionNumber], last.[MainAxleNumber], last.[OtherAxleNumbers],
        grz.[GrzSerie], grz.[GrzNumber], CAST(grz.[GrzCode] AS int) AS [GrzRegion],
        CASE WHEN grz.[Id] IS NULL THEN NULL ELSE CONCAT(RIGHT(CONCAT('0000', grz.[GrzNumber]), 4), ' ', grz.[GrzSerie], ' ', grz.[GrzCode]) END AS [IssuedGrz],
        psm.[PsmSerie], psm.[PsmNumber], CASE WHEN psm.[Id] IS NULL THEN NULL ELSE CONCAT(psm.[PsmSerie], ' ', RIGHT(CONCAT('000000', psm.[PsmNumber]), 6)) END AS [CurrentPsm],
        CASE WHEN psm.[Id] IS NULL THEN NULL ELSE CONCAT(psm.[PsmSerie], ' ', RIGHT(CONCAT('000000', psm.[PsmNumber]), 6)) END AS [IssuedPsm],
        CASE WHEN c.[DiscardPsmNumber] IS NULL THEN NULL ELSE CONCAT(c.[DiscardPsmSerie], ' ', RIGHT(CONCAT('000000', c.[DiscardPsmNumber]), 6)) END AS [DiscardPsm],
        svr.[SvrSerie], svr.[SvrNumber], CASE WHEN svr.[Id] IS NULL THEN NULL ELSE CONCAT(svr.[SvrSerie], ' ', svr.[SvrNumber]) END AS [IssuedSvr],
        CASE WHEN c.[DiscardSvrNumber] IS NULL THEN NULL ELSE CONCAT(c.[DiscardSvrSerie], ' ', c.[DiscardSvrNumber]) END AS [DiscardSvr],
        CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[StealingSet] s WHERE s.[DateReturn] IS NULL AND (s.[VIN] = c.[VIN] OR s.[WorkNumber] = last.[WorkNumber])) THEN 1 ELSE 0 END AS bit) AS [IsInStealing],
        CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[CarConstraintSet] k WHERE k.[Car_Id] = c.[Id]
            AND NOT EXISTS (SELECT 1 FROM [dbo].[CarConstraintRemovalSet] r WHERE r.[CarConstraint_Id] = k.[Id])) THEN 1 ELSE 0 END AS bit) AS [IsInConstraint],
        lc.[Name] AS [LeasingCompany], l.[IsMortgagee] AS [LeasingIsMortgagee], l.[ContractNumber] AS [LeasingContractNumber], l.[StartDate] AS [LeasingStartDate],
        l.[EndDate] AS [LeasingEndDate], l.[Note] AS [LeasingNote], lr.[RemovalDate] AS [LeasingRemovalDate], lr.[RemovalReason] AS [LeasingRemovalReason]
    FROM [dbo].[CarSet] c
    LEFT JOIN [dbo].[MarkSet] m ON m.[Id] = c.[Mark_Id]
    LEFT JOIN [dbo].[CarNameSet] cn ON cn.[Id] = m.[CarName_Id]
    LEFT JOIN (SELECT co.[Car_Id], o.[OperationDate], o.[Inspector_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate], o.[Id]) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE o.[OperationType_Id] = 8 AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) reg ON reg.[Car_Id] = c.[Id] AND reg.[Row] = 1
    LEFT JOIN [dbo].[InspectorSet] ri ON ri.[Id] = reg.[Inspector_Id]
    LEFT JOIN (SELECT d.[Id], d.[Car_Id], o.[OperationDate], ROW_NUMBER() OVER (PARTITION BY d.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarDeregistrationOperation] d JOIN [dbo].[OperationSet] o ON o.[Id] = d.[Id]
        WHERE o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) dereg ON dereg.[Car_Id] = c.[Id] AND dereg.[Row] = 1
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[WorkNumber], co.[EngineNumber], co.[TransmissionNumber], co.[MainAxleNumber], co.[OtherAxleNumbers], o.[Person_Id], o.[Inspector_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) last ON last.[Car_Id] = c.[Id] AND last.[Row] = 1
    LEFT JOIN [dbo].[InspectorSet] li ON li.[Id] = last.[Inspector_Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = last.[Person_Id]
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[GrzSerie], co.[GrzNumber], co.[GrzCode], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE co.[GrzNumber] IS NOT NULL AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) grz ON grz.[Car_Id] = c.[Id] AND grz.[Row] = 1
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[PsmSerie], co.[PsmNumber], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE co.[PsmNumber] IS NOT NULL AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) psm ON psm.[Car_Id] = c.[Id] AND psm.[Row] = 1
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[SvrSerie], co.[SvrNumber], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE co.[SvrNumber] IS NOT NULL AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) svr ON svr.[Car_Id] = c.[Id] AND svr.[Row] = 1
    LEFT JOIN [dbo].[LeasingSet] l ON l.[Id] = c.[Leasing_Id]
    LEFT JOIN [dbo].[LeasingCompanySet] lc ON lc.[Id] = l.[LeasingCompany_Id]
    LEFT JOIN (SELECT r.[Leasing_Id], r.[RemovalDate], r.[RemovalReason], ROW_NUMBER() OVER (PARTITION BY r.[Leasing_Id] ORDER BY r.[RemovalDate] DESC, r.[Id] DESC) AS [Row]
        FROM [dbo].[LeasingRemovalSet] r) lr ON lr.[Leasing_Id] = l.[Id] AND lr.[Row] = 1
);
GO

-- Car register as of @date (NULL: now): one row per car registered by then (Id = Car_Id), with the date of its latest
-- change (ChangeDate). With @inspectorate_Id, only the cars now in that inspectorate, or registered by it
-- (@registeredUniversal = 1), unless @operationInspectorate = 1.
CREATE FUNCTION [dbo].[fnGetCar] (@inspectorate_Id bigint, @date datetime, @registeredUniversal bit = 0, @operationInspectorate bit = 0)
RETURNS TABLE
AS
RETURN (
    SELECT car.[Car_Id] AS [Id], car.*, chg.[ChangeDate]
    FROM [dbo].[fnGetCarState](@date) car
    LEFT JOIN (SELECT co.[Car_Id], MAX(o.[OperationDate]) AS [ChangeDate]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE o.[OperationType_Id] <> 8 AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])
        GROUP BY co.[Car_Id]) chg ON chg.[Car_Id] = car.[Car_Id]
    WHERE (@date IS NULL OR car.[RegistrationDate] <= @date) AND (@inspectorate_Id IS NULL OR @operationInspectorate = 1
        OR (@registeredUniversal = 1 AND car.[RegisteredInspectorate_Id] = @inspectorate_Id)
        OR (ISNULL(@registeredUniversal, 0) = 0 AND car.[Inspectorate_Id] = @inspectorate_Id))
);
GO

-- Car register now.
CREATE FUNCTION [dbo].[fnGetCarNow] (@inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnGetCar](@inspectorate_Id, GETDATE(), 0, 0)
);
GO

-- Car register with every operation, also those dated later than now.
CREATE FUNCTION [dbo].[fnGetCarNow2] (@inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnGetCar](@inspectorate_Id, NULL, 0, 0)
);
GO

-- Registration journal as of @date: a row (Id) for each registration and change of a car, with the car as it stands
-- on the date and the date of that change (ChangeDate); @onlyGrzChange keeps only the changes that issued a plate.
CREATE FUNCTION [dbo].[fnGetCarWithChanges] (@inspectorate_Id bigint, @date datetime, @onlyGrzChange bit, @operationInspectorate bit = 0)
RETURNS TABLE
AS
RETURN (
    SELECT op.[Id], car.*, CASE WHEN op.[OperationType_Id] IN (8, 14) THEN NULL ELSE op.[OperationDate] END AS [ChangeDate]
    FROM [dbo].[fnGetCarState](@date) car
    JOIN (SELECT co.[Id], co.[Car_Id], o.[OperationDate], o.[OperationType_Id], co.[GrzNumber], co.[ReissueGRZ]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]) op ON op.[Car_Id] = car.[Car_Id]
    WHERE op.[OperationDate] <= ISNULL(@date, op.[OperationDate])
        AND (ISNULL(@onlyGrzChange, 0) = 0 OR op.[OperationType_Id] IN (8, 14) OR op.[GrzNumber] IS NOT NULL OR op.[ReissueGRZ] IS NOT NULL)
        AND (@inspectorate_Id IS NULL OR @operationInspectorate = 1 OR car.[Inspectorate_Id] = @inspectorate_Id)
);
GO

-- Registration journal of fnGetCarWithChanges with a row for each deregistration as well.
CREATE FUNCTION [dbo].[fnGetCarWithChangesAndDeregistration] (@inspectorate_Id bigint, @date datetime, @onlyGrzChange bit, @operationInspectorate bit = 0)
RETURNS TABLE
AS
RETURN (
    SELECT op.[Id], car.*, CASE WHEN op.[OperationType_Id] IN (8, 14) THEN NULL ELSE op.[OperationDate] END AS [ChangeDate]
    FROM [dbo].[fnGetCarState](@date) car
    JOIN (SELECT co.[Id], co.[Car_Id], o.[OperationDate], o.[OperationType_Id], co.[GrzNumber], co.[ReissueGRZ]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        UNION ALL
        SELECT d.[Id], d.[Car_Id], o.[OperationDate], o.[OperationType_Id], NULL, NULL
        FROM [dbo].[OperationSet_CarDeregistrationOperation] d JOIN [dbo].[OperationSet] o ON o.[Id] = d.[Id]) op ON op.[Car_Id] = car.[Car_Id]
    WHERE op.[OperationDate] <= ISNULL(@date, op.[OperationDate])
        AND (ISNULL(@onlyGrzChange, 0) = 0 OR op.[OperationType_Id] IN (8, 14) OR op.[GrzNumber] IS NOT NULL OR op.[ReissueGRZ] IS NOT NULL)
        AND (@inspectorate_Id IS NULL OR @operationInspectorate = 1 OR car.[Inspectorate_Id] = @inspectorate_Id)
);
GO
