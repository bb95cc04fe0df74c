/*
 * A settable implementation of I_1099_C, so records can be filled by System.Text.Json or object
 * initializers and then read through the interface by FormHelpers.ToFieldData.
 */
using System;
using WelmeTixInterfaces.Forms2023;

namespace WelmeTixData.Forms2023
{
    /// <summary>
    /// One Form 1099-C (2023) record.
    /// </summary>
    public class _1099_C : I_1099_C
    {
        /// <summary>
        /// True prints as "X" and false as an empty box.
        /// </summary>
        public bool Corrected { get; set; }
        public string CreditorNameAddressPhone { get; set; }
        public string CreditorTIN { get; set; }
        public string DebtorTIN { get; set; }
        public string DebtorName { get; set; }
        public string StreetAddress { get; set; }
        public string CityStateZip { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Left null, the box prints empty; a set date prints as MM/dd/yyyy.
        /// </summary>
        public DateTime? DateOfIdentifiableEvent { get; set; }
        /// <summary>
        /// An unset amount stays 0 and prints as "0.00", not blank.
        /// </summary>
        public decimal AmountOfDebtDischarged { get; set; }
        public decimal InterestIfIncludedInBox2 { get; set; }
        public string DebtDescription { get; set; }
        public bool DebtorPersonallyLiable { get; set; }
        public string IdentifiableEventCode { get; set; }
        public decimal FairMarketValueOfProperty { get; set; }
    }
}
