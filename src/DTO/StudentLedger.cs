/*
 * One receipt line of a student's fee ledger. It splits the amount into base, VAT, service tax,
 * concession and lump sum, and adds installment data and an Order value.
 */
using System;

namespace LMSWcfServices.DTO
{
    public class StudentLedger
    {
        public string RegNo { get; set; }
        public string RectKey { get; set; }
        public DateTime RectDate { get; set; }
        public decimal BaseAmt { get; set; }
        public decimal DVat { get; set; }
        public decimal ServiceTax { get; set; }
        public decimal Concession { get; set; }
        public decimal LumpsumAmt { get; set; }
        public int InstNo { get; set; }
        public string InstType { get; set; }
        public int Order { get; set; }
    }
}
