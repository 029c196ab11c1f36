-- One test log table per station of a project: {ProjectID} and {StationID} name it.
CREATE TABLE IF NOT EXISTS TBL_{ProjectID}_{StationID}_TestLog (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  StartTime DATETIME NOT NULL,
  TestResult TINYINT(1) NOT NULL DEFAULT 0,
  DUT_SN VARCHAR(64),
  AssemblySn VARCHAR(255),
  OrderID INT NULL,
  DateTime_2nd DATETIME NULL,
  UserID INT NULL,
  QA_FlowLog TEXT,
  QA_CheckResult VARCHAR(255)
);
