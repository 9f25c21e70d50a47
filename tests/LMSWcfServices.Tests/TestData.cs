using System;
using System.Configuration;
using MySqlConnector;
using Xunit;

// The tests share one Redis and one database, and some count what all of them wrote.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMSWcfServices.Tests
{
    /// <summary>Rows that a test puts in the database for itself, under ids of its own.</summary>
    static class TestData
    {
        public const string AccessToken = "LMS-Access-Token";
        public static readonly DateTime Dob = new DateTime(2005, 3, 7);

        public static string NewId(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Runs a statement whose values are @p0, @p1, ...; returns its first value.</summary>
        public static object Sql(string query, params object[] values)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ElvanexDB"].ConnectionString))
            using (var command = new MySqlCommand(query, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        public static void AddResult(string testRecId, string rollNo, string name)
        {
            Sql("INSERT INTO Elvanex.tbl_ElvanexResult (TestRecId, SrNo, RollNo, DOB, Name, `Rank`, StateRank, Status) VALUES (@p0, 1, @p1, @p2, @p3, 12, 3, 'Pass')",
                testRecId, rollNo, Dob, name);
        }

        public static void AddScoreCard(string testRecId, string rollNo, string scoreString)
        {
            Sql("INSERT INTO Elvanex.tbl_ElvanexScoreCard (qAttempt, RollNo, TestRecId, ScoreString) VALUES (5, @p0, @p1, @p2)", rollNo, testRecId, scoreString);
        }

        public static void AddPerformance(string testRecId, string rollNo, string subject)
        {
            Sql("INSERT INTO Elvanex.tbl_ElvanexPerformance (qAttempt, RollNo, TestRecId, Subject, MarksObtained, MaxMarks, Percentile) VALUES (5, @p0, @p1, @p2, 40, 60, 91.5)", rollNo, testRecId, subject);
        }

        public static void AddDifficulty(string testRecId, string rollNo, string level)
        {
            Sql("INSERT INTO Elvanex.tbl_ElvanexDifficultyAnalysis (qAttempt, RollNo, TestRecId, DifficultyLevel, Attempted, Correct) VALUES (5, @p0, @p1, @p2, 10, 8)", rollNo, testRecId, level);
        }

        /// <summary>Rows of every prefix for one roll number of one test.</summary>
        public static void AddAllPrefixes(string testRecId, string rollNo)
        {
            AddResult(testRecId, rollNo, "Meena");
            AddScoreCard(testRecId, rollNo, "Physics 40/60");
            AddPerformance(testRecId, rollNo, "Chemistry");
            AddDifficulty(testRecId, rollNo, "Tough");
        }

        /// <summary>The prefix, keyVal, entity name and query type that sync each prefix's rows.</summary>
        public static readonly string[][] Syncs =
        {
            new[] { "Result", "RollNo, DOB", "Elvanex.tbl_ElvanexResult", "" },
            new[] { "Score", "RollNo", "Elvanex.usp_GetScoreCard", "P" },
            new[] { "Performance", "RollNo, TestRecId", "Elvanex.usp_GetPerformanceData", "P" },
            new[] { "Difficulty", "RollNo", "Elvanex.usp_GetDifficultyAnalysis", "P" }
        };

        /// <summary>A service as the host creates it, with the database fallback on or off.</summary>
        public static LMSServices Service(bool resultFromDB)
        {
            var service = new LMSServices();
            service.IsDBActive = resultFromDB;
            service._syncData.IsDBActive = resultFromDB;
            return service;
        }
    }
}
