/*
 * Plain holder for one student's personal, guardian, contact, category and course and batch
 * details; DOB is a non-nullable DateTime, so it reads DateTime.MinValue until set.
 */
using System;
using System.Web;

namespace LMSWcfServices.DTO
{
    public class StudentDetail
    {
        public string StudentName { get; set; }
        public string GuardianName { get; set; }
        public string MotherName { get; set; }
        public string Mobile { get; set; }
        public string Phone { get; set; }
        public string USID { get; set; }
        public DateTime DOB { get; set; }
        public string Category { get; set; }
        public string FathersName { get; set; }
        public string CourseName { get; set; }
        public string Batch { get; set; }
    }

}
