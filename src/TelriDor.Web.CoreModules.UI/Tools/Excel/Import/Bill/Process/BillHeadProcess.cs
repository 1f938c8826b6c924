/*
 * Prepares and checks the header of an imported bill. PreProcess stamps the maker fields and a
 * placeholder bill number, checks the date through BillDateProcess, then rejects a blank bill
 * code, stopping at the first error. PreIniProcess marks an opening-balance bill as a draft.
 * BaseChecker runs the lookup checks chosen by an enumBaseInfoChecker flag set in a fixed order.
 * Each check is handed to a dedicated Process class built with the same context and config, and
 * the first non-empty message is returned.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class BillHeadProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        public BillHeadProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo)
        {
        }

        /// <summary>
        /// 期初单据预处理
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public void PreIniProcess<T>(T bill)
        {           
            // Only sets Draft to 1 and IsIni to true; no check is made and nothing is returned.
            bill.SetPropertyValue("Draft", 1);
            bill.SetPropertyValue("IsIni", true);
        }

        /// <summary>
        /// 单据预处理
        /// </summary>
        /// <param name="bill">表头行对象</param>
        /// <returns></returns>
        public string PreProcess<T>(T bill)
        {
            // BillNumberId -1 and the session EID and user name are set before any check, so they
            // stay on the bill even when an error message is returned.
            bill.SetPropertyValue("BillNumberId", -1);
            bill.SetPropertyValue("Maker", SessionManager.EID);
            bill.SetPropertyValue("MakerName", UserInfoSetting.UserName);
            // SID is forced to 2 only for the versions these VersionInfo checks report.
            if (TelriDor.Web.Core.VersionInfo.IsS6Version() || TelriDor.Web.Core.VersionInfo.IsS1OrS3Version())
            {
                bill.SetPropertyValue("SID", 2);
            }
            var ret = string.Empty;

            //单据日期检查
            ret = BillDateProcess(bill);
            if (!string.IsNullOrEmpty(ret))
            {
                return ret;
            }
            //单据编号判断
            if (string.IsNullOrEmpty(bill.GetStringValue("BillCode").Trim()))
            {
                return "单据编号不能为空或者全为空格!";
            }
            return string.Empty;
        }

        /// <summary>  
        /// 录单日期检查： 单据日期判断(不能小于1900-01-01)
        /// </summary>
        /// <returns></returns>
        public string BillDateProcess<T>(T bill)
        {
            // A missing BillDate becomes DateTime.MinValue, which the next check reports as not
            // filled in.
            DateTime date = bill.GetDateTimeValue("BillDate").HasValue 
                ? bill.GetDateTimeValue("BillDate").Value: DateTime.MinValue;
            if (date == DateTime.MinValue)
            {
                return "请填写录单日期";
            }
            if (date == DateTime.MaxValue)
            {
                return "请填写正确有效的录单日期";
            }
            // Dates earlier than DefaultNumberValue.MiniDateTime fail. An equal date passes,
            // because only a negative CompareTo result is rejected.
            if (date.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "录单日期不能小于1900-01-01";
            }
            return string.Empty;            
        }

        /// <summary>
        /// 基本项检查(只提前发生，以提高检查效率)
        /// </summary>
        /// <param name="bill">表头对象</param>
        /// <param name="value">枚举基本项</param>
        /// <returns></returns>
        public string BaseChecker<T>(T bill,enumBaseInfoChecker value)
        {
            //依据情况检查(表头)
            string result = null;
            // Each block tests one bit with (value & flag) == flag, so several checks can be asked
            // for at once. They run in the written order and the first failure returns. For
            // example, Stype | Etype runs the Stype check, and runs the employee check only if
            // that passes.
            if ((value & enumBaseInfoChecker.Stype) == enumBaseInfoChecker.Stype)
            {
                result = null;
                StypeProcess sProcess = new StypeProcess(_dbContext, _configInfo);
                result = sProcess.Process<T>(bill, true);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            // One BtypeProcess serves all six Btype flags. The bType value and the last argument,
            // 0 or 1, pick the variant each flag asks for.
            BtypeProcess bProcess = new BtypeProcess(_dbContext, _configInfo);
            if ((value & enumBaseInfoChecker.DealBtypeCustomer) == enumBaseInfoChecker.DealBtypeCustomer)
            {
                result = null;
                //供应商或客户检查(表头) 经销商
                result = bProcess.Process<T>(bill, BtypeProcess.bType.Customer, 0);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.BtypeCustomer) == enumBaseInfoChecker.BtypeCustomer)
            {
                result = null;
                //客户(客户，生产商) 客户
                result = bProcess.Process<T>(bill, BtypeProcess.bType.Customer, 1);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.DealBtypeSupply) == enumBaseInfoChecker.DealBtypeSupply)
            {
                result = null;
                //经销商
                result = bProcess.Process<T>(bill, BtypeProcess.bType.Supply, 0);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.BtypeSupply) == enumBaseInfoChecker.BtypeSupply)
            {
                result = null;
                //供应商(供应商，委托商)
                result = bProcess.Process<T>(bill, BtypeProcess.bType.Supply, 1);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.DealBtype) == enumBaseInfoChecker.DealBtype)
            {
                result = null;
                //表头括号内
                result = bProcess.Process<T>(bill, BtypeProcess.bType.All, 0);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.Btype) == enumBaseInfoChecker.Btype)
            {
                result = null;
                //不是括号内的                 
                result = bProcess.Process<T>(bill, BtypeProcess.bType.All, 1);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.Etype) == enumBaseInfoChecker.Etype)
            {
                result = null;
                EmployeeProcess eProcess = new EmployeeProcess(_dbContext, _configInfo);
                result = eProcess.Process<T>(bill);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.Department) == enumBaseInfoChecker.Department)
            {
                result = null;
                DepartmentProcess dProcess = new DepartmentProcess(_dbContext, _configInfo);
                result = dProcess.Process<T>(bill);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            // curProcess is shared by the Currency and CurrencyGetStandardMoney checks, which run
            // in that order.
            CurrencyProcess curProcess = new CurrencyProcess(_dbContext, _configInfo);
            if ((value & enumBaseInfoChecker.Currency) == enumBaseInfoChecker.Currency)
            {
                result = null;
                result = curProcess.Process<T>(bill);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            if ((value & enumBaseInfoChecker.CurrencyGetStandardMoney) == enumBaseInfoChecker.CurrencyGetStandardMoney)
            {
                result = null;
                result = curProcess.GetStandardMoney<T>(bill);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            AcAccountProcess acProcess = new AcAccountProcess(_dbContext, _configInfo);
            // Runs when AcAccount is set, or when AcAccountWithCurrency is set and the bill type
            // is neither 402 nor 403. For example, bill type 402 with only AcAccountWithCurrency
            // skips the account check. The same type with both AcAccount and AcAccountWithCurrency
            // runs it with isCheckCurrency false.
            if ((value & enumBaseInfoChecker.AcAccount) == enumBaseInfoChecker.AcAccount||(_configInfo.billtype!= (ExcelType)402&& _configInfo.billtype != (ExcelType)403 && (value & enumBaseInfoChecker.AcAccountWithCurrency) == enumBaseInfoChecker.AcAccountWithCurrency))
            {
                result = null;
                // This repeats the second half of the condition above, so it is true only when the
                // check was entered through AcAccountWithCurrency.
                bool isCheckCurrency = _configInfo.billtype != (ExcelType)402&&_configInfo.billtype != (ExcelType)403 && (value & enumBaseInfoChecker.AcAccountWithCurrency) == enumBaseInfoChecker.AcAccountWithCurrency;
                result = acProcess.GetBillAcAccountId<T>(bill,isCheckCurrency);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            // An empty result means every requested check passed or no flag was set.
            return string.Empty;
        }

    }
}
