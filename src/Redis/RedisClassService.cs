/*
 * Stores and reads student results and strings in Redis through the ServiceStack client. Every
 * method opens its own RedisClient to the given host and disposes it on return. Values live in
 * Redis lists: writers append, and readers return only the first element. For each record, the two
 * sync methods build a key from the prefix, roll number and birth date. They collect each written
 * key in the shared keys table and hand that table to the repository's AddRedisKeys. The overwrite
 * variants first remove matching keys through DeleteKeyFromRedis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ServiceStack.Redis;
using LMSWCFData.DataRespository;

namespace LMSWcfServices.Redis
{
    public class RedisClassService
    {
        DataRespository.DataRespository _dr;
        /// <summary>
        /// Reused by both sync methods and cleared at the start of each call, so concurrent sync
        /// calls on one instance would share its rows.
        /// </summary>
        DataTable keys;
        public RedisClassService()
        {
            // These column names must match the ones set on each row in the sync methods; every
            // value is a string.
            keys = new DataTable("Keys");
            keys.Columns.Add(new DataColumn("TestRecId", typeof(string)));
            keys.Columns.Add(new DataColumn("Prefix", typeof(string)));
            keys.Columns.Add(new DataColumn("RedisKey", typeof(string)));
            _dr = new DataRespository.DataRespository();
        }

        /// <summary>
        /// Prefix for the tag passed to ExLog.SaveExLog, for example
        /// 'RedisClassService.cs_GetRecord'.
        /// </summary>
        static string className = "RedisClassService.cs";

        /// <summary>
        /// Returns true once the loop ends and AddRedisKeys succeeds, even if some records failed.
        /// It returns false only when the connection, the final save or something outside the
        /// per-record try throws.
        /// </summary>
        public bool SyncResultInRedis(string host, List<StudentResultModel> ob, string KeyVal,
                                       string prefix, string testRecId)
        {

            bool status = false;
            try
            {
                // The connection is disposed at the end of this block, after AddRedisKeys has run.
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {

                    var typedClient = client.As<StudentResultModel>();
                    var typedClient1 = client.As<string>();
                    DateTime Dob = DateTime.Now.Date;
                    string dob = "";
                    string rkey = "";
                    DataRow dr;
                    keys.Clear();
                    // Each record gets its own try, so one bad record is logged and skipped
                    // without stopping the rest.
                    foreach (var j in ob)
                    {
                        try
                        {
                            Dob = DateTime.Parse(j.DOB.ToString());
                            // The '/' in this format is the culture's date separator, so the key
                            // text follows the thread culture; the time of day is dropped.
                            dob = Dob.ToString("yyyy/MM/dd");
                            // For prefix 'P' and rollno '1234', the key is 'P1234_' followed by
                            // the formatted birth date. Two students share a key only if both
                            // their roll numbers and their dates match.
                            rkey = prefix + j.rollno + "_" + dob;
                            // Add appends to the list, so a key synced twice holds two copies and
                            // GetRecord returns the older one. Every model property is copied by
                            // name into a new object.
                            typedClient.Lists[rkey].Add(new StudentResultModel
                            {
                                Srno = j.Srno,
                                centername = j.centername,
                                stream = j.stream,
                                Centercode= j.Centercode,
                                rollno = j.rollno,
                                Name = j.Name,
                                Fname = j.Fname,
                                DOB = j.DOB,
                                Rank = j.Rank,
                                DisplayRemarks = j.DisplayRemarks,
                                regfee = j.regfee,
                                admfee = j.admfee,
                                tuitionfee = j.tuitionfee,
                                cashaward = j.cashaward,
                                CrsCode=j.CrsCode,
                                StateRank=j.StateRank,
                                PSID=j.PSID,
                                PreparationLevelText=j.PreparationLevelText,
                                TemplateDataHtml = j.TemplateDataHtml,
                                Technology_Examination_Fee=j.Technology_Examination_Fee,
                                Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse=j.Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse,
                                Eligible_CashAward_OneYear_LongTerm_DigitalCourse=j.Eligible_CashAward_OneYear_LongTerm_DigitalCourse,
                                ClassStudying=j.ClassStudying,
                                 ClassOpted=j.ClassOpted,
                                Status=j.Status
                            });

                            // Reached only after the Redis append succeeds, so the table lists
                            // just the keys actually written in this call.
                            dr = keys.NewRow();
                            dr["Prefix"] = prefix;
                            dr["RedisKey"] = rkey;
                            dr["TestRecId"] = testRecId;
                            keys.Rows.Add(dr);
                        }
                        catch(Exception ex1)
                        {
                            ExLog.SaveExLog(className + "_SyncResultInRedis",ex1,"");
                        }
                    }
                    // Called even when no rows were added, and the table may hold fewer rows than
                    // ob has records.
                    _dr.AddRedisKeys(keys);
                    status = true;
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_SyncResultInRedis",ex,"");
            }
            return status;
        }

        /// <summary>
        /// Returns the first element of the list at key. It returns null both for an empty or
        /// missing list and after a logged failure.
        /// </summary>
        public StudentResultModel GetRecord(string host, string key)
        {
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {
                    var typedClient = client.As<StudentResultModel>();

                    
                    // Count is checked before First, so an empty or missing list does not throw.
                    var record = typedClient.Lists[key];
                    if (record.Count >= 1)
                    {
                        StudentResultModel stdRes = record.First();
                        return stdRes;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetRecord",ex,"");
            }
            return null;
        }
        /// <summary>
        /// Same flow as SyncResultInRedis, but each key is emptied first, so it ends with one
        /// entry. If ob holds two records with the same roll number and date, the later one
        /// remains. Failures of the whole call are logged under the SyncResultInRedis tag.
        /// </summary>
        public bool SyncAndOverwriteResultInRedis(string host, List<StudentResultModel> ob, string KeyVal,
                                      string prefix, string testRecId)
        {

            bool status = false;
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {

                    var typedClient = client.As<StudentResultModel>();
                    var typedClient1 = client.As<string>();
                    DateTime Dob = DateTime.Now.Date;
                    string dob = "";
                    string rkey = "";
                    DataRow dr;
                    keys.Clear();
                    foreach (var j in ob)
                    {
                        try
                        {
                            Dob = DateTime.Parse(j.DOB.ToString());
                            dob = Dob.ToString("yyyy/MM/dd");
                            rkey = prefix + j.rollno + "_" + dob;
                            // Runs on its own connection and treats rkey as a glob pattern, so
                            // '*', '?' or '[' in the prefix or roll number can remove other keys.
                            // Errors it rethrows are caught by the per-record catch.
                            DeleteKeyFromRedis(host,rkey);
                            typedClient.Lists[rkey].Add(new StudentResultModel
                            {
                                Srno = j.Srno,
                                centername = j.centername,
                                stream = j.stream,
                                Centercode = j.Centercode,
                                rollno = j.rollno,
                                Name = j.Name,
                                Fname = j.Fname,
                                DOB = j.DOB,
                                Rank = j.Rank,
                                DisplayRemarks = j.DisplayRemarks,
                                regfee = j.regfee,
                                admfee = j.admfee,
                                tuitionfee = j.tuitionfee,
                                cashaward = j.cashaward,
                                CrsCode = j.CrsCode,
                                StateRank = j.StateRank,
                                PSID = j.PSID,
                                PreparationLevelText = j.PreparationLevelText,
                                TemplateDataHtml = j.TemplateDataHtml,
                                Technology_Examination_Fee = j.Technology_Examination_Fee,
                                Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse = j.Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse,
                                Eligible_CashAward_OneYear_LongTerm_DigitalCourse = j.Eligible_CashAward_OneYear_LongTerm_DigitalCourse,
                                ClassOpted = j.ClassOpted,
                                ClassStudying = j.ClassStudying,
                                 Status=j.Status
                            });

                            dr = keys.NewRow();
                            dr["Prefix"] = prefix;
                            dr["RedisKey"] = rkey;
                            dr["TestRecId"] = testRecId;
                            keys.Rows.Add(dr);
                        }
                        catch (Exception ex1)
                        {
                            ExLog.SaveExLog(className + "_SyncAndOverwriteResultInRedis", ex1, "");
                        }
                    }
                    _dr.AddRedisKeys(keys);
                    status = true;
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_SyncResultInRedis", ex, "");
            }
            return status;
        }

        /// <summary>
        /// Generic form of GetRecord with no catch: connection or read errors reach the caller, and
        /// an empty list gives default(T).
        /// </summary>
        public T GetRecord<T>(string host, string key)
        {
            using (var client = new ServiceStack.Redis.RedisClient(host))
            {
                var typedClient = client.As<T>();
               
                var record = typedClient.Lists[key];
                if (record.Count >= 1)
                {
                    T stdRes = record.First();
                    return stdRes;
                }
                else
                {
                    return default(T);
                }
            }
        }


        /// <summary>
        /// Reads the list through the untyped client, so the first element comes back as its raw
        /// stored text. Null means the list is empty or missing, or that a failure was logged.
        /// </summary>
        public string GetDataFromRedis(string host, String key)
        {
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {

                    var typedClient = client.Lists[key];
                    if (typedClient.Count >= 1)
                    {

                        return typedClient.First();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetDataFromRedis",ex,"");
            }
            return null;
        }

        /// <summary>
        /// Appends data to the list at key through a string-typed client; false means the write
        /// threw and was logged.
        /// </summary>
        public bool SaveDataInRedis(string host, String data, string key)
        {
            bool status = false;
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {

                    var typedClient = client.As<string>();
                    typedClient.Lists[key].Add(data);
                    status = true;
                }
                return status;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_SaveDataInRedis",ex,"");
                return status;
            }
        }

        public bool SaveAndOverwriteDataInRedis(string host, String data, string key)
        {
            bool status = false;
            try
            {
                // The delete and the add use separate connections, so a reader between them finds
                // no key.
                DeleteKeyFromRedis(host,key);
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {

                    var typedClient = client.As<string>();
                    typedClient.Lists[key].Add(data);
                    
                    status = true;
                }
                return status;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_SaveAndOverwriteDataInRedis", ex, "");
                return status;
            }
        }

        /// <summary>
        /// SearchKeys matches Pattern as a Redis glob. Replace then removes literal occurrences of
        /// the pattern text from each key, editing the returned list in place; wildcard characters
        /// are not expanded there. Errors are logged and rethrown.
        /// </summary>
        public List<string> GetKeysFromRedis(string host,String Pattern)
        {
            try
            {
                var returnList = new List<String>();
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {
                    String str = Pattern;
                    List<String> retKeys = client.SearchKeys(str);
                    for (int i = 0; i < retKeys.Count; i++)
                    {
                        retKeys[i] = retKeys[i].Replace(Pattern, "");
                    }
                    returnList = retKeys;
                }
                return returnList;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetKeysFromRedis",ex,"");
                throw;
            }
        }

        /// <summary>
        /// Deletes every key matching the glob pattern and returns how many matched, or 0 when none
        /// did. Errors are logged and rethrown.
        /// </summary>
        public int DeleteKeyFromRedis(string host,string key)
        {
            int result = 0;
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {
                    var totalKeysDeleted = client.SearchKeys(key);
                    if(totalKeysDeleted.Count > 0)
                    {
                        result = totalKeysDeleted.Count;    
                    }
                    client.RemoveAll(totalKeysDeleted);
                    return result;
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_DeleteKeyFromRedis",ex,"");
                throw;
            }
        }

        /// <summary>
        /// Counts the keys matching the glob pattern without touching them.
        /// </summary>
        public int GetRedisKeysCount(string host, String pattern)
        {
            int result = 0;
            try
            {
                using (var client = new ServiceStack.Redis.RedisClient(host))
                {
                    var totalKeysDeleted = client.SearchKeys(pattern);
                    if (totalKeysDeleted.Count > 0)
                    {
                        result = totalKeysDeleted.Count;
                    }
                   
                    return result;
                }
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_GetRedisKeysCount",ex,"");
                throw;
            }
        }

        /// <summary>
        /// Removes the given exact keys, not patterns. It returns the list's length, which counts
        /// the requested keys whether or not they existed.
        /// </summary>
        public int DeleteRedisKeys(string host, List<string> keys)
        {
            int result = 0;
            try
            {
                using (var client = new RedisClient(host))
                {
                    client.RemoveAll(keys);
                    result = keys.Count;
                }
                return result;
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_DeleteRedisKeys",ex,"");
                throw;
            }
        }
    }
}
