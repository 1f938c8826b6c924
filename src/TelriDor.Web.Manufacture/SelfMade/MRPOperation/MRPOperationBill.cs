/*
 * Runs the MRP compute bill list page. Initialize sets a default date range, the button permission
 * flags and the list's data provider. Deletion takes two calls: DoDeleteValidate splits the
 * selected bills into deletable ones and ones with generated downstream bills, and returns the
 * deletable ids. DoDelete then passes a comma-separated id list to a batch-delete stored procedure
 * in one transaction. DoMRPStop sends a batch to the stop procedure the same way.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using System;
using TelriDor.Web.Config;
using System.Linq;
using System.Web;
using TelriDor.Web.CommonModules;
using TelriDor.Web.ReportModules;
using System.Text;
using TelriDor.DbConnection;
using System.Data;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    /// <summary>
    /// MRP计算单前台类
    /// </summary>
    public class MRPOperationBill : ReportBaseController<MRPOperationBillPageParams>
    {
        /// <summary>
        /// 页面初始化事件
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The range runs from the first day of the current month to today and is written to
            // both the page context and pageParams. The data provider is built afterwards from
            // pageParams, so it is created with these defaults in place.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            pageParams.StartDate = UserConfigSetting.MothFirstDay;
            pageParams.EndDate = UserConfigSetting.NowDate;
            // Each button entry holds the permission flag that controls it. MenuButton uses the
            // stop/cancel-stop flag.
            Context["PrintButton"] = LimitSetting.LIMIT_MRPOPERATION_BILL_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_MRPOPERATION_BILL_EXPORT;
            Context["AddButton"] = LimitSetting.LIMIT_MRPOPERATION_BILL;
            Context["DeleteButton"] = LimitSetting.LIMIT_MRPOPERATION_BILL_DELETE;
            Context["MenuButton"] = LimitSetting.LIMIT_STOP_CANCELSTOP_MRPCALCULATE;
            Context["MRPListSource"] = new MRPOperationBillDataProvider(pageParams);
        }

        /// <summary>
        /// 必需:基于表名初始化可配置属性的根ID
        /// </summary>
        /// <param name="entity">EntityName 表名  ControlID控件编号</param>
        /// <returns></returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The entity argument is not used; every call returns LIMIT_MRPOPERATION_BILL_0.
            string dataType = "LIMIT_MRPOPERATION_BILL";
            return string.Format("{0}_0", dataType);
        }

        #region 日志配置
        /// <summary>
        /// 日志默认对象
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
        #endregion

        /// <summary>
        /// 高级查询初始化
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_MRPOPERATION_BILL"
            };
        }

        /// <summary>
        /// 返回关联页面路径
        /// </summary>
        /// <param name="billtype">单据类型</param>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 删除MRP计算单
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        [WebMethod]
        public string[] DoDeleteValidate(string billnumberids, string billcodes)
        {
            // Result slots: [0] holds the comma-separated ids that may be deleted, [1] a message
            // listing their codes, and [2] a message listing bills that may not be deleted. Unused
            // slots stay empty.
            var resultArray = new string[] { string.Empty, string.Empty, string.Empty };
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                try
                {
                    // Ids and codes are matched by position, so both strings must list the same
                    // bills in the same order. A shorter codes list throws and lands in the catch.
                    var arrNumberIDs = billnumberids.Split(',').ToList();
                    var arrBillcodes = billcodes.Split(',').ToList();
                    StringBuilder stErrMsg = new StringBuilder();
                    StringBuilder stSucMsg = new StringBuilder();
                    string msg1 = string.Empty;
                    string msg2 = string.Empty;
                    string deleteID = string.Empty;
                    for (int i = 0; i < arrNumberIDs.Count; i++)
                    {
                        SqlDbParameters argsCheck = new SqlDbParameters();
                        argsCheck.Add("@billnumberid", arrNumberIDs[i]);
                        // Counts relation rows where this MRP bill (type 702) has a generated bill
                        // with a positive id. Any such row blocks deletion.
                        Galbenia.Web.Script.IHashObject dr = conn.SelectFirstRow(@"SELECT SUM(ISNULL(S.NUM,0)) AS NUM FROM
(SELECT COUNT(*) AS NUM FROM dbo.Bill_MRPBills_Relation WHERE MRPBillNumberID=@billnumberid AND MRPBillType=702 AND ReachBillNumberID>0)S", argsCheck);
                        //校验是否存在生成单据
                        if (dr != null && dr.GetValue<int>("num") > 0)
                        {
                            stErrMsg.Append("【" + arrBillcodes[i] + "】" + "\r\n");
                            continue;
                        }
                        else
                        {
                            stSucMsg.Append("【" + arrBillcodes[i] + "】" + "\r\n");
                            // Example: ids "5,7,9" where only 7 has generated bills give deleteID
                            // "5,9". The codes of 5 and 9 go into the success text and the code of
                            // 7 into the error text.
                            if (deleteID == string.Empty)
                            {
                                deleteID = arrNumberIDs[i].ToString();
                            }
                            else
                            {
                                deleteID = deleteID + "," + arrNumberIDs[i].ToString();
                            }
                        }
                    }

                    if (stErrMsg.Length > 0)
                    {
                        msg1 = "以下MRP单据存在生成的单据，不能删除：\r\n" + stErrMsg.ToString() + "请确认后重试！";
                    }

                    if (stSucMsg.Length > 0)
                    {
                        // This method deletes nothing; the success text is prepared for the ids in
                        // slot 0.
                        msg2 = "以下单据被成功删除：\r\n" + stSucMsg.ToString();
                        resultArray[0] = deleteID;
                        resultArray[1] = msg2;
                    }
                    resultArray[2] = msg1;
                    return resultArray;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // On any failure, slot 2 gets a generic error. Slots 0 and 1 stay empty,
                    // because they are filled only after the loop.
                    resultArray[2] = "批量删除MRP单据失败，请确认后重试！";
                    return resultArray;
                }
            }
        }

        /// <summary>
        /// 执行删除
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DoDelete(string billnumberids)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                try
                {
                    // A transaction is opened only if none is active, so the procedure's work
                    // commits or rolls back as one unit.
                    if (!conn.HasBeginTransaction()) { conn.BeginTransaction(); }
                    SqlDbParameters args = new SqlDbParameters();
                    args.Add("@billnumberids", billnumberids);
                    // The whole comma-separated id string goes to Gp_MRP_BatchDelete unchanged, as
                    // a single parameter.
                    conn.Execute("Gp_MRP_BatchDelete", args, conn.Transaction, null, CommandType.StoredProcedure);
                    if (conn.HasBeginTransaction()) { conn.Commit(); }
                    return true;
                }
                catch (Exception ex)
                {
                    // Errors are rolled back and logged but not rethrown, so the caller only sees
                    // false.
                    if (conn.HasBeginTransaction()) { conn.Rollback(); }

                    Logger.Error(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// 执行停用
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <param name="isstop"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DoMRPStop(string billnumberids, bool isstop)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                try
                {
                    if (!conn.HasBeginTransaction()) { conn.BeginTransaction(); }
                    SqlDbParameters args = new SqlDbParameters();
                    args.Add("@billnumberids", billnumberids);
                    // The isstop flag goes straight to Gp_MRP_BatchStop, together with an id
                    // string in the same comma-separated form DoDelete takes.
                    args.Add("@isstop", isstop);
                    conn.Execute("Gp_MRP_BatchStop", args, conn.Transaction, null, CommandType.StoredProcedure);
                    if (conn.HasBeginTransaction()) { conn.Commit(); }
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are handled as in DoDelete: rollback, log, return false.
                    if (conn.HasBeginTransaction()) { conn.Rollback(); }

                    Logger.Error(ex);
                    return false;
                }
            }
        }

    }
}
