using System;
using System.Data;
using TelriDor.Web.UserParams;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    /// <summary>
    /// The column plans of the user params (012): the rows a plan query returns become the plan's
    /// columns.
    /// </summary>
    public class UserParamsTests
    {
        [Fact]
        public void APlanRowWithNullColumnsStillBecomesAColumn()
        {
            var table = new DataTable();
            table.Columns.Add("columnid", typeof(int));
            table.Columns.Add("showorder", typeof(int));
            table.Columns.Add("displayName", typeof(string));
            table.Rows.Add(7, DBNull.Value, DBNull.Value);

            var column = Assert.Single(CommonHelp.ConvertTo<Columns_Property>(table));
            Assert.Equal((7, 0, null), (column.columnid, column.showorder, column.displayName));
        }
    }
}
