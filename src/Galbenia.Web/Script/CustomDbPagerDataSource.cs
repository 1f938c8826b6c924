/*
 * Base class for pager data sources that read from a database. It holds a connection string and a
 * field-name case setting, and CreateDbHelper passes both into each new DbHelper. The inherited
 * Orders are turned into either an SQL " order by " clause or a DataView.Sort string by one shared
 * static builder, with an optional field-to-expression map and a caller default for when no order
 * exists. The inherited Filter becomes a DataView.RowFilter expression built from its valid items,
 * with empty-string checks removed for fields that are not string columns of the given table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace Galbenia.Web.Script {
    [Serializable()]
    public abstract class CustomDbPagerDataSource : PagerDataSource {
        private string connectionString = string.Empty;

        /// <summary>
        /// Starts from the Settings default and can be changed afterwards through
        /// FieldNameIgnoreCase.
        /// </summary>
        private bool fieldNameIgnoreCase = Settings.DbPagerDataSourceDefaultFildNameIgnoreCase;

        protected CustomDbPagerDataSource(string connectionString) {
            this.connectionString = connectionString;
        }

        protected CustomDbPagerDataSource()
            : this("") {
        }

        /// <summary>
        /// 创建关联当前数据源的DbHelper对象
        /// </summary>
        /// <returns></returns>
        protected DbHelper CreateDbHelper() {
            // Returns null instead of throwing when no connection string is set, which is the case
            // after the parameterless constructor, so callers must check the result.
            if (string.IsNullOrWhiteSpace(this.ConnectionString)) {
                return null;
            }
            return new DbHelper(this.ConnectionString, this.FieldNameIgnoreCase) { IsSelecting = true };
        }

        // -------------------------- Sort & Order -------------------------- //
        internal static string GetOrderClause(bool isSql, DataOrder[] orders, IDictionary<string, string> orderMap) {
            // Null or empty orders give an empty string with no prefix, which the callers treat as
            // "no order".
            if (orders == null || orders.Length == 0) {
                return string.Empty;
            }
            // 构建order语句
            string orderClause = isSql ? " order by " : string.Empty;
            bool firstField = true;
            foreach (DataOrder item in orders) {
                // 处理逗号
                if (firstField) {
                    firstField = false;
                } else {
                    orderClause += ",";
                }
                // 取得排序字段名，查询是否有表达式返回，有则使用表达式
                string field = item.DataField;
                // A mapped entry replaces the data field with its expression, and
                // SqlHelper.FilterField is applied to the mapped value.
                if (orderMap != null && orderMap.ContainsKey(field)) {
                    field = orderMap[field];
                }
                orderClause += SqlHelper.FilterField(field);
                if (!item.Ascending) {
                    orderClause += " desc";
                }
            }
            return orderClause;
        }

        /// <summary>
        /// 获得当前Order表示的Sql语句
        /// </summary>
        /// <returns></returns>
        protected string GetOrderClause() {
            return this.GetOrderClause(null);
        }

        /// <summary>
        /// 获得当前Order表示的Sql语句
        /// </summary>
        /// <param name="defaultOrder">当无排序信息时返回的默认排序语句</param>
        /// <returns></returns>
        protected string GetOrderClause(string defaultOrder) {
            return this.GetOrderClause(defaultOrder, null);
        }

        /// <summary>
        /// 获得当前Order表示的Sql语句
        /// </summary>
        /// <param name="defaultOrder">当无排序信息时返回的默认排序语句</param>
        /// <returns></returns>
        protected string GetOrderClause(string defaultOrder, IDictionary<string, string> orderMap) {
            string orderResult = GetOrderClause(true, this.Orders, orderMap);
            if (!string.IsNullOrEmpty(orderResult)) {
                return orderResult;
            }
            // A null default becomes an empty string, so this overload never returns null.
            return defaultOrder ?? string.Empty;
        }

        // -------------------------- View Sort & Filter -------------------------- //
        /// <summary>
        /// 获得当前Order表示的DataView.Sort语句
        /// </summary>
        /// <returns></returns>
        protected string GetDataViewSort() {
            return GetDataViewSort(null);
        }

        /// <summary>
        /// 获得当前Order表示的DataView.Sort语句
        /// </summary>
        /// <param name="defaultSort">当无排序信息时返回的默认排序语句</param>
        /// <returns></returns>
        protected string GetDataViewSort(string defaultSort) {
            return GetDataViewSort(defaultSort, null);
        }

        /// <summary>
        /// 获得当前Order表示的DataView.Sort语句
        /// </summary>
        /// <param name="defaultSort">当无排序信息时返回的默认排序语句</param>
        /// <returns></returns>
        protected string GetDataViewSort(string defaultSort, IDictionary<string, string> sortMap) {
            string orderResult = GetOrderClause(false, this.Orders, sortMap);
            if (!string.IsNullOrEmpty(orderResult)) {
                return orderResult;
            }
            // Unlike the SQL variant, the default is returned as given and may be null.
            return defaultSort;
        }

        /// <summary>
        /// 获得当前Filter表示的DataView.RowFilter表达式
        /// </summary>
        /// <param name="table">需要使用表达式过滤的源表。用于获得表的字段类型信息。</param>
        /// <returns></returns>
        protected virtual string GetDataViewFilter(DataTable table) {
            // expr stays null when there is no filter or no valid item, and null is then returned.
            string expr = null;
            bool append = false;
            if (this.Filter != null) {
                append = this.Filter.Append;
                foreach (DataFilterItem item in this.Filter.Items) {
                    if (!item.IsValid) {
                        continue;
                    }
                    // 如果是文本字段，过滤字段为null
                    string itemExpr = PrepareRowFilter(table, item);
                    if (expr != null) {
                        expr += " AND ";
                    }
                    expr = expr + "(" + itemExpr + ")";
                }
            }
            // Appending happens only when both the new expression and the table's existing
            // RowFilter are non-empty. Otherwise the result stands alone. Example: existing "A=1",
            // one item "B=2", Append true gives "A=1 AND (B=2)".
            if (expr == null || string.IsNullOrEmpty(table.DefaultView.RowFilter)) {
                append = false;
            }
            if (!append) {
                return expr;
            } else {
                return table.DefaultView.RowFilter + " AND " + expr;
            }
        }
        /// <summary>
        /// Null fields are handled before NotNull fields, each with its own pattern, on the item's
        /// SqlExpr.
        /// </summary>
        private static string PrepareRowFilter(DataTable table, DataFilterItem item) {
            string sqlExpr = item.SqlExpr;
            sqlExpr = PrepareRowFilter(table, sqlExpr, item.NullFieldList, "Or {0} = ''"); // 单独处理Null字段，如果字段类型不是文本型则，将其Where为IsNull判断排除
            sqlExpr = PrepareRowFilter(table, sqlExpr, item.NotNullFieldList, "Or {0} <> ''");// 单独处理NotNull字段，如果字段类型不是文本型则，将其Where为IsNotNull判断排除
            return sqlExpr;
        }
        /// <summary>
        /// For each listed field that is absent from the table or not typed string, the exact text
        /// built from the pattern is removed, e.g. "Or Age = ''" for field Age. String columns keep
        /// the comparison, and the match is case-sensitive.
        /// </summary>
        private static string PrepareRowFilter(DataTable table, string sqlExpr, System.Collections.IList fieldList, string exceptFilterStr) {
            if (fieldList != null) {
                foreach (string field in fieldList) {
                    // 除string外所有字段都排除删除
                    if (!(table.Columns.Contains(field) && table.Columns[field].DataType == typeof(string))) {
                        // 替换Where条件
                        sqlExpr = sqlExpr.Replace(string.Format(exceptFilterStr, field), "");
                    }
                }
            }
            return sqlExpr;
        }

        /// <summary>
        /// Read-only; it can only be set through the constructor.
        /// </summary>
        public string ConnectionString {
            get {
                return this.connectionString;
            }
        }

        public bool FieldNameIgnoreCase {
            get {
                return this.fieldNameIgnoreCase;
            }
            set {
                this.fieldNameIgnoreCase = value;
            }
        }

    }
}
