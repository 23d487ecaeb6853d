-- ETInterchange: schedules, tariffs, calendars and project changes of the interchange client.
CREATE TABLE [dbo].[ProjectChanges] (
    [ElementID] nvarchar(25) NOT NULL,
    [GID] bigint NOT NULL,
    [Action] nchar(3) NOT NULL,
    [Module] nchar(3) NOT NULL,
    [UpdateTS] timestamp NOT NULL,
    [Content] nvarchar(max) NULL,
    PRIMARY KEY ([ElementID], [GID], [Action])
);

CREATE TABLE [dbo].[ProjectState] (
    [ElementID] nvarchar(25) NOT NULL,
    [GID] bigint NOT NULL,
    [Action] nchar(3) NOT NULL,
    [Module] nchar(3) NOT NULL,
    [UpdateTS] timestamp NOT NULL,
    [Content] nvarchar(max) NULL,
    PRIMARY KEY ([ElementID], [GID], [Action])
);

CREATE TABLE [dbo].[ITRates] (
    [ElementID] nvarchar(25) NOT NULL PRIMARY KEY,
    [UpdateTS] timestamp NOT NULL,
    [Content] nvarchar(max) NULL
);

CREATE TABLE [dbo].[ITCalendar] (
    [ElementID] nvarchar(25) NOT NULL PRIMARY KEY,
    [UpdateTS] timestamp NOT NULL,
    [Content] nvarchar(max) NULL
);

CREATE TABLE [dbo].[ITSchedules] (
    [ScheduleName] nvarchar(50) NOT NULL PRIMARY KEY,
    [ElementID1] nvarchar(25) NULL,
    [ElementID2] nvarchar(25) NULL,
    [StartUTC] datetime NULL,
    [EndUTC] datetime NULL,
    [Inactive] smallint NULL,
    [UpdateTS] timestamp NOT NULL,
    [Content] nvarchar(max) NULL
);
