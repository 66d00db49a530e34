-- Tables and master data of the User Profile page; loading it again does no harm.
CREATE TABLE IF NOT EXISTS MFExchangeMaster (
    nExchangeId   int PRIMARY KEY,
    sExchangeCode varchar(10) NOT NULL,
    sExchangeName varchar(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS MFSchemeMaster (
    nSchemeCode int PRIMARY KEY,
    nExchangeId int NOT NULL REFERENCES MFExchangeMaster,
    sSchemeName varchar(100) NOT NULL,
    sAMCName    varchar(100) NOT NULL,
    sPlan       varchar(20) NOT NULL,
    sOption     varchar(20) NOT NULL,
    sISIN       varchar(12) NOT NULL
);

CREATE TABLE IF NOT EXISTS MFUserProfile (
    nProfileId      serial PRIMARY KEY,
    nUserId         int NOT NULL,
    sProfileName    varchar(100) NOT NULL,
    isDefault       char(1) NOT NULL DEFAULT 'N',
    IsSystemProfile char(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE IF NOT EXISTS MFUserProfileScheme (
    nProfileId  int NOT NULL REFERENCES MFUserProfile ON DELETE CASCADE,
    nSchemeCode int NOT NULL REFERENCES MFSchemeMaster,
    PRIMARY KEY (nProfileId, nSchemeCode)
);

INSERT INTO MFExchangeMaster VALUES
    (1, 'BSE', 'BSE StAR MF'),
    (2, 'NSE', 'NSE MFSS')
ON CONFLICT DO NOTHING;

INSERT INTO MFSchemeMaster VALUES
    (101, 1, 'Bluechip Equity Fund', 'Alpha AMC', 'Regular', 'Growth', 'INF000A01011'),
    (102, 1, 'Short Term Debt Fund', 'Alpha AMC', 'Direct', 'Dividend', 'INF000A01029'),
    (103, 2, 'Liquid Fund', 'Beta AMC', 'Regular', 'Growth', 'INF000B01015'),
    (104, 2, 'Balanced Advantage Fund', 'Beta AMC', 'Direct', 'Growth', 'INF000B01023'),
    (105, 2, 'Tax Saver Fund', 'Gamma AMC', 'Regular', 'Dividend', 'INF000C01013')
ON CONFLICT DO NOTHING;
