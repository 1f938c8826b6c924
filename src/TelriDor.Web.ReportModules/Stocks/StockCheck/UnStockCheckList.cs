/*
 * Report controller for goods that have not been stock-checked. Initialize puts the data provider
 * and the query conditions into the page context. Those conditions include readable labels for the
 * date span, the range, disabled-goods inclusion, the warehouse and the goods name. AutoCreate is
 * a web method that sends the conditions, the session operator and the client IP to the
 * GP_UnStockCheck_AutoCreate procedure. It then reads two output parameters, and
 * ValidateBillOutput turns the return code into a success flag and a message.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.StockCheck.StockCheck;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    public class UnStockCheckList : ReportBaseController<UnStockCheckListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["StockCheckDataSource"] = new UnStockCheckListDataProvider(pageParams);
            // Label for the date span, made of the start date, " 至 " and the end date, each
            // formatted as yyyy-MM-dd.
            Context["hint"] = pageParams.StartDate.ToString("yyyy-MM-dd") + " 至 " + pageParams.EndDate.ToString("yyyy-MM-dd");
            Context["GridReadOnly"] = "";
            Context["kid"] = pageParams.Kid;
            Context["IfNotQP"] = false;
            Context["pid"] = pageParams.Pid;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["range"] = pageParams.Range;
            // A range of 0 means only goods with non-zero stock; any other value is labelled as
            // all goods.
            if (pageParams.Range == 0)
            {
                Context["rangename"] = "库存不为0的商品";
            }
            else
            {
                Context["rangename"] = "所有商品";
            }
            // Only a Pf of exactly 1 is labelled as including disabled goods; every other value is
            // labelled as excluding them.
            if (pageParams.Pf == 1)
            {
                Context["Pfname"] = "包含停用商品名称";
            }
            else
            {
                Context["Pfname"] = "不包含停用商品名称";
            }
            Context["type"] = pageParams.Type;
            Context["pf"] = pageParams.Pf;
            // Only an exact empty string falls back to "所有"; a null name is not equal to "" and is
            // stored as is.
            if (pageParams.stockname != "")
            {
                Context["stockname"] = pageParams.stockname;
            }
            else
            {
                Context["stockname"] = "所有";
            }
            if (pageParams.fullname != "")
            {
                Context["ptypename"] = pageParams.fullname;
            }
            else
            {
                Context["ptypename"] = "所有";
            }
            
        }

        /// <summary>
        /// 页面信息
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "未盘点商品查询"
            };
        }




        /// <summary> 
        /// 智能生成单据
        /// </summary> 
        [WebMethod]
        public BillOutput AutoCreate(string pid, string kid, string startdate, string enddate, int intRange, int type, string chkpf, int qtytype)
        {
            // This initial instance is always replaced by ValidateBillOutput or left behind by the
            // throw below.
            var result = new BillOutput(); // 设置返回值
            var parameters = new SqlDbParameters(); // 设置参数
            // The operator id comes from the session rather than from any argument of the call.
            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@chvPTypeID", pid);
            parameters.Add("@chvKTypeID", kid);
            parameters.Add("@chvStartDate", startdate);
            parameters.Add("@chvENDDate", enddate);
            parameters.Add("@intRange", intRange);
            parameters.Add("@type", type);
            parameters.Add("@chkPf", chkpf);
            parameters.Add("@qtytype", qtytype);
            parameters.Add("@ip", BillOperationLogHandler.GetIP());
            // Both output parameters are filled by the procedure and read only after it has run.
            parameters.Add("@strReturnBillCode", string.Empty, DbType.String, ParameterDirection.Output);
            parameters.Add("@returnvalue", 0, DbType.Int32, ParameterDirection.Output);

            string dataTable;
            var returnCode = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The returned table is discarded; only the two output parameters carry the
                    // outcome.
                    dbContext.QueryDataTable("GP_UnStockCheck_AutoCreate", parameters);
                    dataTable = parameters.Get<string>("strReturnBillCode");
                    returnCode = parameters.Get<int>("returnvalue");

                    result = ValidateBillOutput(returnCode, dataTable);
                }
                catch (Exception e)
                {
                    // Any failure is rethrown with a fixed message, and the original exception is
                    // not attached, so the caller sees only this text.
                    throw new Exception("执行盘点算法出错！");
                }
            }
            return result;
        }

        private BillOutput ValidateBillOutput(int returnvalue, string bcode)
        {
            BillOutput output = new BillOutput();
            // Result stays false unless the return code is exactly 0.
            output.Result = false;

            switch (returnvalue)
            {
                case 0:
                    output.Result = true;
                    // The bill code is placed in brackets after two line breaks, so a code X is
                    // shown as 【X】 below the heading.
                    output.Message = string.Format("数据自动生成下列编号的单据：\n\n【{0}】", bcode);
                    break;
                case -1:
                    output.Message = "没有数据需要生成单据！";
                    break;
                case -2:
                    output.Message = "获取单据编号错误！";
                    break;
                case -3:
                    output.Message = "写入单据主索引表出错！";
                    break;
                case -33:
                    output.Message = "录单日期小于本期开始日期！";
                    break;
                // Any other code, including positive values, gives a generic retry message with
                // Result still false.
                default:
                    output.Message = string.Format("操作出错，请确认后重试！");
                    break;
            }

            return output;
        }
    }
}
