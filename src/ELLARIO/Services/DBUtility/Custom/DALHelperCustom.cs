/*
 * Maps an entity class onto one MySQL table by reflection and builds the SQL for counting,
 * inserting, updating, deleting and selecting its rows. Each instance holds one table name, fixed
 * by the constructor, which every method splices into its SQL text. Column names and where-clauses
 * from the caller are concatenated into the statement, while values travel as MySqlParameter
 * objects. Writes read the entity's writable public properties, send the statement to
 * DbHelperMySqlCustom.ExecuteSql and turn the affected-row count into a result. Reads run
 * DbHelperMySqlCustom.Query and hand the first DataTable to DataRowToModel or DataRowToModels,
 * which copy matching columns into new TEntity instances with per-type conversion.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using ELLARIO.Services.DBUtility;
using MySql.Data;
using ELLARIO.Services.DBUtility.Custom;
using MySql.Data.MySqlClient;
using System.Reflection;
using System.Collections.Generic;
namespace ELLARIO.Services.DBUtility.Custom
{
    /// <summary>
    /// The new() constraint lets the read methods create a fresh TEntity per row, and the class
    /// constraint lets them return null when nothing matches.
    /// </summary>
    public class DALHelperCustom<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// Table name used by every statement; it is assigned only in the constructors, so an
        /// instance stays bound to one table for its lifetime.
        /// </summary>
        private string databasetablename;
        public DALHelperCustom()
        {
            // The parameterless constructor falls back to a fixed table name.
            databasetablename = "TBL_UTS_Manage";
        }
        /// <summary>
        /// The argument is stored as the whole table name and used as such in every query.
        /// </summary>
        public DALHelperCustom(string _databaseprefix)
        {
            databasetablename = _databaseprefix;
        }
        #region 基本查询方法

        /// <summary>
        /// 检查属性值是否存在
        /// </summary>
        /// <returns></returns>
        public bool Exists(TEntity entity, string strField, object keyValue)
        {
            // The caller's strField is inserted into the SQL as a column name, so it must be a
            // real column of the table; only keyValue goes through the @keyValue parameter. The
            // yes/no answer is decided by DbHelperMySqlCustom.Exists from this count query.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from " + databasetablename);
            strSql.Append(" where " + strField + "=@keyValue ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@keyValue", keyValue)			};

            return DbHelperMySqlCustom.Exists(strSql.ToString(), parameters);
        }
        /// <summary>
        /// 获得属性最大值
        /// </summary>
        /// <returns></returns>
        public int GetMaxId(TEntity entity, string strField)
        {
            // Only the column and table names are passed on; how the maximum is computed, and what
            // comes back for an empty table, is decided by DbHelperMySqlCustom.GetMaxID.
            return DbHelperMySqlCustom.GetMaxID(strField, databasetablename);
        }
        #endregion  BasicMethod

        #region 扩展方法
        /// <summary>
        /// 添加
        /// </summary>
        /// <returns></returns>
        public bool Add(TEntity entity)
        {
            // The statement is built in two passes over the same property array so that the column
            // list and the placeholder list come out in the same order; for properties Id and Name
            // it becomes "insert into T(Id,Name ) values (@Id,@Name);select @@IDENTITY".
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into " + databasetablename + "(");
            PropertyInfo[] propertyinfos = entity.GetType().GetProperties();
            List<MySqlParameter> parameterlist = new List<MySqlParameter>();
            foreach (PropertyInfo propertyinfo in propertyinfos)
            {
                // Read-only properties are skipped here and in the second loop; both filters must
                // stay identical or the column count and value count stop matching.
                if (!propertyinfo.CanWrite)
                    continue;
                strSql.Append(propertyinfo.Name + ",");
            }
            // Drops the comma left after the last column name.
            strSql.Remove(strSql.Length - 1, 1);
            strSql.Append(" ) values (");
            foreach (PropertyInfo propertyinfo in propertyinfos)
            {
                if (!propertyinfo.CanWrite)
                    continue;
                strSql.Append("@" + propertyinfo.Name + ",");
                // Each placeholder gets the property's current value read by reflection, so a
                // parameter is created for every name written into the values list.
                parameterlist.Add(new MySqlParameter("@" + propertyinfo.Name, propertyinfo.GetValue(entity)));//通过反射目标属性的值。
            }
            strSql.Remove(strSql.Length - 1, 1);
            strSql.Append(");select @@IDENTITY");//MySQL自增长字段检索

            // The result depends only on the affected-row count returned by ExecuteSql, so one
            // inserted row gives true.
            int rows = DbHelperMySqlCustom.ExecuteSql(strSql.ToString(), parameterlist.ToArray());
            if (rows > 0)
            {
                return true;
            }
            else {
                return false;
            }
        }
        #endregion ModifyMethod

        #region 基本修改方法

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        public bool Update(TEntity entity, string strField, object keyValue)
        {
            // Every writable property is written, including the one used as the key, and the key
            // match goes through a separate @strValue parameter; with properties Id and Name,
            // strField "Id" and keyValue 5 the SQL is "update T set Id=@Id,Name=@Name where
            // Id=@strValue".
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update " + databasetablename + " set ");
            PropertyInfo[] propertyinfos = entity.GetType().GetProperties();
            List<MySqlParameter> parameterlist = new List<MySqlParameter>();
            foreach (PropertyInfo propertyinfo in propertyinfos)
            {
                if (!propertyinfo.CanWrite)
                    continue;
                strSql.Append(propertyinfo.Name + "=@" + propertyinfo.Name + ",");
                parameterlist.Add(new MySqlParameter("@" + propertyinfo.Name, propertyinfo.GetValue(entity)));
            }
            // Removes the comma after the last assignment before the where clause is appended.
            strSql.Remove(strSql.Length - 1, 1);
            strSql.Append(" where " + strField + "=@strValue");

            // keyValue.GetType() needs a non-null keyValue; a null key throws here before any SQL
            // runs.
            Type type = keyValue.GetType();
            switch (type.Name)
            {
                // An int key is sent with an explicit MySqlDbType.Int32, while any other key type
                // leaves the parameter to infer its type from the value.
                case "Int32":
                    MySqlParameter parameterint = new MySqlParameter("@strValue", MySqlDbType.Int32)
                    {
                        Value = keyValue
                    };
                    parameterlist.Add(parameterint);
                    break;
                default:
                    parameterlist.Add(new MySqlParameter("@strValue", keyValue));
                    break;
            }

            // Returns false when no row matched the key, and true when one or more rows were
            // updated.
            int rows = DbHelperMySqlCustom.ExecuteSql(strSql.ToString(), parameterlist.ToArray());
            if (rows > 0)
            {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 更新某行数据的某列
        /// </summary>
        /// <returns></returns>
        public int UpdateField(TEntity entity, string strField, object strValue, string strWhere)
        {
            // Sets one column on every row matching strWhere, which is appended as raw SQL; with a
            // null or empty strWhere there is no where clause and every row of the table is
            // updated. Unlike Update it returns the raw affected-row count.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update " + databasetablename);
            strSql.Append(" set " + strField + "=@strValue");
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql.Append(" where " + strWhere);
            }
            MySqlParameter[] parameters = {
					new MySqlParameter("@strValue",strValue) };

            return DbHelperMySqlCustom.ExecuteSql(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        /// <returns></returns>
        public bool Delete(TEntity entity, string strField, object keyValue)
        {
            // Deletes every row where strField equals keyValue and reports true if at least one
            // row went.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from " + databasetablename);
            strSql.Append(" where " + strField + "=@keyValue ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@keyValue", keyValue)			};   //设主键为：行名 ，key为主键名

            int rows = DbHelperMySqlCustom.ExecuteSql(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else {
                return false;
            }
        }
        #endregion BasicMethod
        #region 基本查询返回实体方法

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        /// <returns></returns>
        public TEntity GetModel(TEntity entity, string strField, object keyValue)
        {
            // LIMIT 0,1 keeps only the first matching row, so a non-unique strField still yields
            // at most one entity.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from " + databasetablename);
            strSql.Append(" where " + strField + "=@keyValue ");   //主键
            strSql.Append(" LIMIT 0,1;");
            MySqlParameter[] parameters = {
					new MySqlParameter("@keyValue", keyValue)			        };  //行名 ，key值

            DataSet ds = DbHelperMySqlCustom.Query(strSql.ToString(), parameters);
            // Reads the first table of the returned DataSet; an empty result gives null rather
            // than an empty entity.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(entity, ds.Tables[0]);
            }
            else
            {
                // Callers must check for null, since no exception signals a missing row.
                return null;
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        /// <returns></returns>
        public List<TEntity> GetList(string strWhere = null)
        {
            // strWhere is appended as raw SQL after " where "; with null or empty text every row
            // of the table is selected.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from " + databasetablename);
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql.Append(" where " + strWhere);
            }
            strSql.Append(";");
            // A throwaway instance is passed in, but DataRowToModels creates its own TEntity for
            // each row.
            TEntity model = new TEntity();
            DataSet ds = DbHelperMySqlCustom.Query(strSql.ToString());
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModels(model, ds.Tables[0]);
            }
            else {
                // An empty result gives null, not an empty list, so callers must test for null
                // before iterating.
                return null;
            }
        }

        /// <summary>
        /// 获得数据列表 包含列名
        /// </summary>
        /// <returns></returns>
        public List<TEntity> GetList(string columnName, string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // columnName is spliced into the select list, so properties whose column is not
            // selected keep their default values; selecting "Id,Name" fills only Id and Name.
            strSql.Append("select " + columnName + " from " + databasetablename);
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql.Append(" where " + strWhere);
            }
            strSql.Append(";");
            TEntity model = new TEntity();
            DataSet ds = DbHelperMySqlCustom.Query(strSql.ToString());
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModels(model, ds.Tables[0]);
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 获得数据列表  - 自行写SQL语句
        /// </summary>
        /// <returns></returns>
        public List<TEntity> SqlQueryGetList(string strSql)
        {
            // Runs the caller's complete SQL text; properties are filled by matching the result's
            // column names, whatever tables the query reads.
            TEntity model = new TEntity();
            DataSet ds = DbHelperMySqlCustom.Query(strSql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModels(model, ds.Tables[0]);
            }
            else {
                return null;
            }
        }

        /**
         * 对应 public TEntity DataRowToModel(TEntity model,DataTable dt);
         * **/
        public TEntity DataRowToModel(TEntity model, DataTable dt)
        {
            // Only the first row of dt is converted, into a new instance rather than the passed
            // model; an empty table gives null.
            if (dt.Rows.Count > 0)
            {
                TEntity entity = new TEntity();
                PropertyInfo[] propertyinfos = entity.GetType().GetProperties();
                foreach (PropertyInfo propertyinfo in propertyinfos)
                {
                    // Properties without a same-named column in the result are left at their
                    // defaults.
                    if (dt.Columns.Contains(propertyinfo.Name))
                    {
                        if (!propertyinfo.CanWrite)
                            continue;
                        object value = dt.Rows[0][propertyinfo.Name];
                        // DBNull columns are skipped, so the property keeps the value the new
                        // instance was constructed with.
                        if (value != DBNull.Value)
                        {
                            // Numeric and date columns are turned into text and parsed back with
                            // the current culture's format; a DECIMAL value 12.50 goes through
                            // "12.50" to 12.50m. Nullable types such as int? have a FullName of
                            // System.Nullable`1[...] and so reach the default branch.
                            switch (propertyinfo.PropertyType.FullName)
                            {
                                case "System.Decimal":
                                    propertyinfo.SetValue(entity, decimal.Parse(value.ToString()), null);
                                    break;
                                case "System.String":
                                    propertyinfo.SetValue(entity, value.ToString(), null);
                                    break;
                                case "System.Single":
                                    propertyinfo.SetValue(entity, float.Parse(value.ToString()), null);
                                    break;
                                case "System.Double":
                                    propertyinfo.SetValue(entity, double.Parse(value.ToString()), null);
                                    break;
                                case "System.Int32":
                                    propertyinfo.SetValue(entity, int.Parse(value.ToString()), null);
                                    break;
                                case "System.DateTime":
                                    propertyinfo.SetValue(entity, DateTime.Parse(value.ToString()), null);
                                    break;
                                case "System.Boolean":
                                    // Convert.ToBoolean also accepts numeric column values,
                                    // turning 0 into false and any other number into true.
                                    propertyinfo.SetValue(entity, Convert.ToBoolean(value), null);
                                    break;
                                default:
                                    // The raw column object is assigned as is; if its runtime type
                                    // does not fit the property, SetValue throws an
                                    // ArgumentException.
                                    propertyinfo.SetValue(entity, value, null);
                                    break;
                            }
                        }
                    }
                }
                return entity;
            }
            else {
                return null;
            }
        }

        /**
         * 对应  public List<TEntity> DataRowToModels(TEntity entity,DataTable dt);
         * **/
        public List<TEntity> DataRowToModels(TEntity model, DataTable dt)
        {
            // Builds one new TEntity per row in table order; an empty table gives an empty list,
            // which is why the query methods check the row count first to return null instead.
            List<TEntity> entitylist = new List<TEntity>();
            foreach (DataRow dr in dt.Rows)
            {
                TEntity entity = new TEntity();
                // Properties are looked up again for every row; the conversion rules match those
                // in DataRowToModel.
                PropertyInfo[] propertyinfos = entity.GetType().GetProperties();      //获取那些值
                foreach (PropertyInfo propertyinfo in propertyinfos)
                {
                    if (dt.Columns.Contains(propertyinfo.Name))
                    {
                        if (!propertyinfo.CanWrite)
                            continue;
                        object value = dr[propertyinfo.Name];
                        if (value != DBNull.Value)
                        {
                            switch (propertyinfo.PropertyType.FullName)
                            {
                                case "System.Decimal":
                                    propertyinfo.SetValue(entity, decimal.Parse(value.ToString()), null);
                                    break;
                                case "System.String":
                                    propertyinfo.SetValue(entity, value.ToString(), null);
                                    break;
                                case "System.Single":
                                    propertyinfo.SetValue(entity, float.Parse(value.ToString()), null);
                                    break;
                                case "System.Double":
                                    propertyinfo.SetValue(entity, double.Parse(value.ToString()), null);
                                    break;
                                case "System.Int32":
                                    propertyinfo.SetValue(entity, int.Parse(value.ToString()), null);
                                    break;
                                case "System.DateTime":
                                    propertyinfo.SetValue(entity, DateTime.Parse(value.ToString()), null);
                                    break;
                                case "System.Boolean":
                                    propertyinfo.SetValue(entity, Convert.ToBoolean(value), null);
                                    break;
                                default:
                                    propertyinfo.SetValue(entity, value, null);
                                    break;
                            }
                        }
                    }
                }
                // Each row adds an entity even if no column matched, so the list length always
                // equals the row count.
                entitylist.Add(entity);       //集合数据增加实体。
            }
            return entitylist;
        }

        /// <summary>
        /// Same mapping as the overload above for callers that have no TEntity instance to pass.
        /// </summary>
        public List<TEntity> DataRowToModels(DataTable dt)
        {
            List<TEntity> entitylist = new List<TEntity>();
            foreach (DataRow dr in dt.Rows)
            {
                TEntity entity = new TEntity();
                PropertyInfo[] propertyinfos = entity.GetType().GetProperties();      //获取那些值
                foreach (PropertyInfo propertyinfo in propertyinfos)
                {
                    if (dt.Columns.Contains(propertyinfo.Name))
                    {
                        if (!propertyinfo.CanWrite)
                            continue;
                        object value = dr[propertyinfo.Name];
                        if (value != DBNull.Value)
                        {
                            switch (propertyinfo.PropertyType.FullName)
                            {
                                case "System.Decimal":
                                    propertyinfo.SetValue(entity, decimal.Parse(value.ToString()), null);
                                    break;
                                case "System.String":
                                    propertyinfo.SetValue(entity, value.ToString(), null);
                                    break;
                                case "System.Single":
                                    propertyinfo.SetValue(entity, float.Parse(value.ToString()), null);
                                    break;
                                case "System.Double":
                                    propertyinfo.SetValue(entity, double.Parse(value.ToString()), null);
                                    break;
                                case "System.Int32":
                                    propertyinfo.SetValue(entity, int.Parse(value.ToString()), null);
                                    break;
                                case "System.DateTime":
                                    propertyinfo.SetValue(entity, DateTime.Parse(value.ToString()), null);
                                    break;
                                case "System.Boolean":
                                    propertyinfo.SetValue(entity, Convert.ToBoolean(value), null);
                                    break;

                                default:
                                    propertyinfo.SetValue(entity, value, null);
                                    break;
                            }
                        }
                    }
                }
                entitylist.Add(entity);       //集合数据增加实体。
            }
            return entitylist;
        }
        #endregion  ExtensionMethod

    }
}
