/*
 * Implements the WCF service that copies exam results, scores, performance and difficulty data
 * from database tables into Redis and serves that data back. Most operations first compare a
 * caller token with the AccessToken setting, then use DataRespository for SQL, SynDataToRedis for
 * building and reading cache entries, or RedisClassService for listing, counting and deleting keys
 * on the configured host. Failures come back in the return value rather than as exceptions: status
 * strings, exception messages, or 401 and 404 in integer results. Read wrappers and JSON variants
 * reuse GetDataFromRedis or the result lookup with the configured token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Web;
using System.Web.Configuration;
using LMSWCFData.DataRespository;
using System.Data;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using LMSWcfServices.Redis;
using LMSWcfServices.Util;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using MySqlConnector;

namespace LMSWcfServices
{
    /// <summary>
    /// PerCall gives every request its own instance, so the fields below are rebuilt for each call
    /// and never shared between requests; AddressFilterMode.Any accepts messages whatever their To
    /// address.
    /// </summary>
    [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any, InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LMSServices : ILMSServices, IRestService
    {
        /// <summary>
        /// Repository used for every SQL statement; the constructor creates it, so it is set before
        /// any operation runs.
        /// </summary>
        public DataRespository.DataRespository _dr;
      
        public RedisClassService _redisService;
        public SynDataToRedis _syncData;
        /// <summary>
        /// Redis server setting read at each construction; a missing key makes ToString throw
        /// NullReferenceException, so the instance cannot be built.
        /// </summary>
        public string host = WebConfigurationManager.AppSettings["ElvanexResultRedisServer"].ToString();
        /// <summary>
        /// Configured token, passed by the read wrappers so the check inside GetDataFromRedis
        /// succeeds for them, and compared by DeleteRedisKeysByTestRecId.
        /// </summary>
        public string AT = WebConfigurationManager.AppSettings["AccessToken"].ToString();
        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding white
        /// space; any other text throws FormatException at construction. When true,
        /// GetDataFromRedis makes a second lookup after an empty answer.
        /// </summary>
        public bool IsDBActive = Convert.ToBoolean(WebConfigurationManager.AppSettings["IsResultFromDB"].ToString());

        /// <summary>
        /// The field initializers above run before this body, so configuration errors surface
        /// before the three helpers are created.
        /// </summary>
        public LMSServices()
        {
            this._redisService = new RedisClassService();
            this._syncData = new SynDataToRedis();
            this._dr = new DataRespository.DataRespository();

        }

        #region other methods
        /// <summary>
        /// Turns a DataTable into a JSON array with one object per row, mapping each column name to
        /// that row's cell; an empty table gives "[]". Output longer than JavaScriptSerializer's
        /// MaxJsonLength makes Serialize throw.
        /// </summary>
        public string datatabletostring(DataTable data)
        {

            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            foreach (DataRow dr in data.Rows)
            {
                row = new Dictionary<string, object>();
                foreach (DataColumn col in data.Columns)
                {
                    // Cells are stored as the raw objects, so the serializer decides how each
                    // value type is written.
                    row.Add(col.ColumnName, dr[col]);
                }
                rows.Add(row);
            }

            string dataRows = serializer.Serialize(rows);
            return dataRows;
        }
        #endregion

        #region redis call methods
        /// <summary>
        /// Runs a write chosen by queryType and reports whether it succeeded; a wrong token returns
        /// false without touching the database. "P", in any case, executes query as given and
        /// succeeds only if the first cell of the first row reads "success" ignoring case; "FQ"
        /// executes query as a full statement; anything else runs the composed UPDATE. Those last
        /// two succeed only when ExecuteUpdateQuery returns exactly "Success".
        /// </summary>
        public bool ExecuteUpdateOnManage(string accessToken, string entityName, string query, string condition, string queryType = "")
        {
            bool IsUpdated = false;
            if (accessToken != WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                return IsUpdated;//invalid accessToken
            }

            // Example: entityName "T", query "A=1" and condition "Id=2" give "Update T set A=1
            // where Id=2". It is built on every call but executed only by the default branch.
            string updateQuery = "Update " + entityName + " set " + query + "  where " + condition;

            // A null queryType becomes empty, so ToUpper below cannot throw and the default UPDATE
            // branch is taken.
            queryType = queryType == null ? "" : queryType;

            if (queryType.ToUpper() == "P")
            {
                //if the query is a procedure call
                updateQuery = query;
                DataTable dataTable = _dr.ExecuteQuery(query);
               
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                  // A database NULL arrives as DBNull rather than null, so ToString yields an
                  // empty string and the call counts as a failure.
                  string message = dataTable.Rows[0][0]==null?"":dataTable.Rows[0][0].ToString().ToLower();
                  if (message == "success" )
                  {
                      IsUpdated = true;
                  }
                }
            }
            else if(queryType.ToUpper() == "FQ")
            {
                string result = _dr.ExecuteUpdateQuery(query);
                if (result == "Success")
                {
                    IsUpdated = true;
                }
            }
            else
            {

                string result = _dr.ExecuteUpdateQuery(updateQuery);
                if (result == "Success")
                {
                    IsUpdated = true;
                }
            }

           
            return IsUpdated;
        }

        /// <summary>
        /// Counts rows of entityName matching condition and returns 401 instead for a token
        /// mismatch. There is no try, so a failed query, an empty result or a missing "count"
        /// column throws to the caller.
        /// </summary>
        public int GetETLCount(string accessToken, string entityName, string condition)
        {
            int etlCount = 0;
            if (accessToken != WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                return 401;//invalid accessToken
            }
            string query = " Select count(*) as count from " + entityName + " where " + condition;
            DataTable result = _dr.ExecuteQuery(query);
            etlCount = Convert.ToInt32(result.Rows[0]["count"].ToString());
            return etlCount;
        }

        /// <summary>
        /// Syncs one Result record into Redis from the first row of data. keyVal names columns
        /// separated by commas: the first column's value becomes the key, and a second column, if
        /// present, is parsed as a date with its time dropped; otherwise the current time is
        /// passed. Only a type equal to "Result" ignoring case calls Result_Sync_Single, yet every
        /// other type still gets "Sync Success". Any exception, including an empty table failing at
        /// Rows[0], returns its message.
        /// </summary>
        public string SyncDataRedis(string AccessToken, DataTable data, string type, string keyVal)
        {
            if (AccessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {

                try
                {
                    List<string> keyList;
                    string[] key = keyVal.Split(',');
                    keyList = key.Select(p => p.Trim()).ToList();
                    string keyGenerate = string.Empty;
                    foreach (DataRow row in data.Rows)
                    {
                        foreach (string keyValue in keyList)
                        {
                            keyGenerate += string.IsNullOrEmpty(keyGenerate)
                              ? (type + row[keyValue].ToString()).Trim()
                              : "_" + row[keyValue].ToString().Trim();
                        }
                    }

                    string redisKey = "";
                    DateTime dob = DateTime.Now;
                    // Example: keyVal "RollNo, DOB" sends the first row's RollNo text as the key
                    // and its DOB cell's date at midnight, since Date strips the time of day.
                    redisKey = data.Rows[0][keyList[0]].ToString();
                    if (keyList.Count == 2)
                        dob = DateTime.Parse(data.Rows[0][keyList[1]].ToString()).Date;

                    if (type.ToLower() == "Result".ToLower())
                    {
                        _syncData.Result_Sync_Single(redisKey, dob, type, keyVal);
                    }
                }
                catch (Exception ex) { return ex.Message.ToString(); }
                {
                    // This block runs only when the try finished without throwing, because the
                    // catch has already returned.
                    return "Sync Success";

                }
            }
            else
            {
                return "Invalid request(401)";
            }
        }

        /// <summary>
        /// SyncDataAll
        /// </summary>
        public string SyncDataAll(string accessToken, string prefix, string keyVal, string entityName, 
            string testRecId, string queryType, string examStreamClass)
        {
            // Loads every row for testRecId from entityName and passes the DataSet to the bulk
            // sync method matching prefix, ignoring case; only the Score path sends
            // examStreamClass to the query. A prefix matching none of the four leaves "Sync
            // Unsuccessful". The token must equal the setting exactly, so a case-only difference
            // returns "Invalid request(401)" even after SyncAll accepted it.
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                try
                {
                    DataSet ds = new DataSet();
                    string statusOfSync = "Sync Unsuccessful";
                    if (prefix.ToLower() == "Performance".ToLower())
                    {
                        ds = _dr.GetDataFromEntity(entityName, testRecId, queryType,"");
                        statusOfSync = _syncData.PerformanceDataRedis_Sync_All_New(ds, prefix, keyVal, testRecId);
                    }

                    if (prefix.ToLower() == "Score".ToLower())
                    {
                        ds = _dr.GetDataFromEntity(entityName, testRecId, queryType,examStreamClass);
                        statusOfSync = _syncData.ScoreDataRedis_Sync_All_New(ds, prefix, keyVal,testRecId);
                    }

                    if (prefix.ToLower() == "Difficulty".ToLower())
                    {
                        ds = _dr.GetDataFromEntity(entityName, testRecId, queryType, ""); 
                        statusOfSync = _syncData.DifficultyAnalysis_Sync_All_New(ds, prefix, keyVal, testRecId);
                    }

                    if (prefix.ToLower() == "Result".ToLower())
                    {
                        ds = _dr.GetDataFromEntity(entityName, testRecId, queryType, ""); 
                        statusOfSync = _syncData.Result_Sync_All(ds, prefix, keyVal, testRecId);
                    }

                    return statusOfSync.ToString();

                }
                catch (Exception ex)
                {
                    // Exceptions, including a null prefix failing on ToLower, are logged under
                    // this method's tag and their message returned as the status.
                    ExLog.SaveExLog(className + "_SyncDataAll", ex);
                    return ex.Message.ToString();
                }
            }
            else
            {
                return "Invalid request(401)";//invalid accessToken
            }
        }


        /// <summary>
        /// SyncSingleByRollNoTestRecordId
        /// </summary>
        public string SyncDataSingle(string accessToken, string prefix, string keyVal, string entityName, string testRecId, string queryType, string RollNo)
        {
            // Same dispatch as SyncDataAll but for one roll number: GetDataFromEntity_Single
            // narrows the query to RollNo and testRecId, and a null DataSet skips the sync,
            // leaving "Sync Unsuccessful".
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                try
                {
                    DataSet ds = new DataSet();
                    string statusOfSync = "Sync Unsuccessful";
                    if (prefix.ToLower() == "Performance".ToLower())
                    {
                        ds = _dr.GetDataFromEntity_Single(entityName, testRecId, RollNo, queryType);
                        if (ds != null)
                        {
                            statusOfSync = _syncData.PerformanceDataRedis_Sync_Single_New(ds, prefix, keyVal, testRecId);
                        }
                    }

                    if (prefix.ToLower() == "Score".ToLower())
                    {
                        ds = _dr.GetDataFromEntity_Single(entityName, testRecId, RollNo, queryType);
                        if (ds != null)
                        {
                            statusOfSync = _syncData.ScoreDataRedis_Sync_Single_New(ds, prefix, keyVal, testRecId);
                        }
                    }

                    if (prefix.ToLower() == "Difficulty".ToLower())
                    {
                        ds = _dr.GetDataFromEntity_Single(entityName, testRecId, RollNo, queryType);
                        if (ds != null)
                        {
                            statusOfSync = _syncData.DifficultyAnalysis_Sync_Single_New(ds, prefix, keyVal, testRecId);
                        }
                    }

                    if (prefix.ToLower() == "Result".ToLower())
                    {
                        ds = _dr.GetDataFromEntity_Single(entityName, testRecId, RollNo, queryType);
                        if (ds != null)
                        {
                            statusOfSync = _syncData.Result_Sync_Single(ds, prefix, keyVal, testRecId);
                        }
                    }

                    return statusOfSync.ToString();

                }
                catch (Exception ex)
                {
                    ExLog.SaveExLog(className + "_SyncDataSingle", ex);
                    return ex.Message.ToString();
                }
            }
            else
            {
                return "Invalid request(401)";//invalid accessToken
            }
        }

        /// <summary>
        /// GetDataFromRedis
        /// </summary>
        public string GetDataFromRedis(string accessToken, string prefix, string keyVal)
        {
            // Returns the cached text for prefix and keyVal. A prefix of "Result" in any case
            // skips every lookup and returns an empty string. On an empty answer or "No Data", and
            // only while IsDBActive is set, a second lookup runs per prefix; its switch compares
            // prefix case-sensitively, so "score" gets no second attempt and the first answer is
            // returned.
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                try
                {
                    string result = "";
                    if (prefix.ToLower() != "Result".ToLower())
                    {
                        result = _syncData.GetDataFromRedis(prefix, keyVal);
                        if (string.IsNullOrEmpty(result) || result == "No Data")
                        {
                            if (IsDBActive)
                            {

                                //if result is not inside redis get data from DB
                                string key = "";
                                List<string> keyList = new List<string>();
                                switch (prefix)
                                {
                                    case "Score":
                                        // GetKey builds the cache key from prefix and keyVal; the
                                        // helper receives the first comma-separated part, trimmed,
                                        // together with that key.
                                        key = _syncData.GetKey(prefix, keyVal);
                                        string[] ks = keyVal.Split(',');
                                        keyList = ks.Select(p => p.Trim()).ToList();                                   
                                        result = _syncData.GetScoreDataFromRedis(keyList[0], key);
                                        break;

                                    case "Performance":
                                        key = _syncData.GetKey(prefix, keyVal);
                                        string[] keys = keyVal.Split(',');
                                        keyList = keys.Select(p => p.Trim()).ToList();
                                        // Performance takes a roll number and a test record id, so
                                        // a single value gets an empty second part and keyList[1]
                                        // exists. Example: "1001" gives ["1001", ""], and " 1001 ,
                                        // 77" gives ["1001", "77"].
                                        if (keyList.Count == 1)
                                            keyList.Add("");
                                        result = _syncData.GetPerformanceDataFromRedis(keyList[0], keyList[1], key);
                                        break;

                                    case "Difficulty":
                                        key = _syncData.GetKey(prefix, keyVal);
                                        string[] keyss = keyVal.Split(',');
                                        keyList = keyss.Select(p => p.Trim()).ToList();                                   
                                        result = _syncData.GetDifficultyLevelAnalysisFromRedis(keyList[0], key);
                                        break;

                                }


                            }
                        }

                    }

                    return result;

                }
                catch (Exception ex)
                {
                    ExLog.SaveExLog(className + "_GetDataFromRedis", ex);
                    return ex.Message.ToString();
                }
            }
            else
            {
                 return "Invalid request(401)";//invalid accessToken
            }
            
        }
       
        /// <summary>
        /// Lists keys matching Pattern on the configured host. Errors travel inside the list: a bad
        /// token gives the single entry "Invalid request(401)" and an exception gives its message,
        /// so a one-element list may hold a status rather than a key.
        /// </summary>
        public List<string> GetRedisKeys(string accessToken,string Pattern)
        {
            List<string> keyList = new List<string>();
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {           
                try
                {
                    keyList = _redisService.GetKeysFromRedis(host, Pattern);
                    return keyList;
                }
                catch (Exception ex)
                {
                    keyList.Add(ex.Message);
                    return keyList;
                }
            }
            else
            {
                keyList.Add("Invalid request(401)");
                return keyList;
            }
            
        }

        /// <summary>
        /// Returns whatever the redis service reports for deleting key, 401 for a token mismatch,
        /// or 404 if the call throws.
        /// </summary>
        public int DeleteKeyFromRedis(string accessToken, string key)
        {
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                try
                {
                    return _redisService.DeleteKeyFromRedis(host, key);

                }
                catch (Exception ex)
                {
                    return 404;
                }
            }
            else
            {
                return 401;
            }
        }

        /// <summary>
        /// Same token and error codes as DeleteKeyFromRedis; otherwise returns the redis service's
        /// count of keys matching pattern.
        /// </summary>
        public int GetRedisKeysCount(string accessToken, string pattern)
        {
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                try
                {
                   return _redisService.GetRedisKeysCount(host,pattern);
                }
                catch (Exception ex)
                {
                    return 404;
                }
            }
            else
            {
                return 401;
            }
        }

        /// <summary>
        /// Copies the TestRecID and RollNo columns of each row, as strings, into a new array of the
        /// same length; an empty table returns null rather than an empty array, and a missing
        /// column throws.
        /// </summary>
        public StudentRollNoTestRecordId[] InsertRollNoAndTestRecId(DataTable data)
        {
            int count = data.Rows.Count;
            StudentRollNoTestRecordId[] rollNoAndTestRecIdList = new StudentRollNoTestRecordId[count];
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    rollNoAndTestRecIdList[i] = new StudentRollNoTestRecordId();
                    rollNoAndTestRecIdList[i].TestRecId = data.Rows[i]["TestRecID"].ToString();
                    rollNoAndTestRecIdList[i].RollNo = data.Rows[i]["RollNo"].ToString();
                }
                return rollNoAndTestRecIdList;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Collects the RollNo column as strings in row order; as in InsertRollNoAndTestRecId, an
        /// empty table returns null.
        /// </summary>
        public List<string> InsertRoll(DataTable data)
        {
            int count = data.Rows.Count;
            List<string> rollNoAndTestRecIdList = new List<string>();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    rollNoAndTestRecIdList.Add(data.Rows[i]["RollNo"].ToString());
                }
                return rollNoAndTestRecIdList;
            }
            else
            {
                return null;
            }

        }

        #region ".NET converstion test"
        /// <summary>
        /// A DataRow already owned by another table cannot be added to dt, so each row's ItemArray
        /// is copied into a new row; dt needs columns that match in count, order and type.
        /// </summary>
        public DataTable ToDataTable(DataRow[] dv, DataTable dt)
        {
            
            foreach (DataRow dr in dv)
            {
                object[] x = dr.ItemArray;
                dt.Rows.Add(x);
            }
            return dt;
        }

        /// <summary>
        /// Echoes Param unchanged.
        /// </summary>
        public string GetDataTest(string Param)
        {
            return Param;
        }
        #endregion
        /// <summary>
        /// Looks up a result by roll number and birth date; the last argument joins RollNo and dob
        /// with a comma, dob written by DateTime.ToString in the current culture. A hit has
        /// TemplateDataHtml and PreparationLevelText replaced by "-"; a miss returns a new model
        /// whose only set field is Status "No Data", so this method never returns null.
        /// </summary>
        public StudentResultModel GetStudentResult_Web(string RollNo, DateTime dob)
        {
            var studentResult = _syncData.GetResultFromRedis(RollNo, dob, "Result", RollNo + "," + dob);
            if (studentResult != null)
            {
                studentResult.TemplateDataHtml = "-";
                studentResult.PreparationLevelText = "-";
            }
            else
            {
                StudentResultModel noResult = new StudentResultModel();
                noResult.Status = "No Data";
                return noResult;
            }

            return studentResult;
        }

        /// <summary>
        /// Unlike GetStudentResult_Web, passes through whatever GetResultFromRedis returns,
        /// including null, with no masking.
        /// </summary>
        public StudentResultModel GetStudentResult(string RollNo, DateTime dob)
        {
            return _syncData.GetResultFromRedis(RollNo, dob, "Result", RollNo + "," + dob);
        }

        /// <summary>
        /// These read wrappers pass the configured token AT, so the token check inside
        /// GetDataFromRedis always succeeds for them.
        /// </summary>
        public string GetScorData(string Rollno)
        {
            return GetDataFromRedis(AT, "Score", Rollno);
        }

        /// <summary>
        /// keyVal becomes "Rollno,TestRecordid", or just Rollno when TestRecordid is null or empty,
        /// in which case GetDataFromRedis pads an empty second part.
        /// </summary>
        public string GetPerformanceData(string Rollno, string TestRecordid)
        {
            return GetDataFromRedis(AT, "Performance", string.IsNullOrEmpty(TestRecordid) ? Rollno : Rollno + "," + TestRecordid);
        }

        public string GetDifficultyLevelAnalysis(string Rollno)
        {
            return GetDataFromRedis(AT, "Difficulty", Rollno);
        }

        #region Flush
        /// <summary>
        /// Clears one test's data: deletes the rows of destinationEntity whose TestRecId equals
        /// testRecId, then reads the Redis keys recorded for testRecId and prefix and deletes them
        /// on the configured host. A missing token, any blank prefix, redisTarget, testRecId or
        /// redisTargetType, or a token not exactly equal to the setting gives "Failed" before any
        /// work. "Flush Un-successful" means no keys were found, though the SQL delete has already
        /// run; exceptions return their message.
        /// </summary>
        public string FlushData(string accessToken, string prefix, string redisTarget, string testRecId, string redisTargetType,
                                            string destinationEntity, string destinationEnitytType)
        {
            string status = string.Empty;
            string AT = WebConfigurationManager.AppSettings["AccessToken"]??string.Empty;

            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrWhiteSpace(prefix) || string.IsNullOrWhiteSpace(redisTarget) || string.IsNullOrWhiteSpace(testRecId) || string.IsNullOrWhiteSpace(redisTargetType))
            {
                return status = "Failed";
            }

            if (!accessToken.Equals(AT)) { return status = "Failed"; }

            try
            {
                // Single quotes in testRecId are doubled, so an id O'1 is written as 'O''1' inside
                // the statement.
                string query = string.Format("DELETE FROM {0} WHERE TestRecId = '{1}'", destinationEntity, testRecId.Replace("'", "''"));
                _dr.ExecuteNonQuery(testRecId, string.Empty, query);
                // The keys come from the database record for testRecId and prefix, not from a
                // pattern scan of Redis.
                List<string> keys = _dr.GetDBKeyForRedis(testRecId, prefix);
              bool success = DeleteKey(keys, host);
              if (success){
                    status = "Flush Successful";
                }
                else
                {
                    status = "Flush Un-successful";
                }
            }
            catch (Exception ex) { status = ex.Message; }

            return status;
        }

        /// <summary>
        /// Sends one bulk delete for keys and returns true; a null or empty list returns false
        /// without contacting Redis. True means the delete was sent, not that any key existed.
        /// </summary>
        private bool DeleteKey(List<string> keys, string prefix)
        {
            bool IsDelete = false;
                
            if (keys != null && keys.Count > 0)
            {
                _redisService.DeleteRedisKeys(host, keys);
                IsDelete = true;
            }
            else
            {
                
                IsDelete = false;
            }
            return IsDelete;
        }

        #endregion

        #endregion
        /// <summary>
        /// Counts distinct roll numbers in entityName matching condition, so a student with several
        /// rows counts once; returns 401 for a token mismatch and 404 after logging any failure.
        /// </summary>
        public int GetETLTransferCount(string accessToken,string entityName, string condition)
        {
            int etlCount = 0;
            if (accessToken != WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                return 401;//invalid accessToken
            }
            try
            {
                string query = " SELECT COUNT(DISTINCT RollNo) AS COUNT FROM " + entityName + " WHERE " + condition;
               DataTable result = _dr.ExecuteQuery(query);
               etlCount = Convert.ToInt32(result.Rows[0]["COUNT"].ToString());
            }
            catch(Exception ex)
            { 
                ExLog.SaveExLog(className + "_GetETLTransferCount", ex);
                return 404;
            }
            return etlCount;
        }

        /// <summary>
        /// Counts keys that are both recorded in the database for testRecId and prefix and present
        /// in Redis under pattern. Only the four known prefixes, matched ignoring case, fetch Redis
        /// keys; any other prefix leaves that list empty and returns 0. Any exception gives 404, a
        /// token mismatch 401.
        /// </summary>
        public int GetRedisKeysCountByTestRecId(string accessToken, string pattern, string testRecId,string entityName,string prefix)
        {
            if (accessToken == WebConfigurationManager.AppSettings["AccessToken"].ToString())
            {
                List<string> keyListDB = new List<string>();
                List<string> ls = new List<string>();
                try
                {
                    // 1. Get keys from DB
                    ls = _dr.GetDBKeyForRedis(testRecId, prefix); 

                    //2. Get from Redis
                        if (prefix.ToLower() == "Performance".ToLower())
                        {
                            keyListDB = this.GetRedisKeys(accessToken, pattern);
                        }

                        if (prefix.ToLower() == "Score".ToLower())
                        {
                            keyListDB = this.GetRedisKeys(accessToken, pattern);
                        }

                        if (prefix.ToLower() == "Difficulty".ToLower())
                        {
                            keyListDB = this.GetRedisKeys(accessToken, pattern);
                        }

                        if (prefix.ToLower() == "Result".ToLower())
                        {
                            keyListDB = this.GetRedisKeys(accessToken, pattern);
                        }

                    //3. Count keys present in both sources
                    var result = from db in keyListDB
                                 join rd in ls on db equals rd
                                 select new { db };


                   // The join pairs every equal key, so duplicates multiply: Redis keys [a, a, b]
                   // against database keys [a, c] count 2. Matching is ordinal and case-sensitive.
                   int count = result.Count();
                    return count;
                }
                catch (Exception ex)
                {
                  return 404;
                    //unable to get result by testid
                }
            }
            else
            {
                return 401;
            }

        }

        /// <summary>
        /// Deletes the Redis keys recorded for testRecId and prefix when authToken equals AT
        /// exactly. A mismatch, an empty key list or any exception, including a null authToken,
        /// returns false.
        /// </summary>
        public bool DeleteRedisKeysByTestRecId(string authToken, string testRecId, string prefix)
        {

            try
            {

                if (!authToken.Equals(AT)) { return false; }
                List<string> keys = _dr.GetDBKeyForRedis(testRecId, prefix);

                return DeleteKey(keys,host);
            }
            catch (Exception ex)
            {
                return false;
            }
        }



        // JSON responses
        public string GetStudentResultJson(string RollNo, string dob)
        {
            // Convert.ToDateTime parses dob in the current culture and throws FormatException on
            // unreadable text, which is not caught here; a null dob becomes DateTime.MinValue.
            DateTime dateOfBirth = Convert.ToDateTime(dob);
            var studentResult = _syncData.GetResultFromRedis(RollNo, dateOfBirth, "Result", RollNo + "," + dateOfBirth);

            // If the lookup returns null the response is the JSON literal null, unlike
            // GetStudentResult_WebJson, which sends a "No Data" object.
            return Newtonsoft.Json.JsonConvert.SerializeObject(studentResult);
        }

      



        /// <summary>
        /// GetPerformanceData already returns a string, so it is handed back without serialization.
        /// </summary>
        public string GetPerformanceDataJson(string Rollno, string TestRecordid)
        {
            var rSultData = GetPerformanceData(Rollno, TestRecordid);

            return rSultData;
        }

        /// <summary>
        /// Same lookup as GetScorData; the Difficulty variant below follows the same pattern.
        /// </summary>
        public string GetScorDataJson(string Rollno)
        {
            var rSultData = GetDataFromRedis(AT, "Score", Rollno); 

           return rSultData;
        }

        public string GetDifficultyLevelAnalysisJson(string Rollno)
        {
            var rSultData = GetDataFromRedis(AT, "Difficulty", Rollno);

            return rSultData;
        }

        /// <summary>
        /// Parses dob as GetStudentResultJson does. A hit has only TemplateDataHtml masked, leaving
        /// PreparationLevelText intact, unlike GetStudentResult_Web; a miss serializes an object
        /// whose Status is "No Data".
        /// </summary>
        public string GetStudentResult_WebJson(string RollNo, string dob)
        {
            DateTime dateOfBirth = Convert.ToDateTime(dob);
            var studentResult = _syncData.GetResultFromRedis(RollNo, dateOfBirth, "Result", RollNo + "," + dateOfBirth);

            if (studentResult != null)
            {
                studentResult.TemplateDataHtml = "-";
            }
            else
            {
                StudentResultModel noResult = new StudentResultModel();
                noResult.Status = "No Data";

                return Newtonsoft.Json.JsonConvert.SerializeObject(noResult);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(studentResult);
        }


        #region Sync and count methods
        /// <summary>
        /// Compares token with the setting ignoring case, then calls SyncDataAll, which checks it
        /// again case-sensitively, so a case-only difference ends in "Invalid request(401)". A
        /// mismatch here gives "Bad Request"; an exception is logged and leaves an empty string.
        /// </summary>
        public string SyncAll(string token, string prefix, string keyVal, string eName, string testId, string type, string streamClass) 
        {

            //get at from config
            string statusOfSync = string.Empty;
            string accessToken = WebConfigurationManager.AppSettings["AccessToken"] ?? string.Empty;
            if (token.ToLower() == accessToken.ToLower())
            {
                
                try
                {
                    statusOfSync = SyncDataAll(token, prefix, keyVal, eName, testId, type, streamClass);
                }
                catch (Exception ex)
                {
                    ExLog.SaveExLog(className + "_SyncAll", ex);
                }
            }
            else { statusOfSync = "Bad Request"; }//Not authentic request

            return statusOfSync;
        }

        /// <summary>
        /// Counts ID rows for one test and prefix, defaulting to table
        /// Elvanex.tbl_ElvanexResultRedisKeys, TestRecId "0" and an empty prefix. Returns the count
        /// as text, "Bad Request" on a token mismatch (compared ignoring case), or an empty string
        /// after a logged failure.
        /// </summary>
        public string GetKeyCount(string token, string eName, string testId, string type) 
        {
            string statusOfResult = string.Empty;
            string accessToken = WebConfigurationManager.AppSettings["AccessToken"] ?? string.Empty;
            if (token.ToLower() == accessToken.ToLower())
            {
                eName = string.IsNullOrEmpty(eName) ? "Elvanex.tbl_ElvanexResultRedisKeys" : eName;
                testId = string.IsNullOrEmpty(testId) ? "0" : testId;
                type = string.IsNullOrEmpty(type) ? string.Empty : type;
                try
                {
                    // Example: testId "12" and type "Score" filter on TestRecId = '12' AND Prefix
                    // = 'Score'; single quotes in either value are doubled.
                    string query = string.Format("SELECT COUNT(ID) FROM {0} WHERE TestRecId = '{1}' AND Prefix = '{2}'", eName, testId.Replace("'", "''"), type.Replace("'", "''"));
                    DataTable dt = _dr.ExecuteQuery(query);
                    statusOfResult = dt.Rows[0][0].ToString();
                }
                catch (Exception ex)
                {
                    ExLog.SaveExLog(className + "_GetKeyCount", ex);
                }
            }
            else { statusOfResult = "Bad Request"; }//Not authentic request

            return statusOfResult;
        }

        /// <summary>
        /// Runs stored procedure Elvanex.GetTransferCount with testId and type as bound parameters,
        /// a null type sent as empty text, and returns the first cell as text; token and error
        /// handling match GetKeyCount.
        /// </summary>
        public string GetTransferCount(string token, string testId, string type) 
        {
            string statusOfResult = string.Empty;
            string accessToken = WebConfigurationManager.AppSettings["AccessToken"] ?? string.Empty;
            if (token.ToLower() == accessToken.ToLower())
            {
                try
                {
                    string query = "EXEC Elvanex.GetTransferCount @TestRecId, @Type";
                    DataTable dt = _dr.ExecuteQuery(query, new MySqlParameter("@TestRecId", testId), new MySqlParameter("@Type", type ?? string.Empty));
                    statusOfResult = dt.Rows[0][0].ToString();
                }
                catch (Exception ex)
                {
                    ExLog.SaveExLog(className + "_GetTransferCount", ex);
                }
            }
            else { statusOfResult = "Bad Request"; }//Not authentic request

            return statusOfResult;
        }
        #endregion

        /// <summary>
        /// Prefix of every log tag, giving names such as "LMSServices.svc.cs_GetKeyCount".
        /// </summary>
        private static string className = "LMSServices.svc.cs";
       
      

    }
}
