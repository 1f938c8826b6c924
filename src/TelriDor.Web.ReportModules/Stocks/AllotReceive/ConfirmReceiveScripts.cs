/*
 * Backs the allot receive-and-check page for one transfer bill. Initialize loads the bill's lines
 * through Web_Query_AllotConfirm and adds custom assistant units and stock figures to each line.
 * It then places those lines, their quantity total and the display flags from user configuration
 * into the view context. The page posts a ConfirmReceiveIndex back to DoReceive, which passes it
 * to ReceiveCore; ReceiveCore turns the lines into a table, calls Gp_Allot_Receive inside a
 * transaction, and commits or rolls back according to the procedure's return code. DoReceive turns
 * every outcome, including exceptions, into a BillResultOutput.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.AllotModules;
using JalviTec.ORM;
using Newtonsoft.Json.Linq;
using SqlParameters = TelriDor.DbConnection.SqlDbParameters;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// 收货验收
    /// </summary>
    public class ConfirmReceive : ReportBaseController<ConfirmReceivePageParam>
    {
        /// <summary>
        /// 用于初始化ViewPage需要使用到的数据
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.Context["billtype"] = (int)pageParams.BillType;
            base.Context["billnumberid"] = pageParams.BillNumberID;

            //单据明细
            decimal confirmreceiveqty = 0;
            // Returns the enriched lines and, through the out parameter, their Qty total; for a
            // bill with no lines the list is empty and the total stays 0.
            List<ConfirmReceiveOutput> moveBillDetails = GetMoveBillDetails(pageParams.ReceiveStatus,
                                                                    pageParams.BillNumberID,
                                                                        pageParams.BillType,
                                                                        pageParams.SID,
                                                                        out confirmreceiveqty);

            base.Context["details"] = moveBillDetails;
            // Holds the Qty total over all bill lines as computed by GetMoveBillDetails.
            base.Context["refundSerialQty"] = confirmreceiveqty;
            //配置读取
            base.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            base.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            //是否商品-公共-销售成本方式为无一致
            bool IsCostingTypeNotEmptyOrFIFO = (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4);
            // Batch number, production date and valid date are each enabled only when their own
            // setting is on and Costing is 0, 2, 3 or 4; with Costing = 1, for example, all three
            // are false even when the settings are on.
            base.Context["IfUseGoodsNumber"] = (UserConfigSetting.IfUseGoodsNumber && IsCostingTypeNotEmptyOrFIFO); //使用商品批号  (批发，配送)				
            base.Context["IfUseProduceDate"] = (UserConfigSetting.IfUseProduceDate && IsCostingTypeNotEmptyOrFIFO); //使用生产日期  (批发，配送)				
            base.Context["IfUseValidDate"] = (UserConfigSetting.IfUseValidDate && IsCostingTypeNotEmptyOrFIFO); //使用有效日期  (批发，配送)					
            base.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            base.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            base.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            base.Context["SysSettings_UseSerial"] = UserConfigSetting.SerialNumberFunction;
            bool ifCheckCostMoney = LimitSetting.LIMIT_CHECKCOSTPRICE;
            // Cost values show normally when the user may check cost prices; otherwise the view
            // gets the mask string ****.
            base.Context["ShowCost"] = ifCheckCostMoney ? "" : "****";
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The entity is ignored, so every bill opened on this page shares the config ID
            // LIMIT_ConfirmAllotReceive_0.
            string result = "LIMIT_ConfirmAllotReceive";
            return string.Format("{0}_0", result);
        }

        #region 页面初始化加载数据
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "收货验收"
            };
        }

        /// <summary>根据移库单单据ID获取明细信息</summary>
        private List<ConfirmReceiveOutput> GetMoveBillDetails(int receivestatus, long billnumberid, BillType billtype, int sid, out decimal confirmreceiveqty)
        {
            // Starts at 0 so the out value stays 0 when the procedure returns no lines.
            confirmreceiveqty = 0;
            List<ConfirmReceiveOutput> details = new List<ConfirmReceiveOutput>();
            // Opens a report-module connection for the current user's tenant; it is disposed
            // before the list is returned.
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.All))
            {
                SqlParameters sqlParameters = new SqlParameters();
                sqlParameters.Add("@billnumberid", billnumberid);
                sqlParameters.Add("@billtype", (int)billtype);
                // Loads one ConfirmReceiveOutput per bill line for the given bill ID and type.
                details = dbcontext.Query<ConfirmReceiveOutput>("Web_Query_AllotConfirm", sqlParameters, commandType: CommandType.StoredProcedure).ToList();
                if (details.Count > 0)
                {
                    // Qty total over all lines, passed through ToQty; for example, lines of 3 and
                    // 2.5 give 5.5 before ToQty.
                    confirmreceiveqty = details.Sum(i => i.Qty).ToQty();


                    // Stock figures keyed by line ID, matched back to each line below through
                    // item.ID.
                    var dic = this.MultGoodsStocksQTYAndVirtualStockQty(billtype, sid, details);
                    PTypeAsBillAppService service = IocInstance.Resolve<PTypeAsBillAppService>();

                    // Custom assistant units for the bill, keyed by product ID, so lines of the
                    // same product get the same units.
                    var assistants = service.GetCustomAssistantWithPID(billnumberid, (int)billtype);
                    details.ForEach(item =>
                    {
                        List<Assistant> custom = new List<Assistant>();
                        // A line whose PID has no entry keeps its default assistant fields;
                        // otherwise its Qty is converted into the custom units.
                        if (assistants.TryGetValue(item.PID, out custom))
                        {
                            item.CustomAssistantUnits = custom;
                            item.CustomAssistantUnit = service.ConvertAssistant(item.Qty, custom);
                        }
                        PtypeStockDto stock;
                        // A line missing from the stock result keeps its default VirtualstockQty
                        // and AccountQty.
                        if (dic.TryGetValue(item.ID, out stock))
                        {
                            item.VirtualstockQty = stock.VirtualStockQTY;
                            item.AccountQty = stock.AccountQTY;
                        }

                    });
                }
            }
            return details;
        }

        /// <summary>
        /// 调拨品种库存及虚拟库存
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="details">调拨明细</param>
        /// <returns>库存字典</returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BillType billtype, int sid, List<ConfirmReceiveOutput> details)
        {
            // Null or empty input yields an empty dictionary without calling the stock service.
            if (details == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            Dictionary<int, PtypeStockDto> dic = new Dictionary<int, PtypeStockDto>();
            if (details != null && details.Count > 0)
            {
                List<PtypeStockDto> plist = new List<PtypeStockDto>();

                details.ForEach(item =>
                {
                    PtypeStockDto pType = new PtypeStockDto();
                    // The line ID rides in __rowIndex so each stock result can be keyed back to
                    // its line; line IDs must be unique, because ToDictionary throws on a
                    // duplicate key.
                    pType.__rowIndex = item.ID;
                    pType.PID = item.PID;
                    pType.BillType = billtype;
                    //添加门店ID维度
                    pType.SID = sid;
                    // Stock is asked for the page's store and for the line's outgoing warehouse
                    // and cargo space, batch number, dates, units and cost price.
                    pType.KID = item.KOutID;
                    pType.ItemID = item.ItemID;
                    pType.ProduceDate = item.ProduceDate;
                    pType.ValidDate = item.ValidDate;
                    pType.CargoID = item.OutCargoID;
                    pType.GoodsNumber = item.GoodsNumber;
                    pType.BaseUnitID = item.UID;
                    pType.MUID = item.MUID;
                    pType.GoodsCostPrice = item.GoodsCostPrice;
                    plist.Add(pType);
                });
                // One service call covers all lines, and each result is keyed by the __rowIndex it
                // returns with.
                dic = IocInstance.Resolve<IPublicAppService>().MultGoodsStocksQTYAndVirtualStockQty(plist, false)
                    .ToDictionary(key => key.__rowIndex, keydata => keydata);
            }
            return dic;
        }
        #endregion

        #region 收货
        /// <summary>
        /// Page-callable entry point. A non-null result from ReceiveCore is returned as it is, and
        /// a null one is logged and reported as a failure for the bill code. A
        /// BillHandleResultException returns its own HandleResult. Any other exception is logged
        /// and reported, with the error ID appended when the logger returns one.
        /// </summary>
        [WebMethod]
        /// <summary>收货确认</summary>
        public BillResultOutput DoReceive(ConfirmReceiveIndex movebill)
        {
            ILogger logger = IocInstance.Resolve<ILogger>();
            try
            {
                BillHandleResult result = ReceiveCore(movebill);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    logger.Error("单据收货验收失败，billcode：" + movebill.BillCode);
                    return BillResultOutput.Failed(err: "单据【" + movebill.BillCode + "】收货验收失败，请确认后重试！");
                }
            }
            catch (BillHandleResultException ex)
            {
                logger.Error(movebill.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errorId = logger.Error("单据收货验收失败，billcode：" + movebill.BillCode, ex);
                return BillResultOutput.Failed(
                    err: ("单据【" + movebill.BillCode + "】收货验收失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty)));
            }
        }
        /// <summary>
        /// Runs the whole receipt in one transaction begun before any work, so a failure anywhere
        /// in the try rolls back, including a null Details list. Bill rejections come back as a
        /// BillHandleResult, and other exceptions are rethrown after rollback.
        /// </summary>
        private BillHandleResult ReceiveCore(ConfirmReceiveIndex movebill)
        {
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.All))
            {
                dbcontext.BeginTransaction();
                try
                {
                    #region 构造数据

                    // Column names and order of the table sent as @details to Gp_Allot_Receive.
                    string[] detailColumns =
                    {
                            "BillNumberId",
                            "ID",
                            "ReceiveSerial",
                            "ReceiveRemarks1",
                            "ReceiveRemarks2",
                            "ReceiveQty",
                            "ReceiveMQty",
                            "FloatReceiveQty",
                            "ShowOrder"
                    };

                    int rowIndex = 1;
                    DataTable dtList = new DataTable();
                    foreach (string s in detailColumns)
                    {
                        dtList.Columns.Add(s);
                    }
                    foreach (ConfirmReceiveDetail item in movebill.Details)
                    {
                        DataRow dr = dtList.NewRow();
                        // The column was created as BillNumberId; DataRow lookup by name falls
                        // back to a case-insensitive match, so this fills it. Every row gets the
                        // request's bill ID, not the detail's own BillNumberId.
                        dr["BillNumberID"] = movebill.BillNumberID;
                        dr["ID"] = item.ID;
                        dr["ReceiveSerial"] = item.ReceiveSerial.AsEmptyIfNull();
                        dr["ReceiveRemarks1"] = item.ReceiveRemarks1.AsEmptyIfNull();
                        dr["ReceiveRemarks2"] = item.ReceiveRemarks2.AsEmptyIfNull();
                        // A null current quantity is sent as 0; a line with only CurrentReceiveQty
                        // = 4, for example, sends 4, 0 and 0.
                        dr["ReceiveQty"] = item.CurrentReceiveQty ?? 0;
                        dr["ReceiveMQty"] = item.CurrentReceiveMQty ?? 0;
                        dr["FloatReceiveQty"] = item.CurrentReceiveFloatQty ?? 0;
                        // ShowOrder numbers the rows 1, 2, 3 and onward in the order of
                        // movebill.Details.
                        dr["ShowOrder"] = rowIndex++;
                        dtList.Rows.Add(dr);
                    }
                    #endregion

                    int ret = 0;
                    string msg = string.Empty;

                    SqlParameters sqlParameters = new SqlParameters();
                    sqlParameters.Add("@intBillNumberID", movebill.BillNumberID);
                    sqlParameters.Add("@intBillType", movebill.BillType);
                    sqlParameters.Add("@details", dtList);
                    // The receiving party from the request goes in as @intEID and the session user
                    // as @intOperator.
                    sqlParameters.Add("@intEID",value: movebill.AllotAccepter);
                    sqlParameters.Add("@intOperator",value: SessionManager.EID);
                    // Both output parameters are read back after Execute, and @intReturn decides
                    // between commit and abort below.
                    sqlParameters.Add("@intReturn",value: 0,dbType: DbType.Int32,direction: ParameterDirection.Output);
                    sqlParameters.Add("@strMsg",value: string.Empty,dbType: DbType.String,direction: ParameterDirection.Output);
                    // Passing dbcontext.Transaction runs the procedure inside the transaction
                    // begun above.
                    dbcontext.Execute("Gp_Allot_Receive",sqlParameters,dbcontext.Transaction,commandType: CommandType.StoredProcedure);
                    ret= sqlParameters.Get<int>("@intReturn");
                    msg= sqlParameters.Get<string>("@strMsg");

                    // Codes 0 and 100 continue to commit. Any other code aborts, using @strMsg
                    // when it is non-empty and a general failure message otherwise.
                    switch (ret)
                    {
                        case 0:

                            break;

                        case 100:

                            break;

                        default:

                            // If ThrowError raises a BillHandleResultException, the catch below
                            // rolls back and returns its HandleResult.
                            BillHandleResultException.ThrowError(true, string.IsNullOrEmpty(msg) ? "单据【" + movebill.BillCode + "】收货验收失败！" : msg);

                            break;
                    }

                    #region 更新脚本后加入的操作
                    StringBuilder stringBuilder = new StringBuilder();

                    stringBuilder.Append("单据【" + movebill.BillCode + "】收货验收成功！");
                    #endregion

                    // Commit is reached only after a return code of 0 or 100.
                    dbcontext.Commit();
                    return new BillHandleResult()
                    {
                        Type = MsgType.Success,
                        Message = stringBuilder.ToString()
                    };
                }
                catch (BillHandleResultException bEx)
                {
                    // Undoes the procedure's work and returns the rejection as a normal result, so
                    // DoReceive sees no exception.
                    dbcontext.Rollback();
                    //出现确认异常 则返回确认结果
                    return bEx.HandleResult;
                }
                catch (Exception ex)
                {
                    // Rolls back, then passes the exception on to DoReceive's general handler.
                    dbcontext.Rollback();
                    throw ex;
                }
            }
        }
        #endregion

    }

    #region 参数类定义
    [Serializable]
    public class ConfirmReceiveIndex
    {
        /// <summary>
        /// 移库单单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 移库单单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 移库单单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 收货方（移入方）
        /// </summary>
        public int AllotAccepter { get; set; }
        /// <summary>
        /// 正常数据明细
        /// </summary>
        public List<ConfirmReceiveDetail> Details { get; set; }
    }

    /// <summary>
    /// 调拨货物确认明细信息
    /// </summary>
    [Serializable]
    public class ConfirmReceiveDetail
    {
        /// <summary>行索引</summary>
        public int __RowIndex { get; set; }

        /// <summary>单据ID</summary>
        public long BillNumberId { get; set; }

        /// <summary>单据明细ID</summary>
        public int ID { get; set; }

        /// <summary>序列码</summary>
        public string Serial { get; set; }

        /// <summary>单位A的调拨数量</summary>
        public decimal Qty { get; set; }

        /// <summary>单位B的调拨数量</summary>
        public decimal MQty { get; set; }

        /// <summary>CurrentReceiveMQty 当前收货数量</summary>
        public decimal? CurrentReceiveMQty { get; set; } = 0;

        /// <summary>CurrentReceiveQty 当前收货数量</summary>
        public decimal? CurrentReceiveQty { get; set; } = 0;

        /// <summary>CurrentReceiveQty 当前收货数量</summary>
        public decimal? CurrentReceiveFloatQty { get; set; } = 0;

        /// <summary>收货序列号</summary>
        public string ReceiveSerial { get; set; } = string.Empty;

        /// <summary>业务备注1</summary>
        public string ReceiveRemarks1 { get; set; } = string.Empty;

        /// <summary>业务备注2</summary>
        public string ReceiveRemarks2 { get; set; } = string.Empty;
    }

    /// <summary>
    /// 调拨货物确认明细信息（包含已确认数量和未确认数量）
    /// </summary>
    [Serializable]
    public class ConfirmReceiveOutput : AllotPriceBillDetailOutput
    {
        /// <summary>当前收货数量</summary>
        public decimal? CurrentReceiveQty { get; set; }

        /// <summary>
        /// Counterparts of CurrentReceiveQty for the MQty and float quantities, matching the three
        /// current-receive fields the page posts back in ConfirmReceiveDetail.
        /// </summary>
        public decimal? CurrentReceiveMQty { get; set; }
        public decimal? CurrentReceiveFloatQty { get; set; }
        /// <summary>未收货数量</summary>
        public decimal? UndoneReceiveQty { get; set; }
        /// <summary>
        /// Not-yet-received amounts in the same MQty and float forms as the current ones above.
        /// </summary>
        public decimal? UndoneReceiveMQty { get; set; }
        public decimal? UndoneReceiveFloatQty { get; set; }

        /// <summary>收货状态</summary>
        public int AllotReceive { get; set; }

        /// <summary>收货序列号</summary>
        public string ReceiveSerial { get; set; } = string.Empty;

        /// <summary>业务备注1</summary>
        public string ReceiveRemarks1 { get; set; } = string.Empty;

        /// <summary>业务备注2</summary>
        public string ReceiveRemarks2 { get; set; } = string.Empty;

        /// <summary>退货序列号</summary>
        public string RefundSerial { get; set; } = string.Empty;
        /// <summary>退货备注1</summary>
        public string RefundRemarks1 { get; set; } = string.Empty;
        /// <summary>退货备注2</summary>
        public string RefundRemarks2 { get; set; } = string.Empty;
    }
    #endregion
}
