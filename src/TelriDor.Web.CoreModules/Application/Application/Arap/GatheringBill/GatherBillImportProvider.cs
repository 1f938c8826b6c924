/*
 * Imports gathering (receipt) bills from spreadsheet groups, where each WholeIndexModelGather is
 * one bill whose DetailNum rows occupy consecutive positions in a flat result list. Verify calls
 * CheckBillDetail on every group, which stops at the first bad row and leaves a message and
 * optional row index on the group, then writes one ResultData per detail row. SaveExcelData skips
 * groups whose ErrMsg is set, turns the rest into GatheringBillEntity through MapperModel and
 * PackageModel, and saves each through the domain service. Both methods depend on the running row
 * counter matching this group-by-group row layout. The inherited dbContext serves both the row
 * lookups and the saves.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.GatheringBill
{
    /// <summary>
    /// Registered under a name so the import framework can resolve it by that name, and as
    /// transient, so each resolution gets a fresh instance.
    /// </summary>
    [IocServiceNamed("GatherBillImportProvider")]
    public class GatherBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Performs the save of each packaged bill in SaveExcelData; its result decides the message
        /// written for every row of that bill.
        /// </summary>
        private IGatheringBillDomainService domainService;
        /// <summary>
        /// Builds the header, user-define and detail entities in MapperModel, creating
        /// attribute-based maps on each call.
        /// </summary>
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Defaults to the container's shared log; only exceptions caught in SaveExcelData are
        /// written to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public GatherBillImportProvider(IGatheringBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper= mapper;
        }

        /// <summary>
        /// resultList is written by index, so it must already hold at least the sum of all
        /// DetailNum entries. log is the flat row position. Example: groups with DetailNum 2 (in
        /// error) and 3 (valid) leave positions 0 and 1 untouched and write positions 2 to 4.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            int log = 0;
            try
            {
                // If data is not this list type, the cast yields null and list.Count throws; the
                // catch then marks every row from position 0 as failed.
                List<WholeIndexModelGather> list = data as List<WholeIndexModelGather>;
                for (int j = 0; j < list.Count; j++)
                {
                    if (!string.IsNullOrEmpty(((WholeIndexModelBase)list[j]).ErrMsg))
                    {
                        // Skipping the group's rows keeps later groups aligned with their own
                        // positions, and the earlier results for these rows stay as they were.
                        log += list[j].DetailNum;
                        continue;
                    }
                    GatheringBillEntity gatherBillEntity = MapperModel(list[j]);
                    // calcType must have a value here, otherwise Value throws and the catch marks
                    // the rows from this group onward as failed.
                    PackageModel(gatherBillEntity, list[j].calcType.Value);

                    // Each bill is saved on its own, so bills saved before a later exception stay
                    // saved and keep their results.
                    var returnObj = domainService.ImportBill(dbContext, gatherBillEntity);
                    string msg = "导入验证失败!";
                    if (returnObj.IsSuccess())
                    {
                        msg = "";
                    }
                    else { msg = returnObj.Msg; }
                    // Every row of the group gets the same outcome: an empty message with ReturnID
                    // 0 on success, or the domain message with -2 on failure.
                    for (int i = 0; i < list[j].DetailNum; i++)
                    {
                       

                        resultList[log] = new ResultData() { ErrMsg = msg, ReturnID = returnObj.IsSuccess() ? 0 : -2, RowID = log };
                        log++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // Everything from the current position to the end is marked failed, including rows
                // of groups never reached and rows already skipped for errors.
                for (int i = log; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// 包装model数据为标准Bill数据
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="ct"></param>
        public void PackageModel(GatheringBillEntity bill, int ct)
        {
            if (bill == null) return;

            // ct 0 uses Rate as is; any other value uses its reciprocal. Example: Rate 4 and ct 1
            // give 0.25, so NPreferenceMoney 100 becomes 25 before ToTotal. A null Rate makes
            // crate null and crate.Value throws; a Rate of 0 with ct not 0 throws on division.
            decimal? crate = ct == 0 ? bill.Rate : 1 / bill.Rate;

            bill.BillNumberId = -1;
            bill.BillType = BillType.GATHERING_VCHTYPE;
            bill.Draft = true;//默认是草稿
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            // Header totals are recomputed from the detail lines and replace any mapped values.
            bill.NTotalMoney = bill.Details.Sum(t => t.NTotal);
            bill.TotalMoney = bill.Details.Sum(t => t.Total);
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.PreferenceMoney = (bill.NPreferenceMoney * crate.Value).ToTotal();

            // BillDetails always starts empty for an imported bill.
            bill.BillDetails = new List<CompleteTotalByBillEntity>();
            int key1 = 0;
            foreach (var item in bill.Details)
            {
                // Order links are cleared, so no imported line points to a source order.
                item.OrderBillId = 0;
                item.OrderBillNumberID = 0;

                // Details and user-define details each get their own zero-based row index in list
                // order, matching the order MapperModel built them in.
                item.__RowIndex = key1;
                key1++;
            }
            int key2 = 0;
            foreach (var item in bill.UserDefineDetail)
            {

                item.__RowIndex = key2;
                key2++;
            }
        }
        //校验数据规则
        public override List<ResultData> Verify(object data)
        {
            // Produces exactly DetailNum results per group. log is a one-based group number shared
            // by all rows of that group.
            List<ResultData> resultDatas = new List<ResultData>();

            List<WholeIndexModelGather> list = data as List<WholeIndexModelGather>;
            int log = 1;
            foreach (var item in list)
            {
                //校验表体明细
                CheckBillDetail(item.list, item);
                // 验证导入数据是否有正确
                if (!string.IsNullOrEmpty(item.ErrMsg))
                {
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // With ErrNum set, only the row at that zero-based index gets the specific
                        // message and the others get the generic one. Example: DetailNum 3 and
                        // ErrNum 1 give generic, specific, generic. Without ErrNum, every row gets
                        // ErrMsg.
                        string errMsg = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        if (item.ErrNum != null && i == item.ErrNum) { errMsg = item.ErrMsg; }
                        ResultData result = new ResultData(log, -2, errMsg);
                        resultDatas.Add(result);
                    }
                }
                else
                {
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        resultDatas.Add(new ResultData(log, 0, ""));
                    }
                }

                log++;
            }
            return resultDatas;
        }
        public void CheckBillDetail(List<WholeBillModelGather> list, WholeIndexModelGather group)
        {
            // A group that already has an error is left unchanged.
            if (string.IsNullOrEmpty(((WholeIndexModelBase)group).ErrMsg))
            {
                IDbContext dbConnection = dbContext;
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                int rowIndex = 0;
              
                // When PassOneDay is configured, a bill date other than today fails the whole
                // group. No ErrNum is set, so every row shows this message.
                bool flag = UserConfigSetting.PassOneDay
                    && !((WholeIndexModelBase)group).BillDate.ConverterDate(DateTime.Now).Equals(DateTime.Now.Date);
                if (flag)
                {
                    ((WholeIndexModelBase)group).ErrMsg = "系统配置录单日期必须与当前日期一致";
                    return;
                }

                foreach (WholeBillModelGather item in list)
                {
                    SqlDbParameters accountParams = new SqlDbParameters();
                    accountParams.Add("@aid", item.AId);
                    // Rows pass outright when the account's typename is "B" or its usercode is
                    // "2131". Otherwise only usercode "2181" continues, and it then needs a valid
                    // card.
                    var accountRow = dbConnection.SelectFirstRow("select UserCode,TypeName from Ac_Items where AId=@aid", accountParams);
                    string typename = accountRow.GetValue<string>("typename");
                    string usercode = accountRow.GetValue<string>("usercode");
                    if (typename != "B" && usercode != "2131")
                    {
                        if (usercode != "2181")
                        {
                            ((WholeIndexModelBase)group).ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的账户信息必须是现金、银行类或者预收资金！", rowIndex + 1);
                            ((WholeIndexModelBase)group).ErrNum = rowIndex;
                            return;
                        }
                        // The card branch is allowed only when IsStandardMoney is 1.
                        if (group.IsStandardMoney != 1)
                        {
                            ((WholeIndexModelBase)group).ErrMsg = string.Format("明细表中第{0}行表体信息错误：使用外币时不能用会员项目！", rowIndex + 1);
                            ((WholeIndexModelBase)group).ErrNum = rowIndex;
                            return;
                        }
                        sqlDbParameters.Add("@password", item.VipPassword);
                        sqlDbParameters.Add("@VipCardCode", item.VipCode);
                        int? value = dbConnection.QueryFirstOrDefault<int?>("select ID from Bas_VipCard where PassWord=@password and VipCardCode=@VipCardCode and  IsValueCard=1 and deleted=0 ", sqlDbParameters);
                        if (!value.HasValue)
                        {
                            ((WholeIndexModelBase)group).ErrMsg = string.Format("明细表中第{0}行表体信息错误：账户信息为会员储值项目，你录入的表体会员账户或密码错误或不是正常使用状态的储值卡，请确认后重试！", rowIndex + 1);
                            ((WholeIndexModelBase)group).ErrNum = rowIndex;
                            return;
                        }
                        // The found card ID is stored on the row model itself.
                        item.VipId = value.Value;
                    }
                    // Counts every row checked. Checking ends at the first failing row, so only
                    // one error is recorded per group.
                    rowIndex++;
                }
            }
        }
        /// <summary>
        /// Returns null for a null model. Otherwise the group is mapped twice, to the bill header
        /// and to its user-define header, and each row is mapped twice, to a detail and to a
        /// user-define detail.
        /// </summary>
        protected GatheringBillEntity MapperModel(WholeIndexModelGather model)
        {
            if (model != null)
            {
                GatheringBillEntity gatherBill = mapper.Map<GatheringBillEntity>(model, (AutoMapper.IMapperConfigurationExpression ex) =>
                {
                    ex.CreateAutoAttributeMaps(typeof(GatheringBillEntity));
                });
                UserDefineBillIndexEntity userdefin = mapper.Map<UserDefineBillIndexEntity>(model, (AutoMapper.IMapperConfigurationExpression ex) =>
                {
                    ex.CreateAutoAttributeMaps(typeof(UserDefineBillIndexEntity));
                });
                List<GatheringBillDetailEntity> gatherBillList = new List<GatheringBillDetailEntity>();
                foreach (var item in model.list)
                {
                    GatheringBillDetailEntity gatherItem = mapper.Map<GatheringBillDetailEntity>(item, (AutoMapper.IMapperConfigurationExpression ex) =>
                     {
                         ex.CreateAutoAttributeMaps(typeof(GatheringBillDetailEntity));
                     });
                    gatherBillList.Add(gatherItem);
                }
                List<UserDefineBillDetailEntity> uList = new List<UserDefineBillDetailEntity>();
                // Both row lists are built from model.list in the same order, so position N in
                // each refers to the same spreadsheet row.
                foreach (var item in model.list)
                {
                    UserDefineBillDetailEntity userddefin = mapper.Map<UserDefineBillDetailEntity>(item, (AutoMapper.IMapperConfigurationExpression ex) =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(UserDefineBillDetailEntity));
                    });
                    uList.Add(userddefin);
                }
                // If header mapping returns null, the row lists built above are discarded and null
                // is returned.
                if (gatherBill != null)
                {
                    gatherBill.Details = gatherBillList;
                    gatherBill.UserDefineDetail = uList;
                    gatherBill.UserDefineIndex = userdefin;

                }

                return gatherBill;

            }

            return null;
        }
    }
}
