-- The database of the data-transfer part: the tables it reads and writes, in their plainest form,
-- and the program's user (App.config), who may also create the import's temporary database tempdb.
CREATE DATABASE IF NOT EXISTS rep2020 DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'rep2020'@'localhost' IDENTIFIED BY 'rep2020';
CREATE USER IF NOT EXISTS 'rep2020'@'127.0.0.1' IDENTIFIED BY 'rep2020';
GRANT ALL ON rep2020.* TO 'rep2020'@'localhost', 'rep2020'@'127.0.0.1';
GRANT ALL ON tempdb.* TO 'rep2020'@'localhost', 'rep2020'@'127.0.0.1';
USE rep2020;

-- Codes: levelNum 0 province, 1 city, 2 county, 3 below; JGS the count of schools under a region.
CREATE TABLE IF NOT EXISTS regioninfo (DQDM varchar(20) PRIMARY KEY, DQMC varchar(100), levelNum int NOT NULL DEFAULT 0, Ver bigint NOT NULL DEFAULT 0, JGS int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS regionfeitongji (DQDM varchar(20) PRIMARY KEY, DQMC varchar(100), levelNum int NOT NULL DEFAULT 0, Ver bigint NOT NULL DEFAULT 0);
-- ZXXLB 1: the school has merged schools, whose ZXXDM is its code.
CREATE TABLE IF NOT EXISTS schoolinfo (XXDM varchar(20) PRIMARY KEY, XXMC varchar(100), DQDM varchar(20), XXLBDM varchar(10), ZXXLB int NOT NULL DEFAULT 0, ZXXDM varchar(20), Ver bigint NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS regionclassificationinfo (DQDM varchar(20), FLDM varchar(10), FLMC varchar(100));
CREATE TABLE IF NOT EXISTS schoolclassificationinfo (XXDM varchar(20), FLDM varchar(10), FLMC varchar(100));

-- Report data; dwdm is the unit: a school's code, or a region's code for region rows.
CREATE TABLE IF NOT EXISTS j1 (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 int, c2 varchar(100));
CREATE TABLE IF NOT EXISTS transregionalschool (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), xxdm varchar(20), c1 int);
CREATE TABLE IF NOT EXISTS zc1 (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 decimal(14,2));
CREATE TABLE IF NOT EXISTS j3 (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 int);
CREATE TABLE IF NOT EXISTS j4 (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 int);
CREATE TABLE IF NOT EXISTS j5 (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 int);
CREATE TABLE IF NOT EXISTS fxblastyear (RecordID int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), c1 int);

-- Validation tips of the analysis tables, their copy as received, report attachments, entry state.
CREATE TABLE IF NOT EXISTS fxbvalidtip (id int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), tip varchar(200));
CREATE TABLE IF NOT EXISTS fxbvalidtiporiginal (id int AUTO_INCREMENT PRIMARY KEY, dqdm varchar(20), dwdm varchar(20), tip varchar(200));
CREATE TABLE IF NOT EXISTS fxbg (DQDM varchar(20) PRIMARY KEY, FileName varchar(200), FileFormat varchar(20), FileSize int, InputTime datetime, FileContent longblob);
CREATE TABLE IF NOT EXISTS jblrzt (dwdm varchar(20), dqdm varchar(20), zdyzt int);
