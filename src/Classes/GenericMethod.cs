using System;
using System.Configuration;
using System.Data;
using System.IO;
using Ionic.Zip;

/// <summary>Lookups and helpers shared by the pages.</summary>
public class GenericMethod
{
    public enum ZipFileType { Directory }

    readonly DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

    public DataTable GetCompanyDetail()
    {
        return oDBEngine.GetDataTable("tbl_master_company", "cmp_internalid as CompanyID, cmp_name as Company", null, "cmp_name");
    }

    public DataTable GetContactStatus()
    {
        return oDBEngine.GetDataTable("tbl_master_contactstatus", "cntstu_id as ID, cntstu_status as ContactStatus", null, "cntstu_id");
    }

    public bool isObjNull(string type, object obj)
    {
        return isObjNull(type, obj, 0);
    }

    /// <summary>True when obj is null, or when checkRows is 1 and obj is a DataTable ("DT") without rows.</summary>
    public bool isObjNull(string type, object obj, int checkRows)
    {
        if (obj == null || obj == DBNull.Value)
            return true;
        return type == "DT" && checkRows == 1 && ((DataTable)obj).Rows.Count == 0;
    }

    /// <summary>The database server's time as text in the CONVERT style given.</summary>
    public string GetDate(int style)
    {
        return oDBEngine.GetDataTable("(select convert(varchar(30), getdate(), " + style + ") as d) as t", "d", null).Rows[0][0].ToString();
    }

    /// <summary>Zips the folder into ZipName.zip beside it, deleting the folder if asked; returns the zip's path.</summary>
    public string ConvertToZip(string ExportedPath, string FileName, string ZipName, ZipFileType type, bool DelActualFile)
    {
        string zippedfilepath = Path.Combine(Path.GetDirectoryName(ExportedPath.TrimEnd('/', '\\')), ZipName + ".zip");
        using (ZipFile zp = new ZipFile())
        {
            zp.AddDirectory(ExportedPath, ZipName);
            zp.Save(zippedfilepath);
        }
        if (DelActualFile)
            Directory.Delete(ExportedPath, true);
        return zippedfilepath;
    }
}
