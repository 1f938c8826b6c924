/*
 * Posts a batch of draft bills in one request after a fixed chain of licence, account-activation,
 * batch-size, permission and dog/token/account checks, any of which ends the call with a failure
 * result. The batch is then reordered by date, posting category and time, and ValidateBill and
 * BatchAuditingBill run in turn on one shared database context. The instance fields errorCount,
 * errorMsg and errorBillNumberID collect failures during those two steps and feed the final
 * summary message. QueryBillIndex fills billQueryData with one index row per bill, and
 * CheckBillCode tests a single bill for a repeated bill code.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {
        /// <summary>
        /// Seeded from the caller's errorcount at the start of BatchPass, so the failure count in
        /// the summary includes failures the caller carried in.
        /// </summary>
        private int errorCount;
        /// <summary>
        /// Index rows keyed by BillIndexID built from (billtype, billnumberid), replaced as a whole
        /// on each QueryBillIndex call.
        /// </summary>
        private IDictionary<BillIndexID, IHashObject> billQueryData = new Dictionary<BillIndexID, IHashObject>();
        private ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        private List<string> errorMsg { get; set; } = new List<string>();
        private List<long> errorBillNumberID = new List<long>();

        /// <summary>
        /// 批量过账草稿单据的账号类
        /// </summary>
        public PassVchBatch()
        {
            billQueryData = new Dictionary<BillIndexID, IHashObject>();
        }

        /// <summary>
        /// 过账的单据
        /// </summary>
        private BillBatchPassInfoDto billInfoDto { get; set; }

        /// <summary>
        /// Resolved again from the container on every access, not cached.
        /// </summary>
        private IDogsAppService dogApp => IocInstance.Resolve<IDogsAppService>();

        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="bills">过账单据的封装数据</param>
        /// <param name="errorcount">过账异常的单据个数</param>
        /// <returns></returns>
        public BillResultOutput BatchPass(BillBatchPassInfoDto bills, int errorcount = 0, List<long> _errorBillNumberID = null)
        {
            // An empty or missing batch is rejected before any licence or database work is done.
            if (bills == null || bills.BillInfos == null || bills.BillInfos.Count == 0)
            {
                return ThrowBillResultOutput(MsgType.Fail, "请选择需要批量过账的单据!", 0);
            }

            ILicenseProvider license =IocInstance.Resolve<ILicenseProvider>();

            if (license == null)
            {
                return ThrowBillResultOutput(MsgType.Fail, "软件无法找到注册的授权信息验证！", 0);
            }

            ResultInfo result = license.Validate();
            if (!result.IsSuccess())
            {
                return ThrowBillResultOutput(MsgType.Fail, result.Msg, 0);
            }

            if (!SysDataSetting.IfValidateAccount)
            {
                return ThrowBillResultOutput(MsgType.Fail, "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！", 0);
            }

            // The batch limit comes from user configuration; with a limit of 50, a batch of 51
            // bills fails here without posting anything.
            if (bills.BillInfos.Count() > UserConfigSetting.DraftPassBillCount)
            {
                return ThrowBillResultOutput(MsgType.Fail, string.Format("一次最多能过账{0}张单据！", UserConfigSetting.DraftPassBillCount.ToString()), 0);
            }

            if (!LimitSetting.LIMIT_BILL_PASS)
            {
                return ThrowBillResultOutput(MsgType.Fail, "您没有单据过账的权限！", 0);
            }

            // One context is shared by the dog checks, SortBill, ValidateBill and
            // BatchAuditingBill, and is disposed when the call returns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    ResultInfo outValidateResult = dogApp.TryOutValidate(dbContext);
                    // Each check passes "result code is not SUCCESS" as the condition, and its
                    // message is carried into the BillHandleResultException caught below.
                    BillHandleResultException.ThrowError(outValidateResult.Code != "SUCCESS", outValidateResult.Msg);

                    ResultInfo dogResult = dogApp.ValidateDogInfo(dbContext);
                    BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

                    ResultInfo tokenResult = dogApp.ValidateToken(dbContext);
                    BillHandleResultException.ThrowError(tokenResult.Code != "SUCCESS", tokenResult.Msg);

                    ResultInfo validateAccount = dogApp.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
                    BillHandleResultException.ThrowError(validateAccount.Code != "SUCCESS", validateAccount.Msg);

                    this.errorCount = errorcount;

                    // The sorted copy, not the caller's batch, is what the later steps and the
                    // summary counts read.
                    billInfoDto = SortBill(bills, dbContext);


                    //1、验证单据
                    ValidateBill(dbContext);


                    //2、过账
                    BatchAuditingBill(dbContext);

                    int TotalPageCount = 0;
                    if (bills.BillInfos.Count == 1)
                    {
                        // Only for a one-bill batch, its BillNumberID is passed as the numeric
                        // argument; a value above the int range makes Convert.ToInt32 throw
                        // OverflowException, which the general catch reports as a failed batch.
                        TotalPageCount = Convert.ToInt32(bills.BillInfos[0].BillNumberID);
                    }
                    if (errorCount == 0)
                    {
                        // With 10 bills and errorCount 0, the message reports 10 successes.
                        return ThrowBillResultOutput(MsgType.Success, string.Format("已有{0}张单据过账成功！", (billInfoDto.BillInfos.Count() - errorCount).ToString()), TotalPageCount);
                    }
                    else
                    {
                        if (_errorBillNumberID == null)
                        {
                            _errorBillNumberID = this.errorBillNumberID;
                        }
                        else
                        {
                            // A list passed in by the caller gets this run's failed bill numbers
                            // appended, so it sees them after the call returns.
                            _errorBillNumberID.AddRange(this.errorBillNumberID);
                        }
                        // With 10 bills and errorCount 3, the message reads 7 posted and 3 not
                        // posted, and the collected errorMsg list goes with it.
                        return ThrowBillResultOutput(MsgType.Success, string.Format("已有{0}张单据过账成功，{1}张单据未过账成功，请确认后重试！", (billInfoDto.BillInfos.Count() - errorCount).ToString(), errorCount.ToString()), this.errorMsg);

                    }
                }
                catch (BillHandleResultException ee)
                {
                    // Check failures end the call with the exception's own handle result rather
                    // than a generic message.
                    return new BillResultOutput(ee.HandleResult);
                }
                catch (Exception ex)
                {
                    // The logger's returned value is quoted in the failure message as the log ID,
                    // so a user report can be matched to the logged exception.
                    string error = this.Logger.Error("批量过账异常：", ex);
                    return ThrowBillResultOutput(MsgType.Fail, string.Format("批量过账失败，请确认后重试！日志ID为{0}", error), 0);

                }
            }

        }

        /// <summary>
        /// Builds one SELECT TOP 1 per valid bill against that bill type's index table and joins
        /// them with UNION, so all rows come back in one round trip.
        /// </summary>
        private void QueryBillIndex(IDbContext dbContext, List<BillBatchPassInfoDetail> bill)
        {
            int count = bill == null ? 0 : bill.Count;

            if (bill == null || count <= 0)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            IHashObjectList queryData;

            for (int i = 0; i < count; i++)
            {
                var b = bill[i];
                if (b == null)
                {
                    continue;
                }
                BillType billtype = b.BillType;

                long billnumberid = b.BillNumberID;

                // Null entries and entries with a non-positive type or number are left out of the
                // query.
                if (billtype.ToInt() <= 0 || billnumberid <= 0)
                {
                    continue;
                }
                string table = BillTypeOfTable.GetIndexTable(billtype);

                var sortid = BillTypeOfTable.GetPassSortID(billtype);

                var apd = new StringBuilder();
                // Type and number are written into the SQL as literals, so each result row carries
                // the key it was queried for; passsortid and billcategory both hold GetPassSortID
                // of the type.
                apd.AppendLine(string.Format("{0} as passsortid,{1} as billnumberid,{2} as billtype,{3}as billcategory,", sortid, billnumberid, billtype.ToInt(), BillTypeOfTable.GetPassSortID(billtype)));
                apd.AppendLine(@"billdate,billcode,billtime");
                apd.AppendLine(",draft");

                if (sb.Length > 0)
                {
                    sb.AppendLine(" UNION ");

                }
                sb.AppendLine(
                    string.Format(" SELECT  TOP 1 {0}  FROM {1} WHERE BillnumberID={2} AND BillType={3} "
                    , apd.ToString(), table, billnumberid, billtype.ToInt())
                    );
            }

            queryData = dbContext.Select(sb.ToString());

            // UNION drops identical rows, so repeated (type, number) pairs in the input collapse
            // to one row before the dictionary is built.
            billQueryData = queryData.ToDictionary(keyselector => new BillIndexID(keyselector.GetValue<int>("billtype"), keyselector.GetValue<long>("billnumberid")));
        }
        /// <summary>
        /// Returns a new DTO holding the same detail objects; BillCategory and a missing BillTime
        /// are written back onto the caller's items.
        /// </summary>
        private BillBatchPassInfoDto SortBill(BillBatchPassInfoDto bills, IDbContext dbContext)
        {
            BillBatchPassInfoDto newBill = new BillBatchPassInfoDto();
            newBill.IfCheckBillCode = bills.IfCheckBillCode;

            foreach (var item in bills.BillInfos)
            {
                item.BillCategory = BillTypeOfTable.GetPassSortID(item.BillType);

                // Only items whose BillTime is unset are looked up, one parameterised query each.
                if (item.BillTime != DateTime.MinValue)
                {
                    continue;
                }
                string sql = string.Format(@"SELECT  TOP 1 BillTime FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", BillTypeOfTable.GetIndexTable(item.BillType));
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", item.BillNumberID);
                parameters.Add("@billtype", item.BillType);

                var rows = dbContext.SelectFirstRow(sql.ToString(), parameters);
                // If the index row is missing, BillTime stays DateTime.MinValue and that bill
                // sorts first within its date and category.
                if (rows != null)
                {
                    item.BillTime = rows.GetValue<DateTime>("billtime");
                }
            }

            // Bills posted on 1 and 2 March go in date order; on one date, lower categories go
            // first, then earlier times.
            newBill.BillInfos = bills.BillInfos.OrderBy(i => i.BillDate).ThenBy(i => i.BillCategory).ThenBy(i => i.BillTime).ToList();
            return newBill;
        }

        /// <summary>
        /// Returns true when msg is non-empty after the check, so text already in msg also gives
        /// true even when no duplicate is found.
        /// </summary>
        private bool CheckBillCode(BillBatchPassInfoDetail bill, ref string msg)
        {
            // Runs only when repeated bill codes are not allowed by configuration and the batch
            // asked for the check; the query opens its own database context.
            if (!UserConfigSetting.BillCodeAllowRepeat && billInfoDto.IfCheckBillCode)
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {

                    StringBuilder sb = new StringBuilder(100);
                    sb.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode AND BillType=@billtype  ", BillIndexHelper.GetIndexTableName(bill.BillType));

                    // With BillCodeCreateTime set to "2", only rows with draft = 0 count as
                    // clashes.
                    if (UserConfigSetting.BillCodeCreateTime == "2")
                    {
                        sb.Append(" AND draft =0");
                    }

                    if (bill.BillType != BillType.Schedule_Carry_Over)
                    {
                        sb.Append(" AND RedWord=0");
                    }

                    // The bill's own row is excluded so that it doesn't match itself.
                    if (bill.BillNumberID > 0)
                    {
                        sb.Append(" AND BillNumberID <> @billnumberid");
                    }

                    var exist = dbContext.QueryFirstOrDefault(sb.ToString(), new
                    {
                        billnumberid = bill.BillNumberID,
                        billcode = bill.BillCode,
                        billtype = (int)bill.BillType
                    });
                    if (exist != null)
                    {
                        msg += string.Format("单据编号【{0}】的草稿，在系统中检查到有相同单据编号的单据存在。", bill.BillCode);
                    }
                }
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
