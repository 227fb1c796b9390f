-- Schema for the update check (CommonDatabaseRoutines) and the data and error reports
-- (RemoteDataScreen). Load it as the server's root: mariadb < misfits.sql
-- The procedures are called with "check parameters=false", so their parameters are matched
-- by position, in the order the code adds them.

CREATE DATABASE IF NOT EXISTS misfits;
USE misfits;

-- The published versions; get_CurrentVersions returns its first row, no row means up to date.
CREATE TABLE IF NOT EXISTS CurrentVersions (
    PCProdVer VARCHAR(32)
);

CREATE TABLE IF NOT EXISTS PlayerInfo (
    PlayerID INT AUTO_INCREMENT PRIMARY KEY,
    PlayerTag VARCHAR(255) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS ClientData (
    PlayerID INT PRIMARY KEY,
    GameData BLOB
);

CREATE TABLE IF NOT EXISTS ErrorMessages (
    ErrorID INT AUTO_INCREMENT PRIMARY KEY,
    PlayerID INT NOT NULL,
    Message TEXT,
    StackTrace TEXT
);

DELIMITER //

CREATE OR REPLACE PROCEDURE get_CurrentVersions()
    SELECT PCProdVer FROM CurrentVersions//

CREATE OR REPLACE PROCEDURE ins_AddNewPlayer(IN PlayerTag VARCHAR(255), OUT PlaterID INT)
BEGIN
    INSERT INTO PlayerInfo (PlayerTag) VALUES (PlayerTag);
    SET PlaterID = LAST_INSERT_ID();
END//

CREATE OR REPLACE PROCEDURE ins_ErrorMessage(IN PlayerID INT, IN Message TEXT, IN StackTrace TEXT)
    INSERT INTO ErrorMessages (PlayerID, Message, StackTrace) VALUES (PlayerID, Message, StackTrace)//

CREATE OR REPLACE PROCEDURE ins_ClientData(IN PlayerTagArg VARCHAR(255), IN data BLOB)
BEGIN
    INSERT INTO PlayerInfo (PlayerTag) VALUES (PlayerTagArg);
    INSERT INTO ClientData (PlayerID, GameData) VALUES (LAST_INSERT_ID(), data);
END//

CREATE OR REPLACE PROCEDURE upd_ClientData(IN PlayerID INT, IN data BLOB)
    INSERT INTO ClientData (PlayerID, GameData) VALUES (PlayerID, data)
    ON DUPLICATE KEY UPDATE GameData = data//

DELIMITER ;

-- The users the code's connection strings name: CommonDatabaseRoutines (version check) and
-- RemoteDataScreen (data and error reports).
CREATE USER IF NOT EXISTS '<db_user>'@'localhost' IDENTIFIED BY '<db_password>';
CREATE USER IF NOT EXISTS '<db-user>'@'localhost' IDENTIFIED BY '<db-password>';
GRANT ALL PRIVILEGES ON misfits.* TO '<db_user>'@'localhost';
GRANT ALL PRIVILEGES ON misfits.* TO '<db-user>'@'localhost';
