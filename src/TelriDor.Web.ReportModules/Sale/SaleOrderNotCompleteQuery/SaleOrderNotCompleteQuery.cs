/*
 * Runs the page that lists sale orders not yet completed. Initialize fills the page Context with a
 * default date range from the first of the month to today, a paged data source built from
 * pageParams, and the config and limit flags the page reads. OrderToBill turns the selected orders
 * into sale out bills through the GP_SaleOrderToBill procedure and returns its outcome as a list
 * of BillOutputPro messages. CheckBillStatus, CheckBillStop, GetBiiiAuditStatus and CheckBill each
 * read one value from Bill_OrderBill or Bill_OrderIndex, so the page can check an order line or
 * bill before it acts. Each method that reaches the database opens and disposes its own context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Common.Dtos;

namespace TelriDor.Web.ReportModules.Sale.SaleOrderNotCompleteQuery
{
    /// <summary>
    /// 模块：未完成订单查询控制器
    /// </summary>
    public class SaleOrderNotCompleteQuery : ReportBaseController<SaleOrderNotCompleteQueryPageParams>
    {
        public override void Initialize()
        {
            // The base setup runs before anything below reads or writes pageParams or Context.
            base.Initialize();
            //初始化日期
            string strDate = DateTime.Now.ToString("yyyy-MM-dd");
            // The page shows the first day of the month as the start date, and the query
            // parameters start from the same day, so the first load covers the shown range.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            // The end date is today in yyyy-MM-dd form, so a page opened on the 15th covers the
            // 1st through the 15th of that month.
            Context["enddate"] = strDate;
            pageParams.StartDate = UserConfigSetting.MothFirstDay;
            pageParams.EndDate = strDate;
            // The data source is created after the dates are set, so it holds the shown range.
            Context["DataSource"] = new SaleOrderNotCompleteQueryDataProvider(pageParams);
            //配置项读取
            Context["IsVisibleSType"] = VersionInfo.IsS9Version();
            // The audit column is always hidden on this page, whatever the settings say.
            Context["IsVisibleAudit"] = false;
            Context["IsVisibleStockDistribute"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_SEARCH;//限制标志
            // These user config flags are passed through unchanged for the page to read.
            Context["btypelx"] = UserConfigSetting.BtypeAll;
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // This limit controls whether the order-to-bill button is offered at all; OrderToBill
            // checks it again.
            Context["IsShowOrderToBill"] = LimitSetting.LIMIT_UNCOMPLETE_SALEORDERBILL_TO_SALEBILL;
            //单据打印限制
            Context["isPrint"] = LimitSetting.LIMIT_NOTCOMPLETE_SALE_ORDER_PRINT;
            // Export has its own limit, separate from print, so a user may be allowed one without
            // the other.
            Context["isExport"] = LimitSetting.LIMIT_NOTCOMPLETE_SALE_ORDER_EXPORT;
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
        }


        #region === 窗口调用函数 ===

        /// <summary>
        /// 按方式二生成销售出库单
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillOutputPro> OrderToBill(List<int> BillNumberIDList, bool ifetype, bool ifktype, int qtyintroduce)
        {
            // The selected order IDs go to the procedure as one comma-separated string, e.g. [12,
            // 15] becomes "12,15". An empty list sends "".
            string billnumberid = string.Join(",", BillNumberIDList);
            // Outcomes, including failures, go into this list rather than being thrown, so one
            // call can report several created bills and several failed orders together.
            List<BillOutputPro> proList = new List<BillOutputPro>();
            // Without the limit, the method returns a single Fail entry before it opens a database
            // context.
            if (!LimitSetting.LIMIT_UNCOMPLETE_SALEORDERBILL_TO_SALEBILL)
            {
                proList.Add(new BillOutputPro()
                {
                    Result = BillOutputStatus.Fail,
                    data = "生成销售出库单失败，原因如下：没有权限"
                });
                return proList;
            }
            // The helper turns the ID list returned by the procedure into bill codes. It also
            // finds the sent orders that were left without a bill.
            TelriDor.Web.ReportModules.Order.SaleOrderToBuy.SaleorderToSalebillHelper helper = new Order.SaleOrderToBuy.SaleorderToSalebillHelper();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string returnmsg = string.Empty;
                    string billnumberids = string.Empty;
                    int intresultvalue = 0;

                    SqlDbParameters paramItems = new SqlDbParameters();
                    // The session operator and the caller's IP address are sent along with the
                    // fixed comment, which is passed to the procedure as @comment.
                    paramItems.Add("@OperatorID", SessionManager.EID);
                    paramItems.Add("@orderid", billnumberid);
                    // ifetype, ifktype and qtyintroduce are passed to the procedure unchanged;
                    // this method does not interpret them.
                    paramItems.Add("@ifetype", ifetype);
                    paramItems.Add("@ifktype", ifktype);
                    paramItems.Add("@qtyintroduce", qtyintroduce);
                    paramItems.Add("@comment", "未完成的销售订单生成的销售出库单");
                    paramItems.Add("@clientip", base.HttpContext.Request.UserHostAddress);
                    // The three output parameters are read after the call; @recvalue decides
                    // success, and @billnumberids lists the bills that were created.
                    paramItems.Add("@returnMsg", "", DbType.String, ParameterDirection.Output);
                    paramItems.Add("@recvalue", "", DbType.Int32, ParameterDirection.Output);
                    paramItems.Add("@billnumberids", "", DbType.String, ParameterDirection.Output);

                    db.ExecuteReturnValueProcedure("GP_SaleOrderToBill", paramItems);
                    // The outputs are read only after the call returns; if the call throws, they
                    // are never read and the catch below handles it.
                    returnmsg = paramItems.Get<string>("@returnMsg");
                    billnumberids = paramItems.Get<string>("@billnumberids");
                    intresultvalue = paramItems.Get<int>("@recvalue");

                    // A value of 0 gives a bare failure message, and a negative value adds the
                    // procedure's own message. The code goes on afterwards, so bills that were
                    // created and per-order errors are still reported.
                    if (intresultvalue <= 0)
                    {
                        proList.Add(new BillOutputPro()
                        {
                            Result = BillOutputStatus.Overview,
                            data = intresultvalue == 0 ? "生成销售出库单失败" : "生成销售出库单失败，原因如下：" + returnmsg
                        });
                    }
                    // One success line is added for each bill number created, built from the IDs
                    // returned by the procedure.
                    List<string> billNumbers = helper.GetBillCode(billnumberids);
                    foreach (string item in billNumbers)
                    {
                        proList.Add(new BillOutputPro()
                        {
                            IsOk = true,
                            Result = BillOutputStatus.Overview,
                            data = "生成的销售出库单单据编号为:" + item
                        });
                    }
                    // Orders that were sent but produced no bill are matched by comparing the two
                    // ID lists, and each one is reported with its order and goods code.
                    List<Order.SaleOrderToBuy.BillInfoModel> error = helper.GetBillERROR(billnumberids, billnumberid);

                    foreach (Order.SaleOrderToBuy.BillInfoModel item in error)
                    {
                        // Every unmatched order gets the same negative-stock reason text, filled
                        // in with its order code and goods code.
                        proList.Add(new BillOutputPro()
                        {
                            Result = BillOutputStatus.Fail,
                            data = "生成销售出库单失败，原因如下：不允许负库存，按仓库账面数量生单，生成数量为负数，所以不能生单，销售订单编号：" + item.Billcode + ",商品编号为【" + item.UserCode + "】"
                        });
                    }


                    // The partial results come back here even when intresultvalue was not
                    // positive, so the failure line and any bill lines are returned together.
                    return proList;
                }
                catch (Exception ex)
                {
                    // Any exception inside the try, from the procedure or from the helper, becomes
                    // one Overview entry with its message. It is added after whatever entries were
                    // already collected.
                    proList.Add(new BillOutputPro()
                    {
                        Result = BillOutputStatus.Overview,
                        data = string.Format("{0}", ex.Message)
                    });
                    return proList;
                }

            }

        }


        /// <summary>
        /// 窗口对单据的类型做是否立项的判断
        /// </summary>
        [WebMethod]
        public int CheckBillStatus(long BillNumberID, int BillType, long ID)
        {
            // The result stays 0 unless the query returns a value; the page reads IsDone as an int
            // flag.
            int IsDone = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The three keys together pick one order line in Bill_OrderBill, so
                    // BillNumberID, BillType and the line ID must all match.
                    string sql = "SELECT  IsDone FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType AND ID=@ID";

                    SqlDbParameters paramItems = new SqlDbParameters();
                    paramItems.Add("@BillNumberID", BillNumberID);
                    paramItems.Add("@BillType", BillType);
                    paramItems.Add("@ID", ID);


                    IsDone = db.ExecuteScalar<int>(sql, paramItems);
                }
                catch (Exception ex)
                {
                    // Errors are thrown again, so the web method call fails instead of returning
                    // 0.
                    throw ex;
                }
            }
            return IsDone;
        }
        /// <summary>
        /// 窗口对单据的类型做是否终止的判断
        /// </summary>
        [WebMethod]
        public int CheckBillStop(long BillNumberID, int BillType, long ID)
        {
            int IsStop = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // This is the same lookup as CheckBillStatus, reading IsStop instead of
                    // IsDone.
                    string sql = "SELECT  IsStop FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType AND ID=@ID";

                    SqlDbParameters paramItems = new SqlDbParameters();
                    paramItems.Add("@BillNumberID", BillNumberID);
                    paramItems.Add("@BillType", BillType);
                    paramItems.Add("@ID", ID);

                    IsStop = db.ExecuteScalar<int>(sql, paramItems);
                }
                catch (Exception ex)
                {
                    // As in CheckBillStatus, a database error reaches the caller instead of giving
                    // a 0 result.
                    throw ex;
                }
            }
            return IsStop;
        }

        /// <summary>
        /// 窗口对单据的类型做是否审核的判断
        /// </summary>
        [WebMethod]
        public int GetBiiiAuditStatus(long BillNumberID, int BillType)
        {
            int IfAudit = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Audit state is kept per bill in Bill_OrderIndex, so only the bill ID and
                    // type are needed, with no line ID.
                    string sql = @"SELECT IfAudit FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND Billtype = @BillType";
                    SqlDbParameters paramItems = new SqlDbParameters();
                    paramItems.Add("@BillNumberID", BillNumberID);
                    paramItems.Add("@BillType", BillType);
                    IfAudit = db.ExecuteScalar<int>(sql,  paramItems);

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // The IfAudit value is returned unchanged for the page to compare.
            return IfAudit;
        }
        /// <summary>
        /// 窗口对单据的类型做是否删除的判断
        /// </summary>
        [WebMethod]
        public int CheckBill(long BillNumberID, int BillType)
        {
            int count = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A count of 0 means no index row matches this bill ID and type; a positive
                    // count means the bill is still present.
                    string sql = @"SELECT Count(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND Billtype = @BillType";

                    SqlDbParameters paramItems = new SqlDbParameters();
                    paramItems.Add("@BillNumberID", BillNumberID);
                    paramItems.Add("@BillType", BillType);

                    count = db.ExecuteScalar<int>(sql, paramItems);
                }
                catch (Exception ex)
                {
                    // Errors are thrown again here too, so a failed lookup is never mistaken for a
                    // count of 0.
                    throw ex;
                }
            }
            return count;
        }

        #endregion

        /// <summary>
        /// PageID and PageTitle identify this report to the base controller, and the title matches
        /// the report name used by the data provider.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_NOTCOMPLETE_ORDER_QUERY",
                PageTitle = "未完成销售订单查询"
            };
        }

    }
}
