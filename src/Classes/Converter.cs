using System;
using System.Globalization;

/// <summary>Formats the pages show dates and amounts in.</summary>
public class Converter
{
    public string GetDateFormat(string type)
    {
        return type == "Date" ? "dd-MM-yyyy" : "dd-MM-yyyy HH:mm";
    }

    /// <summary>The amount with two decimals and thousands separators, keeping its sign.</summary>
    public string getFormattedvaluewithoriginalsign(decimal value)
    {
        return value.ToString("#,##0.00", CultureInfo.InvariantCulture);
    }
}
