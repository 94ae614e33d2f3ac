-- Schema of the rink's records database, created by the first start.
CREATE TABLE 性別マスタ (性別ID INTEGER PRIMARY KEY, 性別 TEXT);
INSERT INTO 性別マスタ VALUES (1, '男'), (2, '女');
CREATE TABLE グループマスタ (グループID INTEGER PRIMARY KEY, グループ TEXT);
CREATE TABLE 会場マスタ (会場ID INTEGER PRIMARY KEY, 会場 TEXT);
CREATE TABLE 距離マスタ (距離ID INTEGER PRIMARY KEY, 距離 INTEGER);
CREATE TABLE レースマスタ (レースID INTEGER PRIMARY KEY, レース TEXT);
CREATE TABLE レーンマスタ (レーンID INTEGER PRIMARY KEY, レーン TEXT);
INSERT INTO レーンマスタ VALUES (1, 'イン'), (2, 'アウト');
CREATE TABLE 選手DB (選手ID INTEGER PRIMARY KEY, 氏名 TEXT, ﾌﾘｶﾞﾅ TEXT, 生年月日 DATETIME, 性別ID INTEGER, グループID INTEGER);
CREATE TABLE 大会DB (大会ID INTEGER PRIMARY KEY, 大会 TEXT, 日付 DATETIME, 会場ID INTEGER);
CREATE TABLE 競技DB (競技ID INTEGER PRIMARY KEY, 競技 TEXT, 距離 INTEGER);
CREATE TABLE 記録DB (記録ID INTEGER PRIMARY KEY, 大会ID INTEGER, 選手ID INTEGER, 競技ID INTEGER, 記録 DOUBLE);
CREATE TABLE ラップタイムDB (記録ID INTEGER, レースID INTEGER, レーンID INTEGER, 距離 INTEGER, ラップタイム DOUBLE, 登録日時 DATETIME, 登録者ID TEXT);
CREATE VIEW 選手情報 AS SELECT 選手DB.選手ID, 選手DB.氏名, 選手DB.ﾌﾘｶﾞﾅ, 選手DB.生年月日, 選手DB.性別ID, 性別マスタ.性別, 選手DB.グループID, グループマスタ.グループ
  FROM (選手DB LEFT JOIN 性別マスタ ON 選手DB.性別ID = 性別マスタ.性別ID) LEFT JOIN グループマスタ ON 選手DB.グループID = グループマスタ.グループID;
CREATE VIEW 大会情報 AS SELECT 大会DB.大会ID, 大会DB.大会, 大会DB.日付, 大会DB.会場ID, 会場マスタ.会場
  FROM 大会DB LEFT JOIN 会場マスタ ON 大会DB.会場ID = 会場マスタ.会場ID;
CREATE VIEW 競技情報 AS SELECT 競技ID, 競技, 距離 FROM 競技DB;
