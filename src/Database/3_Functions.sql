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
