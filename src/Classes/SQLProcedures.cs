using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>Runs a stored procedure from parallel arrays of names, types (V text, I integer) and values.</summary>
public static class SQLProcedures
{
    public static DataTable SelectProcedureArr(string procedureName, string[] names, string[] types, string[] values)
    {
        SqlCommand cmd = new SqlCommand(procedureName);
        cmd.CommandType = CommandType.StoredProcedure;
        for (int i = 0; i < names.Length && names[i] != null; i++)
        {
            SqlDbType type = types[i] == "I" ? SqlDbType.Int : SqlDbType.VarChar;
            cmd.Parameters.Add("@" + names[i], type).Value = string.IsNullOrEmpty(values[i]) ? (object)DBNull.Value : values[i];
        }
        return new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]).SelectTable(cmd);
    }
}
