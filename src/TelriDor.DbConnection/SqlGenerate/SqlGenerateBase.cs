/*
 * Assembles a SELECT statement from pieces that subclasses supply. Builder calls FromTable,
 * ByTableName, Columns and Where, then AttachJoinSQL for any extra joined tables. ReColumns
 * prefixes each column list with its table alias, and GetJoin maps each join type to its SQL
 * keyword. Table fragments are joined with spaces and column groups with commas. The WHERE line is
 * written only when the condition text is not blank, and an empty main table or column list throws
 * EnCodeException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// sql 生成器基类
    /// </summary>
    public abstract class SqlGenerateBase : ISqlGenerate
    {
        private List<string> tableList;
        private List<string> columnsList;
        private IList<string> whereList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlGenerateBase()
        {
            tableList = new List<string>();
            columnsList = new List<string>();
            whereList = new List<string>();
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        /// <returns>返回表名</returns>
        protected abstract string FromTable();

        /// <summary>
        /// 表名别名
        /// </summary>
        /// <returns>返回表名别名</returns>
        protected virtual string ByTableName()
        {
            // An empty alias makes ReColumns return the column list unprefixed and adds nothing
            // after the main table name.
            return string.Empty;
        }

        /// <summary>
        /// 查询列列表
        /// </summary>
        /// <returns>返回查询的列名，用逗号隔开</returns>
        protected abstract string Columns();

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <returns>返回查询条件</returns>
        protected abstract string Where();

        /// <summary>
        /// 附加join条件
        /// </summary>
        /// <returns></returns>
        protected virtual List<AttachJoinSqlModel> AttachJoinSQL()
        {
            // By default there are no joins, so the query reads from the main table alone.
            return new List<AttachJoinSqlModel>();
        }

        /// <summary>
        /// 获取join语句
        /// </summary>
        /// <param name="type">连接类型</param>
        /// <returns></returns>
        private string GetJoin(JoinType type)
        {
            // Each keyword is padded with spaces so it can be concatenated directly between table
            // fragments; an unknown value yields an empty string.
            switch (type)
            {
                case JoinType.CrossJoin: return " CROSS JOIN ";
                case JoinType.FullOutJoin: return "  FULL OUTER JOIN  ";
                case JoinType.InnerJoin: return "  INNER JOIN ";
                case JoinType.LeftJoin: return "  LEFT JOIN ";
                case JoinType.RightJoin: return "  RIGHT JOIN  ";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 处理列
        /// </summary>
        /// <param name="column">列名</param>
        /// <param name="byTableName">表别名</param>
        /// <returns></returns>
        private string ReColumns(string column, string byTableName)
        {
            // Without an alias the column text is used exactly as given.
            if (StringExtensions.IsNullOrWhiteSpace(byTableName)) return column;
            // Each comma-separated name gets the alias in front as it stands, e.g. "ID,No" with
            // alias "o" becomes "o.ID,o.No", and "*" becomes "o.*".
            var columns = column.Split(',');
            if (columns.Length == 0) return column;
            List<string> list = new List<string>();
            columns.ToList().ForEach(item =>
            {
                list.Add($"{byTableName}.{item}");
            });
            return string.Join(",", list);
        }

        /// <summary>
        /// 构建sql语句
        /// </summary>
        /// <returns></returns>
        public virtual string Builder()
        {
            #region 主表
            // The main table is required; a blank result aborts the build with a "TableEmpty"
            // code.
            string sqlFromTable = FromTable();

            if (StringExtensions.IsNullOrWhiteSpace(sqlFromTable)) throw new EnCodeException("TableEmpty", "查询的主表为空");

            string byTableName = ByTableName();

            if (StringExtensions.IsNullOrWhiteSpace(sqlFromTable)) throw new EnCodeException("TableEmpty", "查询的主表为空");

            IList<string> tables = new List<string>();

            // The alias follows the table name with a space, e.g. "Orders" and "o" give "Orders
            // o", which the column prefixes then refer to.
            if (StringExtensions.IsNotNullOrWhiteSpace(byTableName))
                sqlFromTable = $"{sqlFromTable} {byTableName}";
            tables.Add(sqlFromTable);
            #endregion

            #region 列
            string columns = Columns();

            // Only the main table's columns are required; joined tables may add none, and an
            // empty join column string adds nothing to the select list.
            if (StringExtensions.IsNullOrWhiteSpace(columns)) throw new EnCodeException("ColumnEmpty", "查询的列为空");

            IList<string> listColumans = new List<string>();
            // Main-table columns always come first in the select list, before any joined-table
            // columns.
            listColumans.Add(ReColumns(columns, byTableName));
            #endregion

            #region 条件
            IList<string> listWhere = new List<string>();
            // The condition is added as returned; a null or blank value joins to an empty string
            // and so produces no WHERE line.
            listWhere.Add(Where()); 
            #endregion

            #region 附加条件
            //附加条件
            var attachJoin = AttachJoinSQL();


            // Each join adds one table fragment in list order, so later ON conditions may refer to
            // aliases of earlier joins.
            if (attachJoin.Count > 0)
            {
                //Join 
                foreach (var joinItem in attachJoin)
                {
                    //连接类型
                    var joinSymbol = GetJoin(joinItem.Join);
                    //表名
                    var table = joinItem.TableName;
                    //表的别名
                    var asName = joinItem.ByName;
                    //条件
                    var on = joinItem.On;

                    // An unmatched JoinType yields an empty keyword. CROSS JOIN is given no
                    // ON clause.
                    tables.Add(joinItem.Join == JoinType.CrossJoin ? $" {joinSymbol} {table}  {asName} " : $" {joinSymbol} {table}  {asName}  ON {on}");
                    // Join columns are prefixed with that join's own alias, not the main table's
                    // alias.
                    if (StringExtensions.IsNotNullOrWhiteSpace(joinItem.Columns))
                        listColumans.Add(ReColumns(joinItem.Columns, joinItem.ByName));
                }
            }

            #endregion

            #region 拼接
            //拼接Tables
            string sqlFromTables = string.Join(" ", tables.ToArray());
            // 拼接Columns
            string sqlColumns = string.Join(",", listColumans.ToArray()); ;
            //拼接条件
            string sqlWhere = string.Join("  ", listWhere).Trim();
            #endregion 

            #region 返回
            // For main table Orders o with columns "ID", a LEFT JOIN to Items i with column "Qty",
            // and where "o.ID > 0", the result is "SELECT o.ID,i.Qty", then "FROM Orders o LEFT
            // JOIN Items i ON …", then "WHERE o.ID > 0", each on its own line.
            StringBuilder stb = new StringBuilder();
            //SELECT stcq.* FROM 表名 stcq INNER JOIN 表名2 gs ON stcq.QID = gs.StageLevel
            stb.AppendLine($"  SELECT {sqlColumns}");
            stb.AppendLine($"  FROM  {sqlFromTables}");
            if (StringExtensions.IsNotNullOrWhiteSpace(sqlWhere))
            {
                //有条件
                stb.AppendLine($"  WHERE {sqlWhere} ");
            }
            #endregion

            return stb.ToString();
        }
    }
}
