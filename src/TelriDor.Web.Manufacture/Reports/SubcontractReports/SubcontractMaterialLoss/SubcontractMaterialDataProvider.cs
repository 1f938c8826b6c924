/*
 * Supplies one page of rows at a time for the subcontract task material-shortage report from the
 * Web_SearchSubcontractMaterialLoss procedure. Query converts the row offset to a page number,
 * passes the filters and keeps the returned tables in the table field. It sets the item count from
 * the second table and refills sumData with quantity totals when the page has rows.
 * AddSummaryItems and DoSum later read that sumData. The parameter class carries the filter values
 * the page sends.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterialLoss
{
    #region 查询数据源类
    /// <summary>
    /// 查询lock缺料统计
    /// </summary>
    [Serializable]
    public class SubcontractMaterialDataProvider : ReportSpDataSource<SubcontractMaterialParam>
    {
        /// <summary>
        /// Holds the tables from the latest procedure call; Query replaces this initial two-slot
        /// array with whatever the procedure returns.
        /// </summary>
        DataTable[] table = new DataTable[2];

        /// <summary>
        /// Unlike the detail provider, no first-query skip is set here, so the procedure runs on
        /// the first load too.
        /// </summary>
        public SubcontractMaterialDataProvider(SubcontractMaterialParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument,true)
        {
        }
        public override void SetQueryParams(SubcontractMaterialParam arguemnt)
        {
            queryParams = arguemnt;
        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameter = new SqlDbParameters();
            decimal pageindex = 1;
            // With first 0 and count 50 the page is 1; with first 50 it is ceil(51/50) = 2. A
            // count of 0 leaves page 1 and avoids dividing by zero.
            if (count != 0)
                pageindex = Math.Ceiling((decimal)(first + 1) / count);
            

            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            parameter.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            parameter.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // Some filters, such as these, are passed as they are, without the AsEmptyIfNull
            // substitution used for the other strings.
            parameter.Add("@dids", this.queryParams.DID);
            parameter.Add("@materialbrandid", this.queryParams.materialBrandid);//添加物料品牌查询条件

            parameter.Add("@DealBIDs", this.queryParams.DealBID.AsEmptyIfNull());
            parameter.Add("@EIDs", this.queryParams.EID.AsEmptyIfNull());
            parameter.Add("@PIDs", this.queryParams.PID.AsEmptyIfNull());
            parameter.Add("@PCIDs", this.queryParams.PCID.AsEmptyIfNull());
            parameter.Add("@BrandIDs", this.queryParams.BrandID.AsEmptyIfNull());

            parameter.Add("@materialpcid", this.queryParams.materialPCid);
            parameter.Add("@MaterialPid", this.queryParams.MaterialPid);
            parameter.Add("@MaterialStocktypeId", this.queryParams.MaterialStocktypeId);
            // DoneState is an int and goes through as is, so its default 0 is always sent.
            parameter.Add("@DoneStatus", this.queryParams.DoneState);

            parameter.Add("@SelfMadeType", this.queryParams.SelfMadeType);

            parameter.Add("@DiyConditon", this.queryParams.DiyConditon);


            parameter.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());

            parameter.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            parameter.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());

            parameter.Add("@Remarks", this.queryParams.Remarks);  
            parameter.Add("@PRemarks", this.queryParams.PRemarks);
            // GetAll and AllStock are bool switches passed straight through, false when the page
            // does not set them.
            parameter.Add("@GetAll", this.queryParams.GetAll);
            parameter.Add("@StocktypeId", this.queryParams.StocktypeId);
            parameter.Add("@BIDS", this.queryParams.BID);

            parameter.Add("@AllStock", this.queryParams.AllStock);

            parameter.Add("@PageNo", pageindex);
            parameter.Add("@PageSize", count);

            using (var context = DbContextFactory.Create())
            {
                table = context.ExecuteProcedureEx("Web_SearchSubcontractMaterialLoss", parameter);
            }
            // The item count is taken from the first row of the second table before any row check,
            // so the procedure must return that row even for an empty page.
            this.SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // Clearing sumData on every call means an empty page leaves no totals, and
            // AddSummaryItems then adds nothing.
            this.sumData.Clear();
            if (table[0].Rows.Count > 0)
            {
                // The same first row of the second table supplies both the count above and these
                // totals.
                DataRow drSum = table[1].Rows[0];
                this.sumData.Add("mtqty", drSum["mtqty"]);//BOM基本用量
                this.sumData.Add("materialqty", drSum["materialqty"]);//投产/委外用量
                this.sumData.Add("missqty", drSum["missqty"]);//缺料量/损失量
                this.sumData.Add("stockqty", drSum["stockqty"]);//在库量
                this.sumData.Add("moreqty", drSum["moreqty"]);//超领量
                this.sumData.Add("pmaterialqty", drSum["pmaterialqty"]);
                // SumDataAdd then takes further totals from the same second table.
                base.SumDataAdd(sumData, table[1],true,true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);

            }

            return table[0];
        }
        /// <summary>
        /// The keys read here must match the ones Query stores. With an empty sumData neither these
        /// items nor the base items are added.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("mtqty", sumData["mtqty"]);//BOM基本用量
                items.Add("materialqty", sumData["materialqty"]);//投产/委外用量
                items.Add("missqty", sumData["missqty"]);//缺料量/损失量
                items.Add("stockqty", sumData["stockqty"]);//在库量
                items.Add("moreqty", sumData["moreqty"]);//超领量
                items.Add("pmaterialqty", sumData["pmaterialqty"]);
                base.AddSummaryItems(items, sumData, true, true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
            }
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the intRowCount entry of rowCount, 0 when absent; the
            // totals are those left by the last Query.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
        public override string reportName()
        {
            return "委外加工任务缺料统计";
        }
        public override int GetType()
        {
            return 5;
        }
    }
    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    public class SubcontractMaterialParam : PageBaseParams
    {
        /// <summary>
        /// 单据开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 商品单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 计划开始日期
        /// </summary>
        public string PlanStartDate { get; set; }
        /// <summary>
        /// 计划完工结束日期
        /// </summary>
        public string PlanEndDate { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 员工
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 产品id
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 产品类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 生产说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 生产备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 生产性质Id
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 生产部门Id
        /// </summary>
        public string BID { get; set; }
        ///仓库id
        public string StocktypeId { get; set; }
        /// <summary>
        /// 自制类型
        /// </summary>
        public string SelfMadeType { get; set; }
        /// <summary>
        /// 完工状态
        /// </summary>
        public int DoneState { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public string MaterialPid { get; set; }
        /// <summary>
        /// 物料类别
        /// </summary>
        public string materialPCid { get; set; }
        public string materialBrandid { get; set; }
        /// <summary>
        /// 物料仓库Id
        /// </summary>
        public string MaterialStocktypeId { get; set; }
        /// <summary>
        /// 物料备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 物料单据备注
        /// </summary>
        public string PRemarks { get; set; }
        /// <summary>
        /// 匹配所有，对非限制库存更改明细数量
        /// </summary>
        public bool GetAll { get; set; }
        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; }
        /// <summary>
        /// 勾选未勾选
        /// </summary>
        public bool AllStock { get; set; }
    }
    #endregion
}
