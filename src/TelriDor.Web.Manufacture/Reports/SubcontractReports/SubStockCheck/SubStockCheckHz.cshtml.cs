/*
 * Serves the subcontract stock-check summary page and its automatic draft action. Initialize
 * copies page parameters, user settings and permissions into Context for the view, then attaches a
 * SubStockCheckHzDataProvider built from the same parameters to load the grid rows.
 * SubStockCheckHzAutoCaoGao is a web method that runs the Gp_SubcontractCheckHzBillAutoCaoGao
 * procedure and reads its output parameters. It passes the status code to ValidateBillOutput,
 * which turns it into a BillOutput with a success flag and a user message.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.IO;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;


namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    public class SubStockCheckHz : ReportBaseController<SubStockCheckHzPageParam>
    {
        /// <summary>
        /// Runs base.Initialize before filling Context; the keys set below are looked up by name,
        /// so each one must match what the page uses.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["bfullname"] = pageParams.BFullName;
            Context["ifwx"] = "正常商品盘点";
            Context["countmqtyVisible"] = true;
            Context["GridReadOnly"] = "";
            Context["IfChangeEmployee"] = false;
            Context["issid"] = false;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["mqtyVisible"] = true;
            Context["SerialDropDown"] = "";
            Context["SerialselsStockCheck"] = true;
            Context["ShowBillIsCustom"] = true;
            Context["stockmqtyVisible"] = true;
            // Every quantity column tied to the second unit is shown only when double-unit mode is
            // on, so these six flags always agree with DoubleUnit.
            Context["nqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["qtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["countqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["stocknqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["stockqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["countnqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["DoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["isPrint"] = LimitSetting.LIMIT_WORKSHOPCHECK_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_WORKSHOPCHECK_EXPORT;
            Context["BID"] = pageParams.DealBID;
            // Serial checking is offered only when both serial relation and serial management are
            // on; the lowercase ifserialcheck key below carries the page parameter value instead.
            Context["IfSerialCheck"] = UserConfigSetting.serialRelation && UserConfigSetting.mngSerial;
            Context["ifserialcheck"] = pageParams.ifserialcheck;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;

            // The provider receives the same pageParams instance, so the grid's first query uses
            // the filters the page was opened with.
            Context["SubStockCheckHzDataSource"] = new SubStockCheckHzDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "委外库存盘点汇总" };
        }

        #region 自动草稿

        /// <summary>
        /// Inputs go straight into procedure parameters, with null strings sent as empty and dates
        /// also trimmed. Three output parameters return the draft code, the number of drafts
        /// created and a status code.
        /// </summary>
        [WebMethod]
        public BillOutput SubStockCheckHzAutoCaoGao(string btypeid, string startdate, string enddate, string usercode, string fullname, string flag, int ifwx, int ifserialcheck, int billdatetype)
        {
            var result = new BillOutput();

            var param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@DealBID", btypeid.AsEmptyIfNull());
            param.Add("@startdate", startdate.AsEmptyTrimIfNull());
            param.Add("@enddate", enddate.AsEmptyTrimIfNull());
            param.Add("@UserCode", usercode.AsEmptyIfNull());
            param.Add("@FullName", fullname.AsEmptyIfNull());
            param.Add("@Flag", flag);
            param.Add("@ifserialcheck", ifserialcheck);
            param.Add("@billdatetype", billdatetype);
            // Output parameters are declared with placeholder values; only their direction and
            // DbType matter, and they are read back by name after the call.
            param.Add("@bcode", "", DbType.String, ParameterDirection.Output);
            param.Add("@autocount", "", DbType.Int32, ParameterDirection.Output);
            param.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
            param.Add("@ip", Web.Core.BusinessLog.BillOperationLogHandler.GetIP());
            string bcode = "";
            int total_count = 0;
            int returnValue = 0;

            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // The returned table is ignored; the results are taken from the output
                    // parameters instead.
                    dbCtx.QueryDataTable("Gp_SubcontractCheckHzBillAutoCaoGao", param);
                    returnValue = param.Get<int>("returnValue");
                    // The code and count are read only on success; on a failure code they stay
                    // empty and zero, and ValidateBillOutput reports the error from the code
                    // alone.
                    if (returnValue == 0)
                    {
                        bcode = param.Get<string>("bcode");
                        total_count = param.Get<int>("autocount");
                    }
                    result = ValidateBillOutput(returnValue, total_count, bcode);
                }
                catch (Exception ex)
                {
                    // Any database or parameter error is logged with its full exception and
                    // replaced by a generic message, so the caller never receives the original
                    // exception text.
                    Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行生成算法出错！");
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the procedure status to a BillOutput whose Result is true only when the status is 0
        /// and at least one draft was produced. For example, status 0 with count 2 and code X
        /// succeeds with a message listing X. Status 0 with count 0 fails, because every gain or
        /// loss quantity in the check was zero.
        /// </summary>
        private BillOutput ValidateBillOutput(int returnvalue, int autocount, string bcode)
        {
            var billOutput = new BillOutput();
            billOutput.Result = false;
            string strMessage = "";
            if (returnvalue == 0)
            {
                if (autocount == 0)
                {
                    strMessage = string.Format("此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！", autocount);
                }
                else
                {
                    billOutput.Result = true;
                    strMessage = string.Format("盘点单汇总成功！\n\n生成下列编号的草稿\n\n{0}", bcode);
                }

            }
            else
            {
                // Known codes: -1 check bill not found, -2 bill number could not be obtained, -3
                // main bill index write failed, -4 version information failed, -5 trial edition
                // bill limit reached, -33 entry date earlier than the current period start.
                switch (returnvalue)
                {
                    case -1:
                        strMessage = "盘点单不存！";
                        break;
                    case -2:
                        strMessage = "获取单据编号失败！";
                        break;
                    case -3:
                        strMessage = "写入单据主索引表出错！";
                        break;
                    case -4:
                        strMessage = "获取版本信息出错！";
                        break;
                    case -5:
                        strMessage = "已达到试用版限制的单据张数！";
                        break;
                    case -33:
                        strMessage = "录单日期小于本期开始日期！";
                        break;
                    // Any other non-zero code, for example 7, is shown as the row number of the
                    // check line whose goods still have no batch selected.
                    default:
                        strMessage = string.Format("盘点单明细中的第 {0} 行商品，还没有选择批次，请确认后重试！\n", returnvalue);
                        break;
                }
            }

            billOutput.Message = strMessage;
            return billOutput;

        }

        #endregion


    }
}
