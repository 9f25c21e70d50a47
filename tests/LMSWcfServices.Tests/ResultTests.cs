/*
 * Checks where GetStudentResult finds a result: the database on a cache miss, then the cache, and
 * SyncDataRedis filling the cache from rows of roll number and date of birth.
 */
using System.Data;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class ResultTests
    {
        [Fact]
        public void GetStudentResult_ReadsTheDatabaseOnAMiss_ThenTheCache()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            AddResult(testRecId, rollNo, "Asha");

            Assert.Equal("Asha", Service(true).GetStudentResult(rollNo, Dob).Name);

            // The database rows are deleted, so the next reads can only succeed from the cache
            // filled by the first call.
            Sql("DELETE FROM Elvanex.tbl_ElvanexResult WHERE TestRecId = @p0", testRecId);
            LMSServices cacheOnly = Service(false);
            Assert.Equal("Asha", cacheOnly.GetStudentResult(rollNo, Dob).Name);
            Assert.Equal("-", cacheOnly.GetStudentResult_Web(rollNo, Dob).TemplateDataHtml);
            Assert.Null(cacheOnly.GetStudentResult(NewId("R"), Dob));
            Assert.Equal("No Data", cacheOnly.GetStudentResult_Web(NewId("R"), Dob).Status);
        }

        [Fact]
        public void SyncDataRedis_CachesTheResultOfTheRollNumberAndDateOfBirth()
        {
            string rollNo = NewId("R");
            AddResult(NewId("T"), rollNo, "Ravi");
            var data = new DataTable();
            data.Columns.Add("RollNo");
            data.Columns.Add("DOB");
            data.Rows.Add(rollNo, Dob.ToString("yyyy-MM-dd"));
            LMSServices service = Service(false);

            // A wrong token is refused before anything is cached, so the lookup right after it
            // still finds nothing.
            Assert.Equal("Invalid request(401)", service.SyncDataRedis("wrong", data, "Result", "RollNo, DOB"));
            Assert.Null(service.GetStudentResult(rollNo, Dob));
            Assert.Equal("Sync Success", service.SyncDataRedis(AccessToken, data, "Result", "RollNo, DOB"));
            Assert.Equal("Ravi", service.GetStudentResult(rollNo, Dob).Name);
        }
    }
}
