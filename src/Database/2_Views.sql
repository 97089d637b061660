-- Views of the registration database (SQL Server).

-- Car types: one row per row of CarTypeSet.
CREATE VIEW [dbo].[vwCarType] AS
SELECT [Id] FROM [dbo].[CarTypeSet];
GO
