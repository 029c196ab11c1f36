// Stand-in for MySQL's EF6 provider: turns EF6 command trees into MySQL text. Every value goes
// in as a parameter. Each relational node becomes a SELECT over its input as a derived table,
// except that a sort is kept in the SELECT that reads it, since MariaDB drops an ORDER BY
// inside a derived table.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace MySql.Data.MySqlClient
{
    internal sealed class MySqlSqlGenerator
    {
        private readonly MySqlCommand command;
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();

        public MySqlSqlGenerator(MySqlCommand command)
        {
            this.command = command;
        }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                foreach (var p in query.Parameters)
                    command.Parameters.Add(new MySqlParameter(p.Key, null));
                return Sql(query.Query);
            }
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
                return Insert(insert);
            // Only query and insert trees become SQL in this stub; update, delete and function
            // trees throw NotSupportedException, whereas the MySQL provider generates SQL for
            // them.
            throw new NotSupportedException(tree.CommandTreeKind.ToString());
        }

        private string Insert(DbInsertCommandTree tree)
        {
            var set = ((DbScanExpression)tree.Target.Expression).Target;
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            string sql = "INSERT INTO " + Table(set) + " (" + string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name)))
                + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")";
            if (tree.Returning == null)
                return sql;
            // The new row is read back by its key: a key left to the server is the last insert id.
            aliases[tree.Target.VariableName] = tree.Target.VariableName;
            var keys = set.ElementType.KeyMembers.Select(k =>
            {
                var clause = clauses.FirstOrDefault(c => ((DbPropertyExpression)c.Property).Property.Name == k.Name);
                return Quote(tree.Target.VariableName) + "." + Quote(k.Name) + " = " + (clause == null ? "LAST_INSERT_ID()" : Sql(clause.Value));
            });
            return sql + ";\nSELECT " + Columns(tree.Returning) + " FROM " + Table(set) + " AS " + Quote(tree.Target.VariableName)
                + " WHERE " + string.Join(" AND ", keys);
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(((DbScanExpression)e).Target);
                case DbExpressionKind.Project:
                    {
                        var project = (DbProjectExpression)e;
                        string orderBy;
                        string from = From(project.Input, out orderBy);
                        return "SELECT " + Columns(project.Projection) + " FROM " + from + orderBy;
                    }
                case DbExpressionKind.Filter:
                    {
                        var filter = (DbFilterExpression)e;
                        string orderBy;
                        string from = From(filter.Input, out orderBy);
                        return "SELECT * FROM " + from + " WHERE " + Sql(filter.Predicate) + orderBy;
                    }
                case DbExpressionKind.Sort:
                    {
                        var sort = (DbSortExpression)e;
                        return "SELECT * FROM " + From(sort.Input) + OrderBy(sort.SortOrder);
                    }
                case DbExpressionKind.Limit:
                    {
                        var limit = (DbLimitExpression)e;
                        var sort = limit.Argument as DbSortExpression;
                        string select = sort != null
                            ? Sql(sort)
                            : "SELECT * FROM (" + Sql(limit.Argument) + ") AS " + Quote("Limit" + aliases.Count);
                        return select + " LIMIT " + Sql(limit.Limit);
                    }
                case DbExpressionKind.GroupBy:
                    {
                        var group = (DbGroupByExpression)e;
                        var row = (RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType;
                        aliases[group.Input.VariableName] = group.Input.VariableName;
                        var items = group.Keys.Select(Sql).Concat(group.Aggregates.Select(Aggregate)).ToList();
                        string from = Derived(group.Input.Expression, group.Input.VariableName);
                        string sql = "SELECT " + string.Join(", ", items.Select((s, i) => s + " AS " + Quote(row.Properties[i].Name))) + " FROM " + from;
                        return group.Keys.Count == 0 ? sql : sql + " GROUP BY " + string.Join(", ", group.Keys.Select(Sql));
                    }
                case DbExpressionKind.Property:
                    {
                        var property = (DbPropertyExpression)e;
                        var variable = (DbVariableReferenceExpression)property.Instance;
                        return Quote(aliases[variable.VariableName]) + "." + Quote(property.Property.Name);
                    }
                case DbExpressionKind.Constant:
                    return Parameter(((DbConstantExpression)e).Value);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.And:
                    return Binary((DbBinaryExpression)e, " AND ");
                case DbExpressionKind.Or:
                    return Binary((DbBinaryExpression)e, " OR ");
                case DbExpressionKind.Equals:
                    return Binary((DbBinaryExpression)e, " = ");
                case DbExpressionKind.NotEquals:
                    return Binary((DbBinaryExpression)e, " <> ");
                case DbExpressionKind.GreaterThan:
                    return Binary((DbBinaryExpression)e, " > ");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Binary((DbBinaryExpression)e, " >= ");
                case DbExpressionKind.LessThan:
                    return Binary((DbBinaryExpression)e, " < ");
                case DbExpressionKind.LessThanOrEquals:
                    return Binary((DbBinaryExpression)e, " <= ");
                case DbExpressionKind.Function:
                    {
                        var function = (DbFunctionExpression)e;
                        string name;
                        if (function.Function.NamespaceName != "Edm" || !Functions.TryGetValue(function.Function.Name, out name))
                            throw new NotSupportedException(function.Function.FullName);
                        return name + "(" + string.Join(", ", function.Arguments.Select(Sql)) + ")";
                    }
                // Expression kinds not listed above, such as joins, Skip, casts, arithmetic, CASE
                // and LIKE, throw in this stub; the MySQL provider translates them.
                default:
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        /// <summary>
        /// Only these canonical functions are mapped; any other, such as Substring or the date
        /// functions, throws in this stub, unlike in the MySQL provider.
        /// </summary>
        private static readonly Dictionary<string, string> Functions = new Dictionary<string, string>
        {
            { "Trim", "TRIM" }, { "LTrim", "LTRIM" }, { "RTrim", "RTRIM" },
            { "ToUpper", "UPPER" }, { "ToLower", "LOWER" }, { "Length", "CHAR_LENGTH" },
            { "IndexOf", "LOCATE" }, { "Reverse", "REVERSE" },
            { "Count", "COUNT" }, { "BigCount", "COUNT" }, { "Sum", "SUM" }, { "Min", "MIN" }, { "Max", "MAX" }, { "Avg", "AVG" }
        };

        private string Aggregate(DbAggregate aggregate)
        {
            var function = (DbFunctionAggregate)aggregate;
            return Functions[function.Function.Name] + "(" + (function.Distinct ? "DISTINCT " : "") + string.Join(", ", function.Arguments.Select(Sql)) + ")";
        }

        /// <summary>
        /// The FROM item of a binding; a sort under it moves up into the reading SELECT as its ORDER BY.
        /// </summary>
        private string From(DbExpressionBinding binding, out string orderBy)
        {
            var sort = binding.Expression as DbSortExpression;
            if (sort == null)
            {
                orderBy = "";
                return From(binding);
            }
            string from = From(sort.Input);
            aliases[binding.VariableName] = aliases[sort.Input.VariableName];
            orderBy = OrderBy(sort.SortOrder);
            return from;
        }

        private string From(DbExpressionBinding binding)
        {
            aliases[binding.VariableName] = binding.VariableName;
            return Derived(binding.Expression, binding.VariableName);
        }

        private string Derived(DbExpression input, string alias)
        {
            var scan = input as DbScanExpression;
            return (scan != null ? Table(scan.Target) : "(" + Sql(input) + ")") + " AS " + Quote(alias);
        }

        private string OrderBy(IEnumerable<DbSortClause> keys)
        {
            return " ORDER BY " + string.Join(", ", keys.Select(k => Sql(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
        }

        private string Columns(DbExpression projection)
        {
            var row = projection as DbNewInstanceExpression;
            if (row == null)
                return Sql(projection) + " AS " + Quote("C1");
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(properties[i].Name)));
        }

        private string Binary(DbBinaryExpression e, string op)
        {
            return "(" + Sql(e.Left) + op + Sql(e.Right) + ")";
        }

        private string Parameter(object value)
        {
            string name = "gp" + command.Parameters.Count;
            command.Parameters.Add(new MySqlParameter(name, value));
            return "@" + name;
        }

        private static string Table(EntitySetBase set)
        {
            return Quote(((EntitySet)set).Table ?? set.Name);
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
