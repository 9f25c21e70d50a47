/*
 * Response envelopes returned by the services. Each has a Status flag and a Message, and most add
 * a Data payload: a single object, a list, or, for saves, a USID string. StAdmitCardForStage1VM
 * and CourseCatName are the row types carried in two of those lists.
 */
using System.Collections.Generic;

namespace LMSWcfServices.Model
{
   public class LMSSaveStatus
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string USID { get; set; }
    }

    /// <summary>
    /// Carries only the outcome flag and the message, with no payload.
    /// </summary>
    public class LMSStudentStatus
    {
        public bool Status { get; set; }
        public string Message { get; set; }

    }

    public class LMSSearchStudentListStatus
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<DTO.StudentDetail> Data { get; set; }
    }

    public class FMSStudentLedger
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<DTO.StudentLedger> Data { get; set; }

    }
    public class FMSStudentIssueDetails
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// A single StudentIssue, which is itself a master record with its item lines.
        /// </summary>
        public DTO.StudentIssue Data { get; set; }
    }
    public class LMSStudentDetails
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public DTO.StudentDetail Data { get; set; }
    }
    public class LMSStudentFeeDetails
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<DTO.StudentFeeDetails> Data { get; set; }
    }
    public class LMSStudentAdmitCardStg1
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<StAdmitCardForStage1VM> Data { get; set; }
    }

    /// <summary>
    /// One admit card line: student and guardian names, roll number, center and stream.
    /// </summary>
    public class StAdmitCardForStage1VM
    {
        public string Name { get; set; }
        public string GuardianName { get; set; }
        public string RollNo { get; set; } 
        public string Center { get; set; }
        public string Stream { get; set; }
    }

    public class FMSCourse
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// A list of plain strings rather than objects.
        /// </summary>
        public List<string> Data { get; set; }
    }

    public class FMSCourseCat
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<CourseCatName> Data { get; set; }
    }
    public class CourseCatName
    {
        /// <summary>
        /// A category code alongside its display name.
        /// </summary>
        public string CrsCategory { get; set; }
        public string CrsCategoryName { get; set; }
    }
}
