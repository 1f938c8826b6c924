/*
 * Imports payment bills from grouped spreadsheet rows, where each group is one bill header and its
 * detail rows. Verify runs CheckBillDetail on every group and returns one result per detail row.
 * SaveExcelData skips groups that already carry an ErrMsg, such as one set by CheckBillDetail. It
 * builds each remaining bill with MapperModel and then PackageModel, hands it to the domain
 * service's ImportBill on the shared dbContext, and writes one result per detail row.
 */
using TelriDor.DbConnection;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.PaymentBill
{
    /// <summary>
    /// 付款单导入引擎
    /// </summary>
    [IocServiceNamed("PayBillImportProvider")]
    public class PayBillImportProvider : WholeBillImport, ITransientDependency
    {
        public IPaymentBillDomainService domainService { get; set; }

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Both dependencies are also public settable properties, so they can be replaced after
        /// construction.
        /// </summary>
        public PayBillImportProvider(
            IPaymentBillDomainService domainService,
            ICreateMapper mapper
        )
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// resultList must already hold at least the total DetailNum entries, because rows are
        /// assigned by index, not added. errorptr walks those slots in group order. With groups of
        /// 2 and 3 rows, the first group fills slots 0–1 and the second fills slots 2–4.
        /// </summary>
        public override void SaveExcelData(dynamic data, List<ResultData> resultList)
        {
            var errorptr = 0;
            try
            {
                var list = data as List<TelriDor.Web.Core.Import.Model.WholeInfo.WholeIndexModelGather>;
                for (var i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i].ErrMsg))
                    {
                        // A skipped group still advances the pointer so later groups land on their
                        // own slots, and its existing entries are left as they were.
                        errorptr += list[i].DetailNum;
                        continue;
                    }
                    var bill = MapperModel(list[i]);
                    // PackageModel sums totals from bill.Details, so it must run after MapperModel
                    // has attached them.
                    PackageModel(bill, list[i].calcType.Value);
                    var result = domainService.ImportBill(
                        dbContext,
                        bill
                    );
                    var sError = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        sError = "";
                    }
                    else
                    {
                        sError = result.Msg;
                    }
                    for (var j = 0; j < list[i].DetailNum; j++)
                    {
                        // Every row of a bill gets the same outcome: ReturnID 0 with an empty
                        // message on success, or -2 with the service's Msg on failure.
                        resultList[errorptr] = new ResultData() { ErrMsg = sError, ReturnID = result.IsSuccess() ? 0 : -2, RowID = errorptr };
                        errorptr++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception marks the rows from the current bill onward as failed with the
                // exception message; rows of bills handled earlier in the loop keep their results.
                for (var i = errorptr; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// ct 0 multiplies NPreferenceMoney by Rate, and any other value divides it by Rate. With
        /// Rate 2 and NPreferenceMoney 10, the factor is 2 (giving 20 before ToTotal) or 0.5
        /// (giving 5). The method also marks the bill as a draft in auditing state and stamps it
        /// with the session user and SID.
        /// </summary>
        public void PackageModel(
            PaymentBillEntity bill,
            int ct
        )
        {
            if (bill == null) return;
            decimal? mult2 = ct == 0 ? bill.Rate : 1 / bill.Rate;
            bill.BillNumberId = -1;
            bill.BillType = BillType.PAYMENT_VCHTYPE;
            bill.Draft = true;
            var user = SessionManager.EID;
            bill.Maker = user;
            bill.RedReason = bill.RedReason ?? "";
            // Header totals are recomputed from the detail lines, so any header totals that were
            // mapped in are overwritten.
            bill.NTotalMoney = bill.Details.Sum(t => t.NTotal);
            bill.TotalMoney = bill.Details.Sum(t => t.Total);
            bill.IfAudit = IfAuditStatus.Auditing;
            bill.BillDetails = new List<CompleteTotalByBillEntity>();
            bill.SID = UserInfoSetting.SID;
            bill.PreferenceMoney = (bill.NPreferenceMoney * mult2.Value).ToTotal();
            int rowIndex = 0;
            foreach (var entity in bill.Details)
            {
                entity.__RowIndex = rowIndex++;
            }

            // The user-defined detail list is numbered from 0 independently. It was mapped from
            // the same rows in the same order, so positions match the Details list.
            rowIndex = 0;
            foreach (var userDefineDetailEntity in bill.UserDefineDetail)
            {
                userDefineDetailEntity.__RowIndex = rowIndex;
                rowIndex++;
            }
        }

        /// <summary>
        /// 验证数据：录单日期须与当前日期一致（按系统配置），表体账户须为现金、银行类或者预付资金
        /// </summary>
        public override List<ResultData> Verify(
            dynamic data
        )
        {
            // Results are added in group order, one per detail row, tagged with the group number
            // g, which starts at 1.
            var list = new List<ResultData>();
            var retList = data as List<TelriDor.Web.Core.Import.Model.WholeInfo.WholeIndexModelGather>;
            var g = 1;
            foreach (var bill in retList)
            {
                CheckBillDetail(bill.list, bill);
                if (!string.IsNullOrEmpty(bill.ErrMsg))
                {
                    for (var i = 0; i < bill.DetailNum; i++)
                    {
                        // When ErrNum is set, only the row at that zero-based index shows the
                        // specific message. With DetailNum 3 and ErrNum 1, rows 0 and 2 get the
                        // generic failure text and row 1 gets ErrMsg. Without ErrNum, every row
                        // shows ErrMsg.
                        var sError = bill.ErrNum != null ? "导入验证失败!" : bill.ErrMsg;
                        if (bill.ErrNum != null && i == bill.ErrNum.GetValueOrDefault())
                        {
                            sError = bill.ErrMsg;
                        }
                        var result = new ResultData(g, -2, sError);
                        list.Add(result);
                    }
                }
                else
                {
                    for (int i = 0; i < bill.DetailNum; i++)
                    {
                        list.Add(new ResultData(g, 0, ""));
                    }
                }
                g++;
            }
            return list;
        }

        /// <summary>
        /// A group that already has an error is left untouched. Otherwise the date rule is checked
        /// first, then each detail account in order, stopping at the first failure.
        /// </summary>
        public void CheckBillDetail(List<TelriDor.Web.Core.Import.Model.WholeInfo.WholeBillModelGather> list, TelriDor.Web.Core.Import.Model.WholeInfo.WholeIndexModelGather group)
        {
            if (!string.IsNullOrEmpty(group.ErrMsg)) return;
            var db = dbContext;
            var p = new SqlDbParameters();
            int index = 0;
            // This check applies only when PassOneDay is on, and it compares the converted bill
            // date with today's date.
            if (UserConfigSetting.PassOneDay && group.BillDate.ConverterDate(DateTime.Now).Equals(DateTime.Now.Date) == false)
            {
                group.ErrMsg = "系统配置录单日期必须与当前日期一致";
                return;
            }
            foreach (var item in list)
            {
                var d = new SqlDbParameters();
                d.Add("@aid", item.AId);
                var ac = db.SelectFirstRow("select UserCode,TypeName from Ac_Items where AId=@aid", d);
                // A row passes when its account's TypeName is "B" or its UserCode is "1151";
                // anything else fails the group.
                if (ac.GetValue<string>("typename") != "B" && ac.GetValue<string>("usercode") != "1151")
                {
                    // The message shows a one-based row number, while ErrNum keeps the zero-based
                    // index that Verify compares against.
                    group.ErrMsg = string.Format($"明细表中第{index + 1}行表体信息错误：你录入的账户信息必须是现金、银行类或者预付资金！");
                    group.ErrNum = index;
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Returns null for a null model. The header is mapped twice, to the bill and to its
        /// user-defined index, and every detail row is mapped twice, to a payment detail and a
        /// user-defined detail, keeping model.list order in both lists.
        /// </summary>
        protected PaymentBillEntity MapperModel(TelriDor.Web.Core.Import.Model.WholeInfo.WholeIndexModelGather model)
        {
            if (model != null)
            {
                var bill = mapper.Map<PaymentBillEntity>(model, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(PaymentBillEntity));
                });
                var indexModel = mapper.Map<UserDefineBillIndexEntity>(model, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(UserDefineBillIndexEntity));
                });
                var ls = new List<PaymentBillDetailEntity>();
                foreach (var item in model.list)
                {
                    var detailModel = mapper.Map<PaymentBillDetailEntity>(item, ex =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(PaymentBillDetailEntity));
                    });
                    ls.Add(detailModel);
                }
                var userRuleLs = new List<UserDefineBillDetailEntity>();
                foreach (var item in model.list)
                {
                    var detailModel = mapper.Map<UserDefineBillDetailEntity>(item, ex =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(UserDefineBillDetailEntity));
                    });
                    userRuleLs.Add(detailModel);
                }
                if (bill != null)
                {
                    bill.Details = ls;
                    bill.UserDefineDetail = userRuleLs;
                    bill.UserDefineIndex = indexModel;
                }
                return bill;
            }
            return null;
        }
    }
}
