/*
 * Feeds the voucher query report by calling the stored procedure Web_InterFaceAccountQuery with
 * sixteen parameters, fifteen of them from queryParams. SetQueryParams copies fifteen filter
 * fields from the client's argument before a query, leaving OperatorId at its constructor value.
 * The store parameter is read from the current user's setting at query time, not from
 * queryParams.stypeid. AddSummaryItems hands summary setup to the base with fixed flags, and
 * reportName supplies the report title.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Finance.LicenceQuery
{
    [Serializable]
    public class LicenceQueryDataProvider : ReportMemoryDataSource<LicenceQueryPageParam>
    {
        /// <summary>
        /// Holds the most recent query result, replaced on every Query call.
        /// </summary>
        DataTable table = new DataTable();
        public LicenceQueryDataProvider(LicenceQueryPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            table = new DataTable();
        }

        protected override DataTable Query()
        {
            // Each query opens its own context and returns the filled table before the context is
            // disposed.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Names must match the procedure's parameters. JudgeFlag, IfOutPutData, flag and
                // PZ go as ints despite their chv/chr prefixes.
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@OperatorId", queryParams.OperatorId);//操作员ID
                p.Add("@chvSoftType", queryParams.SoftType);             //软件类型
                p.Add("@chvStartDate", queryParams.StartDate);             //起始日期
                p.Add("@chvEndDate", queryParams.EndDate);                   //结束日期
                p.Add("@chvETypename", queryParams.employee);         //单位编码
                p.Add("@chvBTypeName", queryParams.bFullName);        //商品编码
                p.Add("@chvKTypeName", queryParams.kFullName);          //仓库编码
                p.Add("@chvBillType", queryParams.BillType);        //单据类型
                p.Add("@chvComment", queryParams.Comment);            //摘要
                p.Add("@chvExplain", queryParams.Explain);            //说明
                p.Add("@chvBillNumberID", queryParams.BillNumberID);      //单据号
                p.Add("@chrJudgeFlag", queryParams.JudgeFlag);              //全字对应
                p.Add("@chvIfOutPutData", queryParams.IfOutPutData);        //生成查询结果集
                p.Add("@flag", queryParams.flag);         //标识
                p.Add("@chvPZ", queryParams.PZ);             //是否显示凭证子表
                // The value comes from UserInfoSetting at each call, so a different stypeid copied
                // into queryParams does not change the query.
                p.Add("@stypeid", TelriDor.Web.Config.UserInfoSetting.StypeID);  

                table = dbContext.QueryDataTable("Web_InterFaceAccountQuery", p);
                return table;

            }
        }

        private void SetSummary(DataTable dt)
        {
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Both summary flags are passed as true, and IsUseDefineTextSum is read from user
            // configuration each time items are built.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);

        }

        /// <summary>
        /// 根据查询条件设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(LicenceQueryPageParam argument)
        {
            // OperatorId is not copied, so the session operator captured by the params constructor
            // is kept.
            queryParams.SoftType = argument.SoftType;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.employee = argument.employee;
            queryParams.bFullName = argument.bFullName;
            queryParams.kFullName = argument.kFullName;
            queryParams.BillType = argument.BillType;
            queryParams.Comment = argument.Comment;
            queryParams.Explain = argument.Explain;
            queryParams.BillNumberID = argument.BillNumberID;
            queryParams.JudgeFlag = argument.JudgeFlag;
            queryParams.IfOutPutData = argument.IfOutPutData;
            queryParams.flag = argument.flag;
            queryParams.PZ = argument.PZ;
            queryParams.stypeid = argument.stypeid;
        }

        /// <summary>
        /// The report name "凭证查询" means voucher query.
        /// </summary>
        public override string reportName()
        {
            return "凭证查询";
        }
    }
}
