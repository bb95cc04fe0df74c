using System;

namespace WelmeTixInterfaces
{
    /// <summary>
    /// The form that a printer prints, e.g. "1099-C".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public string FormType { get; }

        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }
    }

    /// <summary>
    /// The tax year of the form that a printer prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public int FormYear { get; }

        public FormYearAttribute(int formYear)
        {
            FormYear = formYear;
        }
    }

    /// <summary>
    /// The file name of the template that a printer prints onto.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public string Template { get; }

        public PrintAttribute(string template)
        {
            Template = template;
        }
    }
}
