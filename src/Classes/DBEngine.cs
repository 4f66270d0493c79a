/*
 * Builds each statement as text from a table name, a field list and an optional where or order-by
 * clause, then runs it on a new SqlConnection created per call from the connection string given to
 * the constructor. Selects go through SelectTable, which fills a DataTable through a data adapter.
 * Inserts and updates go through Execute, which returns the affected row count. GetFieldValue
 * reshapes a select into a string grid with an "n" marker for no rows, and the page-access check
 * reads that marker to decide whether to redirect to the sign-in page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

/// <summary>
/// The pages' access to the database: plain statements built from a table, its fields and a where clause.
/// </summary>
public class DBEngine
{
    /// <summary>
    /// Only the connection string is kept, so no connection stays open between calls.
    /// </summary>
    readonly string strConnection;

    public DBEngine(string connection)
    {
        strConnection = connection;
    }

    public DataTable GetDataTable(string cTableName, string cFieldName, string cWhereClause)
    {
        // Passes no order-by and an empty parameter array.
        return GetDataTable(cTableName, cFieldName, cWhereClause, null);
    }

    /// <summary>The where clause may name @parameters, given after it.</summary>
    public DataTable GetDataTable(string cTableName, string cFieldName, string cWhereClause, string cOrderBy, params SqlParameter[] parameters)
    {
        // For table "t", fields "a" and a blank clause this gives "select a from t".
        string sql = "select " + cFieldName + " from " + cTableName + Where(cWhereClause);
        if (!string.IsNullOrEmpty(cOrderBy))
            sql += " order by " + cOrderBy;
        SqlCommand cmd = new SqlCommand(sql);
        cmd.Parameters.AddRange(parameters);
        return SelectTable(cmd);
    }

    /// <summary>The rows of the fields asked for, NoOfFields columns wide; "n" at [0,0] when there is none.</summary>
    public string[,] GetFieldValue(string cTableName, string cFieldName, string cWhereClause, int NoOfFields, params SqlParameter[] parameters)
    {
        DataTable dt = GetDataTable(cTableName, cFieldName, cWhereClause, null, parameters);
        // Taking the larger width keeps indexes up to NoOfFields-1 in range when fewer columns
        // come back; with NoOfFields 3 and one column, cells [i,1] and [i,2] stay null.
        int width = Math.Max(NoOfFields, dt.Columns.Count);
        if (dt.Rows.Count == 0)
        {
            string[,] none = new string[1, width];
            none[0, 0] = "n";
            return none;
        }
        string[,] values = new string[dt.Rows.Count, width];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < dt.Columns.Count; j++)
                values[i, j] = Convert.ToString(dt.Rows[i][j]);
        return values;
    }

    public int InsurtFieldValue(string cTableName, string cFieldName, string cValues)
    {
        // cValues goes in as written, so the caller quotes text values itself.
        return Execute("insert into " + cTableName + "(" + cFieldName + ") values(" + cValues + ")");
    }

    public int SetFieldValue(string cTableName, string cFieldName, string cWhereClause, params SqlParameter[] parameters)
    {
        // cFieldName carries the whole assignment list, such as "a=@a, b=1".
        return Execute("update " + cTableName + " set " + cFieldName + Where(cWhereClause), parameters);
    }

    public int InsertDataFromAnotherTable(string cTargetTable, string cSourceTable, string cFieldName, string cWhereClause)
    {
        // No target column list is given, so the selected fields must line up with the target
        // table's column order.
        return Execute("insert into " + cTargetTable + " select " + cFieldName + " from " + cSourceTable + Where(cWhereClause));
    }

    /// <summary>The database server's time.</summary>
    public DateTime GetDate()
    {
        return Convert.ToDateTime(SelectTable("select getdate()").Rows[0][0]);
    }

    /// <summary>Sends the user to the sign-in page unless the page is among those the user may open.</summary>
    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        // The path's last segment drops the query, so ".../management/DPChargeMain.aspx?id=5"
        // yields "DPChargeMain.aspx".
        string[] segments = new Uri(url).Segments;
        string page = segments[segments.Length - 1];
        // A missing session value becomes "", which sends the user to sign in.
        string userid = Convert.ToString(context.Session["userid"]);
        // The || short-circuits, so the user id is parsed only when it is present.
        if (userid == "" || GetFieldValue("tbl_user_pages", "page_file", "user_id=" + Convert.ToInt32(userid) + " and page_file='" + page.Replace("'", "''") + "'", 1)[0, 0] == "n")
            context.Response.Redirect(VirtualPathUtility.ToAbsolute("~/Login.aspx"), true);
    }

    static string Where(string cWhereClause)
    {
        // A null, empty or whitespace-only clause adds nothing.
        return string.IsNullOrEmpty(cWhereClause) || cWhereClause.Trim() == "" ? "" : " where " + cWhereClause;
    }

    DataTable SelectTable(string sql)
    {
        return SelectTable(new SqlCommand(sql));
    }

    /// <summary>Runs the command on this engine's connection and returns what it selects.</summary>
    internal DataTable SelectTable(SqlCommand cmd)
    {
        using (SqlConnection con = new SqlConnection(strConnection))
        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
        {
            // Fill opens the closed connection and closes it again by itself.
            cmd.Connection = con;
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }
    }

    int Execute(string sql, params SqlParameter[] parameters)
    {
        using (SqlConnection con = new SqlConnection(strConnection))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddRange(parameters);
            // ExecuteNonQuery needs an open connection, unlike Fill.
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }
}
