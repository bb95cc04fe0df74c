using System;

namespace WelmeTixInterfaces.Forms2023
{
    /// <summary>
    /// Form 1099-C (2023), Cancellation of Debt.
    /// </summary>
    public interface I_1099_C
    {
        bool Corrected { get; }
        string CreditorNameAddressPhone { get; }
        string CreditorTIN { get; }
        string DebtorTIN { get; }
        string DebtorName { get; }
        string StreetAddress { get; }
        string CityStateZip { get; }
        string AccountNumber { get; }
        /// <summary>Box 1</summary>
        DateTime? DateOfIdentifiableEvent { get; }
        /// <summary>Box 2</summary>
        decimal AmountOfDebtDischarged { get; }
        /// <summary>Box 3</summary>
        decimal InterestIfIncludedInBox2 { get; }
        /// <summary>Box 4</summary>
        string DebtDescription { get; }
        /// <summary>Box 5</summary>
        bool DebtorPersonallyLiable { get; }
        /// <summary>Box 6</summary>
        string IdentifiableEventCode { get; }
        /// <summary>Box 7</summary>
        decimal FairMarketValueOfProperty { get; }
    }
}
