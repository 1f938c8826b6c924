/*
 * Holds the checks a bill must pass before it is submitted for audit, plus helpers for batch
 * posting and for logging bill operations. The checks on units, employees, departments, items,
 * workshops and stocks each run one parameterized lookup by id. They return false with a message
 * built from the bill code when no row with sonnum 0 and Deleted 0 matches. AuditingVerify first
 * loads the bill's user-defined header and detail fields into the request, then hands it to the
 * resolved IBillAuditingProvider and turns its string answer into an AuditResult. CheckBasInfo and
 * the user-define loaders choose their table from the bill type and return an empty object when no
 * table is mapped. RecordBillOperationLog builds a key/value object with the caller's IP and
 * writes it only when the logger action allows.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// 
    /// 公共单据审核问题
    /// </summary>
    public class CommonCheckAudit
    {
        #region constrainst

        /// <summary>
        /// 自定义字段查询列
        /// </summary>
        public const string Sql_filed = "BillNumberID,BillType\r\n, UD1 as BillDIY_Ud1,UD2 as BillDIY_Ud2,UD3 as BillDIY_Ud3,UD4 as BillDIY_Ud4,UD5 as BillDIY_Ud5,UD6 as BillDIY_Ud6,UD7 as BillDIY_Ud7,UD8 as BillDIY_Ud8,UD9 as BillDIY_Ud9\r\n,UD10 as BillDIY_Ud10,UD11 as BillDIY_Ud11,UD12 as BillDIY_Ud12,UD13 as BillDIY_Ud13,UD14 as BillDIY_Ud14,UD15 as BillDIY_Ud15,UD16 as BillDIY_Ud16,UD17 as BillDIY_Ud17\r\n,UD18 as BillDIY_Ud18,UD19 as BillDIY_Ud19,UD20 as BillDIY_Ud20,UD21 as BillDIY_Ud21,UD22 as BillDIY_Ud22,UD23 as BillDIY_Ud23,UD24 as BillDIY_Ud24,UD25 as BillDIY_Ud25\r\n,UD26 as BillDIY_Ud26,UD27 as BillDIY_Ud27,UD28 as BillDIY_Ud28,UD29 as BillDIY_Ud29,UD30 as BillDIY_Ud30,UD31 as BillDIY_Ud31";

        /// <summary>
        /// 参数检验错误
        /// </summary>
        public const string Error = "单据信息存在错误，无法提交审核！";

        /// <summary>
        /// 单据被引用
        /// </summary>
        public const string IsReferError = "【{0}】：已经被其他单据引用，无法提交审核！";

        /// <summary>
        /// 审核错误
        /// </summary>
        public const string AuditError = "单据【{0}】：提交审核失败！";

        /// <summary>
        /// 入库仓库错误
        /// </summary>
        public const string Stock_Error = "【{0}】：基础信息【入库仓库信息】数据不正确！";

        /// <summary>
        /// 出库仓库错误
        /// </summary>
        public const string KOutStock_Error = "【{0}】：基础信息【出库仓库信息】数据不正确！";


        /// <summary>
        /// 部门错误
        /// </summary>
        public const string Department_Error = "【{0}】：基础信息【部门信息】数据不正确！";

        /// <summary>
        /// 业务员错误
        /// </summary>
        public const string Employee_Error = "【{0}】：基础信息【职员信息】数据不正确！";

        /// <summary>
        /// 项目错误
        /// </summary>
        public const string ACItems_Error = "【{0}】：基础信息【项目信息】数据不正确！";

        /// <summary>
        /// 车间错误
        /// </summary>
        public const string WorkShop_Error = "【{0}】：基础信息【车间信息】数据不正确！";

        /// <summary>
        /// 往来单位错误
        /// </summary>
        public const string BType_Error = "【{0}】：基础信息【结算单位信息】数据不正确！";

        /// <summary>
        /// 委外加工单位错误
        /// </summary>
        public const string JGBType_Error = "【{0}】：基础信息【委外加工单位】数据不正确！";

        /// <summary>
        /// 委外结算单位错误
        /// </summary>
        public const string JGDealBType_Error = "【{0}】：基础信息【委外结算单位】数据不正确！";

        /// <summary>
        ///  结算单位错误
        /// </summary>
        public const string DealBType_Error = "【{0}】：基础信息【往来单位信息】数据不正确！";

        /// <summary>
        /// 已经是待审核单据，无需审核
        /// </summary>
        public const string WaitAudit_Error = "【{0}】：已经是待审核单据，无需提交审核！";

        /// <summary>
        /// 已经是审核通过单据，无需审核
        /// </summary>

        public const string AuditedPass_Error = "【{0}】：已经是审核通过单据，无需提交审核！";

        /// <summary>
        /// 已经是审核中单据，无需审核
        /// </summary>
        public const string Auditing_Error = "【{0}】：已经是审核中单据，无需提交审核！";

        /// <summary>
        /// 没有设置审核条件
        /// </summary>
        public const string NotSet_Error = "【{0}】：没有设置审核条件，无法提交审核！";

        /// <summary>
        /// 无需审核
        /// </summary>
        public const string NoNeedAudit_Error = "【{0}】：无需提交审核！";

        /// <summary>
        /// 整单中止单据不能审核
        /// </summary>
        public const string IsStop_Error = "【{0}】：已经是整单中止单据，无法提交审核！";
        #endregion
       
        #region methods


        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="data"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult AuditingVerify(string BillCode, AuditingReasonParams data,IDbContext db)
        {
             
            // If the provider returns a string that matches none of the four branches below, this
            // result is returned with only its default values set.
            AuditResult result = new AuditResult();

            //先构造自定义信息

            try
            {
                //根据单据编号获取自定义字段信息
                data.UserDefineIndex  = GetUserDefineBillIndex(data.BillNumberId, (int)data.BillType,db);
                // Both user-define fields are written onto the caller's data object before the
                // provider call, because the provider gets only that object; the caller sees these
                // assignments afterwards.
                data.UserDefineDetail = GetUserDefineDetails(data.BillNumberId, (int)data.BillType, db);

              // The provider answers with a string, which the branches below compare against enum
              // member names.
              string auditresult=  IocInstance.Resolve<IBillAuditingProvider>().BacthSaveAuditingVerify(data);

               
                // Answers are matched by enum name, so for example a return of "NotSet" selects
                // the second branch; NoNeedAudit is taken from IfAuditStatus while the other three
                // come from AuditingResult.
                if (auditresult == AuditingResult.Error.ToString())
                {
                    result.Issuccess = false;
                    result.Message  = string.Format(AuditError, BillCode);
                }
                else if (auditresult == AuditingResult.NotSet.ToString())
                {
                    result.Issuccess = false;
                    result.Message = string.Format(NotSet_Error, BillCode);
                }
                else if( auditresult == IfAuditStatus.NoNeedAudit.ToString())//无需审核
                {
                    // The bill needs no audit step, so the call counts as successful and AuditType
                    // tells the caller that no audit follows.
                    result.Issuccess = true;
                    result.AuditType =  IfAuditStatus.NoNeedAudit.ToString();
                }
                else if (auditresult ==  AuditingResult.Success .ToString())//提交成功，待审核
                {
                    result.Issuccess = true;
                    // Success from the provider means the bill was submitted and now waits for
                    // audit, hence AuditType WaitAudit.
                    result.AuditType =  IfAuditStatus.WaitAudit.ToString();
                }                                                  
            }
            catch (Exception ex)
            {
                // Any exception, including one from the two user-define loaders or from resolving
                // the provider, ends with the same AuditError message; the exception itself is not
                // placed in the result.
                result.Issuccess = false;
                result.Message = string.Format(AuditError, BillCode);
            }

            return result;
        }

        /// <summary>
        /// 检查单据的基础信息是否正常
        /// </summary>
        public BillIndexDto CheckBasInfo(long BillNumberID, int billtype,IDbContext db)
        {
            //单据头表
            var head_table = BillTypeOfTable.GetIndexTable(billtype.ToBillType());
            // No header table is mapped for this bill type, so an empty DTO comes back instead of
            // null.
            if (head_table.IsNullOrWhiteSpace())
            {
                return new BillIndexDto();
            }
            // 查询数据是否存在
            string sqlcustomquery = string.Format(@"select * from {0} where BillType=@billtype AND BillNumberId=@billnumberid", head_table);
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billtype", billtype);
            param.Add("@billnumberid", BillNumberID);

            // Returns null when the table exists but holds no row for this bill, so callers must
            // handle both an empty DTO and null.
            return db.Query<BillIndexDto>(sqlcustomquery, param).FirstOrDefault();        
        }

        /// <summary>
        /// type 0 selects the main-unit message and any other value the settlement-unit message;
        /// IsOutsourcing adds a filter and switches to the outsourcing messages, e.g. IsOutsourcing
        /// true with type 1 gives JGDealBType_Error.
        /// </summary>
        public bool CheckBType(string BillCode, int BID,IDbContext db, int type, out string message,bool IsOutsourcing=false)
        {
            bool result = true;

            message = "";

            // Only a row with sonnum 0 and Deleted 0 for this BID passes.
            string sqlstr = string.Format(@"select top 1 fullname from Bas_BType where sonnum = 0 AND Deleted=0  AND BID=@BID");
            if (IsOutsourcing)
            {
                // The leading space keeps the SQL valid once the extra condition is appended after
                // the BID parameter.
                sqlstr += " and IsOutsourcing=1 ";
            }
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BID", BID);

            // Only whether a row exists matters; the fullname value is not used.
            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                if (IsOutsourcing)
                {
                    if (type ==0 )
                    {
                        message = string.Format(JGBType_Error, BillCode);
                    }
                    else
                    {
                        message = string.Format(JGDealBType_Error, BillCode);
                    }
                }
                else
                {
                    if (type == 0)
                    {
                        message = string.Format(BType_Error, BillCode);
                    }
                    else
                    {
                        message = string.Format(DealBType_Error, BillCode);
                    }
                }
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same lookup pattern as CheckBType, against Bas_Employee by EID, with a single error
        /// message.
        /// </summary>
        public bool CheckEmployee(string BillCode, int EID, IDbContext db, out string message)
        {
            bool result = true;

            message = "";

            string sqlstr = string.Format(@"select top 1 fullname from Bas_Employee where sonnum = 0 AND Deleted=0 AND EID=@EID");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@EID", EID);

            // A null result, meaning no matching employee row, is the only failure case.
            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                message = string.Format(Employee_Error, BillCode);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Department lookup by DID; fails only when no row with sonnum 0 and Deleted 0 is found.
        /// </summary>
        public bool CheckDepartment(string BillCode, int DID, IDbContext db, out string message)
        {
            bool result = true;

            message = "";

            string sqlstr = string.Format(@"select top 1 fullname from Bas_Department where sonnum = 0 AND Deleted=0 AND DID=@DID");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@DID", DID);

            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                message = string.Format(Department_Error, BillCode);

                result = false;
            }

            return result;
        }
        /// <summary>
        /// Item lookup by AID in Ac_Items, using the same existence rule as the other base-info
        /// checks.
        /// </summary>
        public bool CheckAtype(string BillCode, int AID, IDbContext db, out string message)
        {
            bool result = true;

            message = "";

            string sqlstr = string.Format(@"select top 1 fullname from Ac_Items where sonnum = 0 AND Deleted=0 AND AID=@AID");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@AID", AID);

            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                message = string.Format(ACItems_Error, BillCode);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Only the value 1 fails; any other value, including 0, passes with an empty message.
        /// </summary>
        public bool CheckIsStop(string BillCode, int IsStop, out string message)
        {
            bool result = true;

            message = "";

            if (IsStop == 1)
            {
                message = string.Format(IsStop_Error, BillCode);

                result = false;
            }

            return result;
        }



        /// <summary>
        /// Workshop lookup by WID; fails only when no matching row is found.
        /// </summary>
        public bool CheckWorkShop(string BillCode,  int WID, IDbContext db, out string message)
        {
            bool result = true;

            message = "";

            string sqlstr = string.Format(@"select top 1 fullname from Bas_WorkShop where sonnum = 0 AND Deleted=0 AND WID=@WID");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@WID", WID);

            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                message = string.Format(WorkShop_Error, BillCode);

                result = false;
            }

            return result;
        }
         
        /// <summary>
        /// type 0 reports the in-stock message and any other value the out-stock message, so the
        /// same method checks both warehouse fields.
        /// </summary>
        public bool CheckStock(string BillCode,  int KID,IDbContext db,int type, out string message)
        {
            bool result = true;

            message = "";

            string sqlstr = string.Format(@"select top 1 fullname from Bas_Stock where sonnum = 0 AND Deleted=0 AND KID=@KID");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@KID", KID);

            var resultValue = db.QueryFirstOrDefault(sqlstr, param);

            if (resultValue == null)
            {
                if (type == 0)
                {
                    message = string.Format(Stock_Error, BillCode);
                }
                else
                {
                    message = string.Format(KOutStock_Error, BillCode);
                }
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Fails for a bill that is already waiting, in audit or passed; any other status value
        /// passes with an empty message.
        /// </summary>
        public bool CheckAuditStutas(string BillCode, int type, out string message)
        {
            bool result = true;
            message = "";
            if (type == (int)IfAuditStatus.WaitAudit)
            {
                result = false;
                message = string.Format(WaitAudit_Error, BillCode);
            }
            else if (type == (int)IfAuditStatus.AuditedPass)
            {
                result = false;
                message = string.Format(AuditedPass_Error, BillCode);
            }
            else if (type == (int)IfAuditStatus.Auditing)
            {
                result = false;
                message = string.Format(Auditing_Error, BillCode);
            }
            return result;
        }


        /// <summary>
        /// 单据批量过账
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="errorcount"></param>
        /// <returns></returns>
        public BillResultOutput BatchPassBill(BillBatchPassInfoDto bills,int errorcount=0)
        {
            //调用批量保存接口
            return IocInstance.Resolve<IPassVchBatch>().BatchPass(bills,errorcount,null);
        }


        /// <summary>
        /// 组装过账信息
        /// </summary>
        /// <returns></returns>
        public BillBatchPassInfoDto PacketPassBill(BillBatchPassInfoDetail detail)
        {
            // Wraps one detail in a single-item list so one bill can go through the batch posting
            // interface used by BatchPassBill.
            var bills = new BillBatchPassInfoDto();
            var infos = new List<BillBatchPassInfoDetail>();

            infos.Add(detail);

            bills.BillInfos = infos;

            return bills;

        }

        /// <summary>
        /// 批量记录日志
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int  eid, int did, decimal ntotalmoney, Logger.BillOperationLog.BillOperationType type, bool draft = true)
        {
            // The created context is not referenced inside the block; it is only held open until
            // the block ends and is then disposed.
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //日志写入
                var action = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                // When no action is registered under this name, or it is not set to write, nothing
                // is logged and no error is raised.
                if (action != null && action.IsWrite("BillOperationLogExecute"))
                {
                    var jsonObject = new Galbenia.Web.Script.HashObject();
                    jsonObject.Add("billnumberid", BillNumberID);
                    jsonObject.Add("billtype", BillType);

                    //单据编号和日期
                    jsonObject.Add("billcode", BillCode);
                    jsonObject.Add("billdate", BillDate);

                    //基础信息和金额
                    jsonObject.Add("dealbid", dealbid);
                    jsonObject.Add("bid", bid);
                    jsonObject.Add("eid", eid);
                    jsonObject.Add("did", did);
                    jsonObject.Add("ntotalmoney", ntotalmoney);

                    jsonObject.Add("operationtype", type);
                    // The operator comes from the session, separately from the bill's own eid
                    // field above.
                    jsonObject.Add("operateeid", SessionManager.EID);
                    jsonObject.Add("draft", draft);
                    // Always a dotted IPv4 string when a request is present, the loopback fallback
                    // when no valid address is found, or empty when there is no HTTP context.
                    jsonObject.Add("ip", GetIP());
                    
                    LogWrite.BillOperation(jsonObject);
                }
            }
        }

        /// <summary>
        /// Tries X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress; the first non-empty value
        /// is the only one checked, so a forwarded header holding a comma-separated list of two
        /// addresses fails the pattern and yields the loopback address instead of REMOTE_ADDR.
        /// </summary>
        private string GetIP()
        {
            // Without an HTTP context, for example outside a request, an empty string is returned
            // instead of the loopback address.
            if (HttpContext.Current == null)
                return string.Empty;

            HttpRequest httpRequest = HttpContext.Current.Request;

            if (httpRequest == null)
                return string.Empty;

            string ip = httpRequest.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
                ip = httpRequest.ServerVariables["REMOTE_ADDR"];

            if (string.IsNullOrEmpty(ip))
                ip = httpRequest.UserHostAddress;

            //正则匹配，ip的格式为xxx.xxx.xxx.xxx ，其中Xxx为0--255的整数

            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            // The pattern must match the whole string, with each of four octets between 0 and 255,
            // so IPv6 or port-suffixed values fall through to the loopback address.
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
                return ip;

            return "127.0.0.1";

        }


        /// <summary>
        ///  获取用户自定义头内容
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        public UserDefineBillIndexEntity GetUserDefineBillIndex(long BillNumberID, int BillType, IDbContext db)
        {
            //单据头表
            var head_table = BillTypeOfTable.GetUserdefineIndexTable(BillType.ToBillType());
            // No user-define header table for this bill type gives an empty entity, not null.
            if (head_table.IsNullOrWhiteSpace())
            {
                return new UserDefineBillIndexEntity();
            }
            // 查询数据是否存在
            string sqlcustomquery = string.Format(@"select {0}  from {1} where BillType=@billtype AND BillNumberId=@billnumberid", Sql_filed, head_table);
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billtype", BillType);
            param.Add("@billnumberid", BillNumberID);

            // Null when no header row exists for this bill.
            return db.Query<UserDefineBillIndexEntity>(sqlcustomquery, param).FirstOrDefault();
        }

        /// <summary>
        ///  获取用户自定义明细内容
        /// </summary>
        /// <param name="BillNumberID"></param>
        public List<UserDefineBillDetailEntity> GetUserDefineDetails(long BillNumberID, int BillType, IDbContext db)
        {
            //单据明细表
            var head_table = BillTypeOfTable.GetUserDefineDetailTable(BillType.ToBillType());
            // No detail table mapped gives an empty list, so callers can iterate without a null
            // check in this case.
            if (head_table.IsNullOrWhiteSpace())
            {
                return new List<UserDefineBillDetailEntity>();
            }
            // 查询数据是否存在
            string sqlcustomquery = string.Format(@"select ID,InOrOut,{0} from {1} where BillType=@billtype AND BillNumberId=@billnumberid",Sql_filed,head_table);
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billtype", BillType);
            param.Add("@billnumberid", BillNumberID);

            // Returns every detail row of the bill; the list is empty when there are none.
            return db.Query<UserDefineBillDetailEntity>(sqlcustomquery, param).ToList();
        }
        #endregion
    }
}
