-- Schema of the local database ALLANEX.MDB: the outbox, sent items, sender IDs, routes and bulk count.
CREATE TABLE SMS05_SENTMSGS (
    MSGID INTEGER PRIMARY KEY AUTOINCREMENT,
    userid VARCHAR(50),
    msgfrom VARCHAR(20),
    msgto TEXT,
    msgtosend TEXT,
    MSGCOUNT INTEGER DEFAULT 1,
    SCHEDSMS VARCHAR(1),
    scheddt VARCHAR(10),
    schedtime VARCHAR(5),
    msgtype VARCHAR(1),
    MSGSTATUS VARCHAR(10),
    DELIVERYSTATUS TEXT,
    MsgReportIds VARCHAR(255),
    MSGSENTON DATETIME DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE SMS10_QUEDMSGS (
    MSGID INTEGER PRIMARY KEY AUTOINCREMENT,
    userid VARCHAR(50),
    msgfrom VARCHAR(20),
    msgto TEXT,
    msgtosend TEXT,
    MSGCOUNT INTEGER,
    MSGQUEDON DATETIME DEFAULT (datetime('now', 'localtime')),
    SCHEDSMS VARCHAR(1),
    scheddt VARCHAR(10),
    schedtime VARCHAR(5),
    msgtype VARCHAR(1),
    MsgStatus VARCHAR(1) DEFAULT 'R',
    ErrorDetails TEXT
);

CREATE TABLE SMS15_SENDERID (
    userid VARCHAR(50),
    senderid VARCHAR(6),
    isapproved VARCHAR(2),
    defaultflg VARCHAR(2)
);

CREATE TABLE SMS25_SMSROUTS (
    userid VARCHAR(50),
    routeURL VARCHAR(255),
    defaultflg INTEGER
);

CREATE TABLE SMS30_BULKMSGCOUNT (
    userid VARCHAR(50),
    msgcount INTEGER
);
