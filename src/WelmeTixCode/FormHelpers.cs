/*
 * Turns a 1099-C record into template field values: one FieldData per I_1099_C property, named
 * with a trailing "#", its value an invariant-culture string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelmeTixInterfaces;
using WelmeTixInterfaces.Forms2023;

namespace WelmeTixCode
{
    public static class FormHelpers
    {
        /// <summary>
        /// One field a box, named after its property with a trailing "#" that the printers follow
        /// with the slot number.
        /// </summary>
        public static List<FieldData> ToFieldData(this I_1099_C form)
        {
            // Properties are read from the interface type, so extra members of the record's own
            // class are left out.
            return typeof(I_1099_C).GetProperties()
                .Select(p => new FieldData { Name = p.Name + "#", Value = FormatValue(p.GetValue(form)) })
                .ToList();
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case bool isChecked:
                    return isChecked ? "X" : "";
                case decimal amount:
                    return amount.ToString("0.00", CultureInfo.InvariantCulture);
                // A set DateTime? boxes as a plain DateTime and lands here; an unset one is null
                // and falls to the default, giving "".
                case DateTime date:
                    return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                default:
                    return value?.ToString() ?? "";
            }
        }
    }
}
