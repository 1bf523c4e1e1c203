-- The hospital database for MariaDB, standing in for SQL Server: just the tables, views,
-- sequences and function that the plug-in names, with the columns its SQL reads or writes.
-- Every statement keeps what is there, so loading it again loses no rows.
CREATE DATABASE IF NOT EXISTS HealthCare CHARACTER SET utf8mb4;
USE HealthCare;

CREATE TABLE IF NOT EXISTS MedExpanItem (
  RecordId INT PRIMARY KEY,
  OrderNo VARCHAR(30),
  ItemNo VARCHAR(30),
  PairItemNo VARCHAR(30),
  UsageNo VARCHAR(10),
  OrderType VARCHAR(4),
  ItemCode VARCHAR(30),
  ItemName VARCHAR(100),
  ExecStatus INT NOT NULL DEFAULT 0,
  Mark CHAR(1),
  CheckStatus INT,
  CheckUser VARCHAR(20),
  CheckTime DATETIME,
  StatusChangeUser VARCHAR(20),
  StatusChangeTime DATETIME,
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME,
  ExecuteUserId1 VARCHAR(20),
  ExecuteUserName1 VARCHAR(50),
  ExecuteUserId2 VARCHAR(20),
  ExecuteUserName2 VARCHAR(50),
  ExecuteTime DATETIME,
  ExecTagId VARCHAR(100),
  ExecTagName VARCHAR(100),
  ExecQty VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS MedExpanOrder (
  RecordId INT PRIMARY KEY,
  OrderNo VARCHAR(30),
  VisitNo VARCHAR(30),
  PreExecTime DATETIME,
  ExecTime DATETIME,
  ExecLoc VARCHAR(20),
  ExecLocName VARCHAR(100),
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME
);

CREATE TABLE IF NOT EXISTS MedOrder (
  OrderNo VARCHAR(30) PRIMARY KEY,
  VisitNo VARCHAR(30),
  ExecUser VARCHAR(20),
  ExecTime DATETIME,
  ExecLoc VARCHAR(20),
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME
);

CREATE TABLE IF NOT EXISTS MedItem (
  ItemNo VARCHAR(30) PRIMARY KEY,
  OrderNo VARCHAR(30),
  PairItemNo VARCHAR(30),
  UsageNo VARCHAR(10),
  `Usage` VARCHAR(50),
  OrderType VARCHAR(4),
  IsChemo VARCHAR(1),
  TotDrugQty DECIMAL(18,4),
  LongOrTempFlag VARCHAR(2),
  OrderStatus VARCHAR(4),
  TreatStatus VARCHAR(4),
  TreatTime DATETIME,
  StatusChangeUser VARCHAR(20),
  StatusChangeTime DATETIME,
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME,
  ExecuteUserId1 VARCHAR(20),
  ExecuteUserName1 VARCHAR(50),
  ExecuteUserId2 VARCHAR(20),
  ExecuteUserName2 VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS VisitRecord (
  VisitNo VARCHAR(30) PRIMARY KEY,
  VisitType VARCHAR(4)
);

CREATE TABLE IF NOT EXISTS Employee (
  EmpCode VARCHAR(20) PRIMARY KEY,
  EmpNo VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS Department (
  DepartNo VARCHAR(20) PRIMARY KEY,
  DepartName VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS SiteParamCtrl (
  SiteNo VARCHAR(10),
  ParamID VARCHAR(100),
  ParamValue VARCHAR(200),
  IsDel INT
);

CREATE TABLE IF NOT EXISTS VitalSigns (
  VitalSignsID VARCHAR(10) PRIMARY KEY,
  VisitNo VARCHAR(30),
  Type INT,
  takeDateTime DATETIME,
  takeTimePoint VARCHAR(20),
  ChartNo VARCHAR(30),
  InfantFlag INT,
  DepartNo VARCHAR(20),
  DivNo VARCHAR(20),
  BedNo VARCHAR(20),
  TemperatureType INT,
  Temperature DECIMAL(5,2),
  TempAfterCooling DECIMAL(5,2),
  Pulse DECIMAL(6,2),
  Respiration DECIMAL(6,2),
  TempMax DECIMAL(5,2),
  TempMaxAfterCooling DECIMAL(5,2),
  HeartRate DECIMAL(6,2),
  Event VARCHAR(50),
  EventRemark VARCHAR(200),
  Urine VARCHAR(20),
  Stool VARCHAR(20),
  Systolic DECIMAL(6,2),
  Diastolic DECIMAL(6,2),
  Input VARCHAR(50),
  Output VARCHAR(50),
  Weight VARCHAR(20),
  Height VARCHAR(20),
  PtName VARCHAR(50),
  UpdateUserId VARCHAR(20),
  UpdateDate DATETIME,
  CurrentDivNo VARCHAR(20),
  CurrentDepartNo VARCHAR(20),
  CurrentBedNo VARCHAR(20),
  TimeOfPreg INT,
  Lactation INT
);

CREATE TABLE IF NOT EXISTS InpPtBodyRecord (
  VisitNo VARCHAR(30),
  ChartNo VARCHAR(30),
  MeasureDate DATETIME,
  PtHeight DECIMAL(6,2),
  PtWeight DECIMAL(6,2),
  Temperature DECIMAL(5,2),
  Pulse DECIMAL(6,2),
  Respiration DECIMAL(6,2),
  Systolic DECIMAL(6,2),
  Diastolic DECIMAL(6,2),
  HeartRate DECIMAL(6,2),
  RiskOfFalling VARCHAR(20),
  Lactation INT,
  Gestation INT,
  TimeOfPreg INT,
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME
);

CREATE TABLE IF NOT EXISTS MedItemExpandChange (
  ChargeID BIGINT PRIMARY KEY,
  RecordId VARCHAR(20),
  PreExecTime DATETIME,
  ExecTime DATETIME,
  ItemNo VARCHAR(30),
  OrderNo VARCHAR(30),
  VisitNo VARCHAR(30),
  ChartNo VARCHAR(30),
  PtName VARCHAR(50),
  Ward VARCHAR(20),
  DivNo VARCHAR(20),
  DivName VARCHAR(100),
  DepartNo VARCHAR(20),
  DepartName VARCHAR(100),
  BedNo VARCHAR(20),
  RoomBed VARCHAR(20),
  ItemCode VARCHAR(30),
  ItemName VARCHAR(100),
  ItemChargeId VARCHAR(30),
  ItemChargeCode VARCHAR(30),
  ItemChargeName VARCHAR(100),
  ItemChargeNum DECIMAL(18,4),
  ItemChargeIsSelf VARCHAR(4),
  ExpandItemChargeID VARCHAR(30),
  ExpandItemChargeCode VARCHAR(30),
  ExpandItemChargeName VARCHAR(100),
  ExpandItemNum DECIMAL(18,4),
  ExpandItemIsSelf VARCHAR(4),
  IsMakeup INT,
  IsDrug BOOLEAN,
  UpdateUser VARCHAR(20),
  UpdateTime DATETIME
);

-- Views on the hospital side; plain tables are their plainest working form.
CREATE TABLE IF NOT EXISTS V_Select_InPatient (
  VisitNo VARCHAR(30) PRIMARY KEY,
  ChartNo VARCHAR(30),
  PtName VARCHAR(50),
  DivNo VARCHAR(20),
  DivName VARCHAR(100),
  Ward VARCHAR(20),
  DepartNo VARCHAR(20),
  DepartName VARCHAR(100),
  BedNo VARCHAR(20),
  RoomBed VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS V_In_OrderCharge (
  ChargeID VARCHAR(30),
  ItemNo VARCHAR(30),
  FeeItemCode VARCHAR(30),
  FeeItemName VARCHAR(100),
  number DECIMAL(18,4),
  IsSelf VARCHAR(4),
  IsDel INT
);

CREATE TABLE IF NOT EXISTS V_In_ExpandOrderCharge (
  ChargeId VARCHAR(30),
  RecordId INT,
  VisitNo VARCHAR(30),
  FeeItemCode VARCHAR(30),
  FeeItemName VARCHAR(100),
  number DECIMAL(18,4),
  StandardPrice DECIMAL(18,4),
  IsSelf VARCHAR(4)
);

CREATE SEQUENCE IF NOT EXISTS Seq_VitalSigns_ID;
CREATE SEQUENCE IF NOT EXISTS Seq_MedItemExpandCharge_ChargeID;

CREATE FUNCTION IF NOT EXISTS GetDepartName(code VARCHAR(20)) RETURNS VARCHAR(100) READS SQL DATA
  RETURN (SELECT DepartName FROM Department WHERE DepartNo = code);
