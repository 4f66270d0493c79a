/*
 * Turns "name|type|size|value" strings into parameters of a stored-procedure command, and
 * Procedure_DataTable runs that command through DBEngine to get a table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>Runs a stored procedure from "name|type|size|value|direction" parameter strings.</summary>
public class GenericStoreProcedure
{
    public enum ParamDBType { NVARCHAR, CHAR, INT }
    public enum ParamType { In }

    /// <summary>Builds the procedure call with its parameters; Procedure_DataTable builds and runs it.</summary>
    public SqlCommand PrepareExecuteSpContent(string[] strSqlParameterInfo, string procedureName)
    {
        SqlCommand command = new SqlCommand(procedureName);
        command.CommandType = CommandType.StoredProcedure;
        foreach (string info in strSqlParameterInfo)
        {
            string[] part = info.Split('|');
            // For example, "id|int|4|7" adds @id as Int with size 4 and value "7". The type name
            // is matched case-insensitively, an unknown name throws, and a string with fewer than
            // four parts throws IndexOutOfRangeException.
            SqlDbType dbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), part[1], true);
            SqlParameter parameter = new SqlParameter("@" + part[0], dbType, Convert.ToInt32(part[2]));
            parameter.Value = part[3];
            command.Parameters.Add(parameter);
        }
        return command;
    }

    public DataTable Procedure_DataTable(string[] strSqlParameterInfo, string procedureName)
    {
        return new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]).SelectTable(PrepareExecuteSpContent(strSqlParameterInfo, procedureName));
    }
}
