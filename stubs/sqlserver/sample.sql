-- Sample databases for the SQL Server stand-in (stubs/sqlserver), loaded once by start.sh with psql.
-- One PostgreSQL database per SQL Server database (named in lower case), tables in schema dbo,
-- names spelled as SQL Server has them. Text is citext, so it compares without regard to case.
CREATE ROLE shipweight LOGIN SUPERUSER PASSWORD 'shipweight';
CREATE DATABASE master OWNER shipweight;
CREATE DATABASE sw OWNER shipweight;
CREATE DATABASE wdb OWNER shipweight;

-- The project database: projects P1 and P2, users anna and '' (all users); P3/24 has only its WDB.
\connect sw
CREATE EXTENSION citext;
CREATE SCHEMA dbo;
CREATE TABLE dbo."CodeType" ("ProjectID" citext, "CodeType" citext, "Title" citext);
INSERT INTO dbo."CodeType" VALUES
  ('P1', 'Phase', 'Build phase'),
  ('P1', 'Zone', NULL),
  ('P2', 'Phase', 'Phase');

CREATE TABLE dbo."Variables" ("ProjectID" citext, "sKey" citext, "sValue" citext, "sRegUser" citext);
INSERT INTO dbo."Variables" VALUES
  ('P1', 'ItemWeightDecimals', '1', 'anna'),
  ('P1', 'ItemLCGDecimals', '2', 'anna'),
  ('P1', 'ItemWeightDecimals', '3', ''),
  ('P1', 'ItemVCGDecimals', '2', ''),
  ('P1', 'ItemTCGDecimals', '2', ''),
  ('P1', 'ItemLCGMinDecimals', '1', ''),
  ('P1', 'ItemLCGMaxDecimals', '1', ''),
  ('P1', 'ItemTCGMinDecimals', '1', ''),
  ('P1', 'ItemTCGMaxDecimals', '1', ''),
  ('P1', 'ItemVCGMinDecimals', '1', ''),
  ('P1', 'ItemVCGMaxDecimals', '1', ''),
  ('P1', 'Qty1Decimals', '0', ''),
  ('P1', 'Qty1Title', 'Count', ''),
  ('P1', 'Unit', '0', ''),
  ('P1', 'WDB', 'WDB', ''),
  ('P2', 'Unit', '1', ''),
  ('P2', 'ItemWeightDecimals', '0', ''),
  ('P2', 'ItemLCGDecimals', '1', ''),
  ('P2', 'Qty1Title', 'Pieces', ''),
  ('P2', 'WDB', 'WDB', ''),
  ('P3/24', 'WDB', 'WDB', '');

CREATE TABLE dbo."ITEM" ("ProjectID" citext, "WgtGrp" citext, "ItemNo" int, "Description" citext, "RegUser" citext,
  "RegDate" timestamp, "NoOff" int, "Factor" float8, "Length" float8, "Width" float8, "UnitWeight" float8, "Weight" float8,
  "VCG" float8, "LCG" float8, "TCG" float8, "VCG_min" float8, "VCG_max" float8, "LCG_min" float8, "LCG_max" float8,
  "TCG_min" float8, "TCG_max" float8, "Phase" citext, "Zone" citext);
INSERT INTO dbo."ITEM" VALUES
  ('P1', '12', 2, 'Web frames', 'anna', '2024-01-11 09:30', 4, 1, 8, 1.5, 200, 800, 3, 30, 0, 1, 5, 25, 35, -4, 4, 'B', 'Mid'),
  ('P1', '11', 1, 'Shell plating', 'anna', '2024-01-10 08:00', 1, 1, 20, 10, 1500, 1500, 2, 10, 0, 0, 4, 0, 20, -5, 5, 'A', 'Aft'),
  ('P1', '21', 3, 'Main engine', 'anna', '2024-02-01 12:00', 1, 1, 6, 3, 12000, 12000, 2.5, 15, 0, 1, 4, 12, 18, -2, 2, 'A', 'Aft'),
  ('P1', '22', 4, 'Fuel pipe', 'anna', '2024-02-03 15:45', 10, 1, 2, 0.1, 5, 50, 6, 40.5, 1.25, NULL, NULL, NULL, NULL, NULL, NULL, 'B', NULL),
  ('P2', '11', 1, 'Deck plating', 'anna', '2024-03-01 10:00', 1, 1, 30, 12, 2000, 2000, 8, 15, 0, 7.5, 8.5, 0, 30, -6, 6, 'A', NULL),
  ('P2', '21', 2, 'Generator', 'anna', '2024-03-02 11:00', 2, 1, 3, 2, 1500, 3000, 3, 20, -2, 2, 4, 18, 22, -3, -1, 'B', NULL);

-- The weight database: two weight-group systems, rows not in ID order, each root with sPostOver NULL.
\connect wdb
CREATE EXTENSION citext;
CREATE SCHEMA dbo;
CREATE TABLE dbo."POST" ("sPostID" citext, "sPostName" citext, "sPostOver" citext, "SystemID" citext);
INSERT INTO dbo."POST" VALUES
  ('21', 'Main engine', '2', 'SFI'),
  ('A1', 'Structure', 'A', 'SWBS'),
  ('1', 'Hull', 'SHIP', 'SFI'),
  ('22', 'Piping', '2', 'SFI'),
  ('SHIP', 'Ship', NULL, 'SFI'),
  ('12', 'Frames', '1', 'SFI'),
  ('A', 'Ship by SWBS', NULL, 'SWBS'),
  ('2', 'Machinery', 'SHIP', 'SFI'),
  ('11', 'Shell', '1', 'SFI');
