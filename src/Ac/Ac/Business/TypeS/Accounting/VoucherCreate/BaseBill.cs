/*
 * Builds one voucher from business bills and saves it. Initialization stores the template, header,
 * settings and account dictionaries that are shared with the template handler classes. Save then
 * calls TemplateRowSort, where a subclass subscribes handlers to TemplateOrder. Next it fills the
 * header, lets each handler add lines through AddDetailLine, checks and finalises those lines, and
 * builds one relation per bill. Header, lines and relations are inserted in one transaction. The
 * message field carries the first error, and Save returns null only when the whole process
 * succeeds.
 */
using Ac.Business.Core.Bill.Voucher;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Enum.Voucher;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Model.System;
using Ac.Core.Session;
using Ac.Business.Core.Bill;
using Ac.Model.Bill;
using Ac.Model.Enum.Bill;

namespace Ac.Business.TypeS.Accounting.VoucherCreate
{
    /// <summary>
    /// 业务单据预生成凭证业务类
    /// </summary>
    public abstract class BaseBill
    {
        /// <summary>
        /// When true, a failure in detail processing stores the lines built so far in the session
        /// before the error is returned.
        /// </summary>
        bool isPreview = false;
        protected int billType;
        /// <summary>
        /// Holds the first error. Any step that sets it to non-empty stops Save, which returns that
        /// text.
        /// </summary>
        protected string message;
        protected VoucherSummaryType summaryType;
        internal VoucherIndexDto voucherInfo; // 事件模板类和业务处理类共用 
        internal Dictionary<string, LineConfig> templateItemsDic; // 事件模板类和业务处理类共用 
        /// <summary>
        /// 凭证明细行
        /// </summary>
        protected List<Ac_Bill_Voucher_Item_Db> detailsModel;
        /// <summary>
        /// 凭证头
        /// </summary>
        protected Ac_Bill_Voucher_Index_Db indexModel;
        /// <summary>
        /// 凭证关系
        /// </summary>
        List<Ac_Bill_Voucher_Relation_Db> relationModel;
        /// <summary>
        /// 系统参数
        /// </summary>
        internal Ac_Sys_Finacial_Setting sysConfig;
        /// <summary>
        /// 业务参数
        /// </summary>
        internal Dictionary<string, string> dicBusinessConfig;
        internal Dictionary<string, Ac_Bas_Account_Dto> dicPrefabricatedAccount;
        /// <summary>
        /// 无论固定科目还是明细科目都进行了分类行排序后分配科目
        /// </summary>
        protected abstract void TemplateRowSort();
        /// <summary>
        /// Subclasses attach their line handlers here in TemplateRowSort. The handlers run in
        /// subscription order, and each one either adds lines or sets message.
        /// </summary>
        protected event Action TemplateOrder;

        /// <summary>
        /// Must be called before Save. billType is taken from voucherInfo rather than passed in
        /// separately.
        /// </summary>
        public void Initialization(Dictionary<string, LineConfig> templateItemsDic, Ac_Bill_Voucher_Index_Db indexModel, VoucherIndexDto voucherInfo, VoucherSummaryType summaryType,
            Ac_Sys_Finacial_Setting sysConfig, Dictionary<string, string> dicBusinessConfig, Dictionary<string, Ac_Bas_Account_Dto> dicPrefabricatedAccount)
        {
            this.billType = voucherInfo.BillType;
            this.templateItemsDic = templateItemsDic;
            this.indexModel = indexModel;
            this.voucherInfo = voucherInfo;
            this.summaryType = summaryType;
            this.sysConfig = sysConfig;
            this.dicBusinessConfig = dicBusinessConfig;
            this.dicPrefabricatedAccount = dicPrefabricatedAccount;
            // The subclass hook runs last, so overrides can rely on every field above being
            // assigned.
            this.Initialization(); 
        }

        public void SetVoucherPreview(bool isPreview)
        {
            this.isPreview = isPreview;
        }
        protected virtual void Initialization() { }
        /// <summary>
        /// 返回null表示没有错误并保存成功
        /// </summary>
        /// <returns></returns>
        public string Save()
        {
            TemplateRowSort();
            // A null event means no handler was subscribed, so Save stops before touching the
            // header or the database.
            if (this.TemplateOrder == null)
                return "程序未对分类行模板注册!";
            // A failure while building the voucher is logged and its message returned, and nothing
            // is written.
            try
            {
                VoucherIndexProcess();
                if (!this.message.IsNullOrEmpty())
                    return this.message;
                this.message = VoucherDetailsProcess();
                if (!this.message.IsNullOrEmpty())
                {
                    // The lines stored here are whatever existed when the error arose. For a
                    // balance error that includes zero-amount lines, which have not been filtered
                    // out yet.
                    if (this.isPreview)
                    {
                        SessionTools.SetValue("BusinessBillVoucherPreview" + LoginUserInfo.UserID, this.detailsModel);
                    }
                    return this.message;
                }
                // This subclass hook runs only after the lines are balanced and have their Id and
                // Mid, and before the relations are built.
                VoucherDetailsProcessAfter();
                VoucherRelationProcess();
            }
            catch (Exception e)
            {
                LogTools.Error(e, "业务单据生成凭证");
                return e.Message;
            }
            try
            {
                // The header, lines and relations either all commit or all roll back together.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable(this.indexModel);
                DbManger.InsertableList(this.detailsModel);
                DbManger.InsertableList(this.relationModel);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception e)
            {
                LogTools.Error(e, "业务单据生成凭证保存");
                DbManger.BizDb.Ado.RollbackTran();
                return e.Message;
            }

            // Runs only after a successful commit, for the new voucher's id.
            new FlowAtuoDistributionService().Execute(new long[] { indexModel.Id });
            return null;
        }
        /// <summary>
        /// 加工
        /// </summary>
        /// <returns></returns>
        private void VoucherIndexProcess()
        {
            // The start-date check is skipped while the period is open or when no start date is
            // set (DateTime.MinValue). Otherwise a bill dated even one day before AcStartDate is
            // rejected.
            if (!voucherInfo.IsOpen
                && voucherInfo.AcStartDate != DateTime.MinValue
                && voucherInfo.BillDate < voucherInfo.AcStartDate)
            {
                message = "凭证日期必须大于等于本期开始日期";
                return;
            }
            indexModel.BillDate = voucherInfo.BillDate;
            indexModel.FYear = voucherInfo.FYear;
            indexModel.FMonth = voucherInfo.FMonth;
            // The voucher number is drawn for the bill date and Sid. A result of 0 is treated as a
            // failure.
            indexModel.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto()
            {
                BillDate = indexModel.BillDate,
                Sid = indexModel.Sid
            });

            if (indexModel.VoucherNo == 0)
            {
                message = "凭证日期必须大于等于本期开始日期";
                return;
            }
            indexModel.AddFill();
            // The bill code is added to the header comment only when exactly one bill is involved.
            // Lines that later copy indexModel.Comment inherit this suffix.
            if (voucherInfo.BillNumberIds.Count == 1)
            {
                indexModel.Comment += "【" + voucherInfo.BillCodes[0] + "】";
            }
        }

        private void VoucherRelationProcess()
        {
            // Creates one relation per bill id, each pointing at the new header and marked as an
            // ERP-pushed source.
            relationModel = new List<Ac_Bill_Voucher_Relation_Db>(voucherInfo.BillNumberIds.Count);
            foreach (var item in voucherInfo.BillNumberIds)
            {//预生成直接生成人工
                relationModel.Add(new Ac_Bill_Voucher_Relation_Db() { Id = IdTools.NextId(), VoucherId = this.indexModel.Id, BillType = this.billType, BillNumberId = item, SourceType = (byte)BillSourceType.ERP推单 });
            }
        }

        /// <summary>
        /// Rebuilds the line list from scratch on each call. It returns null on success, otherwise
        /// an error text.
        /// </summary>
        private string VoucherDetailsProcess()
        {
            detailsModel = new List<Ac_Bill_Voucher_Item_Db>();
            // 加工明细行
            message = TemplateDetailsLineProcess();
            if (!this.message.IsNullOrEmpty())
                return this.message;
            // Balance is checked before zero lines are removed; zero lines do not change either
            // sum. Example: a debit of 100 against credits of 60 and 40 passes.
            if (detailsModel.Sum(p => p.BorrowTotal) != detailsModel.Sum(p => p.LoanTotal))
            {
                return "借贷不平衡！";
            }

            // Lines with both sides zero are dropped, and at least two lines must remain.
            detailsModel = detailsModel.Where(p => p.BorrowTotal != 0 || p.LoanTotal != 0).ToList();
            if (detailsModel.Count < 2)
            {
                return "预生成凭证明细行数小于2行！";
            }
            //发生退回时显示为负数;
            List<int> billTypes = new List<int> {
                (int)BillType.销售退货单,
                (int)BillType.采购退货单,
                (int)BillType.库存调整
            };
            // For return-type and adjustment bills with negative display on, credit lines are
            // moved ahead of debit lines. Each amount then switches side with its sign flipped,
            // and Qty and Total are negated. Example: debit 100 becomes credit -100, and credit
            // 100 becomes debit -100. Both side totals swap and negate, so the voucher stays
            // balanced.
            if (billTypes.Contains(voucherInfo.BillType) && sysConfig.NegativeDisplayOfReturnType)
            {
                detailsModel = detailsModel.Where(p => p.LoanTotal != 0).Union(detailsModel.Where(p => p.BorrowTotal != 0)).ToList();
                detailsModel.Fill(x =>
                {
                    x.Id = IdTools.NextId();
                    x.Mid = indexModel.Id;
                    if (x.BorrowTotal != 0)
                    {
                        x.LoanTotal = -x.BorrowTotal;
                        x.BorrowTotal = 0;
                    }
                    else
                    {
                        x.BorrowTotal = -x.LoanTotal;
                        x.LoanTotal = 0;
                    }
                    x.Qty = -x.Qty;
                    x.Total = -x.Total;
                });
                return null;
            }
            // In the normal path, lines only receive a new Id and the header's Id as Mid.
            detailsModel.Fill(x =>
            {
                x.Id = IdTools.NextId();
                x.Mid = indexModel.Id;
            });
            return null;
        }

        protected virtual void VoucherDetailsProcessAfter() { }

        private string TemplateDetailsLineProcess()
        {
            // Handlers are invoked one at a time so the loop can stop at the first handler that
            // sets message. Handlers after that one do not run.
            foreach (var item in TemplateOrder.GetInvocationList())
            {
                ((Action)item).Invoke();
                if (!this.message.IsNullOrEmpty())
                    return this.message;
            }
            return this.message;
        }

        /// <summary>
        /// Appends one voucher line per LineData under the account from config, adding to the
        /// shared detailsModel list and not to the local variable of the same name.
        /// </summary>
        internal void AddDetailLine(LineConfig config, List<LineData> list)
        {
            foreach (var data in list)
            {
                var detailsModel = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = config.Aid,
                    Cid = data.Cid == 0 ? 1 : data.Cid,
                    Rate = data.Cid == 0 ? 1 : data.Rate,
                    Qty = data.Qty,
                    Sid = data.Sid,
                    Bid = data.Bid,
                    Eid = data.Eid,
                    Did = data.Did,
                    Pid = data.Pid
                };
                data.Total = data.Total == 0 ? 0 : data.Total.ToTotal();
                data.NTotal = data.NTotal == 0 ? 0 : data.NTotal.ToTotal();
                // The line's Total prefers NTotal when it is non-zero, but the debit or credit
                // amount always uses data.Total. Example: with NTotal 50 and Total 350, the line
                // gets Total 50 and an amount of 350.
                detailsModel.Total = data.NTotal != 0 ? data.NTotal : data.Total;
                // Price is set only when Qty is non-zero, which avoids dividing by zero. It is
                // computed from the line Total chosen above.
                if (detailsModel.Qty != 0)
                {
                    detailsModel.Price = (detailsModel.Total / detailsModel.Qty).ToPrice();
                }
                // A true Direction puts the amount on the credit (LoanTotal) side. A false
                // Direction puts it on the debit (BorrowTotal) side.
                if (config.Direction)
                {
                    detailsModel.LoanTotal = data.Total;
                }
                else
                {
                    detailsModel.BorrowTotal = data.Total;
                }
                // The comment comes from the first source that applies: the custom comment (null
                // becomes empty), then voucherInfo.IndexComment when summarising by ItemClass with
                // VoucherCreateMergeConfig2 on, then the header comment.
                if (data.UseCustomComment)
                {
                    detailsModel.Comment = data.Comment ?? string.Empty;
                }
                else if (this.summaryType == VoucherSummaryType.ItemClass && this.sysConfig.VoucherCreateMergeConfig2)
                {
                    detailsModel.Comment = voucherInfo.IndexComment;
                }
                else
                {
                    detailsModel.Comment = indexModel.Comment;
                }

                this.detailsModel.Add(detailsModel);
            }
        }

        /// <summary>
        /// These hooks are empty by default and are meant to be overridden by subclasses.
        /// </summary>
        protected virtual void ItemIndexBtypeProcess() { }
        protected virtual void ItemDetailFeeProcess() { }
        protected virtual void ItemDetailRevenueProcess() { }
        protected virtual void ItemDetailAccountProcess() { }
        protected virtual void ItemFeeAutoProcess() { }

        protected virtual void ItemPtypeStockAtuoProcess() { }

        protected virtual void ItemPtypeRevenueAtuoProcess() { }

        protected virtual void ItemPtypeCostAutoProcess() { }
        protected virtual void ItemManuaSelectionProcess1() { }
        protected virtual void ItemManuaSelectionProcess2() { }
        protected virtual void ItemIndexAtypeProcess() { }

        protected virtual void ItemAtuoProcess() { }



    }
}
