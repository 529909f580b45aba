/*
 * Plan record with a duration in months, a code, a category, a description and price fields. ToPay
 * is stored as set, and nothing here derives it from Price and VAT.
 */
using System;

namespace ZalriLia.Lib.Models.Subcriptions
{
    public class LibSubscriptionType
    {
        public Guid Oid { get; set; }
        public int Months { get; set; }
        public float Price { get; set; }
        public float VAT { get; set; }
        public float ToPay { get; set; }
        public string Code { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public LibSubscriptionType()
        {

        }
    }
}
