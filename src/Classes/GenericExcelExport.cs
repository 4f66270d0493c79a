/*
 * Builds a one-sheet .xlsx from a DataTable with the Open XML SDK, saves it in the folder, then
 * streams that file to the current response as a download. Rows run in this order: each header
 * string on its own row, the visible columns' names, one row per data row, then each footer
 * string. A column is visible when strColVisible is null, too short to reach it, or holds "V" at
 * its index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

/// <summary>Writes a DataTable as an Excel workbook into a folder and sends it to the browser.</summary>
public class GenericExcelExport
{
    /// <summary>
    /// Version "2007" writes .xlsx: the header rows, then the visible ("V") columns' names and rows, with the widths given.
    /// </summary>
    public void ExportToExcel(string[] strColVisible, string[] strColNameWidth, string[] strColNameAlignment, DataTable dt,
        string folder, string version, string fileName, string[] strHeaderRow, string[] strFooterRow)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + ".xlsx");
        List<int> visible = new List<int>();
        for (int i = 0; i < dt.Columns.Count; i++)
            if (strColVisible == null || i >= strColVisible.Length || strColVisible[i] == "V")
                visible.Add(i);

        using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbook = document.AddWorkbookPart();
            workbook.Workbook = new Workbook();
            WorksheetPart sheetPart = workbook.AddNewPart<WorksheetPart>();
            SheetData data = new SheetData();
            Columns widths = new Columns();
            // Widths are looked up by the table's column index but placed at the visible position:
            // with visible columns 0 and 2, strColNameWidth[2] sizes sheet column 2.
            for (int c = 0; c < visible.Count; c++)
                if (strColNameWidth != null && visible[c] < strColNameWidth.Length)
                    widths.Append(new Column { Min = (uint)c + 1, Max = (uint)c + 1, Width = Convert.ToDouble(strColNameWidth[visible[c]]), CustomWidth = true });
            foreach (string header in strHeaderRow ?? new string[0])
                data.Append(Row(new[] { header }));
            List<string> names = visible.ConvertAll(i => dt.Columns[i].ColumnName);
            data.Append(Row(names));
            foreach (DataRow row in dt.Rows)
                data.Append(Row(visible.ConvertAll(i => Convert.ToString(row[i]))));
            foreach (string footer in strFooterRow ?? new string[0])
                data.Append(Row(new[] { footer }));
            // The spreadsheet schema puts Columns before SheetData and does not allow an empty
            // Columns element, hence the check.
            sheetPart.Worksheet = widths.HasChildren ? new Worksheet(widths, data) : new Worksheet(data);
            Sheets sheets = workbook.Workbook.AppendChild(new Sheets());
            sheets.Append(new Sheet { Id = workbook.GetIdOfPart(sheetPart), SheetId = 1, Name = "Sheet1" });
            workbook.Workbook.Save();
        }

        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".xlsx");
        response.WriteFile(path);
        // End stops the rest of the request by throwing ThreadAbortException, so a caller's code
        // after this call does not run.
        response.End();
    }

    static Row Row(IEnumerable<string> values)
    {
        Row row = new Row();
        foreach (string value in values)
            row.Append(new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(value ?? "")) });
        return row;
    }
}
