/*
 * Exposes eight operations as HTTP GETs. With WebGet each parameter is read from the query string
 * by its name, as in rest/GetScorDataJson?Rollno=..., and each answer is a string. Five take a
 * roll number; SyncAll, GetKeyCount and GetTransferCount take a token.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace LMSWcfServices
{
    [ServiceContract]
    public interface IRestService
    {
        [OperationContract]
        [WebGet]
        string GetStudentResultJson(string RollNo, string dob);

        [OperationContract]
        [WebGet]
        string GetStudentResult_WebJson(string RollNo, string dob);

        [OperationContract]
        [WebGet]
        string GetScorDataJson(string Rollno);

        [OperationContract]
        [WebGet]
        string GetPerformanceDataJson(string Rollno, string TestRecordid);

        [OperationContract]
        [WebGet]
        string GetDifficultyLevelAnalysisJson(string Rollno);

        [OperationContract]
        [WebGet]
        string SyncAll(string token, string prefix, string keyVal, string eName, string testId, string type, string streamClass);

        [OperationContract]
        [WebGet]
        string GetKeyCount(string token, string eName, string testId, string type);

        [OperationContract]
        [WebGet]
        string GetTransferCount(string token, string testId, string type);
    }
}
