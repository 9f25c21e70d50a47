/*
 * Plain fee record keyed by Regno, carrying installment fields (Instno, InstType, Instdt, InstAmt)
 * and decimal payment amounts; Instdt and RecptDate are non-nullable, so they read
 * DateTime.MinValue until set.
 */
using System;
using System.Web;

namespace LMSWcfServices.DTO
{
    public class StudentFeeDetails
    {
        public decimal diff { get; set; }
        public decimal dvatamt { get; set; }
        public decimal InstAmt { get; set; }
        public DateTime Instdt { get; set; }
        public int Instno { get; set; }
        public string InstType { get; set; }
        public string LRTStatus { get; set; }
        public decimal PaidBaseAmount { get; set; }
        public DateTime RecptDate { get; set; }
        public string Regno { get; set; }
        public decimal ToBeRcvd { get; set; }
        public decimal TotalConcession { get; set; }
    }
}
