/*
 * Serves the opening-balance bill query page. Initialize seeds the shared page parameters with the
 * all-types code and the current branch, works out the period cut-off date from Sys_MonthProc, and
 * hands those parameters to IniBillQueryReportDataProvider, along with visibility flags stored in
 * Context. The web methods then act on rows the page sends back. doBatDelDraft caps the batch
 * size, refuses when checkIsIni finds a flagged branch, and otherwise passes the bills as a table
 * parameter to the Web_BatchDelBill procedure with the caller's EID and the IP from GetIP.
 * GetLoadUrl and GetLoadBillLimit tell the page where, and whether, a chosen bill type may be
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.Web.Config;
using System.Text.RegularExpressions;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Core;
using TelriDor.Versions;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.IniReports.IniBillReports
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    /// <summary>
    ///  期初单据查询
    /// </summary>
    public class IniBillQueryReport : ReportBaseController<IniBillQueryReportPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The value -1 means all bill types; IniBillQueryReportDataProvider.AddSummaryItems
            // expands it into its full list of type codes when deciding which totals to mask.
            this.pageParams.BillType = "-1";
            this.pageParams.STypeId = UserInfoSetting.SID.ToString();
            Context["endDate"] = Getdata();
            // The provider keeps the parameter object passed here until its SetQueryParams swaps
            // in the one the page submits.
            dynamic _dp = new IniBillQueryReportDataProvider(this.pageParams);
            Context["IniBillDataSource"] = _dp;

            // Store information is shown only when both the version check and the branch setting
            // are true.
            Context["stypeVisible"] = VersionInfo.IsS9Version() && UserConfigSetting.IfSType;        //门店信息
            Context["btnModifyVisible"] = LimitSetting.LIMIT_INI_BILL_MODIFY;                        //修改  
            Context["btnFillDETypeVisible"] = LimitSetting.LIMIT_BASE_INIBILLADDDEPETYPE;            //补充往来单位和仓库   
            Context["btnDelVisible"] = LimitSetting.LIMIT_INI_BILL_DELETE;                           //删除
            Context["receiptVisible"] = UserConfigSetting.IsInvoice;                                 //单据上打印收款信息
            // Modification is allowed only when GetIniSflag returns false for the current SID
            // converted to an int.
            Context["ifcanmodify"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(UserInfoSetting.SID)); //期初开账 
            Context["isPrint"] = LimitSetting.LIMIT_INI_BILL_QUERY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_INI_BILL_QUERY_EXPORT;
        }        

        /// <summary>
        /// Supplies the fixed id and title that identify this report page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_INI_BILLSEARCH",
                PageTitle = "期初单据查询"
            };
        }
        /// <summary>
        /// 期初截止日期
        /// </summary>
        private string Getdata()
        {
           // Reads the StartDate of the current period (MonthNo '本期') for pageParams.STypeId and
           // returns the day before it as yyyy-MM-dd. The invariant culture keeps the output
           // independent of the server locale. For example, a period starting on the first of a
           // month yields the last day of the previous month.
           using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
           { 
           SqlDbParameters param = new SqlDbParameters();
            param.Add("@SID", this.pageParams.STypeId);
            var vasql = "SELECT StartDate FROM Sys_MonthProc WHERE SID = @SID AND MonthNo='本期' ";
            var vdata = context.QueryFirstOrDefault<string>(vasql, param);         
            string vError = null;
            if (vdata != null)
            {
                // Convert.ToDateTime parses the stored text with the current culture before one
                // day is taken off.
                DateTime vTemp = Convert.ToDateTime(vdata.ToString());
                vTemp = vTemp.AddDays(-1);
                vError = vTemp.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
          }
            else
            {
                // With no current-period row, the fixed fallback string is returned, so the page
                // always receives a date string.
                vError ="1900-01-01";
            }
            return vError;
        }
    }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dtos">单据列表</param>
        /// <returns>删除信息</returns>
        [WebMethod]
        public BillOutput doBatDelDraft(List<BillTypeIdDto> dtos)
        {
            int vDelFialSum = 0;
            BillOutput _billOutput = new BillOutput();
            // Batches larger than DraftDelBillCount are turned away before any database work; a
            // batch exactly at the limit is still accepted.
            if (dtos.Count > UserConfigSetting.DraftDelBillCount)
            {
                _billOutput.Result = false;
                _billOutput.Message = string.Format("一次最多能删除{0}张单据！", UserConfigSetting.DraftDelBillCount);
                return _billOutput;
            }

            // A single flagged branch among the bills blocks the whole batch; the message wording
            // depends on IsS6Version.
            if (checkIsIni(dtos))
            {
                _billOutput.Result = false;
                _billOutput.Message = VersionInfo.IsS6Version() ?
                    "删除单据中分支机构存在已开账的分支机构,禁止删除!" : "系统已开账,禁止删除!";
                return _billOutput;
            }

            // The rows go to the procedure as the @DelData table parameter, so these column names
            // and types must line up with what Web_BatchDelBill reads; every row is marked with
            // IsIni 1.
            System.Data.DataTable _dt = new System.Data.DataTable();
            _dt.Columns.Add("BillNumberId", typeof(int));
            _dt.Columns.Add("BillType", typeof(int));
            _dt.Columns.Add("IsIni", typeof(int));//是否是期初单据

            //插入数据
            foreach (BillTypeIdDto id in dtos)
            {
                System.Data.DataRow _row = _dt.NewRow();
                _row["BillNumberId"] = id.BillNumberId;
                _row["BillType"] = id.BillType;
                _row["IsIni"] = 1;
                _dt.Rows.Add(_row);
            }
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters _param = new SqlDbParameters();
                _param.Add("@DelData", _dt);
                // The operator's EID and the client IP from GetIP travel with the rows.
                _param.Add("@OperateEID", SessionManager.EID);
                _param.Add("@IP", GetIP());
                // Only a positive return value from the procedure counts as success; zero or a
                // negative value marks the batch as failed. In both cases the message is built
                // from dtos.Count.
                int _result = context.ExecuteReturnValueProcedure("Web_BatchDelBill", _param);
                if (_result > 0)
                {
                    _billOutput.Result = true;
                    _billOutput.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", dtos.Count, dtos.Count - vDelFialSum, vDelFialSum);
                }
                else
                {
                    _billOutput.Result = false;
                    _billOutput.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", dtos.Count, dtos.Count - vDelFialSum, vDelFialSum);
                }
            }

            return _billOutput;
        }
        /// <summary>
        /// Returns the client address recorded with a deletion. X-Forwarded-For is tried first,
        /// then REMOTE_ADDR, then UserHostAddress, and the first non-empty one is kept. Outside a
        /// request, an empty string is returned.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null) { return string.Empty; }
            string IP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(IP))
            {
                IP = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(IP))
            {
                IP = Request.UserHostAddress;
            }
            //验证IP格式
            string validateStrPattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!string.IsNullOrEmpty(IP) &&
               Regex.IsMatch(IP, validateStrPattern))
            {
                return IP;
            }
            else
            {
                return "127.0.0.1";
            }
        }
        /// <summary>
        /// 检查单据是否已开账
        /// </summary>
        public bool checkIsIni(List<BillTypeIdDto> dtos)
        {
            // Returns true when at least one distinct Sid in the batch has a Sys_SType_UserConfig
            // value of '1' for the stypeinicanmodify setting.
            bool result = false;
            // Sids are de-duplicated and each gets its own numbered parameter, so no value enters
            // the SQL text. For example, Sids 3, 3 and 5 give @sid0 = 3, @sid1 = 5 and the clause
            // IN (@sid0,@sid1).
            string[] sidArray = dtos.Select(a => a.Sid.ToString()).Distinct().ToArray();
            SqlDbParameters _param = new SqlDbParameters();
            List<string> sidNames = new List<string>();
            for (int i = 0; i < sidArray.Length; i++)
            {
                string sidName = "@sid" + i;
                sidNames.Add(sidName);
                _param.Add(sidName, sidArray[i]);
            }
            string sidSet = string.Join(",", sidNames);
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            { 
            // top 1 1 stops at the first match, because only whether a row comes back matters.
            string _sql =
                string.Format(@"SELECT top 1 1 FROM Sys_SType_Config C,sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo 
                                AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.sid IN ({0})", sidSet);
            var _dr = context.SelectFirstRow(_sql, _param);
            if (_dr != null)
                {
                    result = true;

                }
           }
            return result;
        }

        /// <summary>
        /// 检查单据是否已被结算
        /// </summary>
        public bool checkIsChargeOff(List<BillTypeIdDto> dtos)
        {
            // Starts as true and flips to false, stopping the loop, at the first bill found as a
            // source bill in ChargeOffBill; an empty list returns true.
            bool result = true;

            //检查保险单和普通发票是否被结算
            foreach (BillTypeIdDto item in dtos)
            {
                // A new context is opened and disposed for each bill, so n bills can mean up to n
                // database round trips.
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters _param = new SqlDbParameters();
                    _param.Add("@BillNumberId", item.BillNumberId);
                    _param.Add("@BillType", item.BillType);
                    string _sql = "SELECT 1 FROM dbo.ChargeOffBill WHERE FromBillNumberid=@BillNumberId AND FromBillType=@BillType ";
                    var _dr = context.SelectFirstRow(_sql, _param);
                    if (_dr != null)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 通过单据类型获取对应单据的加载地址
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates entirely to SelectorUtilsService to find the load address for the bill
            // type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public bool GetLoadBillLimit(int billtype)
        {
            // Bill types missing from the switch keep the default of true, so only the listed
            // types are gated by a load permission.
            bool isHasLoad = true;
            switch (billtype)
            {
                case (int)BillType.RETAILSALE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_RETAIL_LOAD;
                    break;
                case (int)BillType.SALE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SALE_LOAD;
                    break;
                case (int)BillType.COMBINATION_SALEBILL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_COMBINATION_SALE_LOAD;
                    break;
                case (int)BillType.COMBINATION_SALEBACKBILL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_COMBINATION_SALE_BACK_LOAD;
                    break;
                case (int)BillType.SALEBACK_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SALE_BACK_LOAD;
                    break;
                case (int)BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_LOAD;
                    break;
                case (int)BillType.GIVE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_GIVE_LOAD;
                    break;
                case (int)BillType.RetailBackBill:
                    isHasLoad = LimitSetting.LIMIT_RETAIL_BACK_LOAD;
                    break;

                case (int)BillType.SEND_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SEND_LOAD;
                    break;
                case (int)BillType.SEND_BACK_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SEND_BACK_LOAD;
                    break;

                case (int)BillType.BUY_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_BUY_LOAD;
                    break;
                case (int)BillType.BUYBACK_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_BUY_BACK_LOAD;
                    break;
                case (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_LOAD;
                    break;
                case (int)BillType.GIVEME_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_GIVEME_LOAD;
                    break;
                case (int)BillType.APPRAISAL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_APPRAISAL_LOAD;
                    break;
                case (int)BillType.APPRAISAL_BACK_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_APPRAISAL_BACK_LOAD;
                    break;
                case (int)BillType.ALLOT_VCHTYPE://调拨
                    isHasLoad = LimitSetting.LIMIT_ALLOT_LOAD;
                    break;
                case (int)BillType.PRICE_ALLOT_VCHTYPE://零售调价
                    isHasLoad = LimitSetting.LIMIT_PRICE_ALLOT_LOAD;
                    break;
                case (int)BillType.STYPE_ALLOTOUT_VCHTYPE://门店调拨-出门店
                    isHasLoad = LimitSetting.LIMIT_STYPE_ALLOTOUT_LOAD;
                    break;
                case (int)BillType.STYPE_ALLOTIN_VCHTYPE://门店调拨-入门店
                    isHasLoad = LimitSetting.LIMIT_STYPE_ALLOTIN_LOAD;
                    break;
                case (int)BillType.LOSE_VCHTYPE://报损单
                    isHasLoad = LimitSetting.LIMIT_LOSE_LOAD;
                    break;
                case (int)BillType.GET_VCHTYPE://报溢单
                    isHasLoad = LimitSetting.LIMIT_OVERFLOW_LOAD;
                    break;
                case (int)BillType.SERIALEDIVILL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_SERIALEDIVILL_LOAD;
                    break;
                case (int)BillType.OTHERINBILLL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_OTHERIN_LOAD;
                    break;
                case (int)BillType.OTHEROUTBILL_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_OTHEROUT_LOAD;
                    break;
                case (int)BillType.GETMONEY_ADD_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_GATHERING_ADD_LOAD;
                    break;
                case (int)BillType.GETMONEY_REDUCE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_GATHERING_REDUCE_LOAD;
                    break;
                case (int)BillType.PUTMONEY_ADD_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PAY_ADD_LOAD;
                    break;
                case (int)BillType.PUTMONEY_REDUCE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PAY_REDUCE_LOAD;
                    break;
                case (int)BillType.GATHERING_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_GATHERING_LOAD;
                    break;
                case (int)BillType.PREGATHER_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PREGATHER_LOAD;
                    break;
                case (int)BillType.PAYMENT_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PAY_LOAD;
                    break;
                case (int)BillType.PREPAY_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PREPAY_LOAD;
                    break;
                case (int)BillType.PRICEPROTECT_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_PRICEPROTECT_LOAD;
                    break;
                case (int)BillType.BUY_APPRAISAL_INVOICE_VCHTYPE://进货估价补开票
                    isHasLoad = LimitSetting.LIMIT_BUY_APPRASIAL_INVOICE_LOAD;
                    break;
                case (int)BillType.SALE_SEND_INVOICE_VCHTYPE://赠品补开单
                    isHasLoad = LimitSetting.LIMIT_SALE_SEND_INVOICE_LOAD;
                    break;

                case (int)BillType.EXPENSE_VCHTYPE://财务-费用录入（过账）
                    isHasLoad = LimitSetting.LIMIT_EXPENSE_LOAD;
                    break;
                case (int)BillType.EXPENSE_CASH_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_CASH_EXPENSE_LOAD;
                    break;
                case (int)BillType.MONEY_CHANGE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_TRANSFER_LOAD;
                    break;
                case (int)BillType.OTHER_INCOME_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_OTHER_INCOME_LOAD;
                    break;
                case (int)BillType.EXPENSE_HAPPEN_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_EXPENSE_HAPPEN_LOAD;
                    break;
                case (int)BillType.EXPENSE_ALLOCATE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_EXPENSE_ALLOCATE_LOAD;
                    break;
                case (int)BillType.FIXED_BUY_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_BUY_ITEMS_LOAD;
                    break;
                case (int)BillType.FIXED_SALE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_SALE_ITEMS_LOAD;
                    break;
                case (int)BillType.FIXED_DEPRECIATION_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_DEPRECIATION_ITEMS_LOAD;
                    break;
                case (int)BillType.CHANGE_PRICE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_CHANGE_PRICE_LOAD;
                    break;
                case (int)BillType.ACCOUNT_CREDENCE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_ACCOUNT_CREDENCE_LOAD;
                    break;
                case (int)BillType.QP_CENTCHANGE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_CENTCHANGE_LOAD;
                    break;
                case (int)BillType.QP_VIP_CZMONEY_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_VIPCZ_LOAD;
                    break;
                case (int)BillType.QP_VIP_PLADDMONEY_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_VIPCZ_BATCH_LOAD;
                    break;
                case (int)BillType.FIXED_ADD_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_ADD_LOAD;
                    break;
                case (int)BillType.FIXED_REDUCE_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_REDUCE_LOAD;
                    break;
                case (int)BillType.FIXED_DEPRECIATION_ASSET_VCHTYPE:
                    isHasLoad = LimitSetting.LIMIT_FIXED_DEPRECIATION_LOAD;
                    break;
            }
            return isHasLoad;
        }
      
    }
}
