/*
 * Loads and saves one operator's choice of which stock quantities the MRP available-stock
 * calculation should count, such as account, purchase order, production, allotment, sales order,
 * occupied, waste, workshop and subcontract quantities, plus the date, overdue and material flags.
 * Initialize puts a flag hash on the page context, taken from the page parameters when they carry
 * data and otherwise read from the operator's row in Bill_MRPConfigRecord. The MRPSubcontract and
 * MRPWorkShop pages keep their own columns in that same row. When no row exists, a default set of
 * flags is built instead. SaveMRPconfig writes the flags back, updating the row or inserting it
 * inside a transaction.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig {
    /// <summary>
    /// MRP可用库存设置
    /// </summary>
    /// <remarks><![CDATA[
    /// PageController，管理控制MRP可用库存设置
    /// ]]></remarks>
    public class MRP_AvailableStock : ReportBaseController<MRP_AvailableStockPageParams> {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            // The allotment switch goes to the page as well as into the flag defaults, so the
            // allotment option and its stored value follow the same setting.
            Context["showallot"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            // Data carried in the page parameters takes precedence, so a page reopened with its
            // own data shows that data rather than what was last saved.
            Context["MRPAvailableStock"] = pageParams.HasDataSource ? pageParams.ConfigData : GetMRPAvailableStock();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo();
        }
        /// <summary>
        /// 获取可用库存配置
        /// </summary>
        private IHashObject GetMRPAvailableStock() {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters paramsList = new SqlDbParameters();
                paramsList.Add("@operator", SessionManager.EID);
                // SelectFirstRow reads at most one row, matched on the current session's EID, so
                // each operator has a single settings record.
                IHashObject config = dbContext.SelectFirstRow("SELECT IfAccountQty,IfBuyOrderQty,IfProductQty,IfAllotQty,IfSaleOrderQty,IfOccupyQty,IfWasteQty,IfReachDate,IfEndDate,IfBuyOverDue,IfSaleOverDue,IfWorkShopQty,IfSubcontractQty,IfUseMaterialItem FROM Bill_MRPConfigRecord WHERE Operator=@operator", paramsList);
                // If there is no saved row, or the row is empty, defaults are used: every quantity
                // and date flag is on except workshop, subcontract and material item, which are
                // off, and allotment follows the allotment setting.
                if (config == null || config.Count == 0) {
                    config = new HashObject();
                    // checkall drives the page's select-all box. In the defaults it is set to 1
                    // directly rather than being worked out from the flags.
                    config.Add("checkall", 1);
                    config.Add("ifaccountqty", 1);
                    config.Add("ifbuyorderqty", 1);
                    config.Add("ifproductqty", 1);
                    if (UserConfigSetting.UseGoodsAllotIntranAndCheck) {
                        config.Add("ifallotqty", 1);
                    } else {
                        config.Add("ifallotqty", 0);
                    }
                    config.Add("ifsaleorderqty", 1);
                    config.Add("ifwasteqty", 1);
                    config.Add("ifoccupyqty", 1);
                    config.Add("ifreachdate", 1);
                    config.Add("ifenddate", 1);
                    config.Add("ifbuyoverdue", 1);
                    config.Add("ifsaleoverdue", 1);
                    config.Add("ifworkshopqty", 0);
                    config.Add("ifsubcontractqty", 0);
                    config.Add("ifusematerialitem", 0);
                } else {
                    // For a saved row, checkall is derived from the quantity flags only. The
                    // reach-date, end-date, overdue and material-item flags never affect it.
                    if (UserConfigSetting.UseGoodsAllotIntranAndCheck) {
                        // With allotment in use, all nine quantity flags must equal 1. For
                        // example, a row with every flag 1 except ifworkshopqty = 0 gives checkall
                        // 0. A flag missing from the row reads as 0.
                        if (config.GetValue<int>("ifaccountqty", 0) == 1 && config.GetValue<int>("ifbuyorderqty", 0) == 1 && config.GetValue<int>("ifproductqty", 0) == 1 && config.GetValue<int>("ifallotqty", 0) == 1 && config.GetValue<int>("ifsaleorderqty", 0) == 1 && config.GetValue<int>("ifwasteqty", 0) == 1 && config.GetValue<int>("ifoccupyqty", 0) == 1 && config.GetValue<int>("ifworkshopqty", 0) == 1 && config.GetValue<int>("ifsubcontractqty", 0) == 1) {
                            config.Add("checkall", 1);
                        } else {
                            config.Add("checkall", 0);
                        }
                    } else {
                        // With allotment turned off, the stored allotment flag is overwritten with
                        // 0 in the returned hash and left out of the test, so here only eight
                        // flags must be 1.
                        config["ifallotqty"] = 0;
                        if (config.GetValue<int>("ifaccountqty", 0) == 1 && config.GetValue<int>("ifbuyorderqty", 0) == 1 && config.GetValue<int>("ifproductqty", 0) == 1 && config.GetValue<int>("ifsaleorderqty", 0) == 1 && config.GetValue<int>("ifwasteqty", 0) == 1 && config.GetValue<int>("ifoccupyqty", 0) == 1 && config.GetValue<int>("ifworkshopqty", 0) == 1 && config.GetValue<int>("ifsubcontractqty", 0) == 1) {
                            config.Add("checkall", 1);
                        } else {
                            config.Add("checkall", 0);
                        }
                    }

                }
                return config;
            }
        }
        /// <summary>
        /// 保存MRP设置
        /// </summary>
        /// <param name="data">可用库存设置</param>
        [WebMethod]
        public void SaveMRPconfig(IHashObject data) {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    // A transaction is started only if the context does not already have one, and
                    // commit and rollback below are likewise guarded by HasBeginTransaction.
                    if (!dbContext.HasBeginTransaction()) {
                        dbContext.BeginTransaction();
                    }

                    SqlDbParameters paramsList = new SqlDbParameters();
                    paramsList.Add("@operator", SessionManager.EID);
                    // Each flag is read from the posted hash as a bool and bound by name. The keys
                    // are the lower-case names that GetMRPAvailableStock returns.
                    paramsList.Add("@IfAccountQty", data.GetValue<bool>("ifaccountqty"));
                    paramsList.Add("@IfBuyOrderQty", data.GetValue<bool>("ifbuyorderqty"));
                    paramsList.Add("@IfProductQty", data.GetValue<bool>("ifproductqty"));
                    paramsList.Add("@IfAllotQty", data.GetValue<bool>("ifallotqty"));
                    paramsList.Add("@IfSaleOrderQty", data.GetValue<bool>("ifsaleorderqty"));
                    paramsList.Add("@IfOccupyQty", data.GetValue<bool>("ifoccupyqty"));
                    paramsList.Add("@IfWasteQty", data.GetValue<bool>("ifwasteqty"));
                    paramsList.Add("@IfReachDate", data.GetValue<bool>("ifreachdate"));
                    paramsList.Add("@IfEndDate", data.GetValue<bool>("ifenddate"));
                    paramsList.Add("@IfBuyOverDue", data.GetValue<bool>("ifbuyoverdue"));
                    paramsList.Add("@IfSaleOverDue", data.GetValue<bool>("ifsaleoverdue"));
                    paramsList.Add("@IfWorkShopQty", data.GetValue<bool>("ifworkshopqty"));
                    paramsList.Add("@IfSubcontractQty", data.GetValue<bool>("ifsubcontractqty"));
                    paramsList.Add("@IfUseMaterialItem", data.GetValue<bool>("ifusematerialitem"));
                    // This is an upsert keyed on Operator. An existing row gets all fourteen flags
                    // and LastUpdateTime overwritten, while SubcontractBID and WID are not in the
                    // statement and keep their values. Without a row, a new one is inserted with
                    // only these columns supplied.
                    dbContext.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET LastUpdateTime=GETDATE(),
			IfAccountQty=@IfAccountQty,
			IfBuyOrderQty=@IfBuyOrderQty,
			IfProductQty =@IfProductQty,
		    IfAllotQty=@IfAllotQty ,
		    IfSaleOrderQty=@IfSaleOrderQty ,
		    IfOccupyQty=@IfOccupyQty ,
		    IfWasteQty =@IfWasteQty,
		    IfReachDate=@IfReachDate ,
		    IfEndDate=@IfEndDate ,
		    IfBuyOverDue=@IfBuyOverDue ,
		    IfSaleOverDue=@IfSaleOverDue,
            IfWorkShopQty=@IfWorkShopQty,
            IfSubcontractQty=@IfSubcontractQty,
            IfUseMaterialItem=@IfUseMaterialItem 		
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          LastUpdateTime ,
		          IfAccountQty ,
		          IfBuyOrderQty ,
		          IfProductQty ,
		          IfAllotQty ,
		          IfSaleOrderQty ,
		          IfOccupyQty ,
		          IfWasteQty ,
		          IfReachDate ,
		          IfEndDate ,
		          IfBuyOverDue ,
		          IfSaleOverDue,
                  IfWorkShopQty,
                  IfSubcontractQty,
                  IfUseMaterialItem 
		        )
		VALUES  ( @operator , 
		          GETDATE() , 
		          @IfAccountQty ,
		          @IfBuyOrderQty ,
		          @IfProductQty ,
		          @IfAllotQty ,
		          @IfSaleOrderQty ,
		          @IfOccupyQty ,
		          @IfWasteQty ,
		          @IfReachDate ,
		          @IfEndDate ,
		          @IfBuyOverDue ,
		          @IfSaleOverDue,
                  @IfWorkShopQty,
                  @IfSubcontractQty,
                  @IfUseMaterialItem 
		        )
    END", paramsList, dbContext.Transaction);
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Commit();
                    }
                } catch (Exception ex) {
                    // The error is logged and any open transaction is rolled back. The exception
                    // is then rethrown, so the caller of the web method still sees the failure.
                    IocInstance.Log.Error("MRP保存可用库存设置异常：" + ex.Message);
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Rollback();
                    }
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// 页面参数定义
    /// </summary>
    /// <remarks><![CDATA[
    /// 定义了管理页面：MRP_AvailableStock 的业务参数
    /// ]]></remarks>
    [Serializable]
    public class MRP_AvailableStockPageParams : PageBaseParams {
        /// <summary>
        /// 是否查看状态
        /// </summary>
        public bool IsView { get; set; }
        /// <summary>
        /// 是否有数据
        /// </summary>
        public bool HasDataSource { get; set; }
        /// <summary>
        /// MRP设置参数
        /// </summary>
        public IHashObject ConfigData { get; set; }
    }
}
