/*
 * Reflection and DataTable helpers. One builds a backtick-quoted column list from a model's public
 * properties, and the other turns a DataTable into one string-valued dictionary per row.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ELLARIO.Services.Tool
{
    public static class ModelHelper
    {
        /// <summary>
        /// 生成字段字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string GetModelPropertyName<T>() where T : class, new()
        {
            string Columns = "";
            var model = new T();
            PropertyInfo[] t = model.GetType().GetProperties();
            foreach (PropertyInfo p in t)
            {
                var name = p.Name;
                Columns += "`" + name + "`,";
            }
            // Drops the trailing comma, so properties Id and Name give `Id`,`Name`. T needs at
            // least one public property for this cut to be valid.
            return Columns.Substring(0, Columns.Length - 1);
        }
        /// <summary>
        /// DataTable转Dictionary行
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public static  List<Dictionary<string, object>> TableToRow(DataTable tbl)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (DataRow dr in tbl.Rows)
            {
                Dictionary<string, object> drow = new Dictionary<string, object>();
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    // Every value is stored as its ToString text, so numbers lose their type and
                    // DBNull becomes an empty string. Keys are the column names.
                    drow.Add(tbl.Columns[i].ColumnName, dr[i].ToString());
                }
                rows.Add(drow);
            }
            return rows;
        }

    }
}
