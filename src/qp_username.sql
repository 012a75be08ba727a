CREATE TABLE qp_username (
    username NVARCHAR(50) NOT NULL PRIMARY KEY,
    realname NVARCHAR(50) NULL
);
