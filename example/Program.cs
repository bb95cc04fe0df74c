// Does the part of the program that loads the printers: picks the printer whose [Print] attribute
// names the template, hands it the records and parameters read from a JSON file, and prints them
// to a PDF file or, without one, to the printer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanviLor.Forms2023;
using WelmeTixData.Forms2023;
using WelmeTixInterfaces;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: <template> <input.json> [<output.pdf>]");
    return 1;
}

var printers = typeof(Print_5138_LCB_1099C_2023_FrVwng).Assembly.GetTypes()
    .Where(t => typeof(IPrint).IsAssignableFrom(t) && t.GetCustomAttribute<PrintAttribute>() != null)
    .ToList();
Type printerType = printers.FirstOrDefault(t => t.GetCustomAttribute<PrintAttribute>().Template == args[0]);
if (printerType == null)
{
    Console.Error.WriteLine($"Unknown template {args[0]}. The templates are:");
    foreach (Type t in printers)
        Console.Error.WriteLine($"  {t.GetCustomAttribute<PrintAttribute>().Template}  {t.GetCustomAttribute<FormTypeAttribute>().FormType} {t.GetCustomAttribute<FormYearAttribute>().FormYear}");
    return 1;
}

var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
Input input = JsonSerializer.Deserialize<Input>(File.ReadAllText(args[1]), options);
IPrint printer = (IPrint)Activator.CreateInstance(printerType);
List<object> forms = input.Forms.Cast<object>().ToList();

if (args.Length > 2)
{
    using Stream pdf = printer.PrintToPDF(forms, input.Parameters);
    using FileStream file = File.Create(args[2]);
    pdf.CopyTo(file);
}
else
{
    printer.Print(forms, input.Parameters);
}
return 0;

class Input
{
    public PrintParameters Parameters { get; set; } = new PrintParameters();
    public List<_1099_C> Forms { get; set; } = new List<_1099_C>();
}
