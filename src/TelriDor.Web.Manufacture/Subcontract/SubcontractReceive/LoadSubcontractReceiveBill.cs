/*
 * Builds the selector page that pages through subcontract receive bills so they can be loaded.
 * Initialize fills the shared search parameters with a date range from the month-process date to
 * today and a fixed SID. It then hands those parameters to a LoadSubcontractReceiveDataProvider,
 * stored as the pager data source. InitializeContext sends the same default dates, the
 * receive/send type switch and a currency list to the page. GetLoadUrl lets page script ask for
 * the load address of a bill type, and LoadSubcontractReceivePageParam carries the search filters,
 * several of them comma-separated ID lists.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
    /// <summary>
    /// 委外收货-载入委外收货单
    /// </summary>
    public class LoadSubcontractReceiveBill : SelectBillBaseController<LoadSubcontractReceivePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            #region 第三方文件上传
            base.Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            #endregion
            #region 取月结日
            // The search range starts at the month-process date and ends today, formatted by
            // FormatCN. InitializeContext sends the same pair to the page, so the two places
            // should be kept in step or the default filter and the shown dates will differ.
            var date = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.StartDate = date;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            base.pageParams.SID = 2;//送货
            // Built after StartDate, EndDate and SID are set, so the provider is given parameters
            // that already hold these defaults.
            base.Context["PagerDataSource"] = new LoadSubcontractReceiveDataProvider(base.pageParams);
            base.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            #endregion
        }

        /// <summary>
        /// Adds the values the page script reads when it starts: the default date pair, the IfSType
        /// switch that decides whether the receive/send type filter shows, and the currency
        /// choices.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            #region 取月结日设置单据载入日期
            var date = StypeMonthProcSetting.MonthProcDate;
            item.AddContext("StartDate", date);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            #endregion
            #region 单据载入区分收发类型的参数
            item.AddContext("StypeVisible", UserConfigSetting.IfSType);
            #endregion
            #region  外币
            item.AddContext("Currencies", SetMoneyType());
            #endregion
        }

        /// <summary>
        /// Returns every currency row not marked Deleted, highest CID first, with one blank row
        /// placed at index 0 so the currency choice can start empty.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList result = new HashObjectList();
            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            // The connection is disposed when the using block ends; the rows are already held in
            // result, so the blank row is inserted afterwards without a connection.
            using (var conn = IocInstance.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                result = conn.Select(sql);
            }
            // Each of the six keys matches a selected column and holds an empty string, so code
            // reading the list finds the same fields on the blank row as on real ones. Example:
            // with currencies of CID 3 and 1, the result order is blank, 3, 1.
            var newItem = new Dictionary<string, object>();
            newItem.Add("cid", "");
            newItem.Add("usercode", "");
            newItem.Add("fullname", "");
            newItem.Add("Sysrow", "");
            newItem.Add("basistype", "");
            newItem.Add("rate", "");
            result.Insert(0, new HashObject(newItem));
            return result;
        }
        [Galbenia.Web.Ajax.WebMethod] //供页面JS调用的方法标志
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The bill type is passed straight to SelectorUtilsService, which decides the address
            // returned.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// 委外收货单源头单据搜索参数
    /// </summary>
    [Serializable]
    public partial class LoadSubcontractReceivePageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 客商类别
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 客商ID,多选通过(,)分割
        /// </summary>
        public string ClientBIDs { get; set; }
        /// <summary>
        /// 收发类型
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 收发类型
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 往来科目ID,多选通过(,)分割
        /// </summary>
        public string DealBIDs { get; set; }
        /// <summary>
        /// 部门ID,多选通过(,)分割
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 客商组ID,多选通过(,)分割
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 客商税组ID,多选通过(,)分割
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 币种 人民币(RMB),外币(J)
        /// </summary>
        public string KOutIDs { get; set; }
        /// <summary>
        /// 经手人ID,多选通过(,)分割
        /// </summary>
        public string Makers { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 尾注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 产品ID,多选通过(,)分割
        /// </summary>
        public string ProductPIDs { get; set; }
        /// <summary>
        /// 材料ID,多选通过(,)分割
        /// </summary>
        public string MaterialPIDs { get; set; }
        /// <summary>
        /// 产品备注
        /// </summary>
        public string ProductRemarks { get; set; }
        /// <summary>
        /// 材料备注
        /// </summary>
        public string MaterialRemarks { get; set; }
        /// <summary>
        /// 自定义档案
        /// </summary>
        public string DiyConditon { get; set; } = "";
        /// <summary>
        /// 单据条码
        /// </summary>
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 是否红单 1正红 -1 负红
        /// </summary>
        public int IfRedword { get; set; }
    }
}
