/*
 * Shape of one student's result record as stored in and read back from Redis lists.
 * StudentRollNoTestRecordId pairs a roll number with a test record id.
 */
using System;

namespace LMSWcfServices.Redis
{
    public class StudentResultModel
    {
        public double Srno { get; set; }
        public string centername { get; set; }
        public string stream { get; set; }
        public string Centercode { get; set; }
        public string rollno { get; set; }
        public string Name { get; set; }
        public string Fname { get; set; }
        /// <summary>
        /// Only the date part, formatted yyyy/MM/dd, goes into the Redis key, together with the
        /// prefix and rollno.
        /// </summary>
        public DateTime DOB { get; set; }
        public double Rank { get; set; }
        public string DisplayRemarks { get; set; }
        public string regfee { get; set; }
        public string admfee { get; set; }
        public string tuitionfee { get; set; }
        public string cashaward { get; set; }
        public string CrsCode { get; set; }
        public int StateRank { get; set; }
        public string PSID { get; set; }
        public string TemplateDataHtml { get; set; }
        public string PreparationLevelText { get; set; }
        public string Technology_Examination_Fee { get; set; }
        public string Eligible_CashAward_TwoTheeFourYear_ClassRoomCourse { get; set; }
        public string Eligible_CashAward_OneYear_LongTerm_DigitalCourse { get; set; }
        public string Status { get; set; }
        public string ClassStudying { get; set; }
        /// <summary>
        /// The sync methods copy each property by name, so a new property here is stored only if it
        /// is also added to their initializers.
        /// </summary>
        public string ClassOpted { get; set; }
    }

    public class StudentRollNoTestRecordId
    {
        public string TestRecId { get; set; }
        public string RollNo { get; set; }
        /// <summary>
        /// Both ids default to the string '0' rather than null.
        /// </summary>
        public StudentRollNoTestRecordId()
        {
            TestRecId = "0";
            RollNo = "0";
        }
    }
}
