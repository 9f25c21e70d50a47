/*
 * Declares record shapes used by the LMS service: three WCF data contracts holding a student's
 * exam details, an account record and a result row, plus a plain holder for OTP-related fields.
 * DataContractSerializer writes only members marked DataMember, so a property added to one of the
 * three contract classes stays out of serialized output until it also carries the attribute. None
 * of the classes holds logic or shared state; callers fill them and a serializer reads them.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Configuration;
using System.IO;
using LMSWCFData.DataRespository;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using LMSWcfServices.Redis;
using LMSWcfServices.Util;


namespace LMSWcfServices
{
    /// <summary>
    /// Exam-side student record whose members are all text, including DOE and both image path
    /// fields, so no date or path parsing happens in this class.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class StudentDetails
    {
        [System.Runtime.Serialization.DataMember]
        public string StudentName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string FatherName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string RollNo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CenterTest { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ExamLocation { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Stream { get; set; }
        /// <summary>
        /// ImgFilePath, BaseImgFile and ParentFolder are independent strings; nothing in this class
        /// links one to another.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ImgFilePath { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CenterId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string EncryptRollNo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ParentFolder { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Classsstudying { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BaseImgFile { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DOE { get; set; }
    }
    /// <summary>
    /// Account-style record combining login fields, student and centre details, and audit fields;
    /// Date_of_Birth and CreatedDate are nullable, so an absent value is carried as null rather
    /// than DateTime.MinValue.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class PRIDANOData
    {
        [System.Runtime.Serialization.DataMember]
        public string UserID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string RollNo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Class { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string PackageCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Stream { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string UserType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? Date_of_Birth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CentreName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CentreCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Mobile { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string GuardianName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Gender { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CreatedBy { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? CreatedDate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ImageFilePath { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Timing { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Status { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CenterAddress { get; set; }
    }
    /// <summary>
    /// Result row in which Percent and TotalPercent are decimals, while DOB is a non-nullable
    /// DateTime that serializes as DateTime.MinValue when never set.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class GetResult
    {
        [System.Runtime.Serialization.DataMember]
        public string RollNo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string StudentName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string FatherName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Center { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Result { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Stream { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CenterCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string StageIIRollNo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string StudentImage { get; set; }
        /// <summary>
        /// Percent and TotalPercent are separate values; this class does not derive either one from
        /// the other.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal Percent { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal TotalPercent { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime DOB { get; set; }
    }

    /// <summary>
    /// Not marked DataContract, so DataContractSerializer treats it as a plain type and writes all
    /// of its public read/write properties; IsGenrateOtp is a string rather than a bool.
    /// </summary>
    public class GenerateOtp
    {
        public string IsGenrateOtp { get; set; }
        public string Otp { get; set; }
        public string Mobile { get; set; }
        public string Msg { get; set; }
        public string Email { get; set; }
    }
}
