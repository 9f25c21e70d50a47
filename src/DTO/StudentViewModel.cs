/*
 * Holds one student record as 44 settable string properties with no behavior, so values pass
 * through unchanged from whoever fills them to whoever reads them.
 */
using System.ServiceModel;
namespace LMSWcfServices.DTO
{
    /// <summary>
    /// There is no constructor or validation, so every property starts as null and stays null
    /// unless set; readers must check before use.
    /// </summary>
    public class StudentViewModel
    {
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Lastname { get; set; }
        /// <summary>
        /// BirthDate and FollowUpDate are plain strings, so no date format is enforced here;
        /// parsing must happen in the code that reads them.
        /// </summary>
        public string BirthDate { get; set; }
        public string FollowUpDate { get; set; }
        public string PhoneOther { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string GardianOccupation { get; set; }
        public string PinCode { get; set; }
        public string AakashianDetails { get; set; }
        public string Category { get; set; }
        public string CourseCode { get; set; }
        public string LastGrade { get; set; }
        public string Gender { get; set; }
        public string FatherName { get; set; }
        public string MotherName { get; set; }
        /// <summary>
        /// Percentages are kept as text, so a value such as "85.5" stays as written and must be
        /// converted before any arithmetic.
        /// </summary>
        public string LAST_PERCENTAGE { get; set; }
        public string Grade { get; set; }
        public string SchoolName { get; set; }
        /// <summary>
        /// Identifiers like CenterId are strings too, so no numeric range is checked.
        /// </summary>
        public string CenterId { get; set; }
        public string UserName { get; set; }
        public string CITY { get; set; }
        public string Status { get; set; }
        public string classStudying { get; set; }
        public string PHONE { get; set; }
        public string USID { get; set; }
        public string CounselorName { get; set; }
        public string Stream { get; set; }
        public string CourseHeadTypeID { get; set; }
        public string CourseTypeID { get; set; }
        public string Center { get; set; }
        public string InquiryType { get; set; }
        public string InquiryDate { get; set; }
        public string InquiryStatus { get; set; }
        public string ACSTScholarshipPercentage { get; set; }
        public string ConcPercentageOffered { get; set; }
        public string State { get; set; }
        public string MKTPerson { get; set; }
        public string RegDone { get; set; }
        public string Address { get; set; }
        public string Remarks { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Source, like every other field, accepts null or an empty string.
        /// </summary>
        public string Source { get; set; }

    }
}
