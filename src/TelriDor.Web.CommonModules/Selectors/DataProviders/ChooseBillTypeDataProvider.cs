/*
 * Lists user-definable bill configuration modules for a bill-type chooser. Query builds its SQL
 * from the comma-separated BillTypes list and an optional name filter, then orders the rows by
 * ShowOrder. SetQueryParams replaces both inputs with the client's values.
 */
using System;
using System.Linq;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ChooseBillTypeDataProvider : MemoryDataProviderBase<ChooseBillTypePageParams>
    {
        public ChooseBillTypeDataProvider(ChooseBillTypePageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        { }

        protected override System.Data.DataTable Query()
        {
            int parsedBillType;
            // Only entries that still parse as integers after trimming are kept, so the text
            // placed into the IN clause holds only digits and commas. For example, " 11, x,12"
            // becomes "11,12". A null BillTypes becomes an empty list.
            var billTypes = string.Join(",", (this.queryParams.BillTypes ?? string.Empty).Split(',')
                .Select(s => s.Trim())
                .Where(s => int.TryParse(s, out parsedBillType)));
            // The union adds 111, 730 and 830 to the types in Sys_BillName so that those modules
            // pass the inner join. Bill types 84, 85 and 78 get fixed display names, and all
            // others use ConfigModuleName.
            var strSql = string.Format(@"select A.ConfigModuleID, A.billtype,case A.billtype when 84 then '固定资产购买单'
                                                                        when 85 then '固定资产变卖单'
                                                                        when 78 then '固定资产折旧单' else ConfigModuleName end as billtypename
                                                from Sys_Column_ConfigMoudle A
                                                inner join
								( 
									select 111 billtype --质检报告
                                                union
                                                select 730 billtype --生产质检报告
                                                union
                                                select 830 billtype --委外质检报告
                                                union
									select billtype from Sys_BillName ) B on A.billtype =B.billtype
                                                where A.IsBillUserDefine=1 AND A.DetailPart=0 AND A.billtype in ({0}) ", billTypes);
            SqlDbParameters dbParams = new SqlDbParameters();
            if (!String.IsNullOrEmpty(queryParams.Filter))
            {
                // The filter value travels as a parameter. This clause is appended before ORDER
                // BY, which has to stay last in the statement.
                strSql += " and A.ConfigModuleName like '%' + @Filter + '%' ";
                dbParams.Add("@Filter", queryParams.Filter);
            }
            strSql += string.Format(" order by a.ShowOrder ");
            using (var dbContext = this.DbContextFactory.Create())
            {
                return dbContext.QueryDataTable(strSql, dbParams, null, null, CommandType.Text, true);
            }
        }

        public override void SetQueryParams(ChooseBillTypePageParams argumnet)
        {
            this.queryParams.Filter = argumnet.Filter;
            this.queryParams.BillTypes = argumnet.BillTypes;
        }
    }
}
