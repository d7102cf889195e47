-- welnovan的SQLite数据库，构建时由sqlite3生成程序目录下的JYDB.db
CREATE TABLE equip_now (
    ID INTEGER PRIMARY KEY,
    SN TEXT UNIQUE,
    AITime DATETIME, DITime DATETIME, DOTime DATETIME, AOTime DATETIME,
    IP TEXT, mbInfo TEXT,
    ainum INTEGER, dinum INTEGER, donum INTEGER, aonum INTEGER, aimode INTEGER, IsInverse INTEGER,
    EquipType TEXT,
    regdi1 INTEGER, regdi2 INTEGER, regdi3 INTEGER, regdi4 INTEGER,
    regdo1 INTEGER, regdo2 INTEGER, regdo3 INTEGER, regdo4 INTEGER,
    regai1 REAL, regai2 REAL, regai3 REAL, regai4 REAL, regai5 REAL, regai6 REAL, regai7 REAL, regai8 REAL,
    regai9 REAL, regai10 REAL, regai11 REAL, regai12 REAL, regai13 REAL, regai14 REAL, regai15 REAL, regai16 REAL
);
CREATE TABLE equip_history (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SN TEXT,
    AITime DATETIME, DITime DATETIME, DOTime DATETIME, AOTime DATETIME,
    IP TEXT, mbInfo TEXT,
    regdi1 INTEGER, regdi2 INTEGER, regdi3 INTEGER, regdi4 INTEGER,
    regdo1 INTEGER, regdo2 INTEGER, regdo3 INTEGER, regdo4 INTEGER,
    regai1 REAL, regai2 REAL, regai3 REAL, regai4 REAL, regai5 REAL, regai6 REAL, regai7 REAL, regai8 REAL,
    regai9 REAL, regai10 REAL, regai11 REAL, regai12 REAL, regai13 REAL, regai14 REAL, regai15 REAL, regai16 REAL,
    CreateDate DATETIME DEFAULT (datetime('now', 'localtime'))
);
CREATE TABLE equip_event (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SN TEXT, EventType TEXT, EventInfo TEXT, EventTime DATETIME, Remark TEXT
);
CREATE TABLE info_event (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    EventLevel TEXT, EventType TEXT, EventID TEXT, EventInfo TEXT, EventTime DATETIME, Remark TEXT
);
