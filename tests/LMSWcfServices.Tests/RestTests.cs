/*
 * Syncs one roll number under every prefix in Syncs through SyncAll, then reads it back through
 * the JSON operations of the REST contract. The test expects an unknown roll number to answer with
 * "No Data" status rather than an error.
 */
using Newtonsoft.Json.Linq;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class RestTests
    {
        [Fact]
        public void JsonOperations_AnswerWhatSyncAllCached()
        {
            string testRecId = NewId("T"), rollNo = NewId("R");
            AddAllPrefixes(testRecId, rollNo);
            LMSServices service = Service(false);
            foreach (string[] sync in Syncs)
                Assert.Equal("Sync Successful", service.SyncAll(AccessToken, sync[0], sync[1], sync[2], testRecId, sync[3], ""));

            string dob = Dob.ToString("yyyy-MM-dd");
            Assert.Contains("\"Name\":\"Meena\"", service.GetStudentResultJson(rollNo, dob));
            Assert.Contains("\"TemplateDataHtml\":\"-\"", service.GetStudentResult_WebJson(rollNo, dob));
            Assert.Contains("\"Status\":\"No Data\"", service.GetStudentResult_WebJson(NewId("R"), dob));
            Assert.Equal("Physics 40/60", (string)JArray.Parse(service.GetScorDataJson(rollNo))[0]["Roll No.(" + rollNo + ")"]);
            Assert.Equal("Chemistry", (string)JArray.Parse(service.GetPerformanceDataJson(rollNo, testRecId))[0]["Subject"]);
            Assert.Contains("\"DifficultyLevel\":\"Tough\"", service.GetDifficultyLevelAnalysisJson(rollNo));
            // GetKeyCount counts keys recorded for the test under the "Difficulty" type: one, for
            // the single roll number synced.
            Assert.Equal("1", service.GetKeyCount(AccessToken, "", testRecId, "Difficulty"));
        }
    }
}
