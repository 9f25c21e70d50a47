/*
 * Checks the cache-key operations of LMSServices against a live database and cache. Each test
 * first syncs rows with SyncDataAll and then looks at the keys written. Roll numbers and test ids
 * come from NewId, so the tests do not see each other's rows or keys, and patterns start with the
 * test's roll-number prefix. The tests cover pattern search and counting, deleting single keys,
 * counting and deleting by the test id recorded with a key, how the keys recorded by two syncs
 * relate, and flushing a test's rows together with its keys.
 */
using System.Linq;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class CacheKeyTests
    {
        /// <summary>
        /// Adds one score card per roll number and syncs them with prefix "Score" and key column
        /// "RollNo". The assertions below expect keys such as "Score" + roll number.
        /// </summary>
        static LMSServices SyncScoreCards(string testRecId, params string[] rollNos)
        {
            foreach (string rollNo in rollNos)
                AddScoreCard(testRecId, rollNo, "English 45/50");
            LMSServices service = Service(false);
            service.SyncDataAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", "");
            return service;
        }

        [Fact]
        public void CacheKeys_AreFoundCountedAndDeletedByPattern()
        {
            string rolls = NewId("R");
            LMSServices service = SyncScoreCards(NewId("T"), rolls + "1", rolls + "2");

            Assert.Equal(new[] { "Score" + rolls + "1", "Score" + rolls + "2" }, service.GetRedisKeys(AccessToken, "Score" + rolls + "*").OrderBy(k => k));
            Assert.Equal(2, service.GetRedisKeysCount(AccessToken, "Score" + rolls + "*"));
            Assert.Equal(1, service.DeleteKeyFromRedis(AccessToken, "Score" + rolls + "1"));
            // The key is gone after the first delete, so deleting it again counts 0.
            Assert.Equal(0, service.DeleteKeyFromRedis(AccessToken, "Score" + rolls + "1"));
            Assert.Equal(1, service.GetRedisKeysCount(AccessToken, "Score" + rolls + "*"));
        }

        [Fact]
        public void KeysRecordedForATest_AreCountedAndDeleted()
        {
            string testRecId = NewId("T"), rolls = NewId("R");
            LMSServices service = SyncScoreCards(testRecId, rolls + "1", rolls + "2");
            string pattern = "Score" + rolls + "*";

            Assert.Equal(2, service.GetRedisKeysCountByTestRecId(AccessToken, pattern, testRecId, "", "Score"));
            // An unrecorded test id counts 0 even though the pattern still matches this test's
            // keys.
            Assert.Equal(0, service.GetRedisKeysCountByTestRecId(AccessToken, pattern, NewId("T"), "", "Score"));
            Assert.True(service.DeleteRedisKeysByTestRecId(AccessToken, testRecId, "Score"));
            Assert.Equal(0, service.GetRedisKeysCount(AccessToken, pattern));
            Assert.False(service.DeleteRedisKeysByTestRecId(AccessToken, NewId("T"), "Score"));
        }

        [Fact]
        public void ALaterSync_RecordsItsOwnKeysAlone()
        {
            string first = NewId("T"), second = NewId("T");
            AddAllPrefixes(first, NewId("R"));
            AddAllPrefixes(second, NewId("R"));
            LMSServices service = Service(false);
            foreach (string[] sync in Syncs)
                service.SyncDataAll(AccessToken, sync[0], sync[1], sync[2], first, sync[3], "");
            // Removes the first test's recorded keys before the second sync. The second test's
            // count must then come from its own sync alone, and the first must stay at 0.
            Sql("DELETE FROM Elvanex.tbl_ElvanexResultRedisKeys WHERE TestRecId = @p0", first);
            foreach (string[] sync in Syncs)
                service.SyncDataAll(AccessToken, sync[0], sync[1], sync[2], second, sync[3], "");

            Assert.Equal("0", service.GetTransferCount(AccessToken, first, ""));
            Assert.Equal("4", service.GetTransferCount(AccessToken, second, ""));
        }

        [Fact]
        public void FlushData_DeletesTheTestsRowsAndCachedKeys()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            LMSServices service = SyncScoreCards(testRecId, rollNo);
            string table = "Elvanex.tbl_ElvanexScoreCard";

            // A cache type other than "redis", here "", answers "Failed". A test with nothing to
            // flush answers "Flush Un-successful".
            Assert.Equal("Failed", service.FlushData(AccessToken, "Score", "", testRecId, "list", table, "table"));
            Assert.Equal("Flush Successful", service.FlushData(AccessToken, "Score", "redis", testRecId, "list", table, "table"));
            Assert.Equal(0, service.GetETLCount(AccessToken, table, "TestRecId = '" + testRecId + "'"));
            Assert.Equal(0, service.GetRedisKeysCount(AccessToken, "Score" + rollNo));
            Assert.Equal("Flush Un-successful", service.FlushData(AccessToken, "Score", "redis", NewId("T"), "list", table, "table"));
        }
    }
}
