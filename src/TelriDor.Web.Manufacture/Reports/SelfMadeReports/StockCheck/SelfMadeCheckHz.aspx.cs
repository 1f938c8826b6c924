/*
 * A report controller for summarising a workshop stock-check bill into draft bills. Initialize
 * first runs the base initialization. It then fills Context with fixed display defaults, flags
 * from user configuration and permission limits, values copied from pageParams, and a data
 * provider built from the same pageParams. The web method runs a stored procedure and reads its
 * output parameters. ValidateBillOutput then turns the procedure's status code, draft count and
 * draft code into a BillOutput with a result flag and a user message.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core.BusinessLog;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    public class SelfMadeCheckHz : ReportBaseController<SelfMadeCheckHzPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["wfullname"] = pageParams.WFullName;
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
            // All six quantity-column visibility flags and DoubleUnit follow the one double-unit
            // setting, so turning it off hides every secondary-unit column together.
            Context["nqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["qtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["countqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["stocknqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["stockqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["countnqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["DoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["isPrint"] = LimitSetting.LIMIT_WORKSHOPCHECK_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_WORKSHOPCHECK_EXPORT;
            Context["WID"] = pageParams.WID;
            // Serial checking is offered only when both the serial-relation and the
            // serial-management settings are on. The key differs only in case from "ifserialcheck"
            // on the next line, which carries the page parameter instead.
            Context["IfSerialCheck"] = UserConfigSetting.serialRelation && UserConfigSetting.mngSerial;
            Context["ifserialcheck"] = pageParams.ifserialcheck;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["SelfMadeCheckHzDataSource"] = new SelfMadeCheckHzDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }


        /// <summary>
        /// String inputs become empty strings when null, and the two dates are also trimmed. Any
        /// exception from the call is logged and then replaced by a generic exception with a fixed
        /// message, so the original details reach only the log.
        /// </summary>
        [WebMethod]
        public BillOutput SelfMadeCheckHzAutoCaoGao(string wtypeid, string startdate, string enddate, string usercode, string fullname, string flag, int ifwx, int ifserialcheck, int billdatetype)
        {
            const string spName = "Gp_SelfMadeCheckHzBillAutoCaoGao";

            BillOutput billOutput = new BillOutput();
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@WID", wtypeid.AsEmptyIfNull());
            parameters.Add("@startdate", startdate.AsEmptyTrimIfNull());
            parameters.Add("@enddate", enddate.AsEmptyTrimIfNull());
            parameters.Add("@UserCode", usercode.AsEmptyIfNull());
            parameters.Add("@FullName", fullname.AsEmptyIfNull());
            parameters.Add("@Flag", flag);
            parameters.Add("@ifserialcheck", ifserialcheck);
            parameters.Add("@billdatetype", billdatetype);
            // Three output parameters are declared here. returnValue is the status code; bcode and
            // autocount are read back only when that status is 0.
            parameters.Add("@bcode", "", DbType.String, ParameterDirection.Output);
            parameters.Add("@autocount", "", DbType.Int32, ParameterDirection.Output);
            parameters.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
            parameters.Add("@ip", BillOperationLogHandler.GetIP());

            string strbcode = ""; int iautocount = 0;
           
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The returned table is not used. The outcome comes entirely from the output
                    // parameters, which are read by name without the "@" prefix.
                    context.QueryDataTable(spName, parameters, commandType: CommandType.StoredProcedure);
                    int iReturnValue = parameters.Get<int>("returnValue");
                    if (iReturnValue == 0)
                    {
                        strbcode = parameters.Get<string>("bcode");
                        iautocount = parameters.Get<int>("autocount");
                        
                    }
                    // When the status is non-zero, strbcode and iautocount keep their starting
                    // values of "" and 0.
                    billOutput = this.ValidateBillOutput(iReturnValue,iautocount, strbcode);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行生成算法出错！");
                }

            }
            return billOutput;
        }

        /// <summary>
        /// Result becomes true only when returnvalue is 0 and autocount is non-zero. For example,
        /// (0, 3, "X") succeeds with a message listing "X", while (0, 0, any) fails with a message
        /// that every gain and loss quantity is zero.
        /// </summary>
        private BillOutput ValidateBillOutput(int returnvalue, int autocount, string bcode)
        {
            var billOutput = new BillOutput();
            billOutput.Result = false;
            if(returnvalue == 0)
            {
                if (autocount == 0)
                {
                    billOutput.Message = string.Format("此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！", autocount);
                }
                else
                {
                    billOutput.Result = true;
                    billOutput.Message = string.Format("盘点单汇总成功！\n\n生成下列编号的草稿\n\n{0}", bcode);
                }
                
            }else
            {
                switch (returnvalue)
                {
                    case -1:
                        billOutput.Message = "盘点单不存！";
                        break;

                    case -2:
                        billOutput.Message = "获取单据编号失败！"; 
                        break;

                    case -3:
                        billOutput.Message = "写入单据主索引表出错！";
                        break;

                    case -4:
                        billOutput.Message = "获取版本信息出错！";
                        break;

                    case -5:
                        billOutput.Message = "已达到试用版限制的单据张数！";
                        break;
                    case -33:
                        billOutput.Message = "录单日期小于本期开始日期！";
                        break;
                    // Every code not listed above is reported as the row number of a detail line
                    // with no batch chosen. A value of 4 yields "row 4", and an unlisted negative
                    // value such as -7 is worded the same way.
                    default:
                        billOutput.Message = string.Format("盘点单明细中的第 {0} 行商品，还没有选择批次，请确认后重试！\n", returnvalue);
                        break;
                }
            }
            return billOutput;
        }

    }
}
