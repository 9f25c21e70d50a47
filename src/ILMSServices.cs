/*
 * Declares the WCF service contract that clients call. It covers student result lookups, score and
 * performance data by roll number, Redis key reads, writes, counts and deletes, and ETL counts and
 * updates. Every member takes plain strings, a date or a DataTable, and returns a model, string,
 * number, list or flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using LMSWcfServices.Redis;

namespace LMSWcfServices
{
    /// <summary>
    /// ServiceContract makes this interface the endpoint's contract, and only members marked
    /// OperationContract are exposed to clients.
    /// </summary>
    [ServiceContract]
    public interface ILMSServices
    {
        [OperationContract]
        StudentResultModel GetStudentResult(string RollNo, DateTime dob);

        [OperationContract]
        string GetScorData(string Rollno);

        [OperationContract]
        string GetPerformanceData(string Rollno, string TestRecordid);

        [OperationContract]
        string GetDifficultyLevelAnalysis(string Rollno);

        [OperationContract]
        List<string> GetRedisKeys(string accessToken, string Pattern);

        /// <summary>
        /// The DataTable travels inside the WCF message, so it must be serializable along with its
        /// rows.
        /// </summary>
        [OperationContract]
        string SyncDataRedis(string AccessToken, DataTable data, string type, string keyVal);

        [OperationContract]
        string GetDataFromRedis(string accessToken, string prefix, string keyVal);

        [OperationContract]
        int DeleteKeyFromRedis(string accessToken, string key);

        [OperationContract]
        int GetRedisKeysCount(string accessToken, string key);

        [OperationContract]
        string SyncDataAll(string accessToken, string prefix, string keyVal, string entityName, string testRecId,string queryType, string examStreamClass);

        /// <summary>
        /// The empty default for queryType is filled in by the C# compiler at the call site, so it
        /// helps only callers that compile against this interface.
        /// </summary>
        [OperationContract]
        bool ExecuteUpdateOnManage(string accessToken, string entityName, string query, string condition, string queryType = "");

        [OperationContract]
        int GetETLCount(string accessToken, string entityName, string condition);

        /// <summary>
        /// WCF takes operation names from method names, so this variant needs its own name rather
        /// than an overload.
        /// </summary>
        [OperationContract]
        StudentResultModel GetStudentResult_Web(string RollNo, DateTime dob);

        [OperationContract]
        string GetDataTest(string Param);

        [OperationContract]
        string SyncDataSingle(string accessToken, string prefix, string keyVal, string entityName, string testRecId, string queryType,string RollNo);

        [OperationContract]
        string FlushData(string accessToken, string prefix, string redisTarget, string testRecId, string redisTargetType, string destinationEntity, string destinationEnitytType);

        [OperationContract]
        int GetETLTransferCount(string accessToken, string entityName, string condition);

        [OperationContract]
        int GetRedisKeysCountByTestRecId(string accessToken,string pattern, string testRecId,string entityName,string prefix);

        [OperationContract]
        bool DeleteRedisKeysByTestRecId(string authToken, string testRecId,string prefix);
    }
}
