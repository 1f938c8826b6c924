/*
 * Prepares the purchase bill generation dialog. Initialize chooses a title, tip text and a stored
 * record according to the bill type in the page parameters. GetGenScopeList builds the scope
 * option list shown to the user. The service is resolved once in the constructor and queried with
 * the bill type, the source page and the session operator. When no record comes back, a default
 * entity with gridcount 100 is used.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.BuyAutoGenerateBill;
using System;
using System.Web;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Common.BuyAutoGenerateBill
{
    /// <summary>
    /// 采购单据生成
    /// </summary>
    public class BuyAutoGenerateBill : ParamsPagerController<BuyAutoGenerateBillParam>
    {
        /// <summary>
        /// Resolved in the constructor and used only in Initialize, to fetch the record for the
        /// chosen bill type.
        /// </summary>
        private IPublicAppService publicAppService;


        /// <summary>
        /// 构造函数
        /// </summary>
        public BuyAutoGenerateBill()
            : base()
        {
            publicAppService =
        Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // These defaults are set before the bill type checks. The inspection branch overrides
            // genBillStateText, and the reject branch leaves the tip empty.
            Context["genBillStateText"] = "生成为过账单据";
            Context["tipText"] = "";
            // The scope list depends on both the bill type and the source page ID, because one
            // page is handled as a special case.
            Context["genScopeList"] = GetGenScopeList(this.pageParams.BillType, this.pageParams.PageID);

            IHashObject Entity = null;
            // The four checks are separate ifs. If none of them matches, Entity stays null and no
            // title is set.
            if (this.pageParams.BillType == (int)Models.BillType.BUY_VCHTYPE)//采购入库单
            {
                Context["title"] = "生成采购入库单";
                // The three QC source pages get a shorter list of exclusions than other source
                // pages.
                if (this.pageParams.PageID == "LIMIT_BUY_QC_TRANSFER_SEARCH" || this.pageParams.PageID == "LIMIT_BUY_QC_BILL_SEARCH" || this.pageParams.PageID == "LIMIT_BUY_QC_DETAIL_SEARCH")
                {
                    Context["tipText"] = "中止明细行、停止采购商品不会生成采购入库单";
                }
                else
                {
                    Context["tipText"] = "中止明细行、已完成明细行商品、待审核以及审核不通过、无往来单位、停止采购商品、全检以及抽检商品、不会生成采购入库单";
                }
                Entity = publicAppService.GetGeBillRecord(Models.BillType.BUY_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
            }
            if (this.pageParams.BillType == (int)Models.BillType.BUY_REJECTBILL_VCHTYPE)//采购拒收单
            {
                Context["title"] = "生成采购拒收单";
                Entity = publicAppService.GetGeBillRecord(Models.BillType.BUY_REJECTBILL_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
            }
            if (this.pageParams.BillType == (int)Models.BillType.BUYORDER_VCHTYPE)//采购订单
            {
                Context["tipText"] = "已完成明细行商品和停止采购商品不会生成采购订单";
                Context["title"] = "生成采购订单";
                Entity = publicAppService.GetGeBillRecord(Models.BillType.BUYORDER_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
            }
            if (this.pageParams.BillType == (int)Models.BillType.BUY_PQSENDBILL_VCHTYPE)//采购送检单
            {
                Context["tipText"] = "中止明细行、已完成送检明细行、待审核以及审核不通过、无往来单位、不启用以及免检商品不会生成送检单";
                Context["title"] = "生成采购送检单";
                Context["genBillStateText"] = "生成为已审核单据";
                Entity = publicAppService.GetGeBillRecord(Models.BillType.BUY_PQSENDBILL_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
            }

            // Example: a bill type that no branch handles, or a service that returns null, gives
            // an entity holding only gridcount = 100.
            if (Entity == null)
            {
                Entity = new HashObject();
                Entity["gridcount"] = 100;
            }
            Context["Entity"] = Entity;

            //第三方支付配置
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // The source page ID is exposed as SourceBilltype, next to the numeric bill type.
            Context["SourceBilltype"] = this.pageParams.PageID;
            Context["BillType"] = this.pageParams.BillType;

        }
        /// <summary>
        /// Returns comma-separated value=label pairs. Example: with third-party pay on and page
        /// LIMIT_BUYORDER_SEARCH with BUY_VCHTYPE, the result is 0=往来单位,1=结算单位,2=入库仓库,3=经手人,4=部门.
        /// </summary>
        private string GetGenScopeList(int billType, string PageID)
        {
            string strBillScoption = string.Empty;
            string strWFScopeText = string.Empty;
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                strWFScopeText = ",1=结算单位";
            }

            // Reads PageID from pageParams rather than from the PageID argument. Initialize passes
            // that same value, so the two agree.
            if (this.pageParams.PageID == "LIMIT_BUYORDER_SEARCH" && billType == (int)Models.BillType.BUY_VCHTYPE)
            {

                strBillScoption = "0=往来单位" + strWFScopeText + ",2=入库仓库,3=经手人,4=部门";
                return strBillScoption;
            }
            switch (billType)
            {

                // These three types get a fixed list without options 1 and 2, so the third-party
                // pay setting has no effect on them unless the page check above returned first.
                case (int)Models.BillType.BUY_VCHTYPE:
                case (int)Models.BillType.BUY_PQSENDBILL_VCHTYPE:
                case (int)Models.BillType.BUY_REJECTBILL_VCHTYPE:
                {
                    strBillScoption = "0=往来单位,3=经手人,4=部门";
                    break;
                }
                // Any other type gets the full list, with option 1 only when third-party pay is
                // enabled.
                default:
                {
                    strBillScoption = "0=往来单位" + strWFScopeText + ",2=入库仓库,3=经手人,4=部门";
                    break;
                }
            }
            return strBillScoption;
        }
    }

    /// <summary>
    /// BuyAutoGenerateBill页面回调参数
    /// </summary>
    [Serializable]
    public class BuyAutoGenerateBillParam : PageBaseParams
    {
        /// <summary>
        /// Compared in Initialize and GetGenScopeList against Models.BillType values cast to int.
        /// </summary>
        public int BillType
        {
            get;
            set;
        }

        /// <summary>
        /// Matched against literal page IDs to choose the tip text and the scope options.
        /// </summary>
        public string PageID
        {
            get;
            set;
        }

    }
}
