/*
 * Imports expense bills from spreadsheet data that is already grouped into one
 * WholeIndexModelExpense per bill, each covering DetailNum detail rows. Verify checks each group
 * that has no error yet, writes any validation message back onto the group, and returns one result
 * per detail row. SaveExcelData then sends each error-free group to the domain service's
 * ImportBill and records a per-row outcome in a list it fills by index, so bills flagged in Verify
 * are skipped. MapperModel and PackageModel build and prepare an ExpenseBillEntity with its
 * detail, user-defined and account-type lists. In every result, ReturnID 0 means success and -2
 * means failure.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Import.WholeBillImport;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill
{
    /// <summary>
    /// 费用单导入
    /// </summary>
    [IocServiceNamed("ExpenseBillImportProvider")]
    public class ExpenseBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Domain service that persists one imported bill per ImportBill call; also set by the
        /// constructor.
        /// </summary>
        public CoreModules.Core.Expense.ExpenseBill.Domain.IExpenseBillDomainService domainService { get; set; }

        public ICreateMapper mapper { get; set; }

        public ExpenseBillImportProvider(CoreModules.Core.Expense.ExpenseBill.Domain.IExpenseBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }


        /// <summary>
        /// Writes results into resultList by position instead of appending, so resultList must
        /// already hold one entry per detail row across all bills in order.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // Zero-based index into resultList that advances by DetailNum for every bill, whether
            // it is skipped or imported. Example: bills with DetailNum 2 (errored) and 3 leave
            // entries 0–1 untouched and write entries 2, 3 and 4.
            int RowID = 0;
            try
            {
                var Bills = data as List<WholeIndexModelExpense>;
                for (int i = 0; i < Bills.Count; i++)
                {
                    // A bill that already carries an error is not imported, and its existing
                    // result entries are kept.
                    if (!string.IsNullOrEmpty(Bills[i].ErrMsg))
                    {
                        RowID += Bills[i].DetailNum;
                        continue;
                    }


                    // dbContext is not declared in this class; the whole bill goes to the domain
                    // service in one call.
                    var resultinfo = domainService.ImportBill(dbContext, Bills[i]);
                    var resultmess = "导入验证失败!";

                    if (resultinfo.IsSuccess())
                    {
                        resultmess = "";
                    }
                    else
                    {
                        resultmess = resultinfo.Msg;
                    }

                    // Every detail row of the bill receives the same message and code, since the
                    // bill is imported as a whole.
                    for (int j = 0; j < Bills[i].DetailNum; j++)
                    {
                        resultList[RowID] = new ResultData()
                        {
                            ErrMsg = resultmess,
                            ReturnID = resultinfo.IsSuccess() ? 0 : -2,
                            RowID = RowID,
                        };

                        RowID++;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int i = RowID; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = e.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// 扩展
        /// 用于订单包装将订单模型进行打包
        /// </summary>
        public void PackageModel(ExpenseBillEntity bill,int ct)
        {
            if (bill == null) return;
            // Conversion factor for the preferential amount. Example: Rate 2 gives 2 when ct is 0
            // and 0.5 otherwise, so NPreferenceMoney 10 becomes 20 or 5 before ToTotal.
            decimal? _tp = ct==0? bill.Rate : 1/bill.Rate;
            bill.BillNumberID = -1;
            bill.BillType = BillType.EXPENSE_VCHTYPE;
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            // Header totals are recomputed from the detail and account-type lists, so any totals
            // present in the incoming data are overwritten.
            bill.NTotalMoney = bill.Details.Sum(t => t.NTotal);
            bill.TotalMoney = bill.Details.Sum(t => t.Total);
            bill.TotalInMoney = bill.MultAType.Sum(t => t.TotalInMoney);
            bill.NTotalInMoney = bill.MultAType.Sum(t => t.NTotalInMoney);
            bill.IfAudit = IfAuditStatus.Auditing; //未审核
            bill.SID = UserInfoSetting.SID;
            bill.PreferenceMoney = (bill.NPreferenceMoney * _tp.Value).ToTotal();
            bill.IsImport = true;

            int rowIndex = 0;
            foreach (var detail in bill.Details)
            {
                // Detail rows are numbered from 0 in list order.
                detail.__RowIndex = rowIndex++;
                detail.TeamNo = "0";
            }

            foreach (var atypeDetail in bill.MultAType)
            {
                // Each account-type line's Total is taken directly from its TotalInMoney.
                atypeDetail.Total = atypeDetail.TotalInMoney;
            }

            int userDefinedRowIndex = 0;
            foreach (var userDefineDetail in bill.UserDefineDetail)
            {
                userDefineDetail.__RowIndex = userDefinedRowIndex;
                userDefinedRowIndex++;
            }
        }

        /// <summary>
        /// 单据验证通用模式写在这里
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            try
            {
                List<ResultData> result = new List<ResultData>();

                var groups = data as List<WholeIndexModelExpense>;
                // Counts groups from 1, not rows, so every result row of one group carries the
                // same RowID.
                int rowId = 1;

                foreach (var g in groups)
                {
                    if (string.IsNullOrEmpty(g.ErrMsg))
                    {
                        var _r = VerifyDetaiData(g.list, g);
                        // Writing the message back onto the group lets SaveExcelData later skip
                        // groups that failed here; an empty string marks a pass.
                        g.ErrMsg = _r !=null? _r.ErrorMessage :"";
                        AddValidResult(result, _r, rowId, g.DetailNum, g.ErrNum);
                    }
                    else
                    {
                        for (int i = 0; i < g.DetailNum; i++)
                        {
                            // When ErrNum is set, only the row at that index shows the real
                            // message and the others show a generic "import validation failed".
                            // Example: DetailNum 3, ErrNum 1 gives generic, real, generic. When
                            // ErrNum is null, every row shows ErrMsg.
                            var _errMsg = g.ErrNum != null ? "导入验证失败!" : g.ErrMsg;
                            var _errMsg1 = g.ErrNum != null && g.ErrNum == i ? g.ErrMsg : _errMsg;
                            var info = new ResultData(rowId, -2, _errMsg1);
                            result.Add(info);
                        }
                    }

                    rowId++;
                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Adds detailNum results for one group: all successes with empty messages when input is
        /// null, otherwise failures that follow the same ErrNum rule as Verify's error branch.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    var _errMsg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : _errMsg));
                }
            }
        }

        /// <summary>
        /// Returns null when the bill passes, or a ValidationResult carrying the message. It may
        /// also change dto.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeBillModelExpense> list, WholeIndexModelExpense dto)
        {
            if (dto.AlertDay != null)
            {
                var alertDay = dto.AlertDay.Value;
                // A negative receipt period fails the bill; zero is accepted.
                if (alertDay < 0)
                {
                    return new ValidationResult("单据收款期限不能小于0！");
                }
            }
            else
            {
                // A missing receipt period is filled in on the group with 9999, so the later
                // import sees a value.
                dto.AlertDay = 9999;
            }


            return null;
        }


        /// <summary>
        /// 验证单据详情
        /// </summary>
        public void CheckBillDetail(List<WholeBillModelExpense> list, WholeIndexModelExpense group)
        {
            if (!string.IsNullOrEmpty(group.ErrMsg))
            {
                return;
            }
        }


        protected CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillEntity MapperModel(WholeIndexModelExpense model)
        {
            if (model == null)
            {
                return null;
            }


            // Header fields are mapped twice from the same model: once into the bill entity and
            // once into its user-defined index entity.
            var _BillMaster = mapper.Map<CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillEntity>(model, ex =>
            {
                ex.CreateAutoAttributeMaps(typeof(CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillEntity));
            });

            var _BillUserDefineIndex = mapper.Map<UserDefineBillIndexEntity>(model, ex =>
            {
                ex.CreateAutoAttributeMaps(typeof(UserDefineBillIndexEntity));
            });

            var _BillDetails = new List<CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillDetailEntity>();

            // Each row in model.list is mapped here and again in the next loop, so Details and
            // UserDefineDetail end up the same length and in the same row order.
            foreach (var detail in model.list)
            {
                var _d = mapper.Map<CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillDetailEntity>(detail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(CoreModules.Core.Expense.ExpenseBill.Domain.ExpenseBillDetailEntity));
                });

                _BillDetails.Add(_d);
            }


            var _BillUserDefineDetails = new List<UserDefineBillDetailEntity>();

            foreach (var detail in model.list)
            {
                var _d1 = mapper.Map<UserDefineBillDetailEntity>(detail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(UserDefineBillDetailEntity));
                });

                _BillUserDefineDetails.Add(_d1);
            }


            var _BillAtypeDetails = new List<ATypeDetailEntity>();

            // Account-type lines come from MultATypeList, separate from the detail rows.
            foreach (var detail in model.MultATypeList)
            {
                var _d1 = mapper.Map<ATypeDetailEntity>(detail, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(ATypeDetailEntity));
                });

                _BillAtypeDetails.Add(_d1);
            }


            // The child lists are attached only when the header mapping produced an entity;
            // otherwise null is returned and the mapped lists are dropped.
            if (_BillMaster != null)
            {
                _BillMaster.Details = _BillDetails;
                _BillMaster.UserDefineDetail = _BillUserDefineDetails;
                _BillMaster.UserDefineIndex = _BillUserDefineIndex;
                _BillMaster.MultAType = _BillAtypeDetails;
            }


            return _BillMaster;
        }


    }
}
