/*
 * Shows the business bills linked to a voucher. Initialize registers the bill type column source
 * and a fixed code-to-name list of bill types, and passes the requested bill type and its URL to
 * the client. It then binds a data source built from the page parameters. That data source returns
 * an empty table when no valid voucher ID is given, and otherwise queries the bill list service.
 */
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Bill;
using Ac.Model.Enum;
using Ac.Model.Enum.Bill;
using Ac.Web.Core;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 凭证业务单据列表
    /// <para>当前实现：凭证业务单据列表,会自动生成当前记录中存储的单据信息,仅支持参数形式</para>
    /// </summary>
    public class VoucherBusinessBillList : Page<VoucherBusinessBillDto>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetGridColumnDataSource(SourceType.Billtype);
            // The list is comma-separated code=name pairs used as the bill type choices.
            string billTypeString = @"77=转款单,305=零售单,215=零售退货单,11=销售出库单,45=销售退货单,34=采购入库单,6=采购退货单,160=销售换货单,161=采购换货单,17=同价调拨单,21=变价调拨单,23=调拨退回单,202=其他出库单,201=其他入库单,14=报溢单,9=报损单,16=组装拆卸单,703=领料单,704=退料单,705=完工验收单,706=生产费用分摊单,712=车间报溢单,711=车间报损单,802=委外加工发料单,803=委外加工退料单,804=委外完工验收单,805=委外完工退货单,806=委外加工费用单,807=委外费用分摊单,810=委外加工报溢单,809=委外加工报损单,115=应收减少单,116=应收增加单,129=应付减少单,128=应付增加单,158=现金费用单,4=收款单,66=付款单,189=预收款单,190=预付款单,450=往来核销单,36=费用单,93=其他收入单,159=项目凭证,57=成本调价单,205=入库费用分摊单,181=会员储值充值单,312=会员批量储值充值单,183=积分兑换单";
            Context["BillTypeDataSource"] = billTypeString;

            AddClientContext("BillType", pageParams.BillType, true);

            var ret = IocManager.Resolve<Ac.IBusiness.S3Service.IS3BillShowService>().GetBillUrl(pageParams.BillType);
            // Only a result code of 200 supplies the URL; any other code sends an empty string.
            AddClientContext("BillUrl", ret.Code == 200 ? ret.MetaData.Url : string.Empty, true);


            Context["GridDataSource"] = new VoucherBusinessBillListDataSource(pageParams);
        }
    }

    /// <summary>
    /// 凭证业务单据列表
    /// <para>当前实现：凭证业务单据列表,会自动生成当前记录中存储的单据信息,仅支持参数形式</para>
    /// </summary>
    [Serializable]
    public class VoucherBusinessBillListDataSource : DbPagerDataSource<VoucherBusinessBillDto>
    {
        public VoucherBusinessBillListDataSource(VoucherBusinessBillDto par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Zero or negative voucher IDs skip the service and yield an empty table.
            if (queryParams.VoucherId <= 0)
            {
                return new DataTable();
            }

            var alst = IocManager.Resolve<IVoucherBusinessBillListService>().BillQuery(queryParams);
            // A null service result is passed on as null rather than as an empty table.
            if (alst == null)
                return null;

            return alst.ToDataTable<VoucherBusinessBillListDto>();
        }
    }
}
