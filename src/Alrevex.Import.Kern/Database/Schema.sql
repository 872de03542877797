-- Het schema van de Alrevex-database (schemaversie 21; DatabaseAanmaker zet PRAGMA user_version).

CREATE TABLE Mappen (
    Id                    INTEGER PRIMARY KEY,
    Naam                  TEXT    NOT NULL,
    ParentMapId           INTEGER REFERENCES Mappen (Id),
    PincodeHash           TEXT,
    PincodeMislukt        INTEGER NOT NULL DEFAULT 0,
    PincodeVergrendeldTot TEXT
);

CREATE TABLE Personen (
    Id             INTEGER PRIMARY KEY,
    Voornaam       TEXT    NOT NULL,
    Tussenvoegsels TEXT,
    Achternaam     TEXT    NOT NULL,
    Notities       TEXT,
    MapId          INTEGER REFERENCES Mappen (Id),
    IsTijdOnbekend INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Horoscopen (
    Id                     INTEGER PRIMARY KEY,
    PersoonId              INTEGER NOT NULL REFERENCES Personen (Id),
    Type                   TEXT    NOT NULL,
    Label                  TEXT    NOT NULL,
    GeboorteTijdUtc        TEXT    NOT NULL,
    TijdzoneId             TEXT    NOT NULL DEFAULT '',
    Latitude               REAL    NOT NULL,
    Longitude              REAL    NOT NULL,
    Hoogte                 REAL    NOT NULL DEFAULT 0,
    Plaatsnaam             TEXT,
    DirectieWaarde         REAL    NOT NULL DEFAULT 0,
    DirectieMethode        TEXT    NOT NULL DEFAULT '',
    Vraag                  TEXT,
    OuderRadix1Id          INTEGER REFERENCES Horoscopen (Id),
    OuderRadix2Id          INTEGER REFERENCES Horoscopen (Id),
    HeersersOverrideJson   TEXT,
    HeersersOverrideVersie INTEGER,
    ZodiacSystemeem        INTEGER NOT NULL DEFAULT 0,
    Ayanamsa               INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Logboeknotities (
    Id                INTEGER PRIMARY KEY,
    RadixId           INTEGER NOT NULL REFERENCES Horoscopen (Id),
    Titel             TEXT    NOT NULL,
    Tekst             TEXT    NOT NULL,
    AangemaaktOp      TEXT    NOT NULL,
    LaatstGewijzigdOp TEXT
);

CREATE TABLE BeveiligingInstellingen (
    Id                   INTEGER PRIMARY KEY,
    MasterWachtwoordHash TEXT,
    MasterWachtwoordSalt TEXT,
    Iteraties            INTEGER NOT NULL DEFAULT 600000,
    MasterMislukt        INTEGER NOT NULL DEFAULT 0,
    MasterVergrendeldTot TEXT
);

CREATE INDEX IX_Personen_MapId ON Personen (MapId);
CREATE INDEX IX_Horoscopen_PersoonId ON Horoscopen (PersoonId);
CREATE INDEX IX_Logboeknotities_RadixId ON Logboeknotities (RadixId);
