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
