using System.Linq;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A grid's filter and sort orders as DataView.RowFilter and DataView.Sort text, without a
    /// table at hand (the data source's own GetDataViewFilter also mends null checks by the
    /// table's column types).
    /// </summary>
    public static class DataViewExtensions
    {
        /// <summary>
        /// The valid items joined with " AND ", each in parentheses; empty for no filter.
        /// </summary>
        public static string GetDataViewFilter(this DataFilter filter)
        {
            if (filter == null || filter.Items == null)
                return string.Empty;
            return string.Join(" AND ", filter.Items.Where(item => item.IsValid).Select(item => "(" + item.SqlExpr + ")"));
        }

        /// <summary>
        /// "Field1,Field2 desc"; empty for no orders.
        /// </summary>
        public static string GetDataViewSort(this DataOrder[] orders)
        {
            return CustomDbPagerDataSource.GetOrderClause(false, orders, null);
        }
    }
}
