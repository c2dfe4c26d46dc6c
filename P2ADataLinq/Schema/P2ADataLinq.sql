-- Schema of the library's two SQLite databases, P2ABaseDB2016R5.S3DB (base navigation data) and
-- P2AStateDB.S3DB (the state the program changes): both have the same tables. The tables are
-- written from the linq2db mappings of P2ADataLinq.DataModel (the classes' [Table]/[Column]
-- attributes). The views and tables after them carry the names the library's raw SQL and bulk
-- inserts use (ATCController, BoundaryPoint, Airspace with AirspaceTypeId, taxipath,
-- taxipath_modifydate, taxipoint_modifydate); the views write through to the mapped tables.
-- DataMgr.CreateDatabasesIfMissing runs this script to make the empty databases.

CREATE TABLE [APPRTransitions]
(
	[Id]                INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]              NVarChar(255)      NULL,
	[TransitionFixICAO] NVarChar(255)      NULL,
	[RunwayName]        NVarChar(255)      NULL,
	[FINALApproach_Id]  INTEGER        NOT NULL,
	[Airport_Id]        INTEGER        NOT NULL
);

CREATE TABLE [ATCControllers]
(
	[Name]               NVarChar(255)      NULL,
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[type]               INTEGER            NULL,
	[Frequency]          Float              NULL,
	[FrequencyUnit]      INTEGER            NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[UserModified]       Bit                NULL,
	[Airport_Id]         INTEGER            NULL
);

CREATE TABLE [Airports]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[ICAO_Code]          NVarChar(255)      NULL,
	[Elevation]          Float              NULL,
	[magVar]             Float              NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[CountryCode]        NVarChar(255)      NULL,
	[Country]            NVarChar(255)      NULL,
	[City]               NVarChar(255)      NULL,
	[State]              NVarChar(255)      NULL,
	[UserModified]       Bit                NULL,
	[TransitionAltitude] INTEGER            NULL
);

CREATE TABLE [AirspaceATCController]
(
	[Airspace_Id]      INTEGER NOT NULL,
	[ATCController_Id] INTEGER NOT NULL,

	CONSTRAINT [PK_AirspaceATCController] PRIMARY KEY ([ATCController_Id], [Airspace_Id])
);

CREATE TABLE [Airspaces]
(
	[Id]                         INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Radius]                     Float              NULL,
	[Type]                       INTEGER            NULL,
	[TopAltitude]                Float              NULL,
	[TopAltitudeType]            INTEGER            NULL,
	[BaseAltitude]               Float              NULL,
	[BaseAltitudeType]           INTEGER            NULL,
	[Name]                       NVarChar(255)      NULL,
	[TopLeftPosition_Latitude]   Float              NULL,
	[TopLeftPosition_Longitude]  Float              NULL,
	[BotRightPosition_Latitude]  Float              NULL,
	[BotRightPosition_Longitude] Float              NULL,
	[UserModified]               Bit                NULL,
	[Airport_Id]                 INTEGER            NULL
);

CREATE TABLE [AirwaySegments]
(
	[Id]               INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[TopAltitudeFt]    INTEGER            NULL,
	[BottomAltitudeFt] INTEGER            NULL,
	[type]             INTEGER            NULL,
	[UserModified]     Bit                NULL,
	[Fix1Identifier]   NVarChar(255)      NULL,
	[Fix2Identifier]   NVarChar(255)      NULL,
	[Airway_Id]        INTEGER            NULL,
	[NavFix1_Id]       INTEGER            NULL,
	[NavFix2_Id]       INTEGER            NULL,
	[Fix1_Latitude]    Float              NULL,
	[Fix1_Longitude]   Float              NULL,
	[Fix2_Latitude]    Float              NULL,
	[Fix2_Longitude]   Float              NULL,
	[direction]        INTEGER            NULL
);

CREATE TABLE [Airways]
(
	[Id]           INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Identifier]   NVarChar(255)      NULL,
	[UserModified] Bit                NULL
);

CREATE TABLE [BoundaryPoints]
(
	[Id]                       INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Position_Latitude]        Float        NULL,
	[Position_Longitude]       Float        NULL,
	[BoundaryVia]              INTEGER      NULL,
	[CenterPosition_Latitude]  Float        NULL,
	[CenterPosition_Longitude] Float        NULL,
	[ArcDistance]              Float        NULL,
	[ArcBearing]               Float        NULL,
	[AirspaceId]               INTEGER      NULL,
	[UserModified]             Bit          NULL
);

CREATE TABLE [DMEs]
(
	[Id]                 INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Elevation]          Float        NULL,
	[Range]              Float        NULL,
	[Position_Latitude]  Float        NULL,
	[Position_Longitude] Float        NULL,
	[UserModified]       Bit          NULL,
	[ILS_Id]             INTEGER      NULL,
	[VOR_Id]             INTEGER      NULL,
	[Frequency]          Float        NULL
);

CREATE TABLE [FINALApproaches]
(
	[Id]                       INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[ApprName]                 NVarChar(255)      NULL,
	[RunwayName]               NVarChar(255)      NULL,
	[apprType]                 INTEGER            NULL,
	[Runway_Id]                INTEGER        NOT NULL,
	[Airport_Id]               INTEGER        NOT NULL,
	[MissedApproachStartIndex] INTEGER            NULL
);

CREATE TABLE [FuelPoints]
(
	[Id]                 INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Position_Latitude]  Float        NULL,
	[Position_Longitude] Float        NULL,
	[UserModified]       Bit          NULL,
	[Airport_Id]         INTEGER  NOT NULL
);

CREATE TABLE [Fuels]
(
	[Id]           INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Type]         INTEGER      NULL,
	[Availability] INTEGER      NULL,
	[FuelPoint_Id] INTEGER  NOT NULL
);

CREATE TABLE [Gates]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[type]               INTEGER            NULL,
	[Airport_Id]         INTEGER        NOT NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[Heading]            Float              NULL,
	[Radius]             Float              NULL,
	[Airlines]           NVarChar(255)      NULL,
	[UserModified]       Bit                NULL
);

CREATE TABLE [GlideSlopes]
(
	[Id]                 INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Position_Latitude]  Float        NULL,
	[Position_Longitude] Float        NULL,
	[Elevation]          Float        NULL,
	[Pitch]              Float        NULL,
	[Range]              Float        NULL,
	[Ils_Id]             INTEGER      NULL
);

CREATE TABLE [Helipads]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[Airport_Id]         INTEGER        NOT NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[Heading]            Float              NULL,
	[Length]             Float              NULL,
	[Width]              Float              NULL,
	[surface]            INTEGER            NULL,
	[IsClosed]           Bit                NULL
);

CREATE TABLE [ILSs]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Identifier]         NVarChar(255)      NULL,
	[Name]               NVarChar(255)      NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[Frequency]          Float              NULL,
	[Heading]            Float              NULL,
	[MagVar]             Float              NULL,
	[Elevation]          Float              NULL,
	[Range]              Float              NULL,
	[CountryCode]        NVarChar(255)      NULL,
	[Airport_ICAO]       NVarChar(255)      NULL,
	[Runway_Id]          INTEGER            NULL,
	[UserModified]       Bit                NULL
);

CREATE TABLE [NDBs]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[MagVar]             Float              NULL,
	[Identifier]         NVarChar(255)      NULL,
	[CountryCode]        NVarChar(255)      NULL,
	[Elevation]          Float              NULL,
	[Range]              Float              NULL,
	[Frequency]          Float              NULL,
	[Airport_ICAO]       NVarChar(255)      NULL,
	[UserModified]       Bit                NULL
);

CREATE TABLE [NavFixes]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Identifier]         NVarChar(255)      NULL,
	[Name]               NVarChar(255)      NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[type]               INTEGER            NULL,
	[CountryCode]        NVarChar(255)      NULL,
	[MagVar]             Float              NULL,
	[Airport_ICAO]       NVarChar(255)      NULL,
	[UserModified]       Bit                NULL
);

CREATE TABLE [Runways]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[Airport_Id]         INTEGER        NOT NULL,
	[Airport_ICAO]       NVarChar(255)      NULL,
	[Heading]            Float              NULL,
	[Length]             Float              NULL,
	[Width]              Float              NULL,
	[Elevation]          Float              NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[Surface]            INTEGER            NULL,
	[AllowedUsage]       INTEGER            NULL,
	[IsClosed]           Bit                NULL,
	[PatternAltitude]    Float              NULL,
	[RightPattern]       Bit                NULL,
	[PreferredNoWind]    Bit                NULL,
	[End1]               NVarChar(255)      NULL,
	[End2]               NVarChar(255)      NULL,
	[UserModified]       Bit                NULL
);

CREATE TABLE [SIDs]
(
	[Id]             INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]           NVarChar(255)      NULL,
	[UserModified]   Bit                NULL,
	[TransitionName] NVarChar(255)      NULL,
	[SidSegmentType] INTEGER            NULL,
	[Airport_Id]     INTEGER        NOT NULL
);

CREATE TABLE [STARSegments]
(
	[Id]              INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]            NVarChar(255)      NULL,
	[TransitionName]  NVarChar(255)      NULL,
	[StarSegmentType] INTEGER            NULL,
	[Airport_Id]      INTEGER        NOT NULL,
	[UserModified]    Bit                NULL
);

CREATE TABLE [TERP_Legs]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[type]               INTEGER            NULL,
	[Identifier]         NVarChar(255)      NULL,
	[Latitude]           Float              NULL,
	[Longitude]          Float              NULL,
	[NavaidIdentifier]   NVarChar(255)      NULL,
	[WPtBearing]         Float              NULL,
	[WPDistance]         Float              NULL,
	[AltitudeConstraint] INTEGER            NULL,
	[FirstAltitude]      INTEGER            NULL,
	[SecondAltitude]     INTEGER            NULL,
	[SpeedConstraint]    INTEGER            NULL,
	[FirstSpeed]         INTEGER            NULL,
	[SecondSpeed]        INTEGER            NULL,
	[SpecialWaypoint]    INTEGER            NULL,
	[OverFlyWaypoint]    Bit                NULL,
	[MissedApprFix]      Bit                NULL,
	[TurnDirection]      INTEGER            NULL,
	[MagCourse]          Float              NULL,
	[DistanceNM]         Float              NULL,
	[SweepAngle]         Float              NULL,
	[DMEDistanceNM]      Float              NULL,
	[StartRadial]        INTEGER            NULL,
	[ArcCenterFix_Id]    INTEGER            NULL,
	[Radius]             Float              NULL,
	[LegDistanceType]    INTEGER            NULL,
	[APPRTransition_Id]  INTEGER            NULL,
	[STAR_Id]            INTEGER            NULL,
	[FINALApproach_Id]   INTEGER            NULL,
	[SID_Id]             INTEGER            NULL,
	[NavaidNavFix_Id]    INTEGER            NULL,
	[NavaidType]         INTEGER            NULL,
	[NavFix_Id]          INTEGER            NULL
);

CREATE TABLE [TaxiPathTaxiPoint]
(
	[TaxiPaths_Id]  INTEGER NOT NULL,
	[TaxiPoints_Id] INTEGER NOT NULL,

	CONSTRAINT [PK_TaxiPathTaxiPoint] PRIMARY KEY ([TaxiPaths_Id], [TaxiPoints_Id])
);

CREATE TABLE [TaxiPaths]
(
	[Id]           INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[type]         INTEGER            NULL,
	[SurfaceType]  INTEGER            NULL,
	[Width]        Float              NULL,
	[WeightLimit]  Float              NULL,
	[Name]         NVarChar(255)      NULL,
	[NameIndex]    SmallInt           NULL,
	[UserModified] Bit                NULL,
	[Airport_Id]   INTEGER        NOT NULL
);

CREATE TABLE [TaxiPoints]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[type]               INTEGER            NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[Reverse]            Bit                NULL,
	[Name]               NVarChar(255)      NULL,
	[Radius]             Float              NULL,
	[Heading]            Float              NULL,
	[pushbackType]       INTEGER            NULL,
	[parkType]           INTEGER            NULL,
	[UserModified]       Bit                NULL,
	[Airport_Id]         INTEGER        NOT NULL
);

CREATE TABLE [VORs]
(
	[Id]                 INTEGER        NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Name]               NVarChar(255)      NULL,
	[Position_Latitude]  Float              NULL,
	[Position_Longitude] Float              NULL,
	[MagVar]             Float              NULL,
	[Identifier]         NVarChar(255)      NULL,
	[CountryCode]        NVarChar(255)      NULL,
	[type]               INTEGER            NULL,
	[Elevation]          Float              NULL,
	[Range]              Float              NULL,
	[Frequency]          Float              NULL,
	[DMEOnly]            Bit                NULL,
	[DMEPresent]         Bit                NULL,
	[Airport_ICAO]       NVarChar(255)      NULL,
	[UserModified]       Bit                NULL
);

CREATE VIEW [ATCController] AS SELECT * FROM [ATCControllers];

CREATE TRIGGER [ATCController_insert] INSTEAD OF INSERT ON [ATCController] BEGIN INSERT INTO [ATCControllers] ([Name], [Id], [type], [Frequency], [FrequencyUnit], [Position_Latitude], [Position_Longitude], [UserModified], [Airport_Id]) VALUES (NEW.[Name], NEW.[Id], NEW.[type], NEW.[Frequency], NEW.[FrequencyUnit], NEW.[Position_Latitude], NEW.[Position_Longitude], NEW.[UserModified], NEW.[Airport_Id]); END;

CREATE TRIGGER [ATCController_delete] INSTEAD OF DELETE ON [ATCController] BEGIN DELETE FROM [ATCControllers] WHERE [Id] = OLD.[Id]; END;

CREATE VIEW [BoundaryPoint] AS SELECT * FROM [BoundaryPoints];

CREATE TRIGGER [BoundaryPoint_insert] INSTEAD OF INSERT ON [BoundaryPoint] BEGIN INSERT INTO [BoundaryPoints] ([Id], [Position_Latitude], [Position_Longitude], [BoundaryVia], [CenterPosition_Latitude], [CenterPosition_Longitude], [ArcDistance], [ArcBearing], [AirspaceId], [UserModified]) VALUES (NEW.[Id], NEW.[Position_Latitude], NEW.[Position_Longitude], NEW.[BoundaryVia], NEW.[CenterPosition_Latitude], NEW.[CenterPosition_Longitude], NEW.[ArcDistance], NEW.[ArcBearing], NEW.[AirspaceId], NEW.[UserModified]); END;

CREATE TRIGGER [BoundaryPoint_delete] INSTEAD OF DELETE ON [BoundaryPoint] BEGIN DELETE FROM [BoundaryPoints] WHERE [Id] = OLD.[Id]; END;

CREATE VIEW [Airspace] AS SELECT *, [Type] AS [AirspaceTypeId] FROM [Airspaces];

CREATE TRIGGER [Airspace_insert] INSTEAD OF INSERT ON [Airspace] BEGIN INSERT INTO [Airspaces] ([Id], [Radius], [Type], [TopAltitude], [TopAltitudeType], [BaseAltitude], [BaseAltitudeType], [Name], [TopLeftPosition_Latitude], [TopLeftPosition_Longitude], [BotRightPosition_Latitude], [BotRightPosition_Longitude], [UserModified], [Airport_Id]) VALUES (NEW.[Id], NEW.[Radius], NEW.[Type], NEW.[TopAltitude], NEW.[TopAltitudeType], NEW.[BaseAltitude], NEW.[BaseAltitudeType], NEW.[Name], NEW.[TopLeftPosition_Latitude], NEW.[TopLeftPosition_Longitude], NEW.[BotRightPosition_Latitude], NEW.[BotRightPosition_Longitude], NEW.[UserModified], NEW.[Airport_Id]); END;

CREATE TRIGGER [Airspace_delete] INSTEAD OF DELETE ON [Airspace] BEGIN DELETE FROM [Airspaces] WHERE [Id] = OLD.[Id]; END;

CREATE VIEW [taxipath] AS SELECT * FROM [TaxiPaths];

CREATE TRIGGER [taxipath_insert] INSTEAD OF INSERT ON [taxipath] BEGIN INSERT INTO [TaxiPaths] ([Id], [type], [SurfaceType], [Width], [WeightLimit], [Name], [NameIndex], [UserModified], [Airport_Id]) VALUES (NEW.[Id], NEW.[type], NEW.[SurfaceType], NEW.[Width], NEW.[WeightLimit], NEW.[Name], NEW.[NameIndex], NEW.[UserModified], NEW.[Airport_Id]); END;

CREATE TRIGGER [taxipath_delete] INSTEAD OF DELETE ON [taxipath] BEGIN DELETE FROM [TaxiPaths] WHERE [Id] = OLD.[Id]; END;

CREATE TABLE [taxipath_modifydate] ([TaxiPath_Id] INTEGER NOT NULL PRIMARY KEY, [ModifyDate] DATETIME NULL);

CREATE TABLE [taxipoint_modifydate] ([TaxiPoint_Id] INTEGER NOT NULL PRIMARY KEY, [ModifyDate] DATETIME NULL);
