/*
 * Tests the LMSServices sync and read operations against a Redis and database shared by all tests,
 * so each test seeds rows under fresh ids from NewId. Service(false) builds a service that answers
 * only from the cache, while Service(true) lets reads fall back to the database. Syncs must run
 * before any cache-only read that expects data. A read of a roll number that has no entry gives
 * "No Data". A refused request gets a different reply depending on the operation.
 */
using System.Data;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class SyncTests
    {
        [Fact]
        public void SyncDataAll_CachesEachPrefix_AndTheReadsAnswerFromTheCache()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            // Seeds one row in each prefix table for the same test and roll number, so every entry
            // of Syncs finds data to cache.
            AddAllPrefixes(testRecId, rollNo);
            LMSServices service = Service(false);
            // Each Syncs row gives the prefix, key columns, entity name and query type, and all
            // four syncs must report success.
            foreach (string[] sync in Syncs)
                Assert.Equal("Sync Successful", service.SyncDataAll(AccessToken, sync[0], sync[1], sync[2], testRecId, sync[3], ""));

            Assert.Equal("Meena", service.GetStudentResult(rollNo, Dob).Name);
            // The cached score JSON holds RollNo, TestRecId and a column named after the roll
            // number that carries the seeded ScoreString.
            Assert.Equal("[{\"RollNo\":\"" + rollNo + "\",\"TestRecId\":\"" + testRecId + "\",\"Roll No.(" + rollNo + ")\":\"Physics 40/60\"}]",
                service.GetScorData(rollNo));
            string performance = service.GetPerformanceData(rollNo, testRecId);
            Assert.Contains("\"Subject\":\"Chemistry\"", performance);
            // The qAttempt column of the seeded performance row does not appear in the cached
            // JSON.
            Assert.DoesNotContain("qAttempt", performance);
            Assert.Contains("\"DifficultyLevel\":\"Tough\"", service.GetDifficultyLevelAnalysis(rollNo));
            // The generic read with prefix "Score" must give exactly the text that GetScorData
            // gives.
            Assert.Equal(service.GetScorData(rollNo), service.GetDataFromRedis(AccessToken, "Score", rollNo));

            // A second sync records no key twice.
            service.SyncDataAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", "");
            Assert.Equal("1", service.GetKeyCount(AccessToken, "", testRecId, "Score"));
        }

        [Fact]
        public void SyncDataAll_OfATestWithNoRows_IsUnsuccessful()
        {
            // A fresh TestRecId has no rows, so the procedure returns nothing to cache.
            Assert.Equal("Sync Unsuccessful", Service(false).SyncDataAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", NewId("T"), "P", ""));
        }

        [Fact]
        public void ARollNumberThatFailsToCache_LeavesTheNextOnesKeyAsItIs()
        {
            string failing = NewId("R"), next = NewId("R");
            // Builds by hand the two tables the sync reads: roll numbers first, then score-card
            // rows keyed by RollNo.
            var data = new DataSet();
            DataTable rollNos = data.Tables.Add();
            rollNos.Columns.Add("RollNo");
            rollNos.Rows.Add(failing);
            rollNos.Rows.Add(next);
            DataTable scoreCards = data.Tables.Add();
            scoreCards.Columns.Add("qAttempt");
            scoreCards.Columns.Add("RollNo");
            scoreCards.Columns.Add("ScoreString");
            // Longer than the JSON serializer takes: this roll number fails after its key was built.
            scoreCards.Rows.Add("5", failing, new string('x', 3000000));
            scoreCards.Rows.Add("5", next, "Maths 20/25");
            LMSServices service = Service(false);

            // Calling the sync method directly with this DataSet bypasses the database, and the
            // whole sync still reports success although one row fails.
            Assert.Equal("Sync Successful", service._syncData.ScoreDataRedis_Sync_All_New(data, "Score", "RollNo", NewId("T")));
            // Only the failing roll number is left uncached, and the one after it is cached
            // normally.
            Assert.Equal("No Data", service.GetScorData(failing));
            Assert.Contains("Maths 20/25", service.GetScorData(next));
        }

        [Fact]
        public void SyncDataSingle_OverwritesTheCachedEntryOfOneRollNumber()
        {
            string testRecId = NewId("T"), rollNo = NewId("R"), other = NewId("R");
            AddResult(testRecId, rollNo, "Old");
            AddScoreCard(testRecId, rollNo, "Old score");
            AddScoreCard(testRecId, other, "Other score");
            LMSServices service = Service(false);
            service.SyncDataAll(AccessToken, "Result", "RollNo, DOB", "Elvanex.tbl_ElvanexResult", testRecId, "", "");
            service.SyncDataAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", "");
            // These updates change the database after the full sync, so the cache keeps the old
            // values until a single sync refreshes them.
            Sql("UPDATE Elvanex.tbl_ElvanexResult SET Name = 'New' WHERE TestRecId = @p0", testRecId);
            // This update also changes the other roll number's row in the database.
            Sql("UPDATE Elvanex.tbl_ElvanexScoreCard SET ScoreString = 'New score' WHERE TestRecId = @p0", testRecId);

            Assert.Equal("Sync Successful", service.SyncDataSingle(AccessToken, "Result", "RollNo, DOB", "Elvanex.tbl_ElvanexResult", testRecId, "", rollNo));
            Assert.Equal("Sync Successful", service.SyncDataSingle(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", rollNo));

            Assert.Equal("New", service.GetStudentResult(rollNo, Dob).Name);
            Assert.Contains("\"Roll No. " + rollNo + "\":\"New score\"", service.GetScorData(rollNo));
            // The other roll number still has its old cached text, so the single sync touched only
            // rollNo.
            Assert.Contains("Other score", service.GetScorData(other));
            // Exactly one Redis key matches this roll number's Score key.
            Assert.Equal(1, service.GetRedisKeysCount(AccessToken, "Score" + rollNo));
        }

        [Fact]
        public void GetDataFromRedis_FallsBackToTheDatabase_OnlyWhenResultFromDBIsOn()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            AddScoreCard(testRecId, rollNo, "Biology 30/50");
            AddPerformance(testRecId, rollNo, "Botany");

            // With the fallback off, nothing is cached yet, so the read finds no data.
            Assert.Equal("No Data", Service(false).GetScorData(rollNo));
            LMSServices service = Service(true);
            Assert.Contains("\"ScoreString\":\"Biology 30/50\"", service.GetScorData(rollNo));
            Assert.Contains("\"Subject\":\"Botany\"", service.GetPerformanceData(rollNo, ""));
            // No difficulty row was seeded, so even the fallback finds nothing.
            Assert.Equal("No Data", service.GetDifficultyLevelAnalysis(rollNo));

            // What the database gave is now cached.
            Assert.Contains("Biology 30/50", Service(false).GetScorData(rollNo));
            // A read that found nothing in the database leaves no key behind.
            Assert.Equal(0, service.GetRedisKeysCount(AccessToken, "Difficulty" + rollNo));
        }

        [Fact]
        public void OperationsWithAWrongAccessToken_AreRefused()
        {
            LMSServices service = Service(true);

            // A wrong token is refused by every operation, and each one signals it its own way: a
            // message, 401, false, "Failed" or "Bad Request".
            Assert.Equal("Invalid request(401)", service.SyncDataAll("wrong", "Score", "RollNo", "Elvanex.usp_GetScoreCard", "1", "P", ""));
            Assert.Equal("Invalid request(401)", service.SyncDataSingle("wrong", "Score", "RollNo", "Elvanex.usp_GetScoreCard", "1", "P", "1"));
            Assert.Equal("Invalid request(401)", service.GetDataFromRedis("wrong", "Score", "1"));
            Assert.Equal(new[] { "Invalid request(401)" }, service.GetRedisKeys("wrong", "*"));
            Assert.Equal(401, service.GetRedisKeysCount("wrong", "*"));
            Assert.Equal(401, service.DeleteKeyFromRedis("wrong", "*"));
            Assert.Equal(401, service.GetRedisKeysCountByTestRecId("wrong", "*", "1", "", "Score"));
            Assert.False(service.DeleteRedisKeysByTestRecId("wrong", "1", "Score"));
            Assert.Equal("Failed", service.FlushData("wrong", "Score", "redis", "1", "list", "Elvanex.tbl_ElvanexScoreCard", "table"));
            Assert.Equal("Bad Request", service.SyncAll("wrong", "Score", "RollNo", "Elvanex.usp_GetScoreCard", "1", "P", ""));
            Assert.Equal("Bad Request", service.GetKeyCount("wrong", "", "1", "Score"));
            Assert.Equal("Bad Request", service.GetTransferCount("wrong", "1", ""));
        }
    }
}
