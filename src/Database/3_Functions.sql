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
