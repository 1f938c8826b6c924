/*
 * In-memory data source for the detail report rows. Query runs Web_QueryEmployeeWldzDetail, gets
 * the opening balances from Gp_GetBeforeArOrApAdd with the same filters, then walks the rows in
 * returned order, adding running-balance and copy columns. AddSummaryItems picks the summed
 * columns from the currency setting, and reportName picks the title from Ntype.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.UI;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    [Serializable]
    public class ListDetailDataProvider : ReportMemoryDataSource<ListDetailPageParam>
    {
        /// <summary>
        /// The connection comes from the current session's connection string.
        /// </summary>
        public ListDetailDataProvider(ListDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@BTypeId", queryParams.BId.AsEmptyIfNull());
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@ENDDate", queryParams.EndDate);
            param.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            param.Add("@cid", queryParams.Cid.AsEmptyIfNull());			//币种
            param.Add("@ETypeId", queryParams.Eid.AsEmptyIfNull());	  //职员
            param.Add("@EtypeFlag", queryParams.EtypeFlag);
            param.Add("@nType", queryParams.Ntype);					//应付ARAP标志
            param.Add("@ShowRedWord", queryParams.ShowRedWord);	//显示负数
            param.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());//部门
            param.Add("@Bhys", queryParams.Bhys.AsEmptyIfNull());			//包括核销科目
            // This empty table is replaced by the procedure result below.
            DataTable dt = new DataTable();
            using (IDbContext context = DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Web_QueryEmployeeWldzDetail", param, null, null, CommandType.StoredProcedure);
                // The opening balance is taken at StartDate with the same filters, through its own
                // context opened in GetPreArApTotal.
                SqlDbParameters par = GetPreArApTotal(queryParams);//上期结余
                decimal PreTotal, nPreTotal;
                PreTotal = par.Get<decimal>("@PreTotal"); nPreTotal = par.Get<decimal>("@nPreTotal");
                // Eight derived columns are appended after the query, so the procedure need not
                // return them.
                dt.Columns.Add("nystotal", typeof(decimal));
                dt.Columns.Add("ystotal", typeof(decimal));
                dt.Columns.Add("naddtotal1", typeof(decimal));
                dt.Columns.Add("addtotal1", typeof(decimal));
                dt.Columns.Add("nrectotal1", typeof(decimal));
                dt.Columns.Add("rectotal1", typeof(decimal));
                dt.Columns.Add("nystotal1", typeof(decimal));
                dt.Columns.Add("ystotal1", typeof(decimal));
                // Running balances depend on row order: with nPreTotal 100, a row with naddtotal
                // 50 and nrectotal 20 gives nystotal 130, and a next row with 0 and 30 gives 100.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The n-prefixed amounts feed nPreTotal and the unprefixed ones feed PreTotal,
                    // as two separate running sums.
                    decimal naddtotal = Convert.ToDecimal(dt.Rows[i]["naddtotal"].ToString());
                    decimal addtotal = Convert.ToDecimal(dt.Rows[i]["addtotal"]);
                    decimal nrectotal = Convert.ToDecimal(dt.Rows[i]["nrectotal"].ToString());
                    decimal rectotal = Convert.ToDecimal(dt.Rows[i]["rectotal"].ToString());
                    nPreTotal += naddtotal - nrectotal;
                    dt.Rows[i]["nystotal"] = nPreTotal;
                    PreTotal += addtotal - rectotal;
                    dt.Rows[i]["ystotal"] = PreTotal;

                    // The "1" columns duplicate the values so the same figures can appear under a
                    // second name; addtotal1, rectotal1 and their n-prefixed forms are also summed
                    // in AddSummaryItems.
                    dt.Rows[i]["naddtotal1"] = dt.Rows[i]["naddtotal"];
                    dt.Rows[i]["addtotal1"] = dt.Rows[i]["addtotal"];
                    dt.Rows[i]["nrectotal1"] = dt.Rows[i]["nrectotal"];
                    dt.Rows[i]["rectotal1"] = dt.Rows[i]["rectotal"];
                    dt.Rows[i]["nystotal1"] = dt.Rows[i]["nystotal"];
                    dt.Rows[i]["ystotal1"] = dt.Rows[i]["ystotal"];
                }
            }
            return dt;
        }
        /// <summary>
        /// The whole parameter object is replaced, unlike the tree provider, which copies fields.
        /// </summary>
        public override void SetQueryParams(ListDetailPageParam argument)
        {
            this.queryParams = argument;
        }

        //获取期初应收欠款
        SqlDbParameters GetPreArApTotal(ListDetailPageParam par)
        {
            // Same procedure call as the detail page, returning the parameter set so outputs can
            // be read after disposal of the context.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("OperatorID", SessionManager.EID);    //必选
                param.Add("@nType", par.Ntype);              //应收应付类型  必选
                param.Add("@StartDate", par.StartDate);         //开始日期      必选
                param.Add("@BtypeID", par.BId);                 //往来单位      可选
                param.Add("@showRedWord", par.ShowRedWord);         //显示负数      可选
                param.Add("@stypeid", par.Sid);                 //部门          可选
                param.Add("@includePre", par.Bhys);            //显示核销科目  可选
                param.Add("@cid", par.Cid);             //币种  可选
                param.Add("@Etypeid", par.Eid);             //Etypeid  可选
                param.Add("@EtypeFlag", par.EtypeFlag);         //EtypeFlag  可选
                param.Add("@PreTotal", 0, (DbType?)DbType.Decimal, (ParameterDirection?)ParameterDirection.Output, null, 28, 8);
                param.Add("@nPreTotal", 0, (DbType?)DbType.Decimal, (ParameterDirection?)ParameterDirection.Output, null, 28, 8);
                // Only the output parameters are used; the returned table is dropped.
                context.QueryDataTable("Gp_GetBeforeArOrApAdd", param, null, null, CommandType.StoredProcedure);
                return param;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // With foreign currency on, the unprefixed columns are summed, otherwise the
            // n-prefixed ones; the running-balance columns are never summed.
            if (UserConfigSetting.IsForeignCurrency)
            {
                items.Add("addtotal");
                items.Add("rectotal");
                items.Add("addtotal1");
                items.Add("rectotal1");
            }
            else
            {
                items.Add("naddtotal");
                items.Add("nrectotal");
                items.Add("naddtotal1");
                items.Add("nrectotal1");
            }
            // The base call takes two flags plus the user setting for custom summary text.
            base.AddSummaryItems(items,true,false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            // Ntype 1 gives the payable name; any other value gives the receivable name.
            if (queryParams.Ntype == 1)
                return "职员往来应付明细";
            return "职员往来应收明细";
        }
    }
}
