/*
 * Checks that ToFieldData gives one field per box under its "#" name, formatted the same whatever
 * the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using WelmeTixCode;
using WelmeTixData.Forms2023;
using Xunit;

public class FormHelpersTests
{
    [Fact]
    public void ToFieldData_FormatsEachBoxUnderItsSlotName()
    {
        var form = new _1099_C
        {
            AmountOfDebtDischarged = 1234.5m,
            DateOfIdentifiableEvent = new DateTime(2023, 3, 7),
            DebtorPersonallyLiable = true,
            Corrected = false,
            DebtorName = null
        };

        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so "1234.50" can only come out if the formatting
        // ignores the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var fields = form.ToFieldData().ToDictionary(f => f.Name, f => f.Value);
        CultureInfo.CurrentCulture = culture;

        // I_1099_C has 15 properties, one field each.
        Assert.Equal(15, fields.Count);
        // 1234.5m through the "0.00" format gives "1234.50".
        Assert.Equal("1234.50", fields["AmountOfDebtDischarged#"]);
        Assert.Equal("03/07/2023", fields["DateOfIdentifiableEvent#"]);
        Assert.Equal("X", fields["DebtorPersonallyLiable#"]);
        Assert.Equal("", fields["Corrected#"]);
        Assert.Equal("", fields["DebtorName#"]);
    }
}
