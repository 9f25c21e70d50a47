/*
 * Shapes a course fee schedule reply. CrsFeeDetails holds the status, message, course totals and a
 * list of CrsFeeDetail rows, one per installment, each with optional amounts and taxes.
 */
using System;
using System.Collections.Generic;

namespace LMSWcfServices.DTO
{
    public class CrsFeeDetail
    {
        // Course Code
        public string CrsCode { get; set; }
        public string CourseName { get; set; }
        // Installment Type
        public string IntType { get; set; }
        public int? InstNo { get; set; }
        public DateTime? Instdate { get; set; }
        /// <summary>
        /// Nullable, so a row may leave the installment amount, taxes, number or date unset, while
        /// Total always has a value.
        /// </summary>
        public decimal? InstAmt { get; set; }
        // Service Tax
        public decimal? STax { get; set; }
        // DVAT
        public decimal? DVat { get; set; }
        //Total
        public decimal Total { get; set; }
    }

    public class CrsFeeDetails
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        // Course Code
        public string CrsCode { get; set; }
        public string CourseName { get; set; }
        public int TotalInstNo { get; set; }
        public decimal TotalAmt { get; set; }
        public List<CrsFeeDetail> Data { get; set; }
    }
}
