/*
 * Manages accounting vouchers for bills through the database and the general ledger service
 * (IVoucherService). CheckEnableComp gets the bills for a list of PIDs from a stored procedure and
 * refuses when any linked voucher is posted (BillState 3); otherwise it deletes those vouchers and
 * resets each bill's CredenceStatus to 0. CheckRedWord asks the ledger service for one bill's
 * voucher status. UpdateCredenceStatus creates vouchers either for one bill or, when other bills
 * were derived from it, through BatchUpdateCredence, which groups the bills by type and calls test
 * once per group. Voucher creation stops early when finance is off, the AutoAccountingVoucher
 * config is 0 or missing, or the bill type is in a skip list.
 */
extern alias AcSdk;
using AcSdk::Tallenex.Sdk.S3;
using AcSdk::Tallenex.Sdk.S3.Model;
using AcSdk::Tallenex.Sdk.S3.Model.Request;
using AcSdk::Tallenex.Sdk.S3.Model.Response;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Threading.Tasks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 
    ///     凭证状态处理
    /// </summary>
    public class CredenceService : WebService
    {

        /// <summary>
        /// Defaults to IocInstance.Log but can be replaced, since it is a settable property; ledger
        /// failures and caught exceptions are written here.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        /// <summary>
        /// Resolved again on every access; callers wrap Create() in a using block, so each web
        /// method opens and disposes its own context.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }
        /// <summary>
        /// 反核销校验
        /// </summary>
        /// <param name="pids"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckEnableComp(string pids)
        {
            // Sent to the stored procedure as the table-valued parameter @PTypeList through
            // ToDataTable.
            List<CostingPIDInfo> PTypeList = new List<CostingPIDInfo>();
            if (!String.IsNullOrEmpty(pids))
            {
                // Every comma-separated item must parse as an integer or Convert.ToInt32 throws;
                // an empty or null pids sends an empty list to the procedure.
                pids.Split(',').ToList().ForEach(item =>
                {
                    PTypeList.Add(new CostingPIDInfo() { PID = Convert.ToInt32(item) });
                });
            }
            // Starts as "ok" and is switched to "error" only when the voucher check below finds a
            // posted voucher.
            ResultOutput resultInfo = new ResultOutput() { Code = "ok" };
            SqlDbParameters dbParams = new SqlDbParameters();
            using (var db = DbContextFactory.Create())
            {
                //反核销 
                dbParams.Add("@intSID", 2);
                dbParams.Add("@PTypeList", PTypeList.ToDataTable());
                // Both output parameters are declared for the procedure, but their values are not
                // read after the call.
                dbParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dbParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Each returned row supplies credencestatus, billnumberid and billtype, which the
                // filter below uses.
                IHashObjectList tempTable = db.Select("GP_Costing_GetBillInOutList", dbParams, commandType: CommandType.StoredProcedure);
                string billnumberids = "";
                string billtypes = "";
                // Only bills with credencestatus 1 are collected; the two strings are built in
                // step, so position N in billnumberids pairs with position N in billtypes.
                tempTable.Where(t => t.GetValue<int>("credencestatus") == 1).ToList().ForEach(item =>
                {
                    billnumberids += item.GetValue<string>("billnumberid", "") + ",";
                    billtypes += item.GetValue<string>("billtype", "") + ",";
                });

                //判断是否有记账凭证
                string strSql = @"if exists(select * from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  inner join f_split2(@billnumberids,',')fb on vr.BillNumberId=fb.value
inner join f_split2(@billtypes,',')ft on fb.ID=ft.ID and vr.BillType=ft.value
	where  bv.BillState=3)
	select 2 as num
else
	begin
		delete vi from Ac_Bill_Voucher_Item vi inner join Ac_Bill_Voucher_Index v on vi.Mid=v.Id inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=v.id inner join f_split2(@billnumberids,',')fb on vr.BillNumberId=fb.value
inner join f_split2(@billtypes,',')ft on fb.ID=ft.ID and vr.BillType=ft.value;
        delete v from  Ac_Bill_Voucher_Index v inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=v.id inner join f_split2(@billnumberids,',')fb on vr.BillNumberId=fb.value
inner join f_split2(@billtypes,',')ft on fb.ID=ft.ID and vr.BillType=ft.value; 
		delete vr from Ac_Bill_Voucher_Relation vr inner join f_split2(@billnumberids,',')fb on vr.BillNumberId=fb.value
inner join f_split2(@billtypes,',')ft on fb.ID=ft.ID and vr.BillType=ft.value;
        declare @billtype int,@table nvarchar(200),@sql nvarchar(max)
declare tc cursor for
select f2.value from f_split2(@billnumberids,',') f1 inner join f_split2(@billtypes,',') f2 on f1.id=f2.id group by f2.value
open tc;
fetch next from tc into @billtype;
while @@FETCH_STATUS=0
begin
    set @table=''
     select @table=b.IndexTable from Sys_BillName b inner join sys.sysobjects o on b.IndexTable=o.name inner join sys.syscolumns c on o.id=c.id where c.name='CredenceStatus' and BillType=@billtype
    if(isnull(@table,'')='')
    begin
		fetch next from tc into @billtype;
		continue;
    end
    set @sql='update t set CredenceStatus=0 from  '+@table+' t inner join f_split2(@billnumberids,'','') f1 on t.billnumberid=f1.value inner join  f_split2(@billtypes,'','') f2 on f1.id=f2.id and t.billtype=f2.value
    where t.billtype=@billtype'
    exec sp_executesql @sql,N'@billnumberids nvarchar(4000),@billtypes nvarchar(4000),@billtype int',@billnumberids,@billtypes,@billtype;
	fetch next from tc into @billtype;
end
close tc;
deallocate tc;
		select 0  as num
	end";
                // Trim(',') drops the trailing separator, e.g. "5,7," becomes "5,7". If no bill
                // qualified, both strings are empty and the joins match nothing.
                SqlDbParameters dbparams = new SqlDbParameters();
                dbparams.Add("@billnumberids", billnumberids.Trim(','));
                dbparams.Add("@billtypes", billtypes.Trim(','));
                // When any voucher linked to these number/type pairs is posted, the batch returns
                // num 2 and changes nothing. Otherwise it deletes voucher items, then voucher
                // indexes, then relations; the relations go last because the first two deletes
                // find their rows through them. It then loops over each distinct bill type and
                // finds that type's index table in Sys_BillName that has a CredenceStatus column.
                // Types without such a table are skipped, and the rest get CredenceStatus 0
                // through dynamic SQL. Pairs are matched on the f_split2 ID, so number N pairs
                // with type N.
                var tt = db.SelectFirstRow(strSql, dbparams);
                // A num above 0 means a posted voucher was found; 0 means the cleanup ran.
                if (tt.GetValue<int>("num") > 0)
                {
                    resultInfo.Code = "error";
                    // The message tells the user that a posted accounting voucher exists for these
                    // bills.
                    resultInfo.Msg = @"有对应已记账会计凭证";
                };
            }

            return resultInfo;
        }
        /// <summary>
        /// 反核销校验总账状态
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckRedWord(HashObject queryParams)
        {
            // Code is left unset here; every branch below assigns it.
            ResultOutput resultInfo = new ResultOutput();
            // With finance off, the check passes without calling the ledger service.
            if (UserConfigSetting.Finance == false)
            {
                resultInfo.Code = "ok";
                return resultInfo;
            }
            var api = IocInstance.Resolve<IVoucherService>();
            // Asks for the voucher status of the single bill named by billnumberid and billtype in
            // the request.
            ApiResult<VoucherInfo> result = api.GetStatus(new VoucherStatusParams()
            {
                BillNumberId = queryParams.GetValue<int>("billnumberid"),
                BillType = queryParams.GetValue<int>("billtype")
            });
            // Only code 200 counts as success. Any other code returns "error" with Msg left unset,
            // and the ledger message is only logged.
            if (result.code == 200)
            {
                VoucherInfo voucherInfo = result.data;
                if (voucherInfo != null)
                {
                    // Three blocking states are checked in order: posted, reviewed, signed. All
                    // give the same message, made from the type prefix and the voucher number; for
                    // example, type 2 with voucher number 15 gives "收_15".
                    if (voucherInfo.BillState == 3)
                    {
                        resultInfo.Code = "error";
                        resultInfo.Msg = GetCredenceType(voucherInfo.Type) + "_" + voucherInfo.VoucherNo.ToString();
                    }
                    else if (voucherInfo.ReviewedState == 1)
                    {
                        resultInfo.Code = "error";
                        resultInfo.Msg = GetCredenceType(voucherInfo.Type) + "_" + voucherInfo.VoucherNo.ToString();
                    }
                    else if (voucherInfo.SignState == 1)
                    {
                        resultInfo.Code = "error";
                        resultInfo.Msg = GetCredenceType(voucherInfo.Type) + "_" + voucherInfo.VoucherNo.ToString();
                    }
                    else
                    {
                        resultInfo.Code = "ok";
                        resultInfo.Msg = "";
                    }
                }
                else
                {
                    // Null data means the bill has no voucher, so there is nothing blocking.
                    resultInfo.Code = "ok";
                    resultInfo.Msg = "";
                }
            }
            else
            {
                resultInfo.Code = "error";
                this.Logger.Error("总账接口获取总账状态调用失败：" + result.message);
            }
            return resultInfo;
        }

        /// <summary>
        /// Maps the voucher type to its prefix character; unknown types fall into the last case.
        /// </summary>
        string GetCredenceType(int type)
        {
            switch (type)
            {
                case 1:
                    return "记";
                case 2:
                    return "收";
                case 3:
                    return "付";
                default:
                    return "转";
            }
        }
        /// <summary>
        /// 调总账接口更改凭证状态
        /// </summary>
        /// <param name="queryParams"></param>
        [WebMethod]
        public void UpdateCredenceStatus(HashObject queryParams)
        {
            // Read before the try block with a default of 0, so a missing key gives type 0, and
            // type 0 is not in the skip list.
            int billtype = queryParams.GetValue<int>("billtype", 0);
            try
            {
                if (UserConfigSetting.Finance == false)
                {
                    return;
                }
                //23 过账
                // 17，21，206 202 等都是不生成凭证的单据
                if ("17,21,23,206,202,183,703,704,705,209,802,803,809".Split(',').Contains(billtype.ToString()))
                {
                    return;
                }
                using (var db = DbContextFactory.Create())
                {
                    // The same config is read again in BatchUpdateCredence, so the batch path
                    // checks it twice.
                    string configSql = $" SELECT configvalue FROM  dbo.Ac_Config_Financial_Parameter WHERE ConfigKey='AutoAccountingVoucher'";

                    var confVoucher = db.SelectFirstRow(configSql);
                    // A missing config row is treated the same as 0, which turns automatic voucher
                    // generation off.
                    if (confVoucher == null || confVoucher.GetValue<int>("configvalue") == 0)
                    {
                        //不自动生成凭证
                        return;
                    }
                    // Stops before any bill query when no IVoucherService is registered.
                    if (!Galbenia.Dependency.IocManager.Instance.IsRegistered<IVoucherService>())
                    {
                        this.Logger.Error("总账接口错误");
                        return;
                    }
                    SqlDbParameters dbParams = new SqlDbParameters();
                    // These two parameters are bound once and shared by all three selects in the
                    // union below.
                    dbParams.Add("@billnumberid", queryParams.GetValue<int>("billnumberid", 0));
                    dbParams.Add("@billtype", queryParams.GetValue<int>("billtype", 0));
                    //辅助单号
                    List<BillBatchPassInfoDetail> fromlist = db.Query<BillBatchPassInfoDetail>(
                        @"select BillNumberId,BillType from Bill_CredenceIndex where FromBillType=@billtype and FromBillNumberID=@billnumberid
                                                                          union all
                                                                          select BillNumberId, BillType from Bill_FundIndex where FromBillType = @billtype and FromBillNumberID = @billnumberid
                                                                          union all
                                                                          select BillNumberId, BillType from Bill_ARAPIndex where FromBillType = @billtype and FromBillNumberID = @billnumberid"
                        , dbParams).ToList();
                    // A non-empty list means credence, fund or ARAP bills name this bill as their
                    // source. The source bill is then vouchered in the batch together with them
                    // instead of on its own.
                    if (fromlist.Count() > 0)
                    {
                        // Type 16 is not added to the batch; the batch skip list also contains 16.
                        if (queryParams.GetValue<int>("billtype", 0) != 16)
                        {
                            fromlist.Add(new BillBatchPassInfoDetail()
                            {
                                BillNumberID = queryParams.GetValue<int>("billnumberid", 0),
                                BillType = (BillType)queryParams.GetValue<int>("billtype", 0),
                            });
                        }
                        // Passes the open context along, so the batch's config read runs on the
                        // same connection before this using block disposes it.
                        BatchUpdateCredence(fromlist,db);
                    }
                    else
                    {
                        IVoucherService api = IocInstance.Resolve<IVoucherService>();
                        // Single-bill path: one CreateVouchers call with a one-element id array,
                        // summarised by bill number.
                        ApiResult<List<string>> result = api.CreateVouchers(new CreateVoucherParams()
                        {
                            BillType = billtype,
                            BillNumberId = new long[] { queryParams.GetValue<long>("billnumberid", 0L) },
                            SummaryType = VoucherSummaryType.BillNumberId
                        });
                        // The result is only logged; a failed code does not change what the caller
                        // gets back.
                        this.Logger.Info("总账接口:" + result.code + result.message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database, is logged at Info level and not
                // rethrown, so a void caller cannot see the failure.
                this.Logger.Info("总账接口", ex);
            }
        }


        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="list"></param>
        public void BatchUpdateCredence(List<BillBatchPassInfoDetail> list,IDbContext dbContext)
        {
            try
            {
                string configSql = $" SELECT configvalue FROM  dbo.Ac_Config_Financial_Parameter WHERE ConfigKey='AutoAccountingVoucher'";

                // Uses the caller's context and does not dispose it; ownership stays with
                // UpdateCredenceStatus.
                var confVoucher = dbContext.SelectFirstRow(configSql);
                if (confVoucher == null || confVoucher.GetValue<int>("configvalue") == 0)
                {
                    //不自动生成凭证
                    return;
                }

                // Groups the bill numbers by bill type and starts one test call per group. For
                // example, (5, type 11), (6, type 11) and (9, type 45) become 11:[5,6] and 45:[9],
                // so test runs twice.
                var task_list = list.Select(t => new { BillType = (int)t.BillType, t.BillNumberID })
                                     .ToLookup(t => t.BillType, t => t.BillNumberID).Select(t => test(t.Key, t.Select(x => x).ToList(),dbContext))
                                     .ToList();
                // Because test only awaits an already completed task, each call finishes inside
                // ToList above, group by group. WhenAll then only collects the results, and
                // .Result does not wait on real work.
                var aa = Task.WhenAll(task_list).Result;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and BatchUpdateCredence returns normally.
                Logger.Error("批量过账调总账接口错误"+ex.Message);
            }


        }

        /// <summary>
        /// The awaited completed task makes this run synchronously. The skip list here additionally
        /// includes 16. Each bill number is sent in a separate CreateVouchers call.
        /// </summary>
        public async Task<List<string>> test(int billtype, List<long> billnumberidlist, IDbContext dbContext)
        {
            await Task.CompletedTask;

            // Resolved before the registration check below, so resolution happens even when the
            // check later returns null.
            IVoucherService api = IocInstance.Resolve<IVoucherService>();
            if (!Galbenia.Dependency.IocManager.Instance.IsRegistered<IVoucherService>())
            {
                this.Logger.Error("总账接口错误");
                return null;
            }
            // Skipped types return null, which appears in the WhenAll results; BatchUpdateCredence
            // does not read those results.
            if ("17,21,23,206,202,16,183,703,704,705,209,802,803,809".Split(',').Contains(billtype.ToString())) return null;
            foreach (var item in billnumberidlist)
            {
                ApiResult<List<string>> result = api.CreateVouchers(new CreateVoucherParams()
                {
                    BillType = billtype,
                    BillNumberId = new long[] { item },
                    SummaryType = VoucherSummaryType.BillNumberId
                });
                // Only the result code is logged for each bill number; failures do not stop the
                // loop.
                this.Logger.Info("批量过账总账接口:" + result.code);
            }


            // A non-skipped group always returns an empty list once all its calls are made.
            return new List<string>() { };
        }
    }
}
