/*
 * Student input holder: first name, date of birth kept as unparsed text, mobile number, and
 * integer course-type and stream ids.
 */
using System.Web;

namespace LMSWcfServices.DTO
{
    public class StudentDetailViewModel
    {
        public string FirstName { get; set; } 
        public string DOB { get; set; }
        public string MobileNo { get; set; }
        public int courseTypeId { get; set; }
        public int Stream { get; set; }
    }
}
