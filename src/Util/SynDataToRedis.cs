/*
 * Copies student results, performance data, scorecards and difficulty analysis from the database
 * into Redis, and reads them back. The bulk sync methods take a DataSet whose first table lists
 * roll numbers and key columns, and whose second table holds detail rows. They group the detail
 * rows by roll number, serialize each group to JSON, store it under a key built from a prefix and
 * column values, and then pass the saved keys to _dr.AddRedisKeys. Every bulk sync clears and
 * refills the shared keys table, so one instance should run one sync at a time. Result lookups
 * read Redis first and can fall back to the database. The single-record methods query the database
 * directly.
 */
using LMSWcfServices.DataRespository;
using LMSWcfServices.Redis;
using LMSWCFData.DataRespository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Configuration;

namespace LMSWcfServices.Util
{
    public class SynDataToRedis
    {
        /// <summary>
        /// Database access used for the single-record queries and for recording which keys a bulk
        /// sync saved.
        /// </summary>
        public DataRespository.DataRespository _dr;
        /// <summary>
        /// Field initializers run before the constructor body, so a missing app setting makes
        /// ToString throw outside the constructor's try block, and construction fails.
        /// </summary>
        public string host = WebConfigurationManager.AppSettings["ElvanexResultRedisServer"].ToString();
        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" text, in any letter case; other text
        /// throws. When true, a Redis miss in GetResultFromRedis falls back to the database.
        /// </summary>
        public bool IsDBActive = Convert.ToBoolean(WebConfigurationManager.AppSettings["IsResultFromDB"].ToString());
        /// <summary>
        /// Every call on this service is passed host, so all reads and writes go to the server
        /// named in the config.
        /// </summary>
        public RedisClassService _redisService;
        /// <summary>
        /// Cleared at the start of each sync, so every AddRedisKeys call receives the keys of that
        /// sync alone.
        /// </summary>
        private DataTable keys;
        /// <summary>
        /// Joined with a method tag to form the source name written to ExLog, for example
        /// "SynDataToRedis.cs_GetResultFromRedis".
        /// </summary>
        private static string className = "SynDataToRedis.cs";

        /// <summary>
        /// Sets up the services and the keys table. The three string columns receive one row per
        /// successful save during a bulk sync: the caller's test id, the type prefix and the full
        /// Redis key.
        /// </summary>
        public SynDataToRedis()
        {
            _redisService = new RedisClassService();
            _dr = new DataRespository.DataRespository();
            try
            {
                keys = new DataTable("Keys1");
                keys.Columns.Add(new DataColumn("TestRecId", typeof(string)));
                keys.Columns.Add(new DataColumn("Prefix", typeof(string)));
                keys.Columns.Add(new DataColumn("RedisKey", typeof(string)));
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_SynDataToRedis_Ctor", ex, "");
            }
        }

        #region Result Services

        /// <summary>
        /// Converts the first table into StudentResultModel objects and hands the whole list to
        /// SyncResultInRedis, which receives the prefix and KeyVal. The method reports the outcome
        /// as text, not as a bool.
        /// </summary>
        public string Result_Sync_All(DataSet dataSet, string prefix, string KeyVal, string testRecId = "")
        {
            try
            {
                DataTable dataTable = new DataTable();
                bool flag = false;
                // A DataSet with no tables leaves dataTable as a new empty table, so an empty list
                // goes to SyncResultInRedis.
                if (dataSet.Tables.Count != 0)
                {
                    dataTable = dataSet.Tables[0];
                }
                if (dataTable != null)
                {
                    // Rows that fail conversion are logged and dropped inside DatatableToList, so
                    // the list can be shorter than the table.
                    List<StudentResultModel> jsonDataList = DatatableToList(dataTable);
                    flag = _redisService.SyncResultInRedis(host, jsonDataList, KeyVal, prefix, testRecId);
                }
                // The only two status strings. Any other return value is an exception message from
                // the catch below.
                return (flag == true) ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_Result_Sync_All", ex, "");
                // Callers receive the exception message in place of a status string, so they must
                // compare against the two status strings to detect success.
                return ex.Message.ToString();
            }
        }

        /// <summary>
        /// Reads one result from Redis. On a miss it either returns null or, when IsDBActive is
        /// set, loads the record from the database and caches it.
        /// </summary>
        public StudentResultModel GetResultFromRedis(string Rollno, DateTime dob, string prefix, string KeyVal)
        {
            try
            {
                // In a .NET custom date format, "/" is the current culture's date separator. Under
                // a culture that uses "/", dob 7 March 2005 gives "2005/03/07". GetPrefixKeys
                // formats DOB the same way, so the keys it lists match the keys read here.
                var datadOB = dob.ToString("yyyy/MM/dd");
                // Example: prefix "result", Rollno "1234" and the date above give the key
                // "result1234_2005/03/07".
                var redisKey = prefix + Rollno + "_" + datadOB;
                StudentResultModel result = _redisService.GetRecord(host, redisKey);

                if (result != null)
                {
                    return result;
                }
                else if (IsDBActive)
                {
                    return Result_Sync_Single(Rollno, dob, prefix, KeyVal);//if record not found in redis and dB active then get data from dB and sync in redis. later for the next request data will be fetch directly from redis.
                }

                // Reached only when Redis has no record and the database fallback is switched off.
                return null;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetResultFromRedis", ex, "");
                // Unlike most methods here, this one rethrows after logging, so callers see the
                // exception.
                throw;
            }

        }

        /// <summary>
        /// Loads one student's rows from the database, writes all of them to Redis through
        /// SyncResultInRedis, and returns the first row's model. It returns null when there is no
        /// table, no convertible row, or an exception.
        /// </summary>
        public StudentResultModel Result_Sync_Single(String RollNo, DateTime dob, string prefix, string KeyVal, string testRecId = "")
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetResult_Single(RollNo, dob);

                if (dataTable != null)
                {
                    List<StudentResultModel> jsonDataList = new List<StudentResultModel>();
                    jsonDataList = DatatableToList(dataTable);
                    // The bool from the cache write is not checked, so the record is returned even
                    // if caching failed.
                    _redisService.SyncResultInRedis(host, jsonDataList, KeyVal, prefix, testRecId);
                    if (jsonDataList.Count >= 1)
                    {
                        return jsonDataList[0];
                    }

                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_Result_Sync_Single", ex, "");
                return null;
            }
            return null;
        }

        /// <summary>
        /// Database-only lookup with no cache write. Any exception is logged and null is returned.
        /// </summary>
        public StudentResultModel GetResult_Single(string RollNo, DateTime dob)
        {
            // The empty table is only a placeholder. It is replaced by the query result, which may
            // be null.
            var dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetResult_Single(RollNo, dob);
                List<StudentResultModel> jsonDataList = new List<StudentResultModel>();
                if (dataTable != null)
                {
                    jsonDataList = DatatableToList(dataTable);
                }

                // With zero rows, or rows that all failed conversion, the list is empty and null
                // is returned.
                return jsonDataList.Count >= 1 ? jsonDataList[0] : null;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetResult_Single", ex, "");
                return null;
            }


        }

        /// <summary>
        /// Same flow as Result_Sync_All except that the list goes to SyncAndOverwriteResultInRedis.
        /// The three-argument overload with a DataSet resolves here, not to the RollNo and dob
        /// overload.
        /// </summary>
        public string Result_Sync_Single(DataSet dataSet, string prefix, string KeyVal, string testRecId = "")
        {
            try
            {
                DataTable dataTable = new DataTable();
                bool flag = false;
                // With no tables, an empty table is converted, so an empty list is synced.
                if (dataSet.Tables.Count != 0)
                {
                    dataTable = dataSet.Tables[0];
                }
                if (dataTable != null)
                {
                    List<StudentResultModel> jsonDataList = DatatableToList(dataTable);
                    flag = _redisService.SyncAndOverwriteResultInRedis(host, jsonDataList, KeyVal, prefix, testRecId);
                }

                return (flag == true) ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_Result_Sync_Single", ex, "");
                return ex.Message.ToString();
            }
        }
        #endregion

        #region PerformanceData

        /// <summary>
        /// Bulk performance sync. Tables[0] supplies one row per student with a RollNo column plus
        /// every column named in keyVal. Tables[1] supplies the detail rows, which are filtered per
        /// RollNo. Each student's rows become one JSON array stored under its own key. Saved keys
        /// are then recorded through AddRedisKeys.
        /// </summary>
        public string PerformanceDataRedis_Sync_All_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;

            try
            {
                // A DataSet with only one table makes Tables[1] throw, and the outer catch returns
                // the message. A DataSet with no tables leaves both tables empty, so nothing is
                // saved and the result is "Sync Unsuccessful".
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    ResultDataTable = dataSet.Tables[1];  //Performance data
                }

                var keyTokens = keyVal.Split(',');
                // keyVal lists column names, for example "RollNo, TestId" becomes ["RollNo",
                // "TestId"]. Each name must exist in Tables[0], or the row's key building throws
                // and that row is skipped.
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value

                codeValues = string.Empty;
                keys.Clear();
                // Each row has its own try, so one failing student is logged and the loop moves on
                // to the next.
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        // Clone copies only the column layout, so dt2 starts empty for each
                        // student.
                        DataTable dt2 = ResultDataTable.Clone(); //clone performance result data
                        string rollNo = r["RollNo"].ToString();
                        // Blank roll numbers are skipped without a save or a key row.
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            // Doubling single quotes keeps a roll number such as O'Neil valid
                            // inside the DataTable.Select filter literal.
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get performance result data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            // Removal is by position, so the detail table must keep the column to
                            // be dropped first. Otherwise a different column disappears from the
                            // JSON.
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column
                            string datastring = "No Data";

                            foreach (string col in fields) //create Key
                            {
                                // The first value is prefixed with type, and later values are
                                // joined with "_". Example: type "perf_", RollNo "1234", TestId
                                // "77" gives "perf_1234_77". Trim on the first part trims the
                                // combined type and value text.
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }

                            // A roll number with no matching detail rows serializes as an empty
                            // JSON array.
                            datastring = datatabletostring(dt2);//create json
                            // flag is overwritten on each save, so the final status reflects the
                            // last student that reached a save, not the whole batch.
                            flag = _redisService.SaveDataInRedis(host, datastring, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Without this reset, the next student's values would be appended to
                            // this key.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_PerformanceDataRedis_Sync_All_New", ex, "");
                        // Clears a partial key left by an exception thrown partway through key
                        // building, so it does not prefix the next student's key.
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                // Runs even when no row was saved.
                _dr.AddRedisKeys(keys);

                // Returns "Sync Unsuccessful" when no student reached a save, even if rows were
                // processed.
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                // This outer catch does not log, unlike the catch in
                // PerformanceDataRedis_Sync_Single_New.
                return ex.Message.ToString();
            }
        }

        /// <summary>
        /// Database-only read of one student's performance for a test, with no cache write. A null
        /// table gives "No Data", and an exception gives null.
        /// </summary>
        public string GetPerformanceData_Single(String RollNo, String TestRecId)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetPerformanceData_Single(RollNo, TestRecId);
                string jsonData = "No Data";
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                }
                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetPerformanceData_Single", ex, "");
                return null;
            }

        }

        /// <summary>
        /// New method created to avoid excessive records storeage in redis cache
        /// </summary>
        /// <param name="Rollno"></param>
        /// <param name="TestRecordid"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string PerformanceDataRedis_Sync_New(string Rollno, string TestRecordid, string Key)
        {
            // The empty table is a placeholder for the query result.
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetPerformanceData_Single(Rollno, TestRecordid);
                string jsonData = "No Data";
                // With a null table the cache is not touched, and "No Data" is returned without
                // being stored.
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                    // The caller supplies the full Redis key; no prefix or column values are
                    // added.
                    string codeValues = Key;
                    _redisService.SaveDataInRedis(host, jsonData, codeValues);
                }

                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_PerformanceDataRedis_Sync_New", ex, "");
                // Error details come back in the same string slot as the JSON, so callers cannot
                // tell them apart by type.
                return (ex.Message + ex.InnerException + ex.StackTrace).ToString();
            }
        }

        //This will be called in case of first time API call
        public string GetPerformanceDataFromRedis(string Rollno, string TestRecordid, string Key)
        {
            try
            {
                // The database is always queried and the key rewritten; Redis is never read.
                // Because the inner method catches its own exceptions, error text comes back as
                // the return value.
                return PerformanceDataRedis_Sync_New(Rollno, TestRecordid, Key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Called from update statistics
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="type"></param>
        /// <param name="keyVal"></param>
        /// <param name="testRecId"></param>
        /// <returns></returns>
        public string PerformanceDataRedis_Sync_Single_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            // Same flow as PerformanceDataRedis_Sync_All_New, including key building and key
            // recording. The differences are that saves use SaveAndOverwriteDataInRedis and that
            // the outer catch logs.
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;

            try
            {
                // As in the bulk version, a DataSet with only one table throws on Tables[1], and
                // the exception message is returned.
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    ResultDataTable = dataSet.Tables[1];  //Performance data
                }

                var keyTokens = keyVal.Split(',');
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value
                codeValues = string.Empty;
                // The keys from any earlier sync on this instance are discarded here, before the
                // loop.
                keys.Clear();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        DataTable dt2 = ResultDataTable.Clone(); //clone performance result data
                        string rollNo = r["RollNo"].ToString();
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            // Single quotes are doubled so that the roll number stays one literal
                            // in the Select filter.
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get performance result data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column
                            string datastring = "No Data";

                            foreach (string col in fields) //create Key
                            {
                                // Key format matches GetKey and GetDataFromRedis when those
                                // receive the same values, for example "perf_1234_77".
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }
                            datastring = datatabletostring(dt2);//create json
                            // flag tracks only the latest save, so the returned status reflects
                            // the last student processed.
                            flag = _redisService.SaveAndOverwriteDataInRedis(host, datastring, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Resets the key before the next roll number so the values do not
                            // accumulate.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_PerformanceDataRedis_Sync_Single_New", ex, "");
                        // Resets the key after a failure so the next student starts with an empty
                        // key.
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                _dr.AddRedisKeys(keys);
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_PerformanceDataRedis_Sync_Single_New", ex, "");
                return ex.Message.ToString();
            }
        }

        #endregion

        #region ScoreCard

        /// <summary>
        /// Bulk scorecard sync. It follows the performance flow and also relabels the ScoreString
        /// column with the student's roll number before serialization.
        /// </summary>
        public string ScoreDataRedis_Sync_All_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;

            try
            {
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    // The detail table must contain a ScoreString column. Without it, the rename
                    // below throws and every student is logged and skipped.
                    ResultDataTable = dataSet.Tables[1];  //ScoreCard
                }

                var keyTokens = keyVal.Split(',');
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value
                codeValues = string.Empty;
                keys.Clear();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        DataTable dt2 = ResultDataTable.Clone(); //clone scorecard result data
                        string rollNo = r["RollNo"].ToString();
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get scorecard result data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column

                            // Example: rollNo "1234" gives the column name
                            // "Roll_Replace_No.(1234)". The Replace after serialization turns it
                            // into "Roll No.(1234)" in the JSON.
                            string scoreStringColumnName = "Roll_Replace_No.(" + rollNo + ")";
                            dt2.Columns["ScoreString"].ColumnName = scoreStringColumnName;
                            // Commits the copied rows and the renamed column. The serialized
                            // output is the same with or without this step.
                            dt2.AcceptChanges();

                            string datastring = "No Data";

                            foreach (string col in fields) //create Key
                            {
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }

                            datastring = datatabletostring(dt2);//create json
                            // The replace covers the whole JSON text, so any cell value containing
                            // "_Replace_" is changed as well.
                            string jsonData_replacestring = datastring.Replace("_Replace_", " ");
                            // Uses SaveDataInRedis. The _Single_New variant uses
                            // SaveAndOverwriteDataInRedis.
                            flag = _redisService.SaveDataInRedis(host, jsonData_replacestring, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Resets the key so the next roll number builds its own key.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_ScoreDataRedis_Sync_All_New", ex, "");
                        // Drops any partial key left by the failed row.
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                _dr.AddRedisKeys(keys);
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                // Not logged here, unlike the _Single_New scorecard sync.
                return ex.Message.ToString();
            }
        }

        /// <summary>
        /// Database-only scorecard read with no cache write. Unlike the performance read, an
        /// exception returns error text here, not null.
        /// </summary>
        public string GetScoreData_Single(String RollNo)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetScoreCard_Single(RollNo);
                string jsonData = "No Data";
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                }
                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetScoreData_Single", ex, "");
                return (ex.Message + ex.InnerException + ex.StackTrace).ToString();
            }
        }

        /// <summary>
        /// Loads one scorecard from the database, stores its JSON under the caller's Key, and
        /// returns it. The bulk syncs rename ScoreString and replace "_Replace_"; this method does
        /// neither, so the stored JSON keeps the database column names.
        /// </summary>
        public string ScoreData_Sync_Single(String RollNo, string Key)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetScoreCard_Single(RollNo);
                string jsonData = "No Data";
                // The JSON is written to Redis only when a table came back. Otherwise "No Data" is
                // returned without a write.
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                    string codeValues = Key;
                    _redisService.SaveDataInRedis(host, jsonData, codeValues);
                }
                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_ScoreData_Sync_Single", ex, "");
                return (ex.Message + ex.InnerException + ex.StackTrace).ToString();
            }
        }

        public string GetScoreDataFromRedis(string Rollno, string Key)
        {
            try
            {
                // The database is always queried and the key rewritten; Redis is never read. Error
                // text from the inner method is returned as data.
                return ScoreData_Sync_Single(Rollno, Key);
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetDataFromRedis", ex, "");
                return null;
            }
        }

        /// <summary>
        /// Same as ScoreDataRedis_Sync_All_New except for two points. The column label has no
        /// parentheses, and saves use SaveAndOverwriteDataInRedis.
        /// </summary>
        public string ScoreDataRedis_Sync_Single_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;

            try
            {
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    ResultDataTable = dataSet.Tables[1];  //ScoreCard
                }

                var keyTokens = keyVal.Split(',');
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value
                codeValues = string.Empty;
                keys.Clear();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        DataTable dt2 = ResultDataTable.Clone(); //clone scorecard result data
                        string rollNo = r["RollNo"].ToString();
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get scorecard result data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column

                            // Example: rollNo "1234" gives "Roll_Replace_No. 1234", which becomes
                            // "Roll No. 1234" after the replace below.
                            string scoreStringColumnName = "Roll_Replace_No. " + rollNo;
                            dt2.Columns["ScoreString"].ColumnName = scoreStringColumnName;
                            dt2.AcceptChanges();

                            string datastring = "No Data";

                            foreach (string col in fields) //create Key
                            {
                                // Builds the key type + first value, then "_" + each further
                                // value.
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }
                            
                            datastring = datatabletostring(dt2);//create json
                            string jsonData = datastring.Replace("_Replace_", " ");
                            // flag reflects only this save and is overwritten on the next student.
                            flag = _redisService.SaveAndOverwriteDataInRedis(host, jsonData, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Resets the key so values do not carry into the next student's key.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "ScoreDataRedis_Sync_Single_New", ex, "");
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                _dr.AddRedisKeys(keys);
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "ScoreDataRedis_Sync_Single_New", ex, "");
                return ex.Message.ToString();
            }
        }
        #endregion

        #region DifficultyAnalysis

        /// <summary>
        /// Bulk difficulty-analysis sync. It has the same steps as the performance bulk sync, with
        /// no column renaming, and it saves with SaveDataInRedis.
        /// </summary>
        public string DifficultyAnalysis_Sync_All_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;
            try
            {
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    // A DataSet with only one table throws here, and the caught message is
                    // returned after logging.
                    ResultDataTable = dataSet.Tables[1];  //Diffcilty Analysis
                }

                var keyTokens = keyVal.Split(',');
                // Each trimmed name must be a column of Tables[0]. An unknown name makes that
                // student's key building throw.
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value

                codeValues = string.Empty;
                keys.Clear();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        DataTable dt2 = ResultDataTable.Clone(); //clone Diffculty Analysis data
                        string rollNo = r["RollNo"].ToString();
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            // Quotes are doubled so a roll number containing ' stays one Select
                            // literal.
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get Difficulty Analysis data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            // Positional removal: the first column of the detail table is always
                            // the one dropped.
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column

                            string datastring = "No Data";
                            foreach (string col in fields) //create Key
                            {
                                // Example: type "diff_", values "1234" and "77" give
                                // "diff_1234_77".
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }

                            datastring = datatabletostring(dt2);//create json
                            // The status returned at the end depends only on the last save
                            // attempted.
                            flag = _redisService.SaveDataInRedis(host, datastring, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Resets the key for the next roll number.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_DifficultyAnalysis_Sync_All_New", ex, "");
                        // Resets the key after a failed row.
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                _dr.AddRedisKeys(keys);
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_DifficultyAnalysis_Sync_All_New", ex, "");
                return ex.Message.ToString();
            }
        }
        /// <summary>
        /// Database-only difficulty-analysis read. A null table gives "No Data", and an exception
        /// gives null.
        /// </summary>
        public string GetDifficultyAnalysis_Single(String RollNo)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetDifficiltyAnalysis_Single(RollNo);
                string jsonData = "No Data";
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                }

                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetDifficultyAnalysis_Single", ex, "");
                return null;
            }
        }

        /// <summary>
        /// Loads one student's difficulty analysis, stores it under the caller's Key, and returns
        /// the JSON or error text.
        /// </summary>
        public string DifficultyAnalysis_Sync_Single(String RollNo, string Key)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = _dr.GetDifficiltyAnalysis_Single(RollNo);
                string jsonData = "No Data";
                if (dataTable != null)
                {
                    jsonData = datatabletostring(dataTable);
                    string codeValues = Key;
                    // The bool from the save is ignored, so the JSON is returned even if the cache
                    // write failed.
                    _redisService.SaveDataInRedis(host, jsonData, codeValues);
                }
                return jsonData;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_DifficultyAnalysis_Sync_Single", ex, "");
                return (ex.Message + ex.InnerException + ex.StackTrace).ToString();
            }
        }

        public string GetDifficultyLevelAnalysisFromRedis(string Rollno, string Key)
        {
            try
            {
                // Always goes to the database and rewrites the key; Redis is not read. Error text
                // from the inner method comes back as the result.
                return DifficultyAnalysis_Sync_Single(Rollno, Key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrite variant of DifficultyAnalysis_Sync_All_New with the same table layout, key
        /// format and key recording.
        /// </summary>
        public string DifficultyAnalysis_Sync_Single_New(DataSet dataSet, string type, string keyVal, string testRecId = "")
        {
            bool flag = false;
            DataTable dt = new DataTable();
            DataTable ResultDataTable = new DataTable();
            string codeValues;
            List<string> fields;
            try
            {
                if (dataSet.Tables.Count != 0)
                {
                    dt = dataSet.Tables[0]; //rollnos
                    ResultDataTable = dataSet.Tables[1];  //Diffcilty Analysis
                }

                var keyTokens = keyVal.Split(',');
                fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value

                codeValues = string.Empty;
                keys.Clear();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        DataTable dt2 = ResultDataTable.Clone(); //clone scorecard result data
                        string rollNo = r["RollNo"].ToString();
                        if (!string.IsNullOrWhiteSpace(rollNo))
                        {
                            // Same filter as the bulk version, with quotes doubled.
                            DataRow[] rowz = ResultDataTable.Select("RollNo = '" + rollNo.Replace("'", "''") + "'"); // get scorecard result data from rollNo
                            dt2 = ToDataTable(rowz, dt2);
                            // The first column is removed by position before serialization.
                            dt2.Columns.RemoveAt(0); //remove the qAttempt column
                            string datastring = "No Data";
                            foreach (string col in fields) //create Key
                            {
                                codeValues += string.IsNullOrEmpty(codeValues) ? (type + r[col].ToString()).Trim() : "_" + r[col].ToString().Trim();
                            }
                            datastring = datatabletostring(dt2);//create json
                            // Uses SaveAndOverwriteDataInRedis, and the result replaces flag for
                            // the final status.
                            flag = _redisService.SaveAndOverwriteDataInRedis(host, datastring, codeValues);//Save in redis
                            if (flag)
                            {
                                DataRow row = keys.NewRow();
                                row["Prefix"] = type;
                                row["RedisKey"] = codeValues;
                                row["TestRecId"] = testRecId;
                                keys.Rows.Add(row);
                            }
                            // Resets the key before the next student.
                            codeValues = string.Empty; //clear Key precapsulae 
                        }
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_DifficultyAnalysis_Sync_Single_New", ex, "");
                        // Resets the key after a failed row.
                        codeValues = string.Empty; //clear Key precapsulae
                    }
                }
                _dr.AddRedisKeys(keys);
                return flag == true ? "Sync Successful" : "Sync Unsuccessful";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_DifficultyAnalysis_Sync_Single_New", ex, "");
                return ex.Message.ToString();
            }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Lists the Redis keys for a table of students. A "result" prefix, matched in any letter
        /// case, gives prefix + RollNo + "_" + DOB in the format GetResultFromRedis uses. Any other
        /// prefix gives prefix + RollNo. The prefix keeps its original case in the key.
        /// </summary>
        public List<string> GetPrefixKeys(DataTable rollNos, string prefix)
        {
            List<string> batchOfKey;

            batchOfKey = new List<string>();

            string key = string.Empty;
            DateTime date;
            string month;
            if (prefix.ToLower().Equals("result"))
            {
                foreach (DataRow r in rollNos.Rows)
                {
                    // DateTime.Parse uses the current culture. An empty or unparsable DOB throws,
                    // and that exception reaches the caller because this method does not catch.
                    date = DateTime.Parse(r["DOB"].ToString());
                    month = date.ToString("yyyy/MM/dd");
                    // Example: prefix "result", RollNo "1234" and DOB 7 March 2005 give
                    // "result1234_2005/03/07" where the culture's date separator is "/".
                    key = string.Format("{0}{1}_{2}", prefix, r["RollNo"].ToString(), month);
                    batchOfKey.Add(key);
                }
            }
            else
            {
                foreach (DataRow r in rollNos.Rows)
                {
                    // Example: prefix "perf_" and RollNo "1234" give "perf_1234". These keys match
                    // only those built from a single value equal to RollNo.
                    key = string.Format("{0}{1}", prefix, r["RollNo"].ToString());
                    batchOfKey.Add(key);
                }
            }
            return batchOfKey;
        }

        /// <summary>
        /// Reads one cached JSON string. Unlike the bulk syncs, the comma-separated keyVal here
        /// holds the key values themselves, not column names.
        /// </summary>
        public string GetDataFromRedis(string prefix, string keyVal)
        {
            const string record = "No Data";
            try
            {
                var keyTokens = keyVal.Split(',');
                var fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value


                var codeValues = string.Empty;
                foreach (var col in fields) //create Key
                {
                    // Example: prefix "perf_" and keyVal "1234, 77" give "perf_1234_77", the same
                    // key the bulk sync builds from a row with those values.
                    codeValues += string.IsNullOrEmpty(codeValues) ? (prefix + col.ToString()).Trim() : "_" + col.ToString().Trim();
                }

                string resultJson = _redisService.GetDataFromRedis(host, codeValues);
                if (resultJson != null)
                {
                    return resultJson;
                }

                // A miss gives "No Data", the same text a sync returns for a null table. Callers
                // therefore cannot tell a miss from an empty source.
                return record;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetDataFromRedis", ex, "");
                // Errors also give "No Data", so a Redis failure looks like a miss.
                return record;
            }
        }
        //Get Key From csv value
        public string GetKey(string prefix, string keyVal)
        {
            // keyVal holds key values separated by commas. A null keyVal throws here, and this
            // method does not catch it.
            var keyTokens = keyVal.Split(',');
            var fields = keyTokens.Select(p => p.Trim()).ToList(); // remove all the leading and trailing spaces , in csv value


            var codeValues = string.Empty;

            foreach (var col in fields) //create Key
            {
                // Same join rule as the bulk syncs: prefix + first value, then "_" + each further
                // value. Example: "sc_" with "1234,77" gives "sc_1234_77".
                codeValues += string.IsNullOrEmpty(codeValues) ? (prefix + col.ToString()).Trim() : "_" + col.ToString().Trim();
            }
            return codeValues;
        }
        /// <summary>
        /// Appends each source row's values, in column order, to dt and returns the same instance.
        /// dt must have a compatible column layout; the callers pass a Clone of the source table
        /// for this.
        /// </summary>
        public DataTable ToDataTable(DataRow[] dv, DataTable dt)
        {
            foreach (DataRow dr in dv)
            {
                var totArray = dr.ItemArray;
                dt.Rows.Add(totArray);
            }
            return dt;
        }

        /// <summary>
        /// Serializes a table as a JSON array with one object per row, mapping each column name to
        /// its value. A table with no rows gives "[]". Output longer than JavaScriptSerializer's
        /// MaxJsonLength throws, and the callers catch that.
        /// </summary>
        public string datatabletostring(DataTable data)
        {
            var serializer = new JavaScriptSerializer();
            var list = new List<Dictionary<string, object>>();

            foreach (DataRow row in data.Rows)
            {
                var dict = new Dictionary<string, object>();
                foreach (DataColumn column in data.Columns)
                {
                    // Column names are unique within a DataTable, so Add cannot hit a duplicate
                    // key.
                    dict.Add(column.ColumnName, row[column]);
                }
                list.Add(dict);
            }

            return serializer.Serialize(list);
        }

        /// <summary>
        /// Maps each row to a StudentResultModel by column name. A row with a missing column or a
        /// value that cannot be converted is logged and skipped, so the list may be shorter than
        /// the table or empty.
        /// </summary>
        public List<StudentResultModel> DatatableToList(DataTable data)
        {
            List<StudentResultModel> jsonDataList = new List<StudentResultModel>();

            if (data.Rows.Count > 0)
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    try
                    {
                        StudentResultModel jsonData = new StudentResultModel();
                        jsonData.Srno = Convert.ToDouble(data.Rows[i]["SrNo"]);
                        jsonData.centername = data.Rows[i]["centername"].ToString();
                        jsonData.stream = data.Rows[i]["stream"].ToString();
                        jsonData.Centercode = data.Rows[i]["Centercode"].ToString();
                        jsonData.rollno = data.Rows[i]["rollno"].ToString();
                        jsonData.Name = data.Rows[i]["Name"].ToString();
                        jsonData.Fname = data.Rows[i]["Fname"].ToString();
                        // The DOB text is parsed with the current culture, and the time part is
                        // removed by .Date.
                        jsonData.DOB = DateTime.Parse(data.Rows[i]["DOB"].ToString()).Date;
                        // Rank goes through ToString and then a culture-dependent parse, so the
                        // decimal separator must match the server culture.
                        jsonData.Rank = Convert.ToDouble(data.Rows[i]["Rank"].ToString());
                        jsonData.DisplayRemarks = data.Rows[i]["DisplayRemarks"].ToString();
                        jsonData.regfee = data.Rows[i]["regfee"].ToString();
                        jsonData.admfee = data.Rows[i]["admfee"].ToString();
                        jsonData.tuitionfee = data.Rows[i]["tuitionfee"].ToString();
                        jsonData.cashaward = data.Rows[i]["cashaward"].ToString();
                        jsonData.CrsCode = data.Rows[i]["CrsCode"].ToString();
                        // StateRank must be integer text. "12" converts, while "12.0" or an empty
                        // value throws and drops the row.
                        jsonData.StateRank = Convert.ToInt32(data.Rows[i]["StateRank"].ToString());
                        jsonData.PSID = data.Rows[i]["PSID"].ToString();
                        jsonData.TemplateDataHtml = data.Rows[i]["TemplateDataHtml"].ToString();
                        jsonData.PreparationLevelText = data.Rows[i]["PreparationLevelText"].ToString();
                        jsonData.Technology_Examination_Fee = data.Rows[i]["Technology_Examination_Fee"].ToString();
                        jsonData.Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse = data.Rows[i]["Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse"].ToString();
                        jsonData.Eligible_CashAward_OneYear_LongTerm_DigitalCourse = data.Rows[i]["Eligible_CashAward_OneYear_LongTerm_DigitalCourse"].ToString();
                        jsonData.ClassStudying = data.Rows[i]["ClassStudying"].ToString();
                        jsonData.ClassOpted = data.Rows[i]["ClassOpted"].ToString();
                        jsonData.Status = data.Rows[i]["Status"].ToString();
                        jsonDataList.Add(jsonData);
                    }
                    catch (Exception ex)
                    {
                        ExLog.SaveExLog(className + "_DatatableToList", ex, "");
                    }
                }
            }
            // Rows are kept in table order. Result_Sync_Single and GetResult_Single rely on this
            // when they return element 0.
            return jsonDataList;

        }

        #endregion
    }
}
