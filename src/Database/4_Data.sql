-- Reference rows that the code needs by id (the ids are those of the constant classes).

-- Operation types (PlatformOperationTypeConsts; 8, 14 and 25 are named in the code; 70-72 are the kinds of
-- operations that have their own tables).
SET IDENTITY_INSERT [dbo].[OperationTypeSet] ON;
INSERT INTO [dbo].[OperationTypeSet] ([Id], [Name]) VALUES
    (8, N'Регистрация'),
    (14, N'Снятие с учета'),
    (25, N'Внесение изменений'),
    (27, N'Снятие агрегатов без отметки в ПСМ'),
    (29, N'Регистрация аттракциона'),
    (30, N'Снятие с учета аттракциона'),
    (36, N'Протокол об административном правонарушении'),
    (37, N'Предписание'),
    (40, N'Технический осмотр'),
    (52, N'Выдача разрешения на такси'),
    (70, N'Регистрация залога'),
    (71, N'Временная регистрация'),
    (72, N'Выдача транзитного знака');
SET IDENTITY_INSERT [dbo].[OperationTypeSet] OFF;
GO

-- Special document types (PlatformSpecialDocumentTypeConsts).
SET IDENTITY_INSERT [dbo].[SpecialDocumentTypeSet] ON;
INSERT INTO [dbo].[SpecialDocumentTypeSet] ([Id], [Name]) VALUES
    (1, N'ГРЗ'),
    (2, N'ПСМ'),
    (3, N'СВР'),
    (4, N'Талон технического осмотра'),
    (5, N'Акт технического осмотра'),
    (6, N'Свидетельство совместителя'),
    (7, N'Транзитный знак');
SET IDENTITY_INSERT [dbo].[SpecialDocumentTypeSet] OFF;
GO

-- Machine categories (CategoryConsts).
SET IDENTITY_INSERT [dbo].[CategorySet] ON;
INSERT INTO [dbo].[CategorySet] ([Id], [Name]) VALUES
    (1, N'AI'),
    (2, N'AIII'),
    (3, N'B'),
    (4, N'C'),
    (5, N'D'),
    (6, N'E'),
    (7, N'F');
SET IDENTITY_INSERT [dbo].[CategorySet] OFF;
GO

-- Purposes of special documents in operations (OperationSpecialDocumentPurposeConsts).
SET IDENTITY_INSERT [dbo].[OperationSpecialDocumentPurposeSet] ON;
INSERT INTO [dbo].[OperationSpecialDocumentPurposeSet] ([Id], [Name]) VALUES
    (1, N'Залогодержатель'),
    (2, N'Залогодатель');
SET IDENTITY_INSERT [dbo].[OperationSpecialDocumentPurposeSet] OFF;
GO

-- Mover types (MoverTypeConsts).
SET IDENTITY_INSERT [dbo].[MoverTypeSet] ON;
INSERT INTO [dbo].[MoverTypeSet] ([Id], [Name]) VALUES
    (1, N'Колесный'),
    (2, N'Гусеничный');
SET IDENTITY_INSERT [dbo].[MoverTypeSet] OFF;
GO

-- Mark groups (MarkGroupConsts): the top-level groups and the subgroups that the car reports count apart.
SET IDENTITY_INSERT [dbo].[MarkGroupSet] ON;
INSERT INTO [dbo].[MarkGroupSet] ([Id], [Name], [GroupLevel], [Parent_Id]) VALUES
    (1, N'Тракторы', 1, NULL),
    (2, N'Дорожно-строительные машины', 1, NULL),
    (3, N'Сельскохозяйственные машины', 1, NULL),
    (4, N'Прочие', 1, NULL),
    (5, N'Прицепы', 1, NULL),
    (11, N'Мини-тракторы', 2, 1),
    (21, N'Промышленные машины', 2, 2),
    (31, N'Зерноуборочные комбайны', 2, 3),
    (32, N'Кормоуборочные комбайны', 2, 3),
    (33, N'Прочие комбайны', 2, 3),
    (34, N'Косилки', 2, 3),
    (41, N'Снегоходы', 2, 4),
    (42, N'Мотоциклы', 2, 4),
    (43, N'Квадрициклы', 2, 4),
    (44, N'Автопогрузчики', 2, 4),
    (45, N'Самодельные машины', 2, 4);
SET IDENTITY_INSERT [dbo].[MarkGroupSet] OFF;
GO

-- Checkup results (1 is named in the code as passed).
SET IDENTITY_INSERT [dbo].[CheckupResultSet] ON;
INSERT INTO [dbo].[CheckupResultSet] ([Id], [Name]) VALUES
    (1, N'Прошел'),
    (2, N'Не прошел');
SET IDENTITY_INSERT [dbo].[CheckupResultSet] OFF;
GO

-- Person groups (2, legal entity, is named in the code).
SET IDENTITY_INSERT [dbo].[PersonGroupSet] ON;
INSERT INTO [dbo].[PersonGroupSet] ([Id], [Name]) VALUES
    (1, N'ФЛ'),
    (2, N'ЮЛ'),
    (3, N'ИП'),
    (4, N'КФХ (ЮЛ)'),
    (5, N'КФХ (ФЛ)');
SET IDENTITY_INSERT [dbo].[PersonGroupSet] OFF;
GO

-- Region settings named in the code: 308, the months back in which an expired checkup is reported.
SET IDENTITY_INSERT [dbo].[RegionOptionSet] ON;
INSERT INTO [dbo].[RegionOptionSet] ([Id], [Value]) VALUES
    (308, N'12');
SET IDENTITY_INSERT [dbo].[RegionOptionSet] OFF;
GO
