using System.Collections.Generic;
using System.IO;

namespace WelmeTixInterfaces
{
    /// <summary>
    /// A printer of one form template, found by the loading program through its [FormType],
    /// [FormYear] and [Print] attributes.
    /// </summary>
    public interface IPrint
    {
        /// <summary>
        /// Print forms to a PDF stream
        /// </summary>
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);

        /// <summary>
        /// Print forms to the printer
        /// </summary>
        void Print(List<object> forms, PrintParameters parameters);
    }
}
