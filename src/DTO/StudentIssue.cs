/*
 * Describes an issue of items to a student. StudentIssue pairs one StudentIssueMaster, which
 * carries the centers, dates, student keys and tracking, with a list of StudentIssueDetails item
 * lines.
 */
using System;
using System.Collections.Generic;

namespace LMSWcfServices.DTO
{
    public class StudentIssueMaster 
    {
        public string FrmCenterId { get; set; }
        public string ToCenterId { get; set; }

        /// <summary>
        /// Both dates are nullable and may be left unset.
        /// </summary>
        public DateTime? IssDated { get; set; }
        public DateTime? ExpectedIssDated { get; set; }

        public string StdKey {get;set;}
        public string RegNo {get;set;}
        public string TrackingName { get; set; }
        public int TrkId { get; set; }
    }

    public class StudentIssueDetails
    {
       
        public int ItemId { get; set; }
        public string ItemName { get; set; }    
        public bool IsConfirmed { get; set; }
        /// <summary>
        /// The quantity is a decimal, so fractional amounts are allowed.
        /// </summary>
        public decimal ConfirmedQty { get; set; }
        public string ItemSrNo { get; set; }

    }
    public class StudentIssue
    {
        public StudentIssueMaster StdIsMaster { get; set; }
        public List<StudentIssueDetails> StdIsDtl { get; set; }
    }
}
