/*
 * Runs single MySQL commands against the connection string returned by Users.GerOnUserCofin(),
 * which is read afresh on every call. Each public method opens its own connection through
 * PrepareCommand, executes one command, and disposes the command and connection before it returns,
 * so no connection or transaction lasts beyond a call. GetMaxID and Exists both go through
 * GetSingle, which reduces a scalar result to an object or null.
 */
using System;
using System.Data;
using ELLARIO.Services.Manager;
using MySql.Data.MySqlClient;

namespace ELLARIO.Services.DBUtility
{
    /// <summary>
    /// 当前登录用户选中的数据库（Users.GerOnUserCofin）上的 MySQL 操作
    /// </summary>
    public static class DbHelperMySqlCustom
    {
        public static int GetMaxID(string FieldName, string TableName)
        {
            object obj = GetSingle("select max(" + FieldName + ") from " + TableName);
            // An empty table gives SQL NULL and so returns 0; a maximum of 41 returns 41. A value
            // outside the int range makes int.Parse throw.
            return obj == null ? 0 : int.Parse(obj.ToString());
        }

        public static bool Exists(string SQLString, params MySqlParameter[] cmdParms)
        {
            object obj = GetSingle(SQLString, cmdParms);
            // The scalar is read as a number: 0 or no row gives false and 3 gives true;
            // non-numeric text makes int.Parse throw.
            return obj != null && int.Parse(obj.ToString()) > 0;
        }

        private static object GetSingle(string SQLString, params MySqlParameter[] cmdParms)
        {
            using (MySqlConnection connection = new MySqlConnection(Users.GerOnUserCofin()))
            using (MySqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
            {
                object obj = cmd.ExecuteScalar();
                // ExecuteScalar gives null when there is no row and DBNull when the first column
                // is NULL; both come back as null.
                return Equals(obj, DBNull.Value) ? null : obj;
            }
        }

        public static int ExecuteSql(string SQLString, params MySqlParameter[] cmdParms)
        {
            using (MySqlConnection connection = new MySqlConnection(Users.GerOnUserCofin()))
            using (MySqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataSet Query(string SQLString, params MySqlParameter[] cmdParms)
        {
            using (MySqlConnection connection = new MySqlConnection(Users.GerOnUserCofin()))
            using (MySqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
            using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // The first result set lands in a table named ds, and any further result sets
                // become ds1, ds2 and so on.
                da.Fill(ds, "ds");
                return ds;
            }
        }

        private static MySqlCommand PrepareCommand(MySqlConnection connection, string SQLString, MySqlParameter[] cmdParms)
        {
            // The connection opens here, before the command exists; the caller's using blocks then
            // close it.
            connection.Open();
            MySqlCommand cmd = new MySqlCommand(SQLString, connection);
            // cmdParms is an empty array when no parameters are passed; passing an explicit null
            // would throw here.
            foreach (MySqlParameter parm in cmdParms)
            {
                // A null Value is replaced on the caller's own parameter object, so MySQL receives
                // NULL.
                if (parm.Value == null)
                    parm.Value = DBNull.Value;
                cmd.Parameters.Add(parm);
            }
            return cmd;
        }
    }
}
