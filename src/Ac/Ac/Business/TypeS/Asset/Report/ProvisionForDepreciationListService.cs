/*
 * Lists the fixed assets that can be depreciated in the logged-in account set's current period,
 * posts their depreciation, and reverses it. GetList builds the candidate rows. For
 * double-declining and sum-of-years assets that have no schedule yet, it generates yearly
 * schedules, stores them, and reloads once. Depreciation checks the submitted rows, then in one
 * transaction adds the amounts to the asset cards, saves one provision record per asset and posts
 * a summarised voucher. ReverseDepreciation undoes all of this while the voucher is still
 * unbooked. The fields user, period, the period list and the schedule buffer are shared instance
 * state, which the public methods fill before any helper reads them.
 */
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.Asset.Report;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Ac.Model.Enum.Asset;
using Ac.Model.System;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Model.Enum.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Bill;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Tallenex.Model.Asset;

namespace Ac.Business.TypeS.Asset.Report
{
    /// <summary>
    /// s折旧计提
    /// </summary>
    public class ProvisionForDepreciationListService : IProvisionForDepreciationListService
    {
        /// <summary>
        /// Taken once when the instance is built, so every provision record and the voucher header
        /// of a run carry the same stamp.
        /// </summary>
        private DateTime createDate = DateTime.Now;
        /// <summary>
        /// Set by Depreciation, GetList and ReverseDepreciation, then read by the save and voucher
        /// helpers for SID and UserID.
        /// </summary>
        private LoginUserModel user = null;
        /// <summary>
        /// 会计期间
        /// </summary>
        private Ac_Bas_Period_Cache period = null;
        /// <summary>
        /// 计提折旧
        /// </summary>
        /// <returns></returns>
        public ObjResult<bool> Depreciation(List<ProvisionForDepreciationListDto> par)
        {
            // Both public write methods refuse to work until the general ledger has been opened
            // for the account set.
            user = LoginUserInfo.GetUserInfo();
            if (!PeriodService.IsAccountOpening(user.SID))
                return ObjResult<bool>.Error("总账未开账，不能进行该操作！");

            // Stored in the field so ProvisionDepreciationSave and CreateVoucher stamp the same
            // year, month and end date.
            period = CachePeriod.GetData(user.SID);

            try
            {
                var ids = par.Select(p => p.AsId).ToArray();
                // Finds which of the submitted assets already have a provision record for this
                // year and month, so one period is never depreciated twice.
                var depreciationList = DbManger.Queryable<Ac_Bill_Asset_Provision_Depreciation_Db>().Where(p => p.FYear == period.FYear && p.FMonth == period.FMonth
                && ids.Contains(p.AsId)).Select(p => p.AsId).ToArray();
                // Keyed by asset id; ids missing from the table simply have no entry and are
                // reported below.
                var dbIndexList = DbManger.GetList<Ac_Bas_Asset_Index_Db>(ids).ToDictionary(p => p.Id, p => p);
                var sb = new StringBuilder();
                // Any earlier provision in this period stops the whole batch at once; the per-row
                // checks below are not run.
                if (depreciationList.Length > 0)
                {
                    foreach (var item in depreciationList)
                    {
                        if (dbIndexList.ContainsKey(item))
                            sb.Append($"\r\n资产名称【{dbIndexList[item].FullName}】，本期已折旧，不能计提折旧，请确认！");
                    }
                    return ObjResult<bool>.Error(sb.ToString());
                }
                // Every failing row adds a line to one message, so the user sees all problems
                // together and nothing is written if any row fails.
                foreach (var item in par)
                {
                    if (!dbIndexList.ContainsKey(item.AsId))
                    {
                        sb.Append($"\r\n资产【{item.AsId}】不存在，不能计提折旧，请确认！");
                        continue;
                    }
                    if (dbIndexList.ContainsKey(item.AsId))
                    {
                        var indexInfo = dbIndexList[item.AsId];
                        // Zero counts as invalid here, so an asset whose schedule produced no
                        // amount cannot be posted.
                        if (item.CurrentDepreciationTotal <= 0)
                        {
                            sb.Append($"\r\n资产名称【{indexInfo.FullName}】，本期折旧为空或小于0，不能计提折旧，请确认！");
                            continue;
                        }
                        if (indexInfo.NetValue <= 0)
                        {
                            sb.Append($"\r\n资产名称【{indexInfo.FullName}】，净值为<=0，不能计提折旧，请确认！");
                            continue;
                        }
                        // The amount may equal the stored net value but not exceed it, e.g. net
                        // 100 allows 100 and rejects 100.01.
                        if (item.CurrentDepreciationTotal > indexInfo.NetValue)
                        {
                            sb.Append($"\r\n资产名称【{indexInfo.FullName}】，本期折旧额>该资产的净额,不能计提折旧，请确认");
                            continue;
                        }
                        // Remaining workload is the expected total less initial and opened usage,
                        // e.g. 1000 − 200 − 300 leaves 500, so a CurrentWorkload of 501 is
                        // rejected.
                        if (indexInfo.DepreciationType == DepreciationType.Workload 
                            && item.CurrentWorkload > (indexInfo.ExpectWorkload - indexInfo.IniExpectWorkload - indexInfo.OpenExpectWorkload))
                        {
                            sb.Append($"\r\n资产名称【{indexInfo.FullName}】，本期工作量>该资产的剩余工作量,不能计提折旧，请确认");
                            continue;
                        }
                    }
                }
                var message = sb.ToString();
                if (!message.IsNullOrEmpty())
                    return ObjResult<bool>.Error(message);
                // The asset update, the provision records and the voucher succeed or fail
                // together; any exception rolls all three back.
                DbManger.BizDb.Ado.BeginTran();
                DbDepreciationUpdateAssetInfo(par);
                ProvisionDepreciationSave(par);
                CreateVoucher(par);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception e)
            {
                DbManger.BizDb.Ado.RollbackTran();
                LogTools.Error(e, "计提折旧保存失败");
                return ObjResult<bool>.Error("计提折旧保存失败");
            }
            return new ObjResult<bool>(true);
        }
        /// <summary>
        /// 计提折旧中同步更新资产卡片中的信息
        /// </summary>
        /// <param name="par"></param>
        private void DbDepreciationUpdateAssetInfo(List<ProvisionForDepreciationListDto> par)
        {
            var sb = new StringBuilder(10000);
            // Each submitted row becomes one literal select in a derived table joined on asset id,
            // and each matched card gains the period's amount and workload and one more computed
            // month.
            sb.AppendLine(@" update A set 
            a.OpenDepreciationTotal = a.OpenDepreciationTotal + b.CurrentDepreciationTotal,
            a.OpenExpectWorkload = a.OpenExpectWorkload + b.CurrentWorkload ,
            a.OpenComputeMonth = a.OpenComputeMonth + 1 
            from Ac_Bas_Asset_Index A
            inner join( ");
            // Rows after the first are prefixed with union all, so the pieces form a single
            // derived table.
            for (int i = 0; i < par.Count(); i++)
            {
                sb.AppendLine($@" {(i == 0 ? string.Empty : " union all ")} select {par[i].AsId} as id, {par[i].CurrentDepreciationTotal} as CurrentDepreciationTotal, {par[i].CurrentWorkload} as CurrentWorkload ");
            }
            sb.AppendLine(@" ) b  on a.Id = b.id ");
            DbManger.Ado.ExecuteCommand(sb.ToString());
        }

        /// <summary>
        /// 计提折旧保存记录
        /// </summary>
        /// <param name="par"></param>
        private void ProvisionDepreciationSave(List<ProvisionForDepreciationListDto> par)
        {
            // One record per submitted row; ReverseDepreciation later joins on these records to
            // subtract the same amounts, so the saved values must match what was added to the
            // card.
            var depreciationList = new List<Ac_Bill_Asset_Provision_Depreciation_Db>(par.Count);
            for (int i = 0; i < par.Count; i++)
            {
                var model = par[i];
                depreciationList.Add(new Ac_Bill_Asset_Provision_Depreciation_Db()
                {
                    Id = IdTools.NextId(),
                    Sid = user.SID,
                    FYear = period.FYear,
                    FMonth = period.FMonth,
                    AsId = model.AsId,
                    DepreciationTotal = model.CurrentDepreciationTotal,
                    WorkloadTotal = model.CurrentWorkload,
                    CreateId = user.UserID,
                    CreateDate = createDate,
                    DepreciationSource = model.DepreciationSource,
                });
            }

            DbManger.InsertableList(depreciationList);
        }

        /// <summary>
        /// 计提凭证
        /// </summary>
        /// <param name="par"></param>
        private void CreateVoucher(List<ProvisionForDepreciationListDto> par)
        {
            // Collects both the accumulated-depreciation and the expense account ids, so one query
            // fetches all the department-check flags.
            var aids = par.Select(p => (int)p.DepreciationAid).Union(par.Select(p => (int)p.AllocationAid)).Distinct().ToArray();
            // Only Id and CheckDepartment are loaded; an account id absent from the table throws
            // on the dictionary lookup below, which rolls back the whole run.
            var accounts = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => aids.Contains(p.Id)).Select(p => new Ac_Bas_Account_Db() { Id = p.Id, CheckDepartment = p.CheckDepartment }).ToList().ToDictionary(p => p.Id, p => p);

            // The voucher is dated at the end of the current period and tagged with the assets
            // source type, which ReverseDepreciation uses to find it.
            var index = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Original,
                Comment = "固定资产计提折旧生成",
                SourceType = (byte)BillSourceType.Assets,
                BillDate = period.FEndData,
                CreateDate = createDate,
                CreateId = user.UserID,
                Sid = user.SID,
                FYear = period.FYear,
                FMonth = period.FMonth,
            };
            // Each asset yields two lines: a credit of the amount to DepreciationAid and a debit
            // of the same amount to AllocationAid.
            var items = new List<Ac_Bill_Voucher_Item_Db>(par.Count * 2);
            for (int i = 0; i < par.Count; i++)
            {
                var model = par[i];
                // The department is kept only when the account checks departments; otherwise it is
                // 0, so those lines merge across departments.
                items.Add(new Ac_Bill_Voucher_Item_Db
                {
                    Aid = model.DepreciationAid,
                    Did = accounts[model.DepreciationAid].CheckDepartment ? model.Did : 0,
                    LoanTotal = model.CurrentDepreciationTotal,
                });
                items.Add(new Ac_Bill_Voucher_Item_Db
                {
                    Aid = model.AllocationAid,
                    Did = accounts[model.AllocationAid].CheckDepartment ? model.Did : 0,
                    BorrowTotal = model.CurrentDepreciationTotal,
                });
            }
            // Debits and credits are grouped separately by account and department and summed. For
            // example, assets of 100 and 50 sharing both accounts with no department check give
            // one 150 debit and one 150 credit line.
            items = items.Where(p => p.BorrowTotal != 0/*借方不为空*/).GroupBy(p => new { p.Aid, p.Did })
                .Select(p => new Ac_Bill_Voucher_Item_Db() { Aid = p.Key.Aid, Did = p.Key.Did, BorrowTotal = p.Sum(s => s.BorrowTotal), Total = p.Sum(s => s.BorrowTotal), Comment = "计提折旧费用" })
                .Union(items.Where(p => p.LoanTotal != 0/*贷方不为空*/).GroupBy(p => new { p.Aid, p.Did })
                .Select(p => new Ac_Bill_Voucher_Item_Db() { Aid = p.Key.Aid, Did = p.Key.Did, LoanTotal = p.Sum(s => s.LoanTotal), Total = p.Sum(s => s.LoanTotal), Comment = "计提折旧费用" }))
                .ToList();

            // The voucher is added through the voucher service inside the transaction opened by
            // Depreciation.
            var service = IocManager.Resolve<IVoucherBillService>();
            service.AddVoucher(new VoucherAddDto()
            {
                Index = index,
                ListDetails = items,
            });
        }
        /// <summary>
        /// 获取折旧计提列表
        /// </summary>
        public List<ProvisionForDepreciationListDto> GetList()
        {
            // The null-coalescing keeps values already set by an earlier call, including the
            // recursive reload below.
            user = user ?? LoginUserInfo.GetUserInfo();
            period = period ?? CachePeriod.GetData(user.SID);
            // The current fiscal year's periods ordered by month; CreateYearData searches them by
            // date range.
            currentYearPeriodList = currentYearPeriodList ?? ObjectMapper.MappingList<Ac_Bas_Period_Dto>(DbManger.GetList<Ac_Bas_Period_Db>(p => p.FYear == period.FYear).OrderBy(p => p.FMonth));
            // Maps period number to period so CreateYearData can fetch the start and end dates of
            // any month.
            monthDic = currentYearPeriodList.ToDictionary(p => (int)p.FMonth, p => p);
            // Joins each asset to its class, to this period's provision record, and to the
            // schedule year whose range holds the period start. It keeps only assets that still
            // have months or workload left, are not manual, are Normal or Inventory, and were
            // posted before this period, or during it when the class depreciates in the posting
            // month. The current amount comes from an existing provision record; otherwise it
            // comes from the schedule, where MonthTotal1 applies only from that schedule year's
            // last month.
            var list = DbManger.BizDb.Queryable<Ac_Bas_Asset_Index_Db, Ac_Bas_Asset_Class_Db, Ac_Bill_Asset_Provision_Depreciation_Db, Ac_Data_Asset_Depreciation_Db>((main, assetClass, depreciation, drpData) =>
               new object[] {
                   JoinType.Inner,main.ClassId==assetClass.Id,
                   JoinType.Left,main.Id==depreciation.AsId && depreciation.FYear==period.FYear && depreciation.FMonth==period.FMonth,
                   JoinType.Left,main.Id==drpData.AsId && period.FbeginData>=drpData.FbeginData && period.FbeginData<=drpData.FEndData,
               }).Where((main, assetClass, depreciation, drpData) => (main.DepreciationType != DepreciationType.Workload &&
               (main.IniComputeMonth + main.OpenComputeMonth < main.UsageMonth)) || (main.DepreciationType == DepreciationType.Workload
               && (main.IniExpectWorkload + main.OpenExpectWorkload < main.ExpectWorkload)))
                .Where(main => main.DepreciationType != DepreciationType.Manual)
                .Where((main, assetClass) => (main.PostingDate < period.FbeginData) || (main.PostingDate >= period.FbeginData && main.PostingDate <= period.FEndData && assetClass.DepreciationPolicy == true))
                .Where(main => new AssetStateType[] { AssetStateType.Normal, AssetStateType.Inventory }.Contains((AssetStateType)main.AssetState))
                .Select((main, assetClass, depreciation, drpData) => new ProvisionForDepreciationListDto()
                {
                    Id = depreciation.Id,
                    AsId = main.Id,
                    IsDepreciation = depreciation.Id > 0 ? 1 : 0,
                    UserCode = main.UserCode,
                    FullName = main.FullName,
                    PostingDate = main.PostingDate,
                    ClassId = main.ClassId,
                    UserName = main.UserName,
                    Did = main.Did,
                    DepreciationType = main.DepreciationType,
                    ResidualsRate = main.ResidualsRate,
                    ResidualsRateValue = main.ResidualsRateValue,
                    UsageMonth = main.UsageMonth,
                    IniComputeMonth = main.IniComputeMonth,
                    OpenComputeMonth = main.OpenComputeMonth,
                    OriginalTotal = main.OriginalTotal,
                    NetValue = main.OriginalTotal - main.IniDepreciationTotal - main.OpenDepreciationTotal - main.IniImpairmentProvision - main.OpenImpairmentProvision,
                    IniDepreciationTotal=main.IniDepreciationTotal,
                    OpenDepreciationTotal = main.OpenDepreciationTotal,
                    CountDepreciationTotal=main.IniDepreciationTotal+main.OpenDepreciationTotal,
                    InputTax = main.InputTax,
                    MonthlyDepRate = main.MonthlyDepRate,
                    MonthlyDepTotal = main.MonthlyDepTotal,
                    ExpectWorkload = main.ExpectWorkload,
                    IniExpectWorkload = main.IniExpectWorkload,
                    OpenImpairmentProvision = main.OpenImpairmentProvision,
                    CountExpectWorkload=main.IniExpectWorkload+main.OpenExpectWorkload,
                    ClassFullName = assetClass.FullName,
                    DepreciationPolicy = assetClass.DepreciationPolicy,
                    DepreciationAid = main.DepreciationAid,
                    AllocationAid = main.AllocationAid,
                    Total1=(DepreciationType)main.DepreciationType== DepreciationType.Workload?main.ExpectWorkload:(decimal)main.UsageMonth,
                    Total2=(DepreciationType)main.DepreciationType == DepreciationType.Workload ? main.IniExpectWorkload+main.OpenExpectWorkload : (decimal)(main.IniComputeMonth + main.OpenComputeMonth),
                    CurrentDepreciationTotal = depreciation.Id > 0 ? depreciation.DepreciationTotal : (period.FbeginData < drpData.FbeginData1 ? drpData.MonthTotal : drpData.MonthTotal1),
                    CurrentWorkload = depreciation.Id > 0 ? depreciation.WorkloadTotal : 0,
                    DepreciationSource = depreciation.Id > 0 ? depreciation.DepreciationSource : 0,
                    CountImpairmentProvision=main.IniImpairmentProvision+main.OpenImpairmentProvision,
                }).ToList();
            // Only rows not yet provisioned in this period have their amount and used count filled
            // in here.
            foreach (var item in list)
            {
                if(item.IsDepreciation!=1)
                {
                    // Static and Dynamic assets always use the fixed monthly amount held on the
                    // card instead of a schedule value.
                    if (item.DepreciationType == DepreciationType.Static || item.DepreciationType == DepreciationType.Dynamic)
                        item.CurrentDepreciationTotal = item.MonthlyDepTotal;

                    // For workload assets the used count is workload, otherwise months, mirroring
                    // Total2.
                    if (item.DepreciationType == DepreciationType.Workload)
                        item.CountComputeMonth = item.IniExpectWorkload + item.OpenExpectWorkload;
                    else
                        item.CountComputeMonth = item.IniComputeMonth+ item.OpenComputeMonth;
                    // Rows without a schedule get one generated; after the first save no more are
                    // generated.
                    if (!isSave)
                        DepreciationDataProcessing(item);
                }
            }
            // New schedules are inserted once and the list is rebuilt, so the join can now supply
            // their amounts; isSave stops a second round of recursion.
            if (!isSave && dbDepreciationList.Count>0)
            {
                DbManger.InsertableList(dbDepreciationList);
                isSave = true;
                list = this.GetList();
            }
                
            // Fills DFullName from Did using the department basic data.
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
            return list;
        }

        /// <summary>
        /// Set once generated schedules are stored, so GetList recurses at most once per instance.
        /// </summary>
        private bool isSave = false;
        /// <summary>
        /// Filled by GetList before DepreciationDataProcessing runs; CreateYearData needs it
        /// non-null.
        /// </summary>
        private List<Ac_Bas_Period_Dto> currentYearPeriodList = null;
        /// <summary>
        /// Rebuilt on each GetList call from the current year's periods, keyed by FMonth.
        /// </summary>
        private Dictionary<int, Ac_Bas_Period_Dto> monthDic = null;

        /// <summary>
        /// 反计提折旧
        /// </summary>
        public ObjResult<bool> ReverseDepreciation()
        {
            user = LoginUserInfo.GetUserInfo();
            if (!PeriodService.IsAccountOpening(user.SID))
                return ObjResult<bool>.Error("总账未开账，不能进行该操作！");

            // Uses a local copy instead of the field; only user is written to instance state here.
            var period = CachePeriod.GetData(user.SID);
            //检验是否有已经记账的折旧计提凭证
            if (DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Where(p => p.Sid == user.SID && p.FYear == period.FYear && p.FMonth == period.FMonth && p.SourceType == (byte)BillSourceType.Assets && p.BillState == BillState.Book).Any())
                return ObjResult<bool>.Error("当前期间折旧凭证已在总账记账，不能反计提折旧，请确认！");
            //检验当期是否已经计提折旧
            if (!DbManger.Queryable<Ac_Bill_Asset_Provision_Depreciation_Db>().Where(p => p.Sid == user.SID && p.FYear == period.FYear && p.FMonth == period.FMonth).Any())
                return ObjResult<bool>.Error("本期还未计提折旧，不能执行反计提折旧操作，请确认！");
            try
            {
                // The update must run before the provision records are deleted, because it reads
                // their amounts through the join.
                DbManger.BizDb.Ado.BeginTran();
                //删除未记账的折旧计提凭证
                DbManger.Deleteable<Ac_Bill_Voucher_Index_Db>(p => p.Sid == user.SID && p.FYear == period.FYear && p.FMonth == period.FMonth
                && p.SourceType == (byte)BillSourceType.Assets && p.BillState != BillState.Book);
                //回写资产累计折旧额
                string sql = @" update A set 
                        a.OpenDepreciationTotal = a.OpenDepreciationTotal - b.DepreciationTotal,
                        a.OpenExpectWorkload = a.OpenExpectWorkload - b.WorkloadTotal ,
                        a.OpenComputeMonth = a.OpenComputeMonth - 1 
                        from Ac_Bas_Asset_Index A
                        inner join Ac_Bill_Asset_Provision_Depreciation b  on a.Id = B.AsId
                        where b.Sid = @varSid AND b.FYear = @varFYear AND b.FMonth = @varFMonth";
                DbManger.Ado.ExecuteCommand(sql, new { varSid = user.SID, varFYear = period.FYear, varFMonth = period.FMonth });
                //删除本期折旧计提数据
                DbManger.Deleteable<Ac_Bill_Asset_Provision_Depreciation_Db>(p => p.Sid == user.SID && p.FYear == period.FYear && p.FMonth == period.FMonth);
                // Only unbooked vouchers were deleted; the earlier check ensures no booked one
                // exists.
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception e)
            {
                DbManger.BizDb.Ado.RollbackTran();
                LogTools.Error(e, "反计提折旧失败");
                return ObjResult<bool>.Error("反计提折旧失败");
            }
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Only these two methods get generated schedules; the others never reach the schedule
        /// builders.
        /// </summary>
        private static readonly DepreciationType[] depreciationTypeArr = new[] { DepreciationType.Double, DepreciationType.YearCount };
        /// <summary>
        /// Holds schedule rows produced during GetList until they are inserted in one batch.
        /// </summary>
        private readonly List<Ac_Data_Asset_Depreciation_Db> dbDepreciationList = new List<Ac_Data_Asset_Depreciation_Db>();
        /// <summary>
        /// 折旧数据处理
        /// </summary>
        /// <param name="model"></param>
        public void DepreciationDataProcessing(ProvisionForDepreciationListDto model)
        {
            // Skips rows that already have an amount, other methods, and lives under one year.
            if (model.CurrentDepreciationTotal != 0 || !depreciationTypeArr.Contains(model.DepreciationType) || model.UsageMonth < 12)
                return;
            if (model.DepreciationType == DepreciationType.Double)
            {
                DepreciationDoubleBalance(model);
                return;
            }
            if (model.DepreciationType == DepreciationType.YearCount)
            {
                DepreciationSumOfYear(model);
                return;
            }
        }

        /// <summary>
        /// 双倍余额法
        /// </summary>
        /// <param name="model"></param>
        private void DepreciationDoubleBalance(ProvisionForDepreciationListDto model)
        {
            // Needs at least two whole years, because the last two years share one averaged
            // amount.
            if (model.DepreciationType !=DepreciationType.Double || model.UsageMonth < 24 || model.UsageMonth % 12 != 0)
                return;
            // One row per schedule year, numbered from 1; an empty list leaves nothing to compute.
            var list = CreateYearData(model);
            decimal rate = 0, total = 0, result = 0;
            var isLast = false;
            //2/(折旧年限/12)
            rate = Math.Round(2 / ((decimal)model.UsageMonth / 12.0m), 2);
            // Each pass computes the year before i, so the final year is written only in the
            // isLast branch.
            for (int i = 1; i < list?.Count; i++)
            {
                var lastModel = list[i - 1];
                isLast = i == list.Count - 1;
                // In the second-to-last year, the balance less residual value and impairment is
                // split evenly over the last two years. For example, cost 10000, residual 500, 60
                // months and rate 0.40 give 4000, 2400 and 1440, then 830 for each of years 4 and
                // 5.
                if (isLast)
                    result = ((model.OriginalTotal - total - (model.ResidualsRateValue + model.CountImpairmentProvision)) / 2).ToTotal();
                else
                    result = ((model.OriginalTotal - total) * rate).ToTotal();
                total += result;
                lastModel.YearTotal = result;
                lastModel.MonthTotal = (result / 12.0m).ToTotal();
                // Earlier years let the twelfth month take the remainder, so the twelve months add
                // up to the yearly total.
                lastModel.MonthTotal1 = isLast ? lastModel.MonthTotal : lastModel.YearTotal - lastModel.MonthTotal * 11;
                if (isLast)//最后一年要处理最后一年的尾差
                {
                    // The second-to-last year uses the plain monthly amount throughout, and the
                    // final year's last month absorbs the rounding left over from 23 equal months.
                    var lastYearModel = list[i];
                    lastYearModel.YearTotal = lastModel.YearTotal;
                    lastYearModel.MonthTotal = lastModel.MonthTotal;
                    lastYearModel.MonthTotal1 = result * 2 - lastModel.MonthTotal * 23;
                }
            }

            // Rows are buffered here and inserted by GetList.
            dbDepreciationList.AddRange(list);
        }


        /// <summary>
        /// 年数总和法
        /// </summary>
        /// <param name="model"></param>        
        private void DepreciationSumOfYear(ProvisionForDepreciationListDto model)
        {
            if (model.DepreciationType !=DepreciationType.YearCount || model.UsageMonth < 12 || model.UsageMonth % 12 != 0)
                return;

            var list = CreateYearData(model);

            // mulitSum is the sum of year digits, e.g. 60 months gives 5 × 6 / 2 = 15, while
            // monthSum starts at the number of schedule years and falls by one each year.
            decimal monthSum = list.Count, mulitSum = model.UsageMonth / 12 * (model.UsageMonth / 12 + 1) / 2;
            decimal total = 0;
            foreach (var item in list)
            {
                // The depreciable base, cost less residual value and impairment, is set on the
                // first pass and reused for every year.
                if (total == 0)
                    total = model.OriginalTotal - model.ResidualsRateValue - model.CountImpairmentProvision;
                // With 5 years the rates are 0.3333, 0.2667, 0.2, 0.1333 and 0.0667, so a base of
                // 9500 gives 3166.35 in year 1.
                item.YearRate = Math.Round(monthSum / (decimal)mulitSum, 4);
                item.YearTotal = (total * item.YearRate).ToTotal();
                // The monthly rate is rounded separately, so twelve monthly amounts need not equal
                // the year total; MonthTotal1 below makes up the difference in the last month.
                item.MonthRate = Math.Round(item.YearRate / 12, 4);
                item.MonthTotal = (total * item.MonthRate).ToTotal();
                item.MonthTotal1 = item.YearTotal - item.MonthTotal * 11;
                monthSum--;
            }
            dbDepreciationList.AddRange(list);
        }

        /// <summary>
        /// Builds one row per year of life, each covering twelve periods starting in the month
        /// depreciation begins, with dates shifted by year relative to the current fiscal year.
        /// </summary>
        private List<Ac_Data_Asset_Depreciation_Db> CreateYearData(ProvisionForDepreciationListDto model)
        {
            var list = new List<Ac_Data_Asset_Depreciation_Db>();
            var postingDate = model.PostingDate;
            // The 29th of February is turned into the 28th, so moving it into a non-leap year
            // below cannot throw.
            postingDate = (postingDate.Month == 2 && postingDate.Day == 29) ? new DateTime(postingDate.Year, 2, 28) : postingDate;
            // Finds the current-year period that holds the posting date; only the month number of
            // that period is used later.
            var pericodDto = currentYearPeriodList.FirstOrDefault(p => p.FbeginData <= postingDate && postingDate <= p.FEndData);
            int direction = 0;
            if (pericodDto == null)
            {
                // A posting date from another year is moved into the fiscal year's calendar year,
                // keeping its month and day, and searched again.
                postingDate = new DateTime((int)period.FYear, postingDate.Month, postingDate.Day);
                pericodDto = currentYearPeriodList.FirstOrDefault(p => p.FbeginData <= postingDate && postingDate <= p.FEndData);
                if (pericodDto == null)
                {
                    // If the fiscal periods reach into the next calendar year, the date is tried
                    // there; direction then pulls beginDate back one year.
                    postingDate = new DateTime(period.FYear + 1, postingDate.Month, postingDate.Day);
                    pericodDto = currentYearPeriodList.FirstOrDefault(p => p.FbeginData <= postingDate && postingDate <= p.FEndData);
                    direction = 1;
                }
                // When no period matches, an empty schedule is returned and the asset gets no
                // generated amounts.
                if (pericodDto == null)
                    return list;
            }
            int month = pericodDto.FMonth,
                endMonth = 0,
                index = 0;

            // If the class does not depreciate in the posting month, depreciation starts in the
            // following month, with December wrapping to January.
            if (!model.DepreciationPolicy)//不计提折旧
                month = month == 12 ? 1 : month + 1;
            // Each schedule year ends in the month before it starts, e.g. a start in 7 ends in 6
            // and a start in 1 ends in 12.
            endMonth = month - 1 == 0 ? 12 : month - 1;
            // Years between the posting year and the current fiscal year, often negative, used as
            // the shift for the first schedule row.
            index = model.PostingDate.Year - period.FYear;
            var beginDate = monthDic[month].FbeginData;
            var endDate = monthDic[endMonth].FEndData;
            var beginDate1 = monthDic[endMonth].FbeginData;

            //修改日期
            beginDate = DateProcess(-direction, beginDate);
            // A start after the end means the year wraps past the fiscal year end, so the end
            // month and the last-month start are moved one year forward.
            if (beginDate > endDate)
            {
                endDate = DateProcess(1, endDate);
                beginDate1 = DateProcess(1, beginDate1);
            }
            // FYear on these rows is the ordinal year of life, not a calendar year.
            for (int i = 1; i <= model.UsageMonth / 12; i++)
            {
                var data = new Ac_Data_Asset_Depreciation_Db()
                {
                    Id = IdTools.NextId(),
                    AsId = model.AsId,
                    FYear = i,
                    FbeginData = index == 0 ? beginDate : DateProcess(index, beginDate),
                    FEndData = index == 0 ? endDate : DateProcess(index, endDate),
                    FbeginData1 = index == 0 ? beginDate1 : DateProcess(index, beginDate1)
                };
                list.Add(data);
                index++;
            }
            return list;
        }

        /// <summary>
        /// Shifts a date by the given number of years while keeping a date at the end of February
        /// at the end of February, so the 28th moved into a leap year becomes the 29th.
        /// </summary>
        private DateTime DateProcess(int year, DateTime date)
        {
            if (date.Month == 2 && date.Day >= 28)
            {
                return new DateTime(date.Year + year, 2, DateTime.IsLeapYear(date.Year + year) ? 29 : 28);
            }
            return date.AddYears(year);
        }
    }
}
