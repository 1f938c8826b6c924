/*
 * Backs an accounting page that lists business bills and turns them into accounting vouchers in
 * batches, or removes vouchers made from them. Initialize fills the page context: query and grid
 * settings, a default date range of the last seven days, the bill-type dropdown, and a grid data
 * source that starts with no query parameters. BatchCreate runs permission and input checks, then
 * passes the work to the voucher creation service. BatchDelete removes only vouchers whose states
 * are all zero. The data source pages bill headers through the import service and passes the row
 * count from DoQuery to DoSum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Core;
using Ac.Core.Session;
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;
using SqlSugar;
using Ac.Business.Core.Extension;

namespace Ac.Web.Ui.Pages.Accounting
{
    [NeedLogin]
    public class BusinessBillVoucherImport : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.报表列表);
            Context.SetGridColumnDataSource(SourceType.报表列表);
            Context.SetQuerySchemeDataSource(QuerySchemeType.BusinessBillVoucherImport);
            Context["DateStart"] = DateExtension.BeforeDay(6).Format("yyyy-MM-dd");
            Context["DateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            // Each entry is "code=label" and entries are separated by commas. The -1 placeholder
            // ("please select") is rejected by the billType < 0 check in BatchCreate.
            string billTypeSource = "-1=请选择,305=零售单,215=零售退货单,11=销售出库单,45=销售退货单,160=销售换货单,34=采购入库单,6=采购退货单,161=采购换货单,201=其他入库单,14=报溢单,116=应收增加单,115=应收减少单,128=应付增加单,129=应付减少单,189=预收款单,190=预付款单,4=收款单,66=付款单,450=往来核销单,36=费用单,158=现金费用单,93=其他收入单,57=成本调价单,77=转款单,159=项目凭证,205=入库费用分摊单,181=会员储值充值单,312=会员批量储值充值单";


            // Reads the setting row named "ProdcutClassify". If First yields no row, the ?. leaves
            // structType null, and the extra production and outsourcing bill types are not added.
            var structType = DbManger.Queryable<Ac.Model.S3.S3_Sys_SysData>().Where(p => p.SubName == "ProdcutClassify").First()?.SubValue;
            if (structType == "1")
            {
                billTypeSource += ",706=生产费用分摊单,712=车间报溢单,804=委外完工验收单,805=委外完工退货单,806=委外加工费用单,807=委外费用分摊单,810=委外加工报溢单";
            }
            Context["BillTypeDataSource"] = billTypeSource;
            // With null parameters, DoQuery returns null, so the grid stays empty until query
            // parameters are supplied.
            Context["GridDataSource"] = new BusinessBillVoucherImportDataSource(null);
        }

        #region
        [WebMethod]
        public object GetHeadList(long[] ids)
        {
            string message = "";
            // message is never assigned, so this always returns a true result with an empty
            // message.
            return new ObjResult<bool>(message.IsNullOrEmpty()) { message = message };
        }
        #endregion
        [WebMethod]
        //获取查询结果
        public ObjResult<object> GetBillDetails(int billType, long[] billNumberId)
        {
            return new ObjResult<object>(IocManager.Resolve<IBusinessBillVoucherImportService>().GetBillDetailList(billType, billNumberId));
        }

        [WebMethod]
        /// <summary> 
        /// 批量生成凭证
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="summaryType">汇总类型</param>
        /// <param name="billNumberId">单据详情id</param>
        /// <param name="isPreview">是否 预览</param> 
        public ObjResult<List<string>> BatchCreate(int billType, VoucherSummaryType summaryType, long[] billNumberId, bool isPreview)
        {
            if (!UserPermission.BusinessBillVoucherImportProcess)
            {
                return this.NoPermissionResult<List<string>>();
            }
            if (billType < 0)
            {
                return new ObjResult<List<string>>("单据类型错误");
            }
            if (summaryType == VoucherSummaryType.按业务类型汇总)
            {
                return new ObjResult<List<string>>("汇总方式错误");
            }
            if (billNumberId.Length == 0)
            {
                return new ObjResult<List<string>>("单据为空");
            }
            // The whole batch is refused if any selected bill already has a relation row with
            // SourceType 1. BatchDelete uses the same SourceType to find vouchers to remove.
            if (DbManger.Queryable<Ac_Bill_Voucher_Relation_Db>().Any(p => p.BillType == billType && billNumberId.Contains(p.BillNumberId) && p.SourceType == 1))
            {
                return new ObjResult<List<string>>("存在单据已生成凭证，请重新查询后在选择");
            }
            // 66 is the payment bill (付款单) in the dropdown list. Only the merged, per-customer and
            // per-supplier summary types go through the overpayment check below.
            if (billType == 66)
            {
                switch (summaryType)
                {
                    case VoucherSummaryType.将所有项合并为一条分录:
                    case VoucherSummaryType.按客户汇总:
                    case VoucherSummaryType.按供应商汇总:
                        // Sums TotalMoney-CompleteTotal+PreferenceMoney over the selected payment
                        // bills that have SettleStyle<>0 and
                        // TotalMoney-CompleteTotal-PreferenceMoney>0. For example, 100, 80 and 5
                        // pass the filter (15>0) and add 25. Any nonzero total blocks these
                        // summary types.
                        var bb = DbManger.Ado.GetDecimal($@"select  sum(A.TotalMoney-B.CompleteTotal+A.PreferenceMoney )AS Total from Bill_ARAPIndex A
                    INNER JOIN (select MoneyBillNumberID,SUM(CompleteTotal) CompleteTotal,SUM(NCompleteTotal) NCompleteTotal 
                    from Bill_CompleteTotal GROUP BY  MoneyBillNumberID) B ON B.MoneyBillNumberID=A.BillNumberId 
                    where a.BillNumberId in ({string.Join(",", billNumberId)}) and A.SettleStyle<>0 AND A.TotalMoney-B.CompleteTotal-A.PreferenceMoney>0");
                        if (bb != 0)
                        {
                            return new ObjResult<List<string>>("本次所勾选的付款单，有按单结算但是结算超过原单金额付款的情况，\n不能按当前汇总方式生成凭证，请选择按单据逐一生成或按结算单位汇总生成！");
                        }
                        break;

                }
            }
            return IocManager.Resolve<ICreateVoucherService>().CreateVouchers(billType, summaryType, billNumberId, isPreview);
        }
        [WebMethod]
        /// <summary>
        /// 批量删除生成凭证
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberId">单据详情id</param>
        public ObjResult<bool> BatchDelete(int billType, long[] billNumberId)
        {
            if (!UserPermission.BusinessBillVoucherImportProcess)
            {
                return this.NoPermissionResult<bool>();
            }
            // The voucher ids are gathered into #TempId before any delete runs. The relation rows
            // are needed for the join, and they are deleted in the same batch. Vouchers with any
            // nonzero bill, review or sign state are left untouched, and the method still returns
            // true.
            var sql = $@" SELECT b.Id INTO #TempId FROM Ac_Bill_Voucher_Relation  A 
                                JOIN Ac_Bill_Voucher_Index B ON A.VoucherId = B.Id
                                WHERE a.BillType = {billType} AND a.SourceType = 1 AND a.BillNumberId IN ({string.Join(",", billNumberId)}) AND B.BillState = 0 AND b.ReviewedState = 0 AND B.SignState = 0 ;
                                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId) ;
                                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId) ;
                                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId) ;
                                DELETE Ac_Bill_Voucher_Distribution  WHERE VoucherId IN (SELECT Id FROM #TempId) ;
                                DROP TABLE #TempId ";
            DbManger.Ado.ExecuteCommand(sql);
            return new ObjResult<bool>(true);
        }
    }
    /// <summary>
    /// 账务处理>单据引入
    /// </summary>
    [Serializable]
    public class BusinessBillVoucherImportDataSource : SpPagerDataSource<BusinessBillVoucherImportQueryParams>
    {
        /// <summary>
        /// Set by DoQuery and read by DoSum, so DoSum reports the count from the most recent query.
        /// </summary>
        private int totalCount = 0;

        public BusinessBillVoucherImportDataSource(BusinessBillVoucherImportQueryParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery(int first, int count)
        {
            if (queryParams == null)
            {
                return null;
            }

            // When no Sid filter is given, the query is limited to the logged-in user's Sid.
            queryParams.Sid = queryParams.Sid ?? new int[] { LoginUserInfo.Sid };

            // Converts the zero-based row offset into a one-based page number. For example,
            // first=40 and count=20 gives page 3.
            int pageIndex = first / count + 1;
            int pageSize = count;
            queryParams.PageIndex = pageIndex;
            queryParams.PageSize = pageSize;
            var list = IocManager.Resolve<IBusinessBillVoucherImportService>().GetBillHeadList(queryParams);
            totalCount = list.RowCount;
            List<BusinessBillVoucherImportHeadDto> data = list.Data;
            // A null data list from the service gives the grid no table rather than an empty one.
            if (data == null) return null;
            var res = data.ToDataTable();

            return res;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = totalCount;
            // Returns no column totals; only the item count is supplied.
            return new HashObject();
        }
    }
}
