-- The database of LMSWcfServices (MariaDB), loaded by run.sh. Safe to load again.
CREATE DATABASE IF NOT EXISTS Elvanex;
USE Elvanex;

-- The cache keys recorded per test and prefix.
CREATE TABLE IF NOT EXISTS tbl_ElvanexResultRedisKeys (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    TestRecId VARCHAR(50) NOT NULL,
    Prefix VARCHAR(50) NOT NULL,
    RedisKey VARCHAR(250) NOT NULL,
    UNIQUE KEY UX_ElvanexResultRedisKeys (TestRecId, Prefix, RedisKey)
);

-- The users who may log in to the SOAP service, and the operations each may call.
CREATE TABLE IF NOT EXISTS tbl_ServiceUser (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(100) NOT NULL UNIQUE,
    Password VARCHAR(100) NOT NULL,
    RoleType VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_ServiceUserPermission (
    UserId INT NOT NULL,
    ClientName VARCHAR(100) NOT NULL,
    Operation VARCHAR(100) NOT NULL,
    PRIMARY KEY (UserId, ClientName, Operation)
);

-- Exam results, one row per roll number and test.
CREATE TABLE IF NOT EXISTS tbl_ElvanexResult (
    TestRecId VARCHAR(50) NOT NULL,
    SrNo INT NOT NULL,
    RollNo VARCHAR(50) NOT NULL,
    DOB DATE NOT NULL,
    Name VARCHAR(200),
    Fname VARCHAR(200),
    centername VARCHAR(200),
    Centercode VARCHAR(50),
    stream VARCHAR(100),
    `Rank` INT NOT NULL DEFAULT 0,
    StateRank INT NOT NULL DEFAULT 0,
    DisplayRemarks VARCHAR(500),
    regfee VARCHAR(50),
    admfee VARCHAR(50),
    tuitionfee VARCHAR(50),
    cashaward VARCHAR(50),
    CrsCode VARCHAR(50),
    PSID VARCHAR(50),
    TemplateDataHtml TEXT,
    PreparationLevelText VARCHAR(500),
    Technology_Examination_Fee VARCHAR(50),
    Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse VARCHAR(50),
    Eligible_CashAward_OneYear_LongTerm_DigitalCourse VARCHAR(50),
    ClassStudying VARCHAR(50),
    ClassOpted VARCHAR(50),
    Status VARCHAR(50),
    PRIMARY KEY (TestRecId, RollNo),
    KEY IX_ElvanexResult_RollNo_DOB (RollNo, DOB)
);

-- Score cards, performance and difficulty analysis: rows per roll number and test. The first
-- column, qAttempt, is left out of what is cached.
CREATE TABLE IF NOT EXISTS tbl_ElvanexScoreCard (
    qAttempt INT NOT NULL DEFAULT 0,
    RollNo VARCHAR(50) NOT NULL,
    TestRecId VARCHAR(50) NOT NULL,
    ExamStreamClass VARCHAR(100) NOT NULL DEFAULT '',
    ScoreString TEXT,
    KEY IX_ElvanexScoreCard (TestRecId, RollNo)
);

CREATE TABLE IF NOT EXISTS tbl_ElvanexPerformance (
    qAttempt INT NOT NULL DEFAULT 0,
    RollNo VARCHAR(50) NOT NULL,
    TestRecId VARCHAR(50) NOT NULL,
    Subject VARCHAR(100),
    MarksObtained DECIMAL(10,2),
    MaxMarks DECIMAL(10,2),
    Percentile DECIMAL(6,2),
    KEY IX_ElvanexPerformance (TestRecId, RollNo)
);

CREATE TABLE IF NOT EXISTS tbl_ElvanexDifficultyAnalysis (
    qAttempt INT NOT NULL DEFAULT 0,
    RollNo VARCHAR(50) NOT NULL,
    TestRecId VARCHAR(50) NOT NULL,
    DifficultyLevel VARCHAR(50),
    Attempted INT,
    Correct INT,
    KEY IX_ElvanexDifficultyAnalysis (TestRecId, RollNo)
);

-- The procedures that SyncDataAll and SyncDataSingle call with queryType "P": the roll numbers,
-- then their rows, of one test; an empty roll number or exam stream and class matches all.
DELIMITER //

CREATE OR REPLACE PROCEDURE usp_GetScoreCard(p_TestRecId VARCHAR(50), p_RollNo VARCHAR(50), p_ExamStreamClass VARCHAR(100))
BEGIN
    SELECT DISTINCT RollNo, TestRecId FROM tbl_ElvanexScoreCard
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo)
      AND (p_ExamStreamClass = '' OR ExamStreamClass = p_ExamStreamClass);
    SELECT qAttempt, RollNo, TestRecId, ScoreString FROM tbl_ElvanexScoreCard
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo)
      AND (p_ExamStreamClass = '' OR ExamStreamClass = p_ExamStreamClass);
END //

CREATE OR REPLACE PROCEDURE usp_GetPerformanceData(p_TestRecId VARCHAR(50), p_RollNo VARCHAR(50), p_ExamStreamClass VARCHAR(100))
BEGIN
    SELECT DISTINCT RollNo, TestRecId FROM tbl_ElvanexPerformance
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo);
    SELECT qAttempt, RollNo, TestRecId, Subject, MarksObtained, MaxMarks, Percentile FROM tbl_ElvanexPerformance
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo);
END //

CREATE OR REPLACE PROCEDURE usp_GetDifficultyAnalysis(p_TestRecId VARCHAR(50), p_RollNo VARCHAR(50), p_ExamStreamClass VARCHAR(100))
BEGIN
    SELECT DISTINCT RollNo, TestRecId FROM tbl_ElvanexDifficultyAnalysis
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo);
    SELECT qAttempt, RollNo, TestRecId, DifficultyLevel, Attempted, Correct FROM tbl_ElvanexDifficultyAnalysis
    WHERE TestRecId = p_TestRecId AND (p_RollNo = '' OR RollNo = p_RollNo);
END //

-- The number of cache keys recorded for a test and prefix; an empty prefix matches all.
CREATE OR REPLACE PROCEDURE GetTransferCount(p_TestRecId VARCHAR(50), p_Type VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS TransferCount FROM tbl_ElvanexResultRedisKeys
    WHERE TestRecId = p_TestRecId AND (p_Type = '' OR Prefix = p_Type);
END //

DELIMITER ;
