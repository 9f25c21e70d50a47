/*
 * Opens a new connection from the configured connection string for each call and closes it when
 * the call returns, so methods share no connection or transaction. Most reads go through Query,
 * which fills a DataTable from a parameterised command, and Execute runs the writes, returning the
 * affected row count. ReadEntity and AddRedisKeys build their own commands because one fills a
 * DataSet and the other needs a transaction. Failures surface in three ways: ExecuteQuery logs and
 * returns null, ExecuteUpdateQuery logs and returns the message, and the other methods let the
 * exception reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using LMSWCFData.DataRespository;
using LMSWCFData.LDMSData;
using MySqlConnector;

namespace LMSWcfServices.DataRespository
{
    /// <summary>
    /// The data layer: service users and permissions, the exam data that is synced to the cache,
    /// and the cache keys recorded per test. Runs on MariaDB through MySqlConnector, with the
    /// connection string "ElvanexDB" from the config.
    /// </summary>
    public class DataRespository
    {
        /// <summary>
        /// Prefix of the names given to ExLog, so an entry reads as
        /// "DataRespository.cs_ExecuteQuery" or "DataRespository.cs_ExecuteUpdateQuery".
        /// </summary>
        private static string className = "DataRespository.cs";
        /// <summary>
        /// Read when each instance is built; if the config has no "ElvanexDB" entry, the indexer
        /// returns null and construction throws a NullReferenceException.
        /// </summary>
        private readonly string connectionString = WebConfigurationManager.ConnectionStrings["ElvanexDB"].ConnectionString;

        #region Service users

        /// <summary>
        /// Returns the stored password as it is, so the caller compares it; with several rows of
        /// one UserName only the first is used.
        /// </summary>
        public ServiceUser GetServiceUserByUserName(string userName)
        {
            DataTable user = Query("SELECT Id, UserName, Password FROM Elvanex.tbl_ServiceUser WHERE UserName = @UserName",
                new MySqlParameter("@UserName", userName));
            // An unknown user name gives null, not an empty user.
            if (user.Rows.Count == 0)
                return null;
            return new ServiceUser
            {
                Id = Convert.ToInt32(user.Rows[0]["Id"]),
                UserName = user.Rows[0]["UserName"].ToString(),
                Password = user.Rows[0]["Password"].ToString()
            };
        }

        /// <summary>
        /// Grants only when a row matches all three of user id, client name and operation; a match
        /// on two of them is not enough.
        /// </summary>
        public bool CheckUserPermission(int userId, string clientName, string operation)
        {
            DataTable permission = Query("SELECT COUNT(*) FROM Elvanex.tbl_ServiceUserPermission WHERE UserId = @UserId AND ClientName = @ClientName AND Operation = @Operation",
                new MySqlParameter("@UserId", userId), new MySqlParameter("@ClientName", clientName), new MySqlParameter("@Operation", operation));
            // COUNT(*) always yields one row, so Rows[0] exists even when the user has no
            // permission at all.
            return Convert.ToInt32(permission.Rows[0][0]) > 0;
        }

        /// <summary>
        /// Null for an unknown user; a NULL RoleType comes back as DBNull, whose ToString gives "".
        /// </summary>
        public string GetUserRoleType(string userName)
        {
            DataTable role = Query("SELECT RoleType FROM Elvanex.tbl_ServiceUser WHERE UserName = @UserName",
                new MySqlParameter("@UserName", userName));
            return role.Rows.Count == 0 ? null : role.Rows[0][0].ToString();
        }

        #endregion

        #region Queries given by the service

        /// <summary>
        /// The rows of a query, or null when it fails. A procedure called T-SQL style,
        /// "EXEC name arg, ...", runs as "CALL name(arg, ...)"; an argument may be a parameter.
        /// </summary>
        public DataTable ExecuteQuery(string query, params MySqlParameter[] parameters)
        {
            try
            {
                // For example "EXEC Elvanex.test_ManageStatus 'ok'" becomes "CALL
                // Elvanex.test_ManageStatus('ok')", and "exec p" becomes "CALL p()". Singleline
                // lets the arguments span lines, and a query not starting with EXEC or EXECUTE is
                // left unchanged.
                query = Regex.Replace(query, @"^\s*EXEC(UTE)?\s+([\w.]+)\s*(.*)$", "CALL $2($3)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return Query(query, parameters);
            }
            catch (Exception ex)
            {
                // The query is reassigned before it runs, so the log holds the rewritten CALL
                // form.
                ExLog.SaveExLog(className + "_ExecuteQuery", ex, query);
                // Null means failure; a query that finds nothing returns an empty table instead.
                return null;
            }
        }

        /// <summary>"Success" when the statement ran, else the error's message.</summary>
        public string ExecuteUpdateQuery(string query)
        {
            try
            {
                // The affected count is dropped, so an update matching zero rows still answers
                // "Success".
                Execute(query);
                return "Success";
            }
            catch (Exception ex)
            {
                ExLog.SaveExLog(className + "_ExecuteUpdateQuery", ex, query);
                return ex.Message;
            }
        }

        public int ExecuteNonQuery(string testRecId, string prefix, string query)
        {
            // Unlike ExecuteUpdateQuery, a failing statement throws to the caller here.
            return Execute(query);
        }

        #endregion

        #region Exam data

        /// <summary>The result rows of a roll number and date of birth.</summary>
        public DataTable GetResult_Single(string rollNo, DateTime dob)
        {
            // dob.Date drops any time of day before the comparison; no match gives an empty table,
            // not null.
            return Query("SELECT * FROM Elvanex.tbl_ElvanexResult WHERE RollNo = @RollNo AND DOB = @DOB",
                new MySqlParameter("@RollNo", rollNo), new MySqlParameter("@DOB", dob.Date));
        }

        /// <summary>
        /// One test's data. With queryType "P", entityName is a procedure called with the test
        /// record id, no roll number and the exam stream and class; otherwise it is a table or view
        /// read for the test record id.
        /// </summary>
        public DataSet GetDataFromEntity(string entityName, string testRecId, string queryType, string examStreamClass)
        {
            // The empty roll number makes the table branch's (@RollNo = '' OR ...) test pass for
            // every row of the test.
            return ReadEntity(entityName, testRecId, "", examStreamClass, queryType);
        }

        /// <summary>One roll number's data of one test, read as GetDataFromEntity reads it.</summary>
        public DataSet GetDataFromEntity_Single(string entityName, string testRecId, string rollNo, string queryType)
        {
            return ReadEntity(entityName, testRecId, rollNo, "", queryType);
        }

        public DataTable GetPerformanceData_Single(string rollNo, string testRecId)
        {
            // A null or empty testRecId turns the filter off and returns the roll number's rows of
            // every test.
            return RowsOrNull(Query("SELECT RollNo, TestRecId, Subject, MarksObtained, MaxMarks, Percentile FROM Elvanex.tbl_ElvanexPerformance WHERE RollNo = @RollNo AND (@TestRecId = '' OR TestRecId = @TestRecId)",
                new MySqlParameter("@RollNo", rollNo), new MySqlParameter("@TestRecId", testRecId ?? "")));
        }

        public DataTable GetScoreCard_Single(string rollNo)
        {
            return RowsOrNull(Query("SELECT RollNo, TestRecId, ScoreString FROM Elvanex.tbl_ElvanexScoreCard WHERE RollNo = @RollNo",
                new MySqlParameter("@RollNo", rollNo)));
        }

        public DataTable GetDifficiltyAnalysis_Single(string rollNo)
        {
            return RowsOrNull(Query("SELECT RollNo, TestRecId, DifficultyLevel, Attempted, Correct FROM Elvanex.tbl_ElvanexDifficultyAnalysis WHERE RollNo = @RollNo",
                new MySqlParameter("@RollNo", rollNo)));
        }

        #endregion

        #region Cache keys

        /// <summary>
        /// Empty list when nothing is recorded; the order is whatever the database returns.
        /// </summary>
        public List<string> GetDBKeyForRedis(string testRecId, string prefix)
        {
            List<string> keys = new List<string>();
            DataTable rows = Query("SELECT RedisKey FROM Elvanex.tbl_ElvanexResultRedisKeys WHERE TestRecId = @TestRecId AND Prefix = @Prefix",
                new MySqlParameter("@TestRecId", testRecId), new MySqlParameter("@Prefix", prefix));
            foreach (DataRow row in rows.Rows)
                keys.Add(row["RedisKey"].ToString());
            return keys;
        }

        /// <summary>Records each (TestRecId, Prefix, RedisKey) row once.</summary>
        public void AddRedisKeys(DataTable keys)
        {
            // All inserts share one transaction: if one throws, Commit is skipped and disposing
            // the uncommitted transaction rolls the batch back.
            using (MySqlConnection connection = Open())
            using (MySqlTransaction transaction = connection.BeginTransaction())
            using (MySqlCommand command = new MySqlCommand("INSERT IGNORE INTO Elvanex.tbl_ElvanexResultRedisKeys (TestRecId, Prefix, RedisKey) VALUES (@TestRecId, @Prefix, @RedisKey)", connection, transaction))
            {
                foreach (DataRow row in keys.Rows)
                {
                    // The one command is reused for every row, so the previous row's parameters
                    // are cleared first.
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@TestRecId", row["TestRecId"]);
                    command.Parameters.AddWithValue("@Prefix", row["Prefix"]);
                    command.Parameters.AddWithValue("@RedisKey", row["RedisKey"]);
                    command.ExecuteNonQuery();
                }
                // An empty table commits a transaction with no inserts.
                transaction.Commit();
            }
        }

        #endregion

        private DataSet ReadEntity(string entityName, string testRecId, string rollNo, string examStreamClass, string queryType)
        {
            // The type is compared after ToUpper, so "p" calls a procedure too, and a null type
            // reads a table. A procedure always gets the three arguments in this order.
            string query = (queryType ?? "").ToUpper() == "P"
                ? "CALL " + entityName + "(@TestRecId, @RollNo, @ExamStreamClass)"
                : "SELECT * FROM " + entityName + " WHERE TestRecId = @TestRecId AND (@RollNo = '' OR RollNo = @RollNo)";
            // A DataSet is filled because a procedure can return several result sets, and each
            // becomes its own table.
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand(query, connection))
            {
                command.Parameters.AddWithValue("@TestRecId", testRecId);
                // Null becomes "" because NULL = '' is not true in SQL, which would match no row
                // instead of all rows.
                command.Parameters.AddWithValue("@RollNo", rollNo ?? "");
                command.Parameters.AddWithValue("@ExamStreamClass", examStreamClass ?? "");
                DataSet dataSet = new DataSet();
                new MySqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }

        /// <summary>
        /// Null where a roll number has no rows, so that the database fallback answers "No Data"
        /// and caches nothing.
        /// </summary>
        private static DataTable RowsOrNull(DataTable table)
        {
            // An empty table turns into null; a table with rows is returned as it came.
            return table.Rows.Count > 0 ? table : null;
        }

        /// <summary>
        /// The connection is returned open, and the caller owns it; every caller here disposes it
        /// with using.
        /// </summary>
        private MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        private DataTable Query(string query, params MySqlParameter[] parameters)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand(query, connection))
            {
                command.Parameters.AddRange(parameters);
                DataTable table = new DataTable();
                // Filling a DataTable keeps only the first result set.
                new MySqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        private int Execute(string query)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand(query, connection))
            {
                return command.ExecuteNonQuery();
            }
        }
    }
}
