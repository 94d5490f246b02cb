-- Base schema of the ObdaNo database (MariaDB/MySQL, utf8mb4, lower_case_table_names=1).
-- The code never creates its tables (the installer shipped a ready data folder), so this script
-- builds them: one table per entity, named as the code names it, Id INT AUTO_INCREMENT PRIMARY KEY
-- and the audit columns of Domain.Model.Entities.EntityBase, column types from the property types
-- (string -> VARCHAR, int -> INT, byte -> TINYINT UNSIGNED, short -> SMALLINT, bool -> TINYINT(1),
-- DateTime -> DATETIME, TimeOnly -> TIME, decimal -> DECIMAL). Non-nullable value types are
-- NOT NULL DEFAULT 0. DbServices.UpdateDb runs against it at every start and seeds the rest
-- (Admin operator, default room type, building, customer types).

CREATE TABLE AreaInfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AreaCode INT NOT NULL DEFAULT 0,
  AreaName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE BillInfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BillNo VARCHAR(64) NULL,
  BillState TINYINT UNSIGNED NULL,
  BillType INT NULL,
  BillDate INT NULL,
  CheckInTypeCode VARCHAR(64) NULL,
  GuestNo VARCHAR(128) NULL,
  GuestName VARCHAR(128) NULL,
  IDType VARCHAR(64) NULL,
  IDCode VARCHAR(128) NULL,
  InDate DATETIME NULL,
  PlanOutDate DATETIME NULL,
  RealOutDate DATETIME NULL,
  CalcPriceType INT NULL,
  Locked TINYINT(1) NULL,
  LockTime DATETIME NULL,
  LockHost VARCHAR(128) NULL,
  LockUserName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  Operator VARCHAR(128) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL,
  KEY IX_BillInfo_BillNo (BillNo)
);

CREATE TABLE BillRooms (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BillNo VARCHAR(64) NULL,
  BuildingCode VARCHAR(16) NULL,
  LayerCode VARCHAR(16) NULL,
  RoomCode VARCHAR(16) NULL,
  SubRoomCode VARCHAR(16) NULL,
  RoomName VARCHAR(128) NULL,
  RoomTypeId INT NULL,
  Price DECIMAL(18,2) NULL,
  CalcPriceType INT NULL,
  InDate DATETIME NULL,
  PlanOutDate DATETIME NULL,
  RealOutDate DATETIME NULL,
  CheckInTypeCode VARCHAR(64) NULL,
  MakeCardCount INT NULL,
  ReturnCardCount INT NULL,
  CheckInWithOutCard INT NULL,
  CheckOutWithOutCard INT NULL,
  Status TINYINT UNSIGNED NULL,
  ExtRooms VARCHAR(4000) NULL,
  ExtRoomsLockNoList VARCHAR(4000) NULL,
  Area1 INT NULL,
  Area2 INT NULL,
  FloorList VARCHAR(1024) NULL,
  Operator VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  PMSLineId INT NULL,
  WeChatCodeUrl VARCHAR(1024) NULL,
  PhoneNumber VARCHAR(64) NULL,
  NewPhoneNumber VARCHAR(64) NULL,
  OpenPwd VARCHAR(64) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL,
  KEY IX_BillRooms_BillNo (BillNo)
);

CREATE TABLE Building (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BuildingCode VARCHAR(16) NULL,
  BuildingName VARCHAR(128) NULL,
  LayQuantity SMALLINT NULL,
  BuildingReplaceNo VARCHAR(16) NULL,
  Remark VARCHAR(1024) NULL,
  IsMakeInstallCard TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE BuildingLayer (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BuildingCode VARCHAR(16) NULL,
  LayerCode VARCHAR(16) NULL,
  LayerName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  IsMakeInstallCard TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE CardConsumeOrders (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AutoCode INT NOT NULL DEFAULT 0,
  TypeCode TINYINT UNSIGNED NOT NULL DEFAULT 0,
  OrderTimes INT NULL,
  LeftTimes INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE CardConsumeRecords (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AutoCode INT NOT NULL DEFAULT 0,
  TypeCode TINYINT UNSIGNED NOT NULL DEFAULT 0,
  SeqNo INT NOT NULL DEFAULT 0,
  ConsumeCount INT NULL,
  ConsumeDateTime DATETIME NULL,
  OrderTimes INT NULL,
  LeftTimes INT NULL,
  IDDate INT NOT NULL DEFAULT 0,
  Operator VARCHAR(128) NULL,
  WorkStation VARCHAR(128) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE CardConsumeType (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TypeCode TINYINT UNSIGNED NOT NULL DEFAULT 0,
  ConsumeName VARCHAR(128) NULL,
  DefaultAmount INT NULL,
  CountByCheckInDay TINYINT(1) NULL,
  StartTime TIME NULL,
  EndTime TIME NULL,
  CardInvalidAtTimeToday TINYINT(1) NULL,
  Enabled TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE CardState (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CardCode VARCHAR(8) NOT NULL DEFAULT '',
  State INT NULL,
  LastMakeCardAutoCode INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL,
  KEY IX_CardState_CardCode (CardCode)
);

-- As DbServices.UpdateScheme creates it (IF NOT EXISTS there); its triggers come from DbServices.
CREATE TABLE CardStateLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CardStateId INT,
  CardCode VARCHAR(8) DEFAULT '' NOT NULL,
  State INT(10) NULL,
  LastMakeCardAutoCode INT(10) NULL,
  Action CHAR(1),
  IsProcess BIT,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE CardUsersInfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserID VARCHAR(64) NULL,
  Sex TINYINT(1) NOT NULL DEFAULT 0,
  UserName VARCHAR(128) NULL,
  PositionName VARCHAR(128) NULL,
  Grade VARCHAR(128) NULL,
  Contact VARCHAR(128) NULL,
  Nation VARCHAR(64) NULL,
  DeptID INT NULL,
  DeptName VARCHAR(128) NULL,
  IDType VARCHAR(64) NULL,
  IDCode VARCHAR(128) NULL,
  IssuedCard TINYINT(1) NULL,
  StartTime DATETIME NULL,
  EndTime DATETIME NULL,
  Leaved TINYINT(1) NULL,
  RoomName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  RealLeavedTime DATETIME NULL,
  UseOnceOnly TINYINT(1) NULL,
  IssueCardTime DATETIME NULL,
  Area1 INT NULL,
  Area2 INT NULL,
  OpenDoubleLock TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- EndTimeString is a stored column: DbServices.UpdateData inserts into it.
CREATE TABLE CustomerType (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TypeCode VARCHAR(64) NULL,
  TypeName VARCHAR(128) NULL,
  Enabled TINYINT(1) NULL,
  CalcPriceType INT NULL,
  StartTime TIME NULL,
  EndTime TIME NULL,
  EndTimeString VARCHAR(8) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE DatabaseBackupLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DatabaseName VARCHAR(128) NULL,
  BackupTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  BackupStatus INT NOT NULL DEFAULT 0,
  BackupType INT NOT NULL DEFAULT 0,
  BackupFileName VARCHAR(260) NULL,
  BackupFilePath VARCHAR(1024) NULL,
  BackupFileSize BIGINT NOT NULL DEFAULT 0,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE Department (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DeptID INT NOT NULL DEFAULT 0,
  DeptName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  PDeptID INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE Employees (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpID VARCHAR(64) NULL,
  EmpName VARCHAR(128) NULL,
  DeptID INT NULL,
  OptPSW VARCHAR(256) NULL,
  IsOperator TINYINT(1) NULL,
  AddDatetime DATETIME NULL,
  IsLeave TINYINT(1) NULL,
  Remark VARCHAR(1024) NULL,
  AccessGroupCode VARCHAR(128) NULL,
  IsOnline TINYINT(1) NULL,
  LastLoginWorkStationId INT NOT NULL DEFAULT 0,
  LastLoginTime DATETIME NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE FidelioClients (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Ip VARCHAR(64) NULL,
  Port INT NOT NULL DEFAULT 0,
  State TINYINT UNSIGNED NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE FidelioKeyCoders (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Ip VARCHAR(64) NULL,
  Port INT NULL,
  State TINYINT UNSIGNED NULL,
  CommPswd VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- JasonSenders is no EntityBase: no audit columns.
CREATE TABLE JasonSenders (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Ip VARCHAR(64) NULL,
  Port INT NULL,
  State TINYINT UNSIGNED NULL,
  Remark VARCHAR(1024) NULL
);

CREATE TABLE KeyCardReplaceNo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CardTypeCode TINYINT UNSIGNED NOT NULL DEFAULT 0,
  RoomInfoId INT NULL,
  ReplaceNo TINYINT UNSIGNED NOT NULL DEFAULT 0,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE LastBillNo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Header VARCHAR(16) NULL,
  IDDate INT NOT NULL DEFAULT 0,
  LastBillno INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE MakeCardRecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AutoCode INT NOT NULL DEFAULT 0,
  CardCode VARCHAR(8) NULL,
  CardTypeCode TINYINT UNSIGNED NULL,
  CardType VARCHAR(64) NULL,
  KeyType VARCHAR(64) NULL,
  CheckInTypeCode VARCHAR(64) NULL,
  UserID VARCHAR(64) NULL,
  UserName VARCHAR(128) NULL,
  IDType VARCHAR(64) NULL,
  IDCode VARCHAR(128) NULL,
  CheckInDate DATETIME NULL,
  CheckOutDate DATETIME NULL,
  IntoRoomSumDay INT NULL,
  BuildingCode VARCHAR(16) NULL,
  Building VARCHAR(128) NULL,
  LayerList VARCHAR(1024) NULL,
  RoomCode VARCHAR(16) NULL,
  SubRoomCode VARCHAR(16) NULL,
  RoomName VARCHAR(128) NULL,
  RoomType VARCHAR(128) NULL,
  LockType INT NULL,
  LockNoList VARCHAR(4000) NULL,
  MakeCardDate DATETIME NULL,
  ReturnCardDate DATETIME NULL,
  DisableDate DATETIME NULL,
  LostOrderDate DATETIME NULL,
  LostCardCode VARCHAR(8) NULL,
  LostCardDate DATETIME NULL,
  ReplaceNo TINYINT UNSIGNED NULL,
  AreaList VARCHAR(1024) NULL,
  ExtFloorList VARCHAR(1024) NULL,
  ExtRooms VARCHAR(4000) NULL,
  CanOpenDBLock TINYINT(1) NULL,
  ChanelMode TINYINT(1) NULL,
  TimeSection1 VARCHAR(64) NULL,
  TimeSection2 VARCHAR(64) NULL,
  TimeSection3 VARCHAR(64) NULL,
  BillNo VARCHAR(64) NULL,
  IsPlanOrder TINYINT(1) NULL,
  HasConsumeOrders TINYINT(1) NULL,
  IDDate INT NULL,
  KeyCoder TINYINT UNSIGNED NULL,
  Operator VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL,
  KEY IX_MakeCardRecord_CardCode (CardCode),
  KEY IX_MakeCardRecord_AutoCode (AutoCode)
);

CREATE TABLE NeedForIssueCard (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  SeqNo INT NULL,
  Uploaded TINYINT(1) NULL,
  MissionStatus INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- OpenLockType is a string in the entity (parsed to a number in the query).
-- DbServices.UpdateScheme drops an index named AutoCode here if one exists.
CREATE TABLE OpenLockRecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AutoCode INT NULL,
  LockNo VARCHAR(64) NULL,
  BuildingNo VARCHAR(16) NULL,
  CardCode VARCHAR(8) NULL,
  UserName VARCHAR(128) NULL,
  OpenLockType VARCHAR(16) NULL,
  OpenLockTime DATETIME NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE PaperType (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TypeCode VARCHAR(64) NULL,
  TypeName VARCHAR(128) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- Named in the uninstaller's truncate list; no entity or query in the code reads it.
CREATE TABLE PMSCheckOutOrder (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- ReaderSN/ClientSN/Remark/IsDisabled as DbServices.UpdateScheme would add them (it skips them when IsDisabled exists).
CREATE TABLE Readers (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  ReaderSN VARCHAR(128) DEFAULT '' NOT NULL,
  ClientSN VARCHAR(128) DEFAULT '' NOT NULL,
  RegistDate DATETIME NULL,
  Remark VARCHAR(1024) NULL,
  IsDisabled TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE RoomCardCodeList (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BuildingCode VARCHAR(16) NULL,
  LayerCode VARCHAR(16) NULL,
  RoomCode VARCHAR(16) NULL,
  SubRoomCode VARCHAR(16) NULL,
  CardCode VARCHAR(8) NULL,
  CardType TINYINT UNSIGNED NULL,
  KeyType VARCHAR(64) NULL,
  UserName VARCHAR(128) NULL,
  IDType VARCHAR(64) NULL,
  IDCode VARCHAR(128) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- Named in the uninstaller's truncate list: same columns as RoomCardCodeList.
CREATE TABLE RoomCardCodeList_History LIKE RoomCardCodeList;

CREATE TABLE RoomInfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BuildingCode VARCHAR(16) NULL,
  LayerCode VARCHAR(16) NULL,
  RoomCode VARCHAR(16) NULL,
  SubRoomCode VARCHAR(16) NULL,
  RoomName VARCHAR(128) NULL,
  RoomTypeId INT NOT NULL DEFAULT 0,
  Area1 INT NULL,
  Area2 INT NULL,
  Area4 INT NULL,
  RoomPrice DECIMAL(18,2) NULL,
  MaxCardCount INT NULL,
  CurrCardCount INT NULL,
  PlanMakeCardCount INT NULL,
  IsChanelMode TINYINT(1) NULL,
  IsGate TINYINT(1) NULL,
  InUsed TINYINT(1) NULL,
  StatusCode TINYINT UNSIGNED NULL,
  LayerSN SMALLINT NULL,
  LockNo VARCHAR(64) NULL,
  SecondLockNo VARCHAR(64) NULL,
  LockType TINYINT UNSIGNED NULL,
  BuildingReplaceNo VARCHAR(16) NULL,
  CheckInTypeCode VARCHAR(64) NULL,
  UsersList VARCHAR(1024) NULL,
  BillNo VARCHAR(64) NULL,
  CalcPriceType INT NULL,
  CheckInDate DATETIME NULL,
  CheckOutDate DATETIME NULL,
  LastCheckOutDate DATETIME NULL,
  StartCleanDate DATETIME NULL,
  StartOpenedDate DATETIME NULL,
  StartRepairDate DATETIME NULL,
  PlanCheckInDate DATETIME NULL,
  PlanCheckOutDate DATETIME NULL,
  Remark VARCHAR(1024) NULL,
  LockAbortTime DATETIME NULL,
  IsMakeInstallCard TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- Filled by the RoomInfo triggers below; RoomInfoHostedService reads the rows with IsProcess = 0.
CREATE TABLE RoomInfoLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  RoomInfoId INT NOT NULL DEFAULT 0,
  Action CHAR(1),
  IsProcess TINYINT(1) NOT NULL DEFAULT 0,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE RoomType (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TypeCode VARCHAR(64) NULL,
  TypeName VARCHAR(128) NULL,
  MaxCardCount INT NULL,
  RoomPrice DECIMAL(18,2) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysCardConsumePower (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  OperatorID VARCHAR(64) NULL,
  TypeCode TINYINT UNSIGNED NOT NULL DEFAULT 0,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysFunctions (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  FuncID INT NOT NULL DEFAULT 0,
  FuncName VARCHAR(128) NULL,
  Enabled TINYINT(1) NULL,
  GroupID TINYINT UNSIGNED NULL,
  SortID INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysFunctionsGroup (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  GroupID TINYINT UNSIGNED NULL,
  GroupName VARCHAR(128) NULL,
  SortID INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LogType VARCHAR(64) NULL,
  EntityName VARCHAR(128) NULL,
  EntityId INT NULL,
  OriginalValues TEXT NULL,
  CurrentValues TEXT NULL,
  Changes TEXT NULL,
  Description VARCHAR(2048) NULL,
  IPAddress VARCHAR(64) NULL,
  ComputerName VARCHAR(128) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysOperatorBuildingPower (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  OperatorID VARCHAR(64) NULL,
  BuildingCode VARCHAR(16) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysOperatorPower (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  OperatorID VARCHAR(64) NULL,
  FuncID INT NOT NULL DEFAULT 0,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SystemRegister (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  ReaderSn VARCHAR(128) NULL,
  RegisterType INT NULL,
  ApplicationCode VARCHAR(1024) NULL,
  PrimaryId VARCHAR(128) NULL,
  RegisterCode VARCHAR(1024) NULL,
  RegisterState INT NULL,
  RegisterIsFinish TINYINT(1) NULL,
  RegitserResult INT NULL,
  CancelRegisterState INT NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE SysVarDefine (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  GroupID VARCHAR(64) NULL,
  VarName VARCHAR(128) NULL,
  VarValue VARCHAR(4000) NULL,
  Remark VARCHAR(1024) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE Tenant (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TenantCode VARCHAR(64) NULL,
  TenantName VARCHAR(128) NULL,
  ContactEmail VARCHAR(128) NULL,
  PhoneNumber VARCHAR(64) NULL,
  Address VARCHAR(512) NULL,
  AuthorKey VARCHAR(1024) NULL,
  IsSyncEnable TINYINT(1) NULL,
  CreatedAt DATETIME NULL,
  UpdatedAt DATETIME NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE TenantSyncLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  StartSyncTime DATETIME NULL,
  EndSyncTime DATETIME NULL,
  IsSyncSuccess TINYINT(1) NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE TenantTableLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TableName VARCHAR(128) NULL,
  TableKeyName VARCHAR(128) NULL,
  TableKeyValue VARCHAR(128) NULL,
  Action INT NOT NULL DEFAULT 0,
  CreatedAt DATETIME NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

CREATE TABLE WorkStation (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  StationIp VARCHAR(64) NOT NULL DEFAULT '',
  StationType INT NOT NULL DEFAULT 0,
  StationName VARCHAR(128) NULL,
  CanAccessCloudServer TINYINT(1) NULL,
  IsOnline TINYINT(1) NULL,
  LastLoginEmployeeId INT NULL,
  LastLoginTime DATETIME NULL,
  CreateUser VARCHAR(128) NULL, CreateTime DATETIME NULL, UpdateUser VARCHAR(128) NULL, UpdateTime DATETIME NULL
);

-- RoomInfo -> RoomInfoLog, modelled on the CardState -> CardStateLog triggers of DbServices:
-- every insert/update/delete of a room logs its id with Action 'C'/'U'/'D', unprocessed.
DELIMITER //
CREATE TRIGGER RoomInfoInsertTrigger
    AFTER INSERT ON RoomInfo
    FOR EACH ROW
BEGIN
    INSERT INTO RoomInfoLog(RoomInfoId,Action,IsProcess) VALUES(NEW.Id,'C',0);
END//
CREATE TRIGGER RoomInfoUpdateTrigger
    AFTER UPDATE ON RoomInfo
    FOR EACH ROW
BEGIN
    INSERT INTO RoomInfoLog(RoomInfoId,Action,IsProcess) VALUES(NEW.Id,'U',0);
END//
CREATE TRIGGER RoomInfoDeleteTrigger
    AFTER DELETE ON RoomInfo
    FOR EACH ROW
BEGIN
    INSERT INTO RoomInfoLog(RoomInfoId,Action,IsProcess) VALUES(OLD.Id,'D',0);
END//
DELIMITER ;

-- Reference rows no code seeds. Function groups from ObdaNo.Domain.Shared.SysFunctionsGroupConsts
-- (GroupName = the localization key of the SysFunctionsGroup property).
INSERT INTO SysFunctionsGroup(Id,GroupID,GroupName,SortID) VALUES
(1,0,'CardManagement',1),
(2,1,'QueriesReports',2),
(3,2,'LockSetting',3),
(4,3,'SystemMaitenance',4),
(5,4,'CheckinManagement',5),
(6,5,'TimesConsumption',6),
(7,6,'LostOrCacel',7),
(8,7,'DataMaintenance',8),
(9,8,'Handsim',9);

-- Functions from ObdaNo.Domain.Shared.SysFunctionsConsts, Id = FuncID (SystemConfigServices reads
-- QueryById(55)/(36)). The repo holds no group of each function except 79 -> 8 (DbServices), so the
-- groups are assigned by name; SortID = FuncID (79 keeps DbServices' 4, 60 sorts first in its group).
-- FuncName = the const name, as DbServices writes it for 79 (EmployeesServices.GetAccess localizes it as a key).
INSERT INTO SysFunctions(Id,FuncID,FuncName,Enabled,GroupID,SortID) VALUES
(1,1,'更改登陆密码',1,3,1),
(2,2,'部门设置',1,3,2),
(3,3,'用户管理',1,3,3),
(4,4,'系统设置',1,3,4),
(5,5,'数据备份',1,7,5),
(6,6,'数据还原',1,7,6),
(7,7,'更改数据库密码_网络版可用_',1,3,7),
(8,8,'客房类别',1,2,8),
(9,9,'楼栋信息',1,2,9),
(10,10,'区域信息',1,2,10),
(11,11,'客房信息',1,2,11),
(12,12,'入住发卡',1,4,12),
(13,13,'无卡退房',1,4,13),
(14,14,'更改有效期',1,4,14),
(15,15,'更换客房',1,4,15),
(16,16,'挂失卡',1,6,16),
(17,17,'取消挂失卡',1,6,17),
(18,18,'总卡',1,0,18),
(19,19,'楼栋卡',1,0,19),
(20,20,'楼层卡',1,0,20),
(21,21,'应急卡',1,0,21),
(22,22,'房间设置卡',1,0,22),
(23,23,'区域设置卡',1,0,23),
(24,24,'清除区域卡',1,0,24),
(25,25,'清除卡',1,0,25),
(26,26,'锁体设置卡',1,0,26),
(27,27,'校时卡',1,0,27),
(28,28,'数据卡',1,0,28),
(29,29,'制卡记录',1,1,29),
(30,30,'卡片使用统计',1,1,30),
(31,31,'在住客人查询',1,1,31),
(32,32,'操作员报表',1,1,32),
(33,33,'查询无卡退房记录',1,1,33),
(34,34,'客人入住信息查询',1,1,34),
(35,35,'查看开门记录',1,1,35),
(36,36,'后备宾客卡',1,0,36),
(37,37,'退房卡',1,0,37),
(38,38,'多门卡',1,0,38),
(39,39,'退房_回收卡片',1,4,39),
(40,40,'更改房态',1,4,40),
(41,41,'预订入住',1,4,41),
(42,42,'补卡',1,4,42),
(43,43,'加房',1,4,43),
(44,44,'房态图显示设置',1,3,44),
(45,45,'自动备份设置',1,7,45),
(46,46,'数据清理',1,7,46),
(47,47,'制多门卡记录',1,1,47),
(48,48,'入住登记增加计次消费',1,5,48),
(49,49,'消费登记减少剩余次数',1,5,49),
(50,50,'计次消费卡管理',1,5,50),
(51,51,'消费记录查询',1,5,51),
(52,52,'消费类别定义',1,5,52),
(53,53,'客单查看',1,1,53),
(54,54,'楼层信息',1,2,54),
(55,55,'证件类型',1,3,55),
(56,56,'打开计次消费主窗口',1,5,56),
(57,57,'打开制卡主窗口',1,0,57),
(58,58,'查看锁体信息',1,2,58),
(59,59,'查看历史单据',1,1,59),
(60,60,'下载房间信息到手持机',1,8,1),
(61,61,'打开查询主窗口',1,1,61),
(62,62,'系统维护主窗口',1,3,62),
(63,63,'门锁设置主窗口',1,2,63),
(64,64,'数据维护主窗口',1,7,64),
(65,65,'打开主窗口',1,4,65),
(66,66,'应退房报表',1,1,66),
(67,67,'FIAS服务管理',1,3,67),
(68,68,'身份',1,3,68),
(69,69,'学位',1,3,69),
(70,70,'学历',1,3,70),
(71,71,'省份',1,3,71),
(72,72,'系统日志',1,3,72),
(73,73,'系统语言管理',1,3,73),
(74,74,'民族',1,3,74),
(75,75,'电梯卡',1,0,75),
(76,76,'入网卡',1,0,76),
(77,77,'退网卡',1,0,77),
(78,78,'客户类型',1,3,78),
(79,79,'登录手持机',1,8,4);

-- Department 1 (SystemConfigServices renames it to the company name; the Admin seed uses DeptID 1).
INSERT INTO Department(Id,DeptID,DeptName) VALUES (1,1,'');
