using System.Collections.Generic;
using System.Drawing;

namespace WelmeTixInterfaces
{
    /// <summary>
    /// How the loading program asks a printer to print.
    /// </summary>
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            Normal,
            ScanOnly
        }

        public enum PrintTypeEnum
        {
            /// <summary>
            /// Plain paper: the whole template is printed.
            /// </summary>
            Plain,
            /// <summary>
            /// Official pre-printed forms: only the values are printed.
            /// </summary>
            Official
        }

        public FormKindEnum FormKind { get; set; }
        public PrintTypeEnum PrintType { get; set; }
        public bool IsDraft { get; set; }
        /// <summary>
        /// Fields added to every page. A name ending in a slot number goes to that slot.
        /// </summary>
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();
        /// <summary>
        /// Moves what is printed on pre-printed forms, in points.
        /// </summary>
        public PointF PrePrintedOffset { get; set; }
        /// <summary>
        /// Resizes what is printed on pre-printed forms, in points.
        /// </summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
