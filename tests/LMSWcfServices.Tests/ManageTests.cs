/*
 * Checks the management operations of LMSServices on tbl_ElvanexScoreCard. Each test tags its rows
 * with a fresh test id, so counts filtered by TestRecId see only those rows.
 */
using System;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class ManageTests
    {
        const string Table = "Elvanex.tbl_ElvanexScoreCard";

        [Fact]
        public void ExecuteUpdateOnManage_RunsEachQueryType()
        {
            string testRecId = NewId("T");
            string ofTest = "TestRecId = '" + testRecId + "'";
            AddScoreCard(testRecId, NewId("R"), "Before");
            // The procedure returns 'Success' only for 'ok', so the tests below can see that the
            // "P" type reports the procedure's own answer.
            Sql("CREATE OR REPLACE PROCEDURE Elvanex.test_ManageStatus(p_Value VARCHAR(20)) SELECT IF(p_Value = 'ok', 'Success', 'Failed')");
            LMSServices service = Service(false);

            Assert.False(service.ExecuteUpdateOnManage("wrong", Table, "ScoreString = 'Refused'", ofTest));
            // The count confirms that the refused call changed no row.
            Assert.Equal(0, service.GetETLCount(AccessToken, Table, ofTest + " AND ScoreString = 'Refused'"));
            Assert.True(service.ExecuteUpdateOnManage(AccessToken, Table, "ScoreString = 'Updated'", ofTest));
            Assert.Equal(1, service.GetETLCount(AccessToken, Table, ofTest + " AND ScoreString = 'Updated'"));
            // With "FQ" the query argument is a whole statement, and the table and condition are
            // empty.
            Assert.True(service.ExecuteUpdateOnManage(AccessToken, "", "UPDATE " + Table + " SET ScoreString = 'Full' WHERE " + ofTest, "", "FQ"));
            Assert.Equal(1, service.GetETLCount(AccessToken, Table, ofTest + " AND ScoreString = 'Full'"));
            Assert.False(service.ExecuteUpdateOnManage(AccessToken, "", "UPDATE NoSuchTable SET x = 1", "", "FQ"));
            Assert.True(service.ExecuteUpdateOnManage(AccessToken, "", "EXEC Elvanex.test_ManageStatus 'ok'", "", "P"));
            // A lower-case "p" still runs as a procedure; 'no' makes it return 'Failed', so the
            // call answers false.
            Assert.False(service.ExecuteUpdateOnManage(AccessToken, "", "EXEC Elvanex.test_ManageStatus 'no'", "", "p"));
            Assert.False(service.ExecuteUpdateOnManage(AccessToken, "", "EXEC Elvanex.NoSuchProcedure", "", "P"));
        }

        [Fact]
        public void EtlCounts_CountRowsAndDistinctRollNumbers()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            AddScoreCard(testRecId, rollNo, "A");
            AddScoreCard(testRecId, rollNo, "B");
            AddScoreCard(testRecId, NewId("R"), "C");
            LMSServices service = Service(false);

            Assert.Equal(3, service.GetETLCount(AccessToken, Table, "TestRecId = '" + testRecId + "'"));
            // Three rows over two roll numbers: the plain count gives 3 and the transfer count
            // gives 2, one for each distinct roll number.
            Assert.Equal(2, service.GetETLTransferCount(AccessToken, Table, "TestRecId = '" + testRecId + "'"));
            // An unknown table gives 404; a wrong token gives 401 from both counts.
            Assert.Equal(404, service.GetETLTransferCount(AccessToken, "NoSuchTable", "1 = 1"));
            Assert.Equal(401, service.GetETLCount("wrong", Table, "TestRecId = '" + testRecId + "'"));
            Assert.Equal(401, service.GetETLTransferCount("wrong", Table, "TestRecId = '" + testRecId + "'"));
        }

        [Fact]
        public void GetTransferCount_IsTheNumberOfKeysRecordedForTheTestAndPrefix()
        {
            string testRecId = NewId("T");
            AddScoreCard(testRecId, NewId("R"), "A");
            LMSServices service = Service(false);
            service.SyncAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", "");

            // One roll number synced under "Score" records one key; no key is recorded under
            // "Result".
            Assert.Equal("1", service.GetTransferCount(AccessToken, testRecId, "Score"));
            Assert.Equal("0", service.GetTransferCount(AccessToken, testRecId, "Result"));
        }
    }
}
