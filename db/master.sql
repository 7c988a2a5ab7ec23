-- Loaded into the `master` database. MariaDB has no BACKUP DATABASE / RESTORE DATABASE, so these procedures give the backup and
-- restore screens a plain working form: a backup copies the base tables (rows and columns, no views or procedures) of the named
-- database into a backup database named after the base name of the file path given (D:\bk\ecapdb.bak -> bk_ecapdb), recorded in
-- tblBackups with the path; a restore finds the backup of that path and copies its tables back into the database it was taken
-- from (each table's rows replaced; tables made since are left as they are).
DELIMITER //
CREATE TABLE IF NOT EXISTS tblBackups (BackupDb VARCHAR(64) NOT NULL PRIMARY KEY, SourceDb VARCHAR(64) NOT NULL, DBPath VARCHAR(120) NOT NULL,
  Kind CHAR(1) NOT NULL DEFAULT 'D', BackedUpOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP) ENGINE=InnoDB//
DROP FUNCTION IF EXISTS fnBackupDb//
CREATE FUNCTION fnBackupDb(p_Path VARCHAR(120)) RETURNS VARCHAR(64) DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(120) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(REPLACE(TRIM(IFNULL(p_Path, '')), '\\', '/'), '/', -1), '.', 1);
  IF v = '' THEN RETURN NULL; END IF;
  RETURN LEFT(CONCAT('bk_', LOWER(REGEXP_REPLACE(v, '[^A-Za-z0-9_]', '_'))), 64);
END//
DROP PROCEDURE IF EXISTS uspExec//
CREATE PROCEDURE uspExec(IN p_Sql TEXT)
BEGIN
  SET @uspExec = p_Sql;
  PREPARE st FROM @uspExec; EXECUTE st; DEALLOCATE PREPARE st;
END//
-- copies the base tables of p_From whose names match p_Filter (a regular expression) into p_To, each table's rows replaced
DROP PROCEDURE IF EXISTS uspCopyTables//
CREATE PROCEDURE uspCopyTables(IN p_From VARCHAR(64), IN p_To VARCHAR(64), IN p_Filter VARCHAR(200))
BEGIN
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_T VARCHAR(64);
  DECLARE v_Cols TEXT;
  DECLARE v_Gone INT DEFAULT 0;
  DECLARE c CURSOR FOR SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = p_From AND TABLE_TYPE = 'BASE TABLE' AND TABLE_NAME REGEXP p_Filter
    ORDER BY TABLE_NAME;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  -- a table dropped while the copy runs (other sessions make and drop per-class tables) is left out
  DECLARE CONTINUE HANDLER FOR 1146 SET v_Gone = 1;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN SET foreign_key_checks = @savedForeignKeyChecks, @capRestoring = NULL; RESIGNAL; END;
  -- the rows are copied as they are: the college database's triggers (stock moves, date forms, ...) do nothing while @capRestoring is set
  SET @savedForeignKeyChecks = @@foreign_key_checks, foreign_key_checks = 0, @capRestoring = 1;
  OPEN c;
  l: LOOP
    FETCH c INTO v_T;
    IF v_Done = 1 THEN LEAVE l; END IF;
    SET v_Gone = 0, v_Cols = NULL;
    IF NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = p_To AND TABLE_NAME = v_T) THEN
      CALL uspExec(CONCAT('CREATE TABLE `', p_To, '`.`', v_T, '` LIKE `', p_From, '`.`', v_T, '`'));
    END IF;
    SELECT GROUP_CONCAT(CONCAT('`', f.COLUMN_NAME, '`') ORDER BY f.ORDINAL_POSITION) INTO v_Cols FROM information_schema.COLUMNS f
      JOIN information_schema.COLUMNS t ON t.TABLE_SCHEMA = p_To AND t.TABLE_NAME = v_T AND t.COLUMN_NAME = f.COLUMN_NAME
      WHERE f.TABLE_SCHEMA = p_From AND f.TABLE_NAME = v_T AND f.EXTRA NOT LIKE '%GENERATED%';
    IF v_Gone = 0 AND v_Cols IS NOT NULL THEN
      CALL uspExec(CONCAT('DELETE FROM `', p_To, '`.`', v_T, '`'));
      CALL uspExec(CONCAT('INSERT INTO `', p_To, '`.`', v_T, '` (', v_Cols, ') SELECT ', v_Cols, ' FROM `', p_From, '`.`', v_T, '`'));
    END IF;
  END LOOP;
  CLOSE c;
  SET foreign_key_checks = @savedForeignKeyChecks, @capRestoring = NULL;
END//
-- a backup of database p_dbname (Kind D: all its tables, L: the library's) to backup database p_DBPath names
DROP PROCEDURE IF EXISTS uspBackUp//
CREATE PROCEDURE uspBackUp(IN p_DBPath VARCHAR(120), IN p_dbname VARCHAR(64), IN p_Kind CHAR(1))
BEGIN
  DECLARE v_Bk VARCHAR(64) DEFAULT fnBackupDb(p_DBPath);
  IF v_Bk IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Give the backup file path'; END IF;
  IF NOT EXISTS (SELECT 1 FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = p_dbname) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such database';
  END IF;
  IF p_dbname = v_Bk THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A database can not be backed up onto itself'; END IF;
  CALL uspExec(CONCAT('DROP DATABASE IF EXISTS `', v_Bk, '`'));
  CALL uspExec(CONCAT('CREATE DATABASE `', v_Bk, '`'));
  CALL uspCopyTables(p_dbname, v_Bk, IF(p_Kind = 'L', '^tbl(library|journal|books|lost|extraissue|backvolumes|entrytypes|publisherplaces)', '.'));
  REPLACE INTO tblBackups (BackupDb, SourceDb, DBPath, Kind, BackedUpOn) VALUES (v_Bk, p_dbname, p_DBPath, IFNULL(p_Kind, 'D'), NOW());
END//
-- the backup of path p_DBPath (of kind p_Kind) copied back into the database it was taken from
DROP PROCEDURE IF EXISTS uspRestore//
CREATE PROCEDURE uspRestore(IN p_DBPath VARCHAR(120), IN p_Kind CHAR(1))
BEGIN
  DECLARE v_Bk, v_Src VARCHAR(64);
  SELECT BackupDb, SourceDb INTO v_Bk, v_Src FROM tblBackups WHERE DBPath = p_DBPath AND Kind = p_Kind ORDER BY BackedUpOn DESC LIMIT 1;
  IF v_Bk IS NULL THEN
    SELECT BackupDb, SourceDb INTO v_Bk, v_Src FROM tblBackups WHERE BackupDb = fnBackupDb(p_DBPath) AND Kind = p_Kind;
  END IF;
  IF v_Bk IS NULL OR NOT EXISTS (SELECT 1 FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = v_Bk) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No backup found at this path';
  END IF;
  CALL uspCopyTables(v_Bk, v_Src, '.');
END//
-- DatabaseBackUp (ConMaster): the database DBName to the backup named by DBPath
DROP PROCEDURE IF EXISTS uspDBBackUp//
CREATE PROCEDURE uspDBBackUp(IN p_DBPath VARCHAR(120), IN p_dbname VARCHAR(64))
BEGIN
  CALL uspBackUp(p_DBPath, IFNULL(p_dbname, 'ecapdb'), 'D');
END//
-- RestoreDatabase (ConMaster)
DROP PROCEDURE IF EXISTS uspDBRestore//
CREATE PROCEDURE uspDBRestore(IN p_DBPath VARCHAR(120))
BEGIN
  CALL uspRestore(p_DBPath, 'D');
END//
-- LibraryDataBackUp: the library's tables (books, issues, journals, ...) of the college database (dbname: ecapdb when not given)
DROP PROCEDURE IF EXISTS uspLibraryBackUp//
CREATE PROCEDURE uspLibraryBackUp(IN p_DBPath VARCHAR(120), IN p_dbname VARCHAR(64))
BEGIN
  CALL uspBackUp(p_DBPath, IFNULL(p_dbname, 'ecapdb'), 'L');
END//
-- LibraryDataRestore
DROP PROCEDURE IF EXISTS uspLibraryDBRestore//
CREATE PROCEDURE uspLibraryDBRestore(IN p_DBPath VARCHAR(120))
BEGIN
  CALL uspRestore(p_DBPath, 'L');
END//
DELIMITER ;
