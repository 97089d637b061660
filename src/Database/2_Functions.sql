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
-- constraint (and the type of the latest constraint; the register's OperationDate is the registration date), its
-- latest checkup and the next one due (a year after the latest passed checkup; HasNoCheckup when that is past), the
-- category of its latest car operation and its current leasing. One row per car (Car_Id); the register functions below
-- add the row Id.
CREATE FUNCTION [dbo].[fnGetCarState] (@date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT c.[Id] AS [Car_Id], c.[Number], c.[Mark_Id], m.[Name] AS [Mark], cn.[Name] AS [CarName], c.[IssueYear], c.[VIN], c.[Color], c.[IsGetByGRZ],
        reg.[OperationDate] AS [RegistrationDate], reg.[OperationDate], ri.[Inspectorate_Id] AS [RegisteredInspectorate_Id],
        dereg.[OperationDate] AS [DeregistrationDate], CAST(CASE WHEN dereg.[Id] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsArchive],
        li.[Inspectorate_Id], p.[Id] AS [Person_Id], p.[Number] AS [PersonNumber], p.[Name] AS [PersonName], p.[Address] AS [PersonAddress],
        p.[Inn] AS [INN], p.[Kpp] AS [KPP], p.[Ogrn], p.[OkatoCode], p.[District], p.[PersonGroup_Id], pg.[Name] AS [PersonGroupName], p.[ActivityType_Id],
        last.[WorkNumber], last.[EngineNumber], last.[TransmissionNumber], last.[MainAxleNumber], last.[OtherAxleNumbers],
        last.[EngineModelName], last.[EnginePowerKW], last.[EnginePowerLS], last.[RegistrationEndDate],
        svr.[OperationDate] AS [SvrDate], chk.[OperationDate] AS [CheckupDate], chk.[CheckupResult_Id] AS [CheckupResultId],
        DATEADD(year, 1, passed.[OperationDate]) AS [NextCheckupDate], ctg.[Name] AS [Category],
        CAST(CASE WHEN DATEADD(year, 1, passed.[OperationDate]) >= ISNULL(@date, GETDATE()) THEN 0 ELSE 1 END AS bit) AS [HasNoCheckup],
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
        (SELECT TOP(1) t.[Name] FROM [dbo].[CarConstraintSet] k JOIN [dbo].[CarConstraintTypeSet] t ON t.[Id] = k.[CarConstraintType_Id] WHERE k.[Car_Id] = c.[Id]
            AND NOT EXISTS (SELECT 1 FROM [dbo].[CarConstraintRemovalSet] r WHERE r.[CarConstraint_Id] = k.[Id]) ORDER BY k.[ConstraintDate] DESC, k.[Id] DESC) AS [ConstraintTypeName],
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
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[WorkNumber], co.[EngineNumber], co.[TransmissionNumber], co.[MainAxleNumber], co.[OtherAxleNumbers], co.[EngineModelName], co.[EnginePowerKW], co.[EnginePowerLS], co.[RegistrationEndDate], co.[Category_Id], o.[Person_Id], o.[Inspector_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) last ON last.[Car_Id] = c.[Id] AND last.[Row] = 1
    LEFT JOIN [dbo].[InspectorSet] li ON li.[Id] = last.[Inspector_Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = last.[Person_Id]
    LEFT JOIN [dbo].[PersonGroupSet] pg ON pg.[Id] = p.[PersonGroup_Id]
    LEFT JOIN [dbo].[CategorySet] ctg ON ctg.[Id] = last.[Category_Id]
    LEFT JOIN (SELECT co.[Car_Id], o.[OperationDate], ch.[CheckupResult_Id], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CheckupRegisteredCarOperation] ch JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
        JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = ch.[CarOperation_Id]
        WHERE o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) chk ON chk.[Car_Id] = c.[Id] AND chk.[Row] = 1
    LEFT JOIN (SELECT co.[Car_Id], MAX(o.[OperationDate]) AS [OperationDate]
        FROM [dbo].[OperationSet_CheckupRegisteredCarOperation] ch JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
        JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = ch.[CarOperation_Id]
        WHERE ch.[CheckupResult_Id] = 1 AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])
        GROUP BY co.[Car_Id]) passed ON passed.[Car_Id] = c.[Id]
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[GrzSerie], co.[GrzNumber], co.[GrzCode], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE co.[GrzNumber] IS NOT NULL AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) grz ON grz.[Car_Id] = c.[Id] AND grz.[Row] = 1
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[PsmSerie], co.[PsmNumber], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
        FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
        WHERE co.[PsmNumber] IS NOT NULL AND o.[OperationDate] <= ISNULL(@date, o.[OperationDate])) psm ON psm.[Car_Id] = c.[Id] AND psm.[Row] = 1
    LEFT JOIN (SELECT co.[Id], co.[Car_Id], co.[SvrSerie], co.[SvrNumber], o.[OperationDate], ROW_NUMBER() OVER (PARTITION BY co.[Car_Id] ORDER BY o.[OperationDate] DESC, o.[Id] DESC) AS [Row]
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

-- Cars of a person (by number; every person when null) with a car operation in the period (no bound when null).
CREATE FUNCTION [dbo].[fnGetCarWithOperationsReport] (@personNumber bigint, @dateFrom datetime, @dateTo datetime)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnGetCar](NULL, NULL, 0, 0) c
    WHERE (@personNumber IS NULL OR c.[PersonNumber] = @personNumber)
        AND EXISTS (SELECT 1 FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
            WHERE co.[Car_Id] = c.[Car_Id] AND o.[OperationDate] >= ISNULL(@dateFrom, o.[OperationDate]) AND o.[OperationDate] <= ISNULL(@dateTo, o.[OperationDate]))
);
GO

-- Car register as of @informationDate (NULL: now) with the name and birth date of natural-person owners.
CREATE FUNCTION [dbo].[fnGetCarForSearch] (@informationDate datetime)
RETURNS TABLE
AS
RETURN (
    SELECT c.*, pp.[Surname], pp.[Firstname], pp.[Middlename], pp.[BirthDate]
    FROM [dbo].[fnGetCar](NULL, @informationDate, 0, 0) c
    LEFT JOIN [dbo].[PersonSet_PhysicalPerson] pp ON pp.[Id] = c.[Person_Id]
);
GO

-- Theft register: every stolen car, returned (DateReturn) or not (IsInStealing), with its numbers, owner and mark.
CREATE FUNCTION [dbo].[fnGetStealingregisterCar] ()
RETURNS TABLE
AS
RETURN (
    SELECT s.[Id], s.[VIN], s.[WorkNumber], s.[EngineNumber], s.[TransmissionNumber], s.[MainAxleNumber], s.[OtherAxleNumber] AS [OtherAxleNumbers],
        s.[GrzNumber] AS [IssuedGrz], s.[OwnerName] AS [PersonName], s.[Mark], s.[DateReturn],
        CAST(CASE WHEN s.[DateReturn] IS NULL THEN 1 ELSE 0 END AS bit) AS [IsInStealing]
    FROM [dbo].[StealingSet] s
);
GO

-- Theft register with the registered cars whose machine passport or registration certificate was discarded (lost).
CREATE FUNCTION [dbo].[fnGetStealingRegisterDiscardPsmSvrCar] ()
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnGetStealingregisterCar]()
    UNION ALL
    SELECT c.[Id], c.[VIN], c.[WorkNumber], c.[EngineNumber], c.[TransmissionNumber], c.[MainAxleNumber], c.[OtherAxleNumbers],
        c.[IssuedGrz], c.[PersonName], c.[Mark], NULL, c.[IsInStealing]
    FROM [dbo].[fnGetCar](NULL, NULL, 0, 0) c
    WHERE c.[IsArchive] = 0 AND (c.[DiscardPsm] IS NOT NULL OR c.[DiscardSvr] IS NOT NULL)
);
GO

-- Universal search of the car register as of @reportDate (NULL: now): each argument that is null or empty does not
-- filter; @selectType 0 every car, 1 the registered ones, 2 the archived ones; at most @selectTop rows.
CREATE FUNCTION [dbo].[fnGetCarNowForUnivSearch] (@inspectorate_Id bigint, @reportDate datetime, @markName nvarchar(255), @selectType int,
    @registrationDateFrom datetime, @registrationDateTo datetime, @deregistrationDateFrom datetime, @deregistrationDateTo datetime,
    @svrDateFrom datetime, @svrDateTo datetime, @checkupDateFrom datetime, @checkupDateTo datetime,
    @grz nvarchar(20), @svr nvarchar(20), @psm nvarchar(20), @color nvarchar(100), @engineModel nvarchar(255), @VIN nvarchar(50),
    @engineNumber nvarchar(50), @workNumber nvarchar(50), @transmissionNumber nvarchar(50), @mainAxleNumber nvarchar(50),
    @personName nvarchar(500), @personNumber nvarchar(20), @inn nvarchar(12), @ogrn nvarchar(15),
    @enginePowerFrom int, @enginePowerTo int, @issueYearFrom int, @issueYearTo int, @kpp nvarchar(9), @okatoCode nvarchar(11), @selectTop int = 1000000)
RETURNS TABLE
AS
RETURN (
    SELECT TOP (@selectTop) * FROM [dbo].[fnGetCar](@inspectorate_Id, @reportDate, 0, 0) c
    WHERE (ISNULL(@selectType, 0) = 0 OR (@selectType = 1 AND c.[IsArchive] = 0) OR (@selectType = 2 AND c.[IsArchive] = 1))
        AND (ISNULL(@markName, '') = '' OR c.[Mark] LIKE '%' + @markName + '%')
        AND c.[RegistrationDate] >= ISNULL(@registrationDateFrom, c.[RegistrationDate]) AND c.[RegistrationDate] <= ISNULL(@registrationDateTo, c.[RegistrationDate])
        AND (@deregistrationDateFrom IS NULL OR c.[DeregistrationDate] >= @deregistrationDateFrom) AND (@deregistrationDateTo IS NULL OR c.[DeregistrationDate] <= @deregistrationDateTo)
        AND (@svrDateFrom IS NULL OR c.[SvrDate] >= @svrDateFrom) AND (@svrDateTo IS NULL OR c.[SvrDate] <= @svrDateTo)
        AND (@checkupDateFrom IS NULL OR c.[CheckupDate] >= @checkupDateFrom) AND (@checkupDateTo IS NULL OR c.[CheckupDate] <= @checkupDateTo)
        AND (ISNULL(@grz, '') = '' OR c.[IssuedGrz] = @grz) AND (ISNULL(@svr, '') = '' OR c.[IssuedSvr] = @svr) AND (ISNULL(@psm, '') = '' OR c.[CurrentPsm] = @psm) AND (ISNULL(@color, '') = '' OR c.[Color] = @color)
        AND (ISNULL(@engineModel, '') = '' OR c.[EngineModelName] = @engineModel) AND (ISNULL(@VIN, '') = '' OR c.[VIN] = @VIN) AND (ISNULL(@engineNumber, '') = '' OR c.[EngineNumber] = @engineNumber) AND (ISNULL(@workNumber, '') = '' OR c.[WorkNumber] = @workNumber)
        AND (ISNULL(@transmissionNumber, '') = '' OR c.[TransmissionNumber] = @transmissionNumber) AND (ISNULL(@mainAxleNumber, '') = '' OR c.[MainAxleNumber] = @mainAxleNumber)
        AND (ISNULL(@personName, '') = '' OR c.[PersonName] LIKE '%' + @personName + '%')
        AND (ISNULL(@personNumber, '') = '' OR CAST(c.[PersonNumber] AS nvarchar(20)) = @personNumber)
        AND (ISNULL(@inn, '') = '' OR c.[INN] = @inn) AND (ISNULL(@ogrn, '') = '' OR c.[Ogrn] = @ogrn) AND (ISNULL(@kpp, '') = '' OR c.[KPP] = @kpp)
        AND (ISNULL(@okatoCode, '') = '' OR c.[OkatoCode] LIKE @okatoCode + '%')
        AND (@enginePowerFrom IS NULL OR c.[EnginePowerLS] >= @enginePowerFrom) AND (@enginePowerTo IS NULL OR c.[EnginePowerLS] <= @enginePowerTo)
        AND (@issueYearFrom IS NULL OR c.[IssueYear] >= @issueYearFrom) AND (@issueYearTo IS NULL OR c.[IssueYear] <= @issueYearTo)
);
GO

-- Universal search of the car register (UnitOfWork.spSearchCar): the filters of fnGetCarNowForUnivSearch as of
-- @searchOnDate (else @reportDate), and the lists of marks, owners, activity types and person groups as comma-separated
-- ids; archived cars are kept only with @loadFullArchive or when only archived cars are asked for.
CREATE PROCEDURE [dbo].[spSearchCar] @inspectorate_Id bigint, @reportDate datetime, @markName nvarchar(255), @markList nvarchar(max),
    @personList nvarchar(max), @actionTypeList nvarchar(max), @personGroupList nvarchar(max), @selectType int,
    @registrationDateFrom datetime, @registrationDateTo datetime, @deregistrationDateFrom datetime, @deregistrationDateTo datetime,
    @svrDateFrom datetime, @svrDateTo datetime, @checkupDateFrom datetime, @checkupDateTo datetime,
    @grz nvarchar(20), @svr nvarchar(20), @psm nvarchar(20), @color nvarchar(100), @engineModel nvarchar(255), @VIN nvarchar(50),
    @engineNumber nvarchar(50), @workNumber nvarchar(50), @transmissionNumber nvarchar(50), @mainAxleNumber nvarchar(50),
    @personName nvarchar(500), @personNumber nvarchar(20), @inn nvarchar(12), @ogrn nvarchar(15),
    @enginePowerFrom int, @enginePowerTo int, @issueYearFrom int, @issueYearTo int, @loadFullArchive bit, @kpp nvarchar(9),
    @okatoCode nvarchar(11), @district nvarchar(255), @searchOnDate datetime, @selectTop int
AS
SELECT TOP (@selectTop) * FROM [dbo].[fnGetCarNowForUnivSearch](@inspectorate_Id, ISNULL(@searchOnDate, @reportDate), @markName, @selectType,
    @registrationDateFrom, @registrationDateTo, @deregistrationDateFrom, @deregistrationDateTo, @svrDateFrom, @svrDateTo, @checkupDateFrom, @checkupDateTo,
    @grz, @svr, @psm, @color, @engineModel, @VIN, @engineNumber, @workNumber, @transmissionNumber, @mainAxleNumber,
    @personName, @personNumber, @inn, @ogrn, @enginePowerFrom, @enginePowerTo, @issueYearFrom, @issueYearTo, @kpp, @okatoCode, DEFAULT) c
WHERE (@markList IS NULL OR ',' + @markList + ',' LIKE '%,' + CAST(c.[Mark_Id] AS nvarchar(20)) + ',%')
    AND (@personList IS NULL OR ',' + @personList + ',' LIKE '%,' + CAST(c.[Person_Id] AS nvarchar(20)) + ',%')
    AND (@actionTypeList IS NULL OR ',' + @actionTypeList + ',' LIKE '%,' + CAST(c.[ActivityType_Id] AS nvarchar(20)) + ',%')
    AND (@personGroupList IS NULL OR ',' + @personGroupList + ',' LIKE '%,' + CAST(c.[PersonGroup_Id] AS nvarchar(20)) + ',%')
    AND (ISNULL(@district, '') = '' OR c.[District] = @district)
    AND (c.[IsArchive] = 0 OR @loadFullArchive = 1 OR @selectType = 2);
GO

-- Plate text of a special document: the number padded to four digits, the series and the region code ("0077 AB 50").
CREATE FUNCTION [dbo].[fnGetSpecialDocumentGrzString] (@serie nvarchar(10), @number int, @code nvarchar(10))
RETURNS nvarchar(30)
AS
BEGIN
    RETURN (CONCAT(RIGHT(CONCAT('0000', @number), 4), ' ', @serie, ' ', @code))
END;
GO

-- The plate (GRZ) special document that a car had on a car operation: the latest one issued to the car up to that
-- operation (series, number and region code).
CREATE FUNCTION [dbo].[fnGetSpecialDocumentGrz] (@car_Id bigint, @carOperation_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT TOP(1) b.[Serie], d.[Number], s.[Code]
    FROM [dbo].[OperationSpecialDocumentSet] osd
    JOIN [dbo].[SpecialDocumentSet] d ON d.[Id] = osd.[SpecialDocument_Id]
    JOIN [dbo].[SpecialDocumentBlockSet] b ON b.[Id] = d.[SpecialDocumentBlock_Id]
    LEFT JOIN [dbo].[InternalSubtypeSet] s ON s.[Id] = b.[InternalSubtype_Id]
    JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = osd.[Operation_Id]
    JOIN [dbo].[OperationSet] o ON o.[Id] = co.[Id]
    WHERE osd.[SpecialDocumentType_Id] = 1 AND co.[Car_Id] = @car_Id
        AND o.[OperationDate] <= (SELECT op.[OperationDate] FROM [dbo].[OperationSet] op WHERE op.[Id] = @carOperation_Id)
    ORDER BY o.[OperationDate] DESC, o.[Id] DESC
);
GO

-- Kind of a machine on the KCH-1 form from its mark group and mover type: 1 wheeled tractors, 2 caterpillar tractors,
-- 3 mini-tractors, 4 road-building, 5 agricultural, 6 snowmobiles, 7 motorcycles and quadricycles, 8 other machines
-- (also those without a group), 9 trailers.
CREATE FUNCTION [dbo].[fnReportKchKind] (@markGroup_Id bigint, @moverType_Id bigint)
RETURNS int
AS
BEGIN
    RETURN (ISNULL((SELECT CASE ISNULL(g.[Parent_Id], g.[Id]) WHEN 1 THEN CASE WHEN g.[Id] = 11 THEN 3 WHEN @moverType_Id = 2 THEN 2 ELSE 1 END
        WHEN 2 THEN 4 WHEN 3 THEN 5 WHEN 5 THEN 9 ELSE CASE WHEN g.[Id] = 41 THEN 6 WHEN g.[Id] IN (42, 43) THEN 7 ELSE 8 END END
        FROM [dbo].[MarkGroupSet] g WHERE g.[Id] = @markGroup_Id), 8))
END;
GO

-- Machines on the register on @date (of @inspectorate_Id; NULL: all) with their inspectorate and owner, and a flag (1 or
-- 0) for each kind the car reports count: the top mark group (Tractor, RoadBuilding, Agricultural, Other, Trailer;
-- without a group: Other), the subgroups and, for tractors, the mover type. CarCount counts the self-propelled ones;
-- KchKind is the kind on the KCH-1 form.
CREATE FUNCTION [dbo].[fnReportCarKind] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.*, CASE WHEN k.[Kind] = 5 THEN 1 ELSE 0 END AS [TrailerCount], CASE WHEN k.[Kind] = 5 THEN 0 ELSE 1 END AS [CarCount],
        CASE WHEN k.[Kind] = 1 THEN 1 ELSE 0 END AS [TractorCount], CASE WHEN k.[Kind] = 2 THEN 1 ELSE 0 END AS [RoadBuildingCount],
        CASE WHEN k.[Kind] = 3 THEN 1 ELSE 0 END AS [AgriculturalCount], CASE WHEN k.[Kind] = 4 THEN 1 ELSE 0 END AS [OtherCount], 1 AS [TotalCount],
        CASE WHEN k.[Kind] = 1 AND k.[SubKind] = 0 AND ISNULL(k.[MoverType_Id], 1) = 1 THEN 1 ELSE 0 END AS [TractorTractorWheeledCount],
        CASE WHEN k.[Kind] = 1 AND k.[SubKind] = 0 AND k.[MoverType_Id] = 2 THEN 1 ELSE 0 END AS [TractorTractorCaterpillarCount],
        CASE WHEN k.[SubKind] = 11 THEN 1 ELSE 0 END AS [TractorMiniTractorCount],
        CASE WHEN k.[Kind] = 2 AND k.[SubKind] <> 21 THEN 1 ELSE 0 END AS [RoadBuildingRoadBuildingCount],
        CASE WHEN k.[SubKind] = 21 THEN 1 ELSE 0 END AS [RoadBuildingIndustrialCount],
        CASE WHEN k.[SubKind] = 31 THEN 1 ELSE 0 END AS [AgriculturalGrainCombineCount],
        CASE WHEN k.[SubKind] = 32 THEN 1 ELSE 0 END AS [AgriculturalFoodCombineCount],
        CASE WHEN k.[SubKind] = 33 THEN 1 ELSE 0 END AS [AgriculturalOtherCombineCount],
        CASE WHEN k.[SubKind] = 34 THEN 1 ELSE 0 END AS [AgriculturalMowCount],
        CASE WHEN k.[SubKind] = 44 THEN 1 ELSE 0 END AS [OtherAutoloaderCount],
        CASE WHEN k.[SubKind] = 43 THEN 1 ELSE 0 END AS [OtherKvadroCount],
        CASE WHEN k.[SubKind] = 42 THEN 1 ELSE 0 END AS [OtherMotoCount],
        CASE WHEN k.[SubKind] = 41 THEN 1 ELSE 0 END AS [OtherSnowmobileCount],
        CASE WHEN k.[SubKind] = 45 THEN 1 ELSE 0 END AS [OtherSelfmadeCount],
        CASE WHEN k.[Kind] = 4 AND k.[SubKind] NOT IN (41, 42, 43, 44, 45) THEN 1 ELSE 0 END AS [OtherOtherCount],
        [dbo].[fnReportKchKind](k.[MarkGroup_Id], k.[MoverType_Id]) AS [KchKind]
    FROM (SELECT c.[Car_Id], c.[Inspectorate_Id], ins.[Code] AS [InspectorateCode], ins.[Name] AS [InspectorateName],
            c.[Person_Id], c.[PersonName], c.[PersonGroup_Id], c.[PersonGroupName], c.[District], c.[INN], c.[NextCheckupDate], c.[EnginePowerLS],
            c.[Mark], c.[IssuedGrz], ISNULL(ISNULL(g.[Parent_Id], g.[Id]), 4) AS [Kind], CASE WHEN g.[Parent_Id] IS NULL THEN 0 ELSE g.[Id] END AS [SubKind],
            m.[MoverType_Id], g.[CarType_Id], cn.[MarkGroup_Id]
        FROM [dbo].[fnGetCar](@inspectorate_Id, @date, 0, 0) c
        JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = c.[Inspectorate_Id]
        LEFT JOIN [dbo].[MarkSet] m ON m.[Id] = c.[Mark_Id]
        LEFT JOIN [dbo].[CarNameSet] cn ON cn.[Id] = m.[CarName_Id]
        LEFT JOIN [dbo].[MarkGroupSet] g ON g.[Id] = cn.[MarkGroup_Id]
        WHERE c.[IsArchive] = 0) k
);
GO

-- Plan-schedule of checks: per inspectorate and owner on @date, the owner's district, the machines by kind and the
-- earliest next checkup; IsNot1KCH marks owners of trailers only, which the KCH-1 form (self-propelled machines) leaves out.
CREATE FUNCTION [dbo].[fnReportCarByOwner] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonName] AS [Name], k.[District] AS [AddressObjectName], k.[PersonGroupName],
        CAST(CASE WHEN SUM(k.[CarCount]) = 0 THEN 1 ELSE 0 END AS bit) AS [IsNot1KCH], MIN(k.[NextCheckupDate]) AS [NextCheckupDate],
        SUM(k.[TotalCount]) AS [TotalCount], SUM(k.[TrailerCount]) AS [TrailerCount], SUM(k.[CarCount]) AS [CarCount], SUM(k.[TractorCount]) AS [TractorCount],
        SUM(k.[RoadBuildingCount]) AS [RoadBuildingCount], SUM(k.[OtherCount]) AS [OtherCount], SUM(k.[AgriculturalCount]) AS [AgriculturalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[Person_Id], k.[PersonName], k.[District], k.[PersonGroupName]
);
GO

-- Plan-schedule of checks for Moscow: the rows of fnReportCarByOwner one machine at a time, with no grouping.
CREATE FUNCTION [dbo].[fnReportCarByOwner77] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonName] AS [Name], k.[District] AS [AddressObjectName], k.[PersonGroupName],
        CAST(CASE WHEN k.[CarCount] = 0 THEN 1 ELSE 0 END AS bit) AS [IsNot1KCH], k.[NextCheckupDate], k.[TotalCount], k.[TrailerCount], k.[CarCount],
        k.[TractorCount], k.[RoadBuildingCount], k.[OtherCount], k.[AgriculturalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
);
GO

-- Machines on @date per inspectorate and owner group (OwnerType), by kind and subgroup, with the number of owners.
CREATE FUNCTION [dbo].[fnReportCarByGroupOwner] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonGroupName] AS [OwnerType],
        SUM(k.[TractorTractorWheeledCount]) AS [TractorTractorWheeledCount], SUM(k.[TractorTractorCaterpillarCount]) AS [TractorTractorCaterpillarCount],
        SUM(k.[TractorMiniTractorCount]) AS [TractorMiniTractorCount], SUM(k.[RoadBuildingRoadBuildingCount]) AS [RoadBuildingRoadBuildingCount],
        SUM(k.[RoadBuildingIndustrialCount]) AS [RoadBuildingIndustrialCount], SUM(k.[AgriculturalGrainCombineCount]) AS [AgriculturalGrainCombineCount],
        SUM(k.[AgriculturalFoodCombineCount]) AS [AgriculturalFoodCombineCount], SUM(k.[AgriculturalOtherCombineCount]) AS [AgriculturalOtherCombineCount],
        SUM(k.[AgriculturalMowCount]) AS [AgriculturalMowCount], SUM(k.[OtherAutoloaderCount]) AS [OtherAutoloaderCount], SUM(k.[OtherKvadroCount]) AS [OtherKvadroCount],
        SUM(k.[OtherMotoCount]) AS [OtherMotoCount], SUM(k.[OtherSnowmobileCount]) AS [OtherSnowmobileCount], SUM(k.[OtherSelfmadeCount]) AS [OtherSelfmadeCount],
        SUM(k.[OtherOtherCount]) AS [OtherOtherCount], SUM(k.[TrailerCount]) AS [TrailerCount], SUM(k.[TractorCount]) AS [TractorCount],
        SUM(k.[RoadBuildingCount]) AS [RoadBuildingCount], SUM(k.[AgriculturalCount]) AS [AgriculturalCount], SUM(k.[OtherCount]) AS [OtherCount],
        SUM(k.[CarCount]) AS [CarCount], SUM(k.[TotalCount]) AS [TotalCount], COUNT(DISTINCT k.[Person_Id]) AS [PersonCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonGroupName]
);
GO

-- Machines on @date per inspectorate and owner group: legal entities, individuals, entrepreneurs, farms (КФХ), and the
-- agricultural machines of all of them.
CREATE FUNCTION [dbo].[fnReportCarByInspectorateAndGroupOwner] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName],
        SUM(CASE WHEN k.[PersonGroup_Id] = 2 THEN 1 ELSE 0 END) AS [LegalCount], SUM(CASE WHEN k.[PersonGroup_Id] = 1 THEN 1 ELSE 0 END) AS [IndividualCount],
        SUM(CASE WHEN k.[PersonGroup_Id] = 3 THEN 1 ELSE 0 END) AS [EntrepreneurCount], SUM(CASE WHEN k.[PersonGroup_Id] IN (4, 5) THEN 1 ELSE 0 END) AS [FarmCount],
        SUM(k.[AgriculturalCount]) AS [AgriculturalCount], SUM(k.[TotalCount]) AS [TotalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName]
);
GO

-- Machines on @date per inspectorate and owner group, by kind, with the number of owners.
CREATE FUNCTION [dbo].[fnReportCarByInspectorateAndGroupOwnerDetailed] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonGroupName], COUNT(DISTINCT k.[Person_Id]) AS [PersonCount],
        SUM(k.[TotalCount]) AS [TotalCount], SUM(k.[TrailerCount]) AS [TrailerCount], SUM(k.[CarCount]) AS [CarCount], SUM(k.[TractorCount]) AS [TractorCount],
        SUM(k.[RoadBuildingCount]) AS [RoadBuildingCount], SUM(k.[OtherCount]) AS [OtherCount], SUM(k.[AgriculturalCount]) AS [AgriculturalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[PersonGroupName]
);
GO

-- Machines on @date per inspectorate (AddressObjectLevel 0) and per owner's district in it (level 1), by kind.
CREATE FUNCTION [dbo].[fnReportCarByAddress] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], a.[AddressObjectLevel], CASE WHEN a.[AddressObjectLevel] = 0 THEN NULL ELSE k.[District] END AS [AddressObjectName],
        COUNT(DISTINCT k.[Person_Id]) AS [PersonCount], SUM(k.[TotalCount]) AS [TotalCount], SUM(k.[TrailerCount]) AS [TrailerCount], SUM(k.[CarCount]) AS [CarCount],
        SUM(k.[TractorCount]) AS [TractorCount], SUM(k.[RoadBuildingCount]) AS [RoadBuildingCount], SUM(k.[OtherCount]) AS [OtherCount], SUM(k.[AgriculturalCount]) AS [AgriculturalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    CROSS JOIN (SELECT 0 AS [AddressObjectLevel] UNION ALL SELECT 1) a
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], a.[AddressObjectLevel], CASE WHEN a.[AddressObjectLevel] = 0 THEN NULL ELSE k.[District] END
);
GO

-- Machines on @date per inspectorate, by kind, with the number of owners.
CREATE FUNCTION [dbo].[fnReportCarByInspectorate] (@inspectorate_Id bigint, @date datetime)
RETURNS TABLE
AS
RETURN (
    SELECT k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], COUNT(DISTINCT k.[Person_Id]) AS [PersonCount],
        SUM(k.[TotalCount]) AS [TotalCount], SUM(k.[TrailerCount]) AS [TrailerCount], SUM(k.[CarCount]) AS [CarCount], SUM(k.[TractorCount]) AS [TractorCount],
        SUM(k.[RoadBuildingCount]) AS [RoadBuildingCount], SUM(k.[OtherCount]) AS [OtherCount], SUM(k.[AgriculturalCount]) AS [AgriculturalCount]
    FROM [dbo].[fnReportCarKind](@inspectorate_Id, @date) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName]
);
GO

-- Checkups of registered cars (Kind 0) and of temporary registrations (Kind 1 for other inspectorates, 2 own), with the
-- result and the mark group and mover type of the car (of a temporary registration: its mark group), for the reports.
CREATE VIEW [dbo].[vwReportCheckup] AS
SELECT r.[Id], r.[CheckupResult_Id], 0 AS [Kind], co.[Car_Id], cn.[MarkGroup_Id], m.[MoverType_Id]
FROM [dbo].[OperationSet_CheckupRegisteredCarOperation] r
JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = r.[CarOperation_Id]
JOIN [dbo].[CarSet] c ON c.[Id] = co.[Car_Id]
LEFT JOIN [dbo].[MarkSet] m ON m.[Id] = c.[Mark_Id]
LEFT JOIN [dbo].[CarNameSet] cn ON cn.[Id] = m.[CarName_Id]
UNION ALL
SELECT t.[Id], t.[CheckupResult_Id], CASE WHEN tr.[IsCheckup] = 1 THEN 1 ELSE 2 END, NULL, tr.[MarkGroup_Id], NULL
FROM [dbo].[OperationSet_CheckupTempRegistrationCarOperation] t
JOIN [dbo].[OperationSet_TempRegistrationOperation] tr ON tr.[Id] = t.[TempRegistrationOperation_Id];
GO

-- Checkups made from @from to @to (NULL: no bound) per inspectorate (of @inspectorate_Id; NULL: all) and inspector (Name):
-- of registered cars, for other inspectorates, of own temporary registrations (in TotalCount only), and the passed ones.
CREATE FUNCTION [dbo].[fnReportCheckup] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT ins.[Id] AS [Inspectorate_Id], ins.[Code] AS [InspectorateCode], ins.[Name] AS [InspectorateName], i.[Name],
        SUM(CASE WHEN ch.[Kind] = 0 THEN 1 ELSE 0 END) AS [CheckupCount], SUM(CASE WHEN ch.[Kind] = 1 THEN 1 ELSE 0 END) AS [CheckupForOtherInspCount],
        SUM(CASE WHEN ch.[CheckupResult_Id] = 1 THEN 1 ELSE 0 END) AS [PassedCount], COUNT(*) AS [TotalCount]
    FROM [dbo].[vwReportCheckup] ch
    JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    WHERE (@inspectorate_Id IS NULL OR ins.[Id] = @inspectorate_Id) AND o.[OperationDate] BETWEEN ISNULL(@from, o.[OperationDate]) AND ISNULL(@to, o.[OperationDate])
    GROUP BY ins.[Id], ins.[Code], ins.[Name], i.[Id], i.[Name]
);
GO

-- Supervision register: the machines registered from @from to @to (NULL: no bound) and still on the register at @to,
-- with their owners.
CREATE FUNCTION [dbo].[fnReportCarSupervision] (@from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT c.[Car_Id], c.[Mark], c.[CarName], c.[WorkNumber], c.[IssuedGrz], c.[IssueYear], c.[RegistrationDate] AS [CarRegistrationDate],
        p.[Name], pp.[Surname], pp.[Firstname], pp.[Middlename], pp.[Sex], pp.[BirthDate], pp.[BirthPlace], pp.[Snils], pp.[Citizenship],
        p.[Inn] AS [INN], p.[Ogrn], p.[RegistrationDate], p.[RegistrationPlace], p.[Address] AS [AddresPerson], p.[FactualAddress] AS [FactualAdres],
        p.[Kpp], p.[Email], p.[PhoneNumber], pg.[Name] AS [PersonGroupName], p.[LastDateEdit] AS [LastDateEditPerson]
    FROM [dbo].[fnGetCar](NULL, @to, 0, 0) c
    JOIN [dbo].[PersonSet] p ON p.[Id] = c.[Person_Id]
    LEFT JOIN [dbo].[PersonSet_PhysicalPerson] pp ON pp.[Id] = p.[Id]
    LEFT JOIN [dbo].[PersonGroupSet] pg ON pg.[Id] = p.[PersonGroup_Id]
    WHERE c.[IsArchive] = 0 AND c.[RegistrationDate] >= ISNULL(@from, c.[RegistrationDate])
);
GO

-- Transport tax: the machines of @inspectorate_Id (NULL: all) on the register at @to or at @from (as they stand at @to
-- if they still do), with the rate of the band of their type (the band with the highest Low not above the power) and
-- the tax, rate times power (hp).
CREATE FUNCTION [dbo].[fnReportTransportTax] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT x.*, ISNULL(x.[Rate] * x.[EnginePowerLS], 0) AS [TaxSum]
    FROM (SELECT k.[Car_Id], k.[PersonName] AS [OwnerName], k.[INN] AS [Inn], k.[IssuedGrz], k.[Mark], k.[EnginePowerLS],
            (SELECT TOP(1) b.[Rate] FROM [dbo].[CarTaxRateSet] b WHERE b.[CarType_Id] = k.[CarType_Id] AND b.[Low] <= k.[EnginePowerLS] ORDER BY b.[Low] DESC) AS [Rate]
        FROM (SELECT u.*, ROW_NUMBER() OVER (PARTITION BY u.[Car_Id] ORDER BY u.[State]) AS [Row]
            FROM (SELECT *, 0 AS [State] FROM [dbo].[fnReportCarKind](@inspectorate_Id, @to)
                UNION ALL
                SELECT *, 1 FROM [dbo].[fnReportCarKind](@inspectorate_Id, @from)) u) k
        WHERE k.[Row] = 1) x
);
GO

-- Owners counted on the KCH-1 form (1) by their group: with @isApk = 1 the farms (КФХ) of the agro-industrial complex;
-- otherwise with @isFL NULL everyone, with @isFL = 1 individuals, with @isFL = 0 the others (neither farms nor individuals).
CREATE FUNCTION [dbo].[fnReportKchOwner] (@personGroup_Id bigint, @isApk bit, @isFL bit)
RETURNS bit
AS
BEGIN
    RETURN (CASE WHEN @isApk = 1 THEN CASE WHEN @personGroup_Id IN (4, 5) THEN 1 ELSE 0 END WHEN @isFL IS NULL THEN 1
        WHEN @isFL = 1 THEN CASE WHEN @personGroup_Id = 1 THEN 1 ELSE 0 END ELSE CASE WHEN ISNULL(@personGroup_Id, 0) IN (1, 4, 5) THEN 0 ELSE 1 END END)
END;
GO

-- Registrations (EventType 0), deregistrations (1), checkups of registered cars (2) and checkups for other
-- inspectorates (3) made from @from to @to (NULL: no bound) by the inspectors of @inspectorate_Id (NULL: all).
CREATE FUNCTION [dbo].[fnReportCarEvent] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT o.[Id], e.[EventType], o.[OperationDate], i.[Inspectorate_Id], ins.[Code] AS [InspectorateCode], ins.[Name] AS [InspectorateName]
    FROM (SELECT co.[Id], 0 AS [EventType] FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] r ON r.[Id] = co.[Id] WHERE r.[OperationType_Id] = 8
        UNION ALL SELECT d.[Id], 1 FROM [dbo].[OperationSet_CarDeregistrationOperation] d
        UNION ALL SELECT c.[Id], 2 + c.[Kind] FROM [dbo].[vwReportCheckup] c WHERE c.[Kind] IN (0, 1)) e
    JOIN [dbo].[OperationSet] o ON o.[Id] = e.[Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    WHERE (@inspectorate_Id IS NULL OR i.[Inspectorate_Id] = @inspectorate_Id) AND o.[OperationDate] BETWEEN ISNULL(@from, o.[OperationDate]) AND ISNULL(@to, o.[OperationDate])
);
GO

-- The months (@isYear = 0) or years (1) from @from to @to: the first day of each (PeriodStart) and the part of it in the
-- period (PeriodFrom to PeriodTo, the end of its last day).
CREATE FUNCTION [dbo].[fnReportPeriods] (@from datetime, @to datetime, @isYear bit)
RETURNS TABLE
AS
RETURN (
    WITH p AS (SELECT DATEFROMPARTS(YEAR(@from), CASE WHEN @isYear = 1 THEN 1 ELSE MONTH(@from) END, 1) AS [PeriodStart]
        UNION ALL SELECT DATEADD(month, CASE WHEN @isYear = 1 THEN 12 ELSE 1 END, p.[PeriodStart]) FROM p
        WHERE DATEADD(month, CASE WHEN @isYear = 1 THEN 12 ELSE 1 END, p.[PeriodStart]) <= @to)
    SELECT p.[PeriodStart], CASE WHEN p.[PeriodStart] < @from THEN @from ELSE p.[PeriodStart] END AS [PeriodFrom],
        CASE WHEN DATEADD(second, -1, DATEADD(month, CASE WHEN @isYear = 1 THEN 12 ELSE 1 END, p.[PeriodStart])) > @to THEN @to
            ELSE DATEADD(second, -1, DATEADD(month, CASE WHEN @isYear = 1 THEN 12 ELSE 1 END, p.[PeriodStart])) END AS [PeriodTo]
    FROM p
);
GO

-- The events of fnReportCarEvent counted per month or year of the period, months without events included.
CREATE FUNCTION [dbo].[fnReportCarEventByPeriod] (@inspectorate_Id bigint, @from datetime, @to datetime, @isYear bit)
RETURNS TABLE
AS
RETURN (
    SELECT p.[PeriodStart], COUNT(CASE WHEN e.[EventType] = 0 THEN 1 END) AS [RegistrationCount], COUNT(CASE WHEN e.[EventType] = 1 THEN 1 END) AS [DeregistrationCount],
        COUNT(CASE WHEN e.[EventType] = 2 THEN 1 END) AS [CheckupCar], COUNT(CASE WHEN e.[EventType] = 3 THEN 1 END) AS [CheckupForOtherInsp]
    FROM [dbo].[fnReportPeriods](@from, @to, @isYear) p
    LEFT JOIN [dbo].[fnReportCarEvent](@inspectorate_Id, @from, @to) e ON e.[OperationDate] BETWEEN p.[PeriodFrom] AND p.[PeriodTo]
    GROUP BY p.[PeriodStart]
);
GO

-- The events of fnReportCarEvent counted per inspectorate.
CREATE FUNCTION [dbo].[fnReportCarEventByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT e.[InspectorateCode], e.[InspectorateName], COUNT(CASE WHEN e.[EventType] = 0 THEN 1 END) AS [RegistrationCount],
        COUNT(CASE WHEN e.[EventType] = 1 THEN 1 END) AS [DeregistrationCount], COUNT(CASE WHEN e.[EventType] = 2 THEN 1 END) AS [CheckupCar],
        COUNT(CASE WHEN e.[EventType] = 3 THEN 1 END) AS [CheckupForOtherInsp]
    FROM [dbo].[fnReportCarEvent](@inspectorate_Id, @from, @to) e
    GROUP BY e.[Inspectorate_Id], e.[InspectorateCode], e.[InspectorateName]
);
GO

-- The number of registrations of the period.
CREATE FUNCTION [dbo].[fnReportCarRegistration] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT COUNT(CASE WHEN e.[EventType] = 0 THEN 1 END) AS [TotalCount] FROM [dbo].[fnReportCarEvent](@inspectorate_Id, @from, @to) e
);
GO

-- The registrations of each month of the period, months without any included.
CREATE FUNCTION [dbo].[fnReportCarRegistrationDiagram] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [RegistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0)
);
GO

-- The registrations of the period per inspectorate.
CREATE FUNCTION [dbo].[fnReportCarRegistrationByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [InspectorateCode], [InspectorateName], [RegistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByInspectorate](@inspectorate_Id, @from, @to) WHERE [RegistrationCount] > 0
);
GO

-- The registrations per month, months with registrations only.
CREATE FUNCTION [dbo].[fnReportCarRegistrationByMonth] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [RegistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0) WHERE [RegistrationCount] > 0
);
GO

-- The registrations per year, years with registrations only.
CREATE FUNCTION [dbo].[fnReportCarRegistrationByYear] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentYear], [RegistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 1) WHERE [RegistrationCount] > 0
);
GO

-- The number of deregistrations of the period.
CREATE FUNCTION [dbo].[fnReportCarDeregistration] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT COUNT(CASE WHEN e.[EventType] = 1 THEN 1 END) AS [TotalCount] FROM [dbo].[fnReportCarEvent](@inspectorate_Id, @from, @to) e
);
GO

-- The deregistrations of each month of the period, months without any included.
CREATE FUNCTION [dbo].[fnReportCarDeregistrationDiagram] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [DeregistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0)
);
GO

-- The deregistrations of the period per inspectorate.
CREATE FUNCTION [dbo].[fnReportCarDeregistrationByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [InspectorateCode], [InspectorateName], [DeregistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByInspectorate](@inspectorate_Id, @from, @to) WHERE [DeregistrationCount] > 0
);
GO

-- The deregistrations per month, months with deregistrations only.
CREATE FUNCTION [dbo].[fnReportCarDeregistrationByMonth] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [DeregistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0) WHERE [DeregistrationCount] > 0
);
GO

-- The deregistrations per year, years with deregistrations only.
CREATE FUNCTION [dbo].[fnReportCarDeregistrationByYear] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentYear], [DeregistrationCount] AS [TotalCount] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 1) WHERE [DeregistrationCount] > 0
);
GO

-- Checkups of registered cars and for other inspectorates in each month of the period, months without any included.
CREATE FUNCTION [dbo].[fnReportCheckupDiagram] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [CheckupCar], [CheckupForOtherInsp] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0)
);
GO

-- Checkups of registered cars and for other inspectorates per inspectorate.
CREATE FUNCTION [dbo].[fnReportCheckupByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime)
RETURNS TABLE
AS
RETURN (
    SELECT [InspectorateCode], [InspectorateName], [CheckupCar], [CheckupForOtherInsp] FROM [dbo].[fnReportCarEventByInspectorate](@inspectorate_Id, @from, @to) WHERE [CheckupCar] + [CheckupForOtherInsp] > 0
);
GO

-- Checkups per month, months with checkups only.
CREATE FUNCTION [dbo].[fnReportCheckupByMonth] (@from datetime, @to datetime, @inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [CheckupCar], [CheckupForOtherInsp] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 0) WHERE [CheckupCar] + [CheckupForOtherInsp] > 0
);
GO

-- Checkups per year, years with checkups only.
CREATE FUNCTION [dbo].[fnReportCheckupByYear] (@from datetime, @to datetime, @inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentYear], [CheckupCar], [CheckupForOtherInsp] FROM [dbo].[fnReportCarEventByPeriod](@inspectorate_Id, @from, @to, 1) WHERE [CheckupCar] + [CheckupForOtherInsp] > 0
);
GO

-- Machines of all marks on the register at the end of each month of the period.
CREATE FUNCTION [dbo].[fnGetCarByMonth] (@from datetime, @to datetime, @inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT p.[PeriodStart] AS [CurrentMonth], (SELECT COUNT(*) FROM [dbo].[fnGetCar](@inspectorate_Id, p.[PeriodTo], 0, 0) c WHERE c.[IsArchive] = 0) AS [CarsCount]
    FROM [dbo].[fnReportPeriods](@from, @to, 0) p
);
GO

-- Machines of all marks on the register at the end of each year of the period.
CREATE FUNCTION [dbo].[fnGetCarByYear] (@from datetime, @to datetime, @inspectorate_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT p.[PeriodStart] AS [CurrentYear], (SELECT COUNT(*) FROM [dbo].[fnGetCar](@inspectorate_Id, p.[PeriodTo], 0, 0) c WHERE c.[IsArchive] = 0) AS [CarsCount]
    FROM [dbo].[fnReportPeriods](@from, @to, 1) p
);
GO

-- The machines on the register at @to (Source 0; Passed 0 when their checkup is overdue then) and the checkups made from
-- @from to @to (Source 1; Kind 0 of registered cars, 1 for other inspectorates, 2 of own temporary registrations) for
-- the KCH-1 form, with the inspectorate (of the car, or of the inspector who made the checkup), the owner and his
-- district and the form kind (KchKind), for the owners of fnReportKchOwner.
CREATE FUNCTION [dbo].[fnReportKchCore] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT x.*, ins.[Code] AS [InspectorateCode], ins.[Name] AS [InspectorateName]
    FROM (SELECT 0 AS [Source], k.[Inspectorate_Id], k.[District], k.[KchKind], k.[Car_Id], k.[Person_Id], 0 AS [Kind], NULL AS [OperationDate],
            CASE WHEN k.[NextCheckupDate] IS NULL OR k.[NextCheckupDate] < ISNULL(@to, GETDATE()) THEN 0 ELSE 1 END AS [Passed]
        FROM [dbo].[fnReportCarKind](@inspectorate_Id, @to) k
        WHERE [dbo].[fnReportKchOwner](k.[PersonGroup_Id], @isApk, @isFL) = 1
        UNION ALL
        SELECT 1, i.[Inspectorate_Id], p.[District], [dbo].[fnReportKchKind](ch.[MarkGroup_Id], ch.[MoverType_Id]), ch.[Car_Id], p.[Id], ch.[Kind], o.[OperationDate],
            CASE WHEN ch.[CheckupResult_Id] = 1 THEN 1 ELSE 0 END
        FROM [dbo].[vwReportCheckup] ch
        JOIN [dbo].[OperationSet] o ON o.[Id] = ch.[Id]
        JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
        LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
        WHERE (@inspectorate_Id IS NULL OR i.[Inspectorate_Id] = @inspectorate_Id) AND [dbo].[fnReportKchOwner](p.[PersonGroup_Id], @isApk, @isFL) = 1
            AND o.[OperationDate] BETWEEN ISNULL(@from, o.[OperationDate]) AND ISNULL(@to, o.[OperationDate])) x
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = x.[Inspectorate_Id]
);
GO

-- KCH-1 figures per inspectorate for the form column @column (a KchKind; 0: all kinds): Row1 the machines on the
-- register, Row2 the registered machines checked, Row3 and Row4 their checkups passed and failed, Row5 the machines whose
-- checkup is overdue, Row6 the checkups for other inspectorates, Row7 those of own temporary registrations, and
-- PersonCount the owners of the machines of Row1.
CREATE FUNCTION [dbo].[fnReportKchByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT k.[InspectorateCode], k.[InspectorateName], COUNT(CASE WHEN k.[Source] = 0 THEN 1 END) AS [Row1],
        COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 THEN k.[Car_Id] END) AS [Row2], COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[Passed] = 1 THEN 1 END) AS [Row3],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[Passed] = 0 THEN 1 END) AS [Row4], COUNT(CASE WHEN k.[Source] = 0 AND k.[Passed] = 0 THEN 1 END) AS [Row5],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 1 THEN 1 END) AS [Row6], COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 2 THEN 1 END) AS [Row7],
        COUNT(DISTINCT CASE WHEN k.[Source] = 0 THEN k.[Person_Id] END) AS [PersonCount]
    FROM [dbo].[fnReportKchCore](@inspectorate_Id, @from, @to, @isApk, @isFL) k
    WHERE @column = 0 OR k.[KchKind] = @column
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName]
);
GO

-- One row of the KCH-1 form: the figures of fnReportKchByInspectorate over all its inspectorates (owners apart by
-- @isApk and @isFL as in fnReportKchOwner).
CREATE FUNCTION [dbo].[fnReportKCH1NewDetailedSub] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT ISNULL(SUM(k.[Row1]), 0) AS [Row1], ISNULL(SUM(k.[Row2]), 0) AS [Row2], ISNULL(SUM(k.[Row3]), 0) AS [Row3], ISNULL(SUM(k.[Row4]), 0) AS [Row4],
        ISNULL(SUM(k.[Row5]), 0) AS [Row5], ISNULL(SUM(k.[Row6]), 0) AS [Row6], ISNULL(SUM(k.[Row7]), 0) AS [Row7], ISNULL(SUM(k.[PersonCount]), 0) AS [PersonCount]
    FROM [dbo].[fnReportKchByInspectorate](@inspectorate_Id, @from, @to, @column, @isApk, @isFL) k
);
GO

-- One row of the KCH-1 form for all owners (@isApk = 0) or the agro-industrial ones (@isApk = 1).
CREATE FUNCTION [dbo].[fnReportKCH1Sub] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKCH1NewDetailedSub](@inspectorate_Id, @from, @to, @column, @isApk, NULL)
);
GO

-- One row of the new KCH-1 form: the figures of the original form, which the new one places on other rows.
CREATE FUNCTION [dbo].[fnReportKCH1NewSub] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKCH1Sub](@inspectorate_Id, @from, @to, @column, @isApk)
);
GO

-- A row of the KCH-1 form per inspectorate.
CREATE FUNCTION [dbo].[fnReportKCH1ByInspectorate] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKchByInspectorate](@inspectorate_Id, @from, @to, @column, @isApk, NULL)
);
GO

-- A row of the KCH-1 form (as fnReportKchByInspectorate over all inspectorates, without PersonCount) per month
-- (@isYear = 0) or year (1) of the period: the register at the end of each, the checkups made in it.
CREATE FUNCTION [dbo].[fnReportKchByPeriod] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit, @isYear bit)
RETURNS TABLE
AS
RETURN (
    SELECT p.[PeriodStart],
        (SELECT COUNT(*) FROM [dbo].[fnReportCarKind](@inspectorate_Id, p.[PeriodTo]) k
            WHERE (@column = 0 OR k.[KchKind] = @column) AND [dbo].[fnReportKchOwner](k.[PersonGroup_Id], @isApk, NULL) = 1) AS [Row1],
        COUNT(DISTINCT CASE WHEN h.[Kind] = 0 THEN h.[Car_Id] END) AS [Row2], COUNT(CASE WHEN h.[Kind] = 0 AND h.[Passed] = 1 THEN 1 END) AS [Row3],
        COUNT(CASE WHEN h.[Kind] = 0 AND h.[Passed] = 0 THEN 1 END) AS [Row4],
        (SELECT COUNT(*) FROM [dbo].[fnReportCarKind](@inspectorate_Id, p.[PeriodTo]) k WHERE (@column = 0 OR k.[KchKind] = @column)
            AND [dbo].[fnReportKchOwner](k.[PersonGroup_Id], @isApk, NULL) = 1 AND (k.[NextCheckupDate] IS NULL OR k.[NextCheckupDate] < p.[PeriodTo])) AS [Row5],
        COUNT(CASE WHEN h.[Kind] = 1 THEN 1 END) AS [Row6], COUNT(CASE WHEN h.[Kind] = 2 THEN 1 END) AS [Row7]
    FROM [dbo].[fnReportPeriods](@from, @to, @isYear) p
    LEFT JOIN (SELECT * FROM [dbo].[fnReportKchCore](@inspectorate_Id, @from, @to, @isApk, NULL) c WHERE c.[Source] = 1 AND (@column = 0 OR c.[KchKind] = @column)) h
        ON h.[OperationDate] BETWEEN p.[PeriodFrom] AND p.[PeriodTo]
    GROUP BY p.[PeriodStart], p.[PeriodTo]
);
GO

-- A row of the KCH-1 form per month of the period.
CREATE FUNCTION [dbo].[fnReportKCH1ByMonth] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentMonth], [Row1], [Row2], [Row3], [Row4], [Row5], [Row6], [Row7] FROM [dbo].[fnReportKchByPeriod](@inspectorate_Id, @from, @to, @column, @isApk, 0)
);
GO

-- A row of the KCH-1 form per year of the period.
CREATE FUNCTION [dbo].[fnReportKCH1ByYear] (@inspectorate_Id bigint, @from datetime, @to datetime, @column int, @isApk bit)
RETURNS TABLE
AS
RETURN (
    SELECT [PeriodStart] AS [CurrentYear], [Row1], [Row2], [Row3], [Row4], [Row5], [Row6], [Row7] FROM [dbo].[fnReportKchByPeriod](@inspectorate_Id, @from, @to, @column, @isApk, 1)
);
GO

-- Consolidated KCH-1 form per inspectorate and owner's district (AddressObjectName): for all machines (RowTotal), the
-- self-propelled ones (RowSam), snowmobiles, motorcycles and quadricycles (RowS) and each form kind 1 to 9 (Row11 to
-- Row93), column 1 the machines on the register, 2 the machines checked, 3 the checkups passed (@isVar3 = 1: all checkups).
CREATE FUNCTION [dbo].[fnReportKchConsolidated] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit, @isVar3 bit)
RETURNS TABLE
AS
RETURN (
    SELECT k.[InspectorateCode], k.[InspectorateName], k.[District] AS [AddressObjectName],
        COUNT(CASE WHEN k.[Source] = 0 THEN 1 END) AS [RowTotal1], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 THEN k.[Car_Id] END) AS [RowTotal2],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) THEN 1 END) AS [RowTotal3],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] <> 9 THEN 1 END) AS [RowSam1], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] <> 9 THEN k.[Car_Id] END) AS [RowSam2],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] <> 9 THEN 1 END) AS [RowSam3],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] IN (6, 7) THEN 1 END) AS [RowS1],
        COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] IN (6, 7) THEN k.[Car_Id] END) AS [RowS2],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] IN (6, 7) THEN 1 END) AS [RowS3],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 1 THEN 1 END) AS [Row11], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 1 THEN k.[Car_Id] END) AS [Row12],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 1 THEN 1 END) AS [Row13],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 2 THEN 1 END) AS [Row21], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 2 THEN k.[Car_Id] END) AS [Row22],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 2 THEN 1 END) AS [Row23],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 3 THEN 1 END) AS [Row31], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 3 THEN k.[Car_Id] END) AS [Row32],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 3 THEN 1 END) AS [Row33],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 4 THEN 1 END) AS [Row41], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 4 THEN k.[Car_Id] END) AS [Row42],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 4 THEN 1 END) AS [Row43],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 5 THEN 1 END) AS [Row51], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 5 THEN k.[Car_Id] END) AS [Row52],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 5 THEN 1 END) AS [Row53],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 6 THEN 1 END) AS [Row61], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 6 THEN k.[Car_Id] END) AS [Row62],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 6 THEN 1 END) AS [Row63],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 7 THEN 1 END) AS [Row71], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 7 THEN k.[Car_Id] END) AS [Row72],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 7 THEN 1 END) AS [Row73],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 8 THEN 1 END) AS [Row81], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 8 THEN k.[Car_Id] END) AS [Row82],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 8 THEN 1 END) AS [Row83],
        COUNT(CASE WHEN k.[Source] = 0 AND k.[KchKind] = 9 THEN 1 END) AS [Row91], COUNT(DISTINCT CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND k.[KchKind] = 9 THEN k.[Car_Id] END) AS [Row92],
        COUNT(CASE WHEN k.[Source] = 1 AND k.[Kind] = 0 AND (k.[Passed] = 1 OR @isVar3 = 1) AND k.[KchKind] = 9 THEN 1 END) AS [Row93]
    FROM [dbo].[fnReportKchCore](@inspectorate_Id, @from, @to, @isApk, @isFL) k
    GROUP BY k.[Inspectorate_Id], k.[InspectorateCode], k.[InspectorateName], k.[District]
);
GO

-- Consolidated KCH-1 form per inspectorate: the sums of fnReportKchConsolidated.
CREATE FUNCTION [dbo].[fnReportKchConsolidatedTotal] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit, @isVar3 bit)
RETURNS TABLE
AS
RETURN (
    SELECT k.[InspectorateCode], k.[InspectorateName],
        SUM(k.[RowTotal1]) AS [RowTotal1], SUM(k.[RowTotal2]) AS [RowTotal2], SUM(k.[RowTotal3]) AS [RowTotal3], SUM(k.[RowSam1]) AS [RowSam1],
        SUM(k.[RowSam2]) AS [RowSam2], SUM(k.[RowSam3]) AS [RowSam3], SUM(k.[RowS1]) AS [RowS1], SUM(k.[RowS2]) AS [RowS2],
        SUM(k.[RowS3]) AS [RowS3], SUM(k.[Row11]) AS [Row11], SUM(k.[Row12]) AS [Row12], SUM(k.[Row13]) AS [Row13], SUM(k.[Row21]) AS [Row21],
        SUM(k.[Row22]) AS [Row22], SUM(k.[Row23]) AS [Row23], SUM(k.[Row31]) AS [Row31], SUM(k.[Row32]) AS [Row32], SUM(k.[Row33]) AS [Row33],
        SUM(k.[Row41]) AS [Row41], SUM(k.[Row42]) AS [Row42], SUM(k.[Row43]) AS [Row43], SUM(k.[Row51]) AS [Row51], SUM(k.[Row52]) AS [Row52],
        SUM(k.[Row53]) AS [Row53], SUM(k.[Row61]) AS [Row61], SUM(k.[Row62]) AS [Row62], SUM(k.[Row63]) AS [Row63], SUM(k.[Row71]) AS [Row71],
        SUM(k.[Row72]) AS [Row72], SUM(k.[Row73]) AS [Row73], SUM(k.[Row81]) AS [Row81], SUM(k.[Row82]) AS [Row82], SUM(k.[Row83]) AS [Row83],
        SUM(k.[Row91]) AS [Row91], SUM(k.[Row92]) AS [Row92], SUM(k.[Row93]) AS [Row93]
    FROM [dbo].[fnReportKchConsolidated](@inspectorate_Id, @from, @to, @isApk, @isFL, @isVar3) k
    GROUP BY k.[InspectorateCode], k.[InspectorateName]
);
GO

-- Consolidated KCH-1 form per inspectorate and owner's district.
CREATE FUNCTION [dbo].[fnReportKCH1ConsolidatedDetails] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKchConsolidated](@inspectorate_Id, @from, @to, @isApk, @isFL, 0)
);
GO

-- Consolidated KCH-1 form per inspectorate.
CREATE FUNCTION [dbo].[fnReportKCH1Consolidated] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKchConsolidatedTotal](@inspectorate_Id, @from, @to, @isApk, @isFL, 0)
);
GO

-- Consolidated KCH-1 form, variant 3 (column 3 counts all checkups), per inspectorate and owner's district.
CREATE FUNCTION [dbo].[fnReportKCH1ConsolidatedVar3Details] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKchConsolidated](@inspectorate_Id, @from, @to, @isApk, @isFL, 1)
);
GO

-- Consolidated KCH-1 form, variant 3 (column 3 counts all checkups), per inspectorate.
CREATE FUNCTION [dbo].[fnReportKCH1ConsolidatedVar3] (@inspectorate_Id bigint, @from datetime, @to datetime, @isApk bit, @isFL bit)
RETURNS TABLE
AS
RETURN (
    SELECT * FROM [dbo].[fnReportKchConsolidatedTotal](@inspectorate_Id, @from, @to, @isApk, @isFL, 1)
);
GO

-- Car data for the tax service (IMNS), format 2005: the car operations and deregistrations (with @isAllOperation = 0
-- registrations and deregistrations only) made from @from to @to by the inspectors of @inspectorate_Id (NULL or 0: all),
-- with the owner (@isPhysical: 1 individuals, 0 organisations, NULL both; @cityDistrict: his district, '' any) and the
-- car (@isPowerNotEmpty: with an engine power; @isOnlyChangedPower: operations that changed it; @car_Id: that car only).
-- UpdateTimestamp is the row version of the car.
CREATE FUNCTION [dbo].[fnReportCarImns] (@inspectorate_Id bigint, @from datetime, @to datetime, @isPhysical bit, @isOnlyChangedPower bit,
    @isPowerNotEmpty bit, @cityDistrict nvarchar(255), @isAllOperation bit, @car_Id bigint = NULL)
RETURNS TABLE
AS
RETURN (
    SELECT o.[Id], e.[Car_Id], o.[OperationType_Id], ot.[Name] AS [OperationTypeName], o.[OperationDate], i.[Inspectorate_Id], ins.[Code] AS [InspectorateCode],
        p.[Number] AS [PersonNumber], p.[Name] AS [PersonName], p.[Inn], p.[Kpp], pp.[BirthDate], p.[Address] AS [PersonAddress], p.[District],
        CAST(CASE WHEN pp.[Id] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsPhysical], c.[VIN], s.[WorkNumber], s.[Mark], c.[IssueYear],
        ISNULL(e.[EnginePowerLS], s.[EnginePowerLS]) AS [EnginePowerLS], s.[IssuedGrz], CAST(c.[UpdateTimestamp] AS bigint) AS [UpdateTimestamp]
    FROM (SELECT co.[Id], co.[Car_Id], co.[EnginePowerLS],
            CASE WHEN co.[EnginePowerLS] <> ISNULL((SELECT TOP(1) pc.[EnginePowerLS] FROM [dbo].[OperationSet_CarOperation] pc JOIN [dbo].[OperationSet] po ON po.[Id] = pc.[Id]
                WHERE pc.[Car_Id] = co.[Car_Id] AND (po.[OperationDate] < co_o.[OperationDate] OR po.[OperationDate] = co_o.[OperationDate] AND po.[Id] < co_o.[Id])
                ORDER BY po.[OperationDate] DESC, po.[Id] DESC), -1) THEN 1 ELSE 0 END AS [PowerChanged]
            FROM [dbo].[OperationSet_CarOperation] co JOIN [dbo].[OperationSet] co_o ON co_o.[Id] = co.[Id]
        UNION ALL
        SELECT d.[Id], d.[Car_Id], NULL, 0 FROM [dbo].[OperationSet_CarDeregistrationOperation] d) e
    JOIN [dbo].[OperationSet] o ON o.[Id] = e.[Id]
    JOIN [dbo].[OperationTypeSet] ot ON ot.[Id] = o.[OperationType_Id]
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    JOIN [dbo].[CarSet] c ON c.[Id] = e.[Car_Id]
    JOIN [dbo].[fnGetCarState](NULL) s ON s.[Car_Id] = c.[Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = ISNULL(o.[Person_Id], s.[Person_Id])
    LEFT JOIN [dbo].[PersonSet_PhysicalPerson] pp ON pp.[Id] = p.[Id]
    WHERE (ISNULL(@inspectorate_Id, 0) = 0 OR i.[Inspectorate_Id] = @inspectorate_Id)
        AND o.[OperationDate] BETWEEN ISNULL(@from, o.[OperationDate]) AND ISNULL(@to, o.[OperationDate])
        AND (@isAllOperation = 1 OR o.[OperationType_Id] IN (8, 14))
        AND (@isPhysical IS NULL OR @isPhysical = CASE WHEN pp.[Id] IS NULL THEN 0 ELSE 1 END)
        AND (ISNULL(@cityDistrict, '') = '' OR p.[District] = @cityDistrict)
        AND (@isPowerNotEmpty = 0 OR ISNULL(e.[EnginePowerLS], s.[EnginePowerLS]) > 0)
        AND (@isOnlyChangedPower = 0 OR e.[PowerChanged] = 1)
        AND (@car_Id IS NULL OR c.[Id] = @car_Id)
);
GO

-- Stolen cars for the tax service, with the columns of fnReportCarImns: the cars on the register at @to (of
-- @inspectorate_Id; NULL or 0: all) that are stolen, or were returned from @from to @to (OperationDate), by VIN or work
-- number, with the owner (@isPhysical as there).
CREATE FUNCTION [dbo].[fnReportStealingCarImns] (@inspectorate_Id bigint, @from datetime, @to datetime, @isPhysical bit)
RETURNS TABLE
AS
RETURN (
    SELECT st.[Id], g.[Car_Id], CAST(NULL AS bigint) AS [OperationType_Id], CASE WHEN st.[DateReturn] IS NULL THEN N'Угон' ELSE N'Возврат после угона' END AS [OperationTypeName],
        st.[DateReturn] AS [OperationDate], g.[Inspectorate_Id], ins.[Code] AS [InspectorateCode], p.[Number] AS [PersonNumber], p.[Name] AS [PersonName], p.[Inn], p.[Kpp],
        pp.[BirthDate], p.[Address] AS [PersonAddress], p.[District], CAST(CASE WHEN pp.[Id] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsPhysical], g.[VIN], g.[WorkNumber], g.[Mark],
        g.[IssueYear], g.[EnginePowerLS], g.[IssuedGrz], CAST(c.[UpdateTimestamp] AS bigint) AS [UpdateTimestamp]
    FROM [dbo].[StealingSet] st
    JOIN [dbo].[fnGetCar](NULLIF(@inspectorate_Id, 0), @to, 0, 0) g ON g.[IsArchive] = 0 AND (g.[VIN] = st.[VIN] OR g.[WorkNumber] = st.[WorkNumber])
    JOIN [dbo].[CarSet] c ON c.[Id] = g.[Car_Id]
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = g.[Inspectorate_Id]
    LEFT JOIN [dbo].[PersonSet] p ON p.[Id] = g.[Person_Id]
    LEFT JOIN [dbo].[PersonSet_PhysicalPerson] pp ON pp.[Id] = p.[Id]
    WHERE (st.[DateReturn] IS NULL OR st.[DateReturn] BETWEEN ISNULL(@from, st.[DateReturn]) AND ISNULL(@to, st.[DateReturn]))
        AND (@isPhysical IS NULL OR @isPhysical = CASE WHEN pp.[Id] IS NULL THEN 0 ELSE 1 END)
);
GO

-- Car data for the tax service in GIBDD format: the operations of fnReportCarImns (all kinds) with the car's number and
-- the GIBDD operation code (TypeOperation): 11 registration, 41 change, 62 deregistration.
CREATE FUNCTION [dbo].[fnReportCarIMNS2] (@inspectorate_Id bigint, @from datetime, @to datetime, @isPhysical bit, @isPowerNotEmpty bit, @cityDistrict nvarchar(255))
RETURNS TABLE
AS
RETURN (
    SELECT m.[Id], c.[Number], CASE m.[OperationType_Id] WHEN 8 THEN 11 WHEN 14 THEN 62 ELSE 41 END AS [TypeOperation], m.[OperationDate], m.[InspectorateCode],
        m.[PersonName], m.[Inn], m.[PersonAddress], m.[District], m.[IsPhysical], m.[VIN], m.[Mark], m.[IssueYear], m.[EnginePowerLS], m.[IssuedGrz]
    FROM [dbo].[fnReportCarImns](@inspectorate_Id, @from, @to, @isPhysical, 0, @isPowerNotEmpty, @cityDistrict, 1, DEFAULT) m
    JOIN [dbo].[CarSet] c ON c.[Id] = m.[Car_Id]
);
GO

-- Answers of the tax service to the records sent to it (ImnsExportSet), of the inspectors of @inspectorate_Id (NULL or
-- 0: all): the records whose protocol was imported from @from to @to, or (@isAllOperation = 1) every record of an
-- operation dated from @minOperationDate on; @onlyError: only those with an error not yet corrected.
CREATE FUNCTION [dbo].[fnReportCarImnsProtocol] (@inspectorate_Id bigint, @from datetime, @to datetime, @isAllOperation bit, @onlyError bit, @minOperationDate datetime)
RETURNS TABLE
AS
RETURN (
    SELECT x.[Id], x.[Document_Id], x.[FileName], x.[ImnsExportDate], x.[DateOperation], x.[DateAccept], x.[DateImportProtocol], x.[Error], x.[IsErrorCorrected],
        co.[Car_Id], o.[OperationType_Id], o.[OperationDate], ins.[Code] AS [InspectorateCode], s.[VIN], s.[WorkNumber], s.[IssuedGrz], s.[PersonName]
    FROM [dbo].[ImnsExportSet] x
    LEFT JOIN [dbo].[OperationSet_CarOperation] co ON co.[Id] = x.[CarOperation_Id]
    LEFT JOIN [dbo].[OperationSet] o ON o.[Id] = x.[CarOperation_Id]
    LEFT JOIN [dbo].[InspectorSet] i ON i.[Id] = ISNULL(x.[Inspector_Id], o.[Inspector_Id])
    LEFT JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = i.[Inspectorate_Id]
    LEFT JOIN [dbo].[fnGetCarState](NULL) s ON s.[Car_Id] = co.[Car_Id]
    WHERE (ISNULL(@inspectorate_Id, 0) = 0 OR i.[Inspectorate_Id] = @inspectorate_Id)
        AND (@onlyError = 0 OR x.[Error] IS NOT NULL AND x.[IsErrorCorrected] = 0)
        AND (@isAllOperation = 0 AND x.[DateImportProtocol] BETWEEN ISNULL(@from, x.[DateImportProtocol]) AND ISNULL(@to, x.[DateImportProtocol])
            OR @isAllOperation = 1 AND x.[DateOperation] >= @minOperationDate)
);
GO

-- Reconciliation with the tax service: the cars on the register at @to (of @inspectorate_Id; NULL or 0: all) with their
-- owner (@personType: his group, '' any) and engine power (@isPowerNotEmpty: with one); @isNotAllValue = 1 only the cars
-- with an operation of fnReportCarImns from @from to @to, @isOnlyChangedPower only those whose power changed then.
CREATE FUNCTION [dbo].[fnReportCarRectal] (@inspectorate_Id bigint, @from datetime, @to datetime, @personType nvarchar(255), @isPowerNotEmpty bit,
    @isOnlyChangedPower bit, @isNotAllValue int)
RETURNS TABLE
AS
RETURN (
    SELECT rc.[Car_Id] AS [Id], rc.[Car_Id], ins.[Code] AS [InspectorateCode], rc.[PersonNumber], rc.[PersonName], rc.[INN] AS [Inn], rc.[PersonGroupName],
        rc.[PersonAddress], rc.[District], rc.[VIN], rc.[WorkNumber], rc.[Mark], rc.[IssueYear], rc.[EnginePowerLS], rc.[IssuedGrz], rc.[RegistrationDate]
    FROM [dbo].[fnGetCar](NULLIF(@inspectorate_Id, 0), @to, 0, 0) rc
    JOIN [dbo].[InspectorateSet] ins ON ins.[Id] = rc.[Inspectorate_Id]
    WHERE rc.[IsArchive] = 0 AND (ISNULL(@personType, '') = '' OR rc.[PersonGroupName] = @personType) AND (@isPowerNotEmpty = 0 OR rc.[EnginePowerLS] > 0)
        AND (@isNotAllValue = 0 AND @isOnlyChangedPower = 0
            OR rc.[Car_Id] IN (SELECT m.[Car_Id] FROM [dbo].[fnReportCarImns](@inspectorate_Id, @from, @to, NULL, @isOnlyChangedPower, 0, '', 1, DEFAULT) m))
);
GO

-- Operations per type (OperationCount) made from @from to @to by the inspectors of @inspectorate_Id for owners of the
-- group @personGroup_Id (NULL: no restriction, but an operation without inspector, owner or group drops out).
CREATE FUNCTION [dbo].[fnReportOperationSub] (@inspectorate_Id bigint, @from datetime, @to datetime, @personGroup_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT o.[OperationType_Id], COUNT(*) AS [OperationCount]
    FROM [dbo].[OperationSet] o
    JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
    JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
    WHERE i.[Inspectorate_Id] = ISNULL(@inspectorate_Id, i.[Inspectorate_Id]) AND p.[PersonGroup_Id] = ISNULL(@personGroup_Id, p.[PersonGroup_Id])
        AND o.[OperationDate] >= ISNULL(@from, o.[OperationDate]) AND o.[OperationDate] <= ISNULL(@to, o.[OperationDate])
    GROUP BY o.[OperationType_Id]
);
GO

-- Counters for analytics (RowNumber 0: the total of the group, filtered as fnReportOperationSub): group 1 attraction
-- registrations, 3 car deregistrations, 4 checkups, 5 certificates issued (by their inspectorate and creation date), 11
-- protocols of administrative offences with the sum of their fines (OperationSum).
CREATE FUNCTION [dbo].[fnReportOperation] (@inspectorate_Id bigint, @from datetime, @to datetime, @personGroup_Id bigint)
RETURNS TABLE
AS
RETURN (
    SELECT g.[GroupNumber], 0 AS [RowNumber], COUNT(*) AS [OperationCount], ISNULL(SUM(g.[FineSum]), 0) AS [OperationSum]
    FROM (SELECT CASE o.[OperationType_Id] WHEN 29 THEN 1 WHEN 14 THEN 3 WHEN 40 THEN 4 WHEN 36 THEN 11 END AS [GroupNumber], pr.[FineSum]
            FROM [dbo].[OperationSet] o
            JOIN [dbo].[InspectorSet] i ON i.[Id] = o.[Inspector_Id]
            JOIN [dbo].[PersonSet] p ON p.[Id] = o.[Person_Id]
            LEFT JOIN [dbo].[OperationSet_Protocol] pr ON pr.[Id] = o.[Id]
            WHERE i.[Inspectorate_Id] = ISNULL(@inspectorate_Id, i.[Inspectorate_Id]) AND p.[PersonGroup_Id] = ISNULL(@personGroup_Id, p.[PersonGroup_Id])
                AND o.[OperationDate] >= ISNULL(@from, o.[OperationDate]) AND o.[OperationDate] <= ISNULL(@to, o.[OperationDate])
        UNION ALL
        SELECT 5, NULL
            FROM [dbo].[CertificationSet] c
            JOIN [dbo].[PersonSet] p ON p.[Id] = c.[Person_Id]
            WHERE c.[Inspectorate_Id] = ISNULL(@inspectorate_Id, c.[Inspectorate_Id]) AND p.[PersonGroup_Id] = ISNULL(@personGroup_Id, p.[PersonGroup_Id])
                AND c.[CreationDate] >= ISNULL(@from, c.[CreationDate]) AND c.[CreationDate] <= ISNULL(@to, c.[CreationDate])) g
    WHERE g.[GroupNumber] IS NOT NULL
    GROUP BY g.[GroupNumber]
);
GO
