/*
 * Base for vouchers that carry business cost forward over one accounting period. Initialization
 * must run first: it stores the bill type, the index and detail table names, the period bounds as
 * yyyy-MM-dd strings, the template entries and the voucher header. Save then runs the handlers a
 * subclass registers in TemplateRowSort, which append lines through AddDetailLine. It checks that
 * debits equal credits, drops zero lines, mirrors return-bill lines when configured, links the
 * voucher to the period's bills, and writes header, lines and links in one transaction, returning
 * null on success or a message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;

namespace Ac.Business.TypeS.Accounting.VoucherCreateCost
{
    public abstract class BaseCostBill
    {
        internal int billType;

        internal string indexTableName;

        internal string detailTableName;

        internal string billDataStart;

        internal string billDataEnd;

        /// <summary>
        /// Shared error text: once a handler sets it, the remaining handlers are skipped and Save
        /// returns it.
        /// </summary>
        protected string message = default(string);


        internal Dictionary<string, Ac.Model.Accounting.VoucherCreate.LineConfig> templateItemsDic;

        protected List<Ac_Bill_Voucher_Item_Db> detailsModel = default(List<Ac_Bill_Voucher_Item_Db>);


        private Ac_Bill_Voucher_Index_Db indexModel = default(Ac_Bill_Voucher_Index_Db);


        private List<Ac_Bill_Voucher_Relation_Db> relationModel = default(List<Ac_Bill_Voucher_Relation_Db>);

        protected abstract void TemplateRowSort();

        /// <summary>
        /// Handlers subscribed in TemplateRowSort; their invocation order is the order in which
        /// lines are added.
        /// </summary>
        protected event Action TemplateOrder;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="period"></param>
        /// <param name="templateItemsDic"></param>
        /// <param name="indexModel"></param>
        public void Initialization(KeyValuePair<int, Tuple<string, string, string>> dic, Ac_Bas_Period_Dto period, Dictionary<string, Ac.Model.Accounting.VoucherCreate.LineConfig> templateItemsDic, Ac_Bill_Voucher_Index_Db indexModel)
        {
            this.billType = dic.Key;
            this.indexTableName = dic.Value.Item1;
            this.detailTableName = dic.Value.Item2;
            // The period bounds are kept as strings and later bound as SQL parameters when the
            // period's bills are selected.
            this.billDataStart = period.FbeginData.Format("yyyy-MM-dd");
            this.billDataEnd = period.FEndData.Format("yyyy-MM-dd");
            this.templateItemsDic = templateItemsDic;
            this.indexModel = indexModel;
        }

        public string Save()
        {
            #region 生成

            try
            {
                message = VoucherDetailsProcess();
                // "-1" is returned when every line has a zero amount; like an error message, it
                // ends Save before anything is written.
                if (!message.IsNullOrEmpty() || message == "-1") return message;
                // Bill type 10000 gets no relation rows, both here and at insert time.
                if (billType != 10000) VoucherRelationProcess();
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "业务成本转结生成凭证");
                return ex.Message;
            }
            #endregion

            #region 保存数据

            try
            {
                // Header, lines and relations go into one transaction, so any failure rolls back
                // all three and the exception message is returned.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable<Ac_Bill_Voucher_Index_Db>(indexModel);
                DbManger.InsertableList<Ac_Bill_Voucher_Item_Db>(detailsModel);
                if (billType != 10000) DbManger.InsertableList<Ac_Bill_Voucher_Relation_Db>(relationModel);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                LogTools.Error(ex, "业务成本转结生成凭证");
                return ex.Message;
            }
            #endregion

            return null;
        }

        protected virtual void VoucherRelationProcess()
        {
            // Table name and bill type are formatted into the text, while the date bounds are
            // parameters; draft and red-word bills are excluded from the linked set.
            var list = DbManger.Ado.SqlQuery<int>(string.Format("SELECT BillNumberId FROM {0} a  WHERE a.BillDate >= @billDataStart AND a.BillDate <= @billDataEnd AND a.BillType = {1}  AND a.Draft = 0 AND a.RedWord = 0 ", indexTableName, billType), new { billDataStart, billDataEnd });
            relationModel = new List<Ac_Bill_Voucher_Relation_Db>(list.Count);
            foreach (var item in list)
            {
                // Each bill found gets one relation row with a new id, pointing at this voucher's
                // header id.
                relationModel.Add(new Ac_Bill_Voucher_Relation_Db()
                {
                    Id = IdTools.NextId(),
                    VoucherId = indexModel.Id,
                    BillType = billType,
                    BillNumberId = item,
                    SourceType = 3
                });
            }
        }

        /// <summary>
        /// 构造凭证明细数据
        /// </summary>
        private string VoucherDetailsProcess()
        {
            detailsModel = new List<Ac_Bill_Voucher_Item_Db>();
            message = TemplateDetailsLineProcess();

            if (!message.IsNullOrEmpty()) return message;
            //借贷平衡校验
            if (detailsModel.Sum(p => p.BorrowTotal) != detailsModel.Sum(p => p.LoanTotal))
            {
                return "借贷不平衡！";
            }
            detailsModel = detailsModel.Where(p => p.BorrowTotal != 0m || p.LoanTotal != 0m).ToList();// 去除0金额的分录
            if (detailsModel.Count == 0) return "-1";
            //如果是销售退货单或者采购退货单进入生成凭证的行为，则如果是红冲单产生的凭证需要使其分录反向.将借方转换为贷方，贷方转化为借方
            if ((billType == 215 || billType == (int)Ac.Model.Enum.Bill.BillType.销售退货单) && Ac.Core.Cache.CacheFinancialParameterSetting.Data.NegativeDisplayOfReturnType)
            {
                // Credit lines are placed before debit lines, then each line's side is swapped and
                // its sign flipped: a debit of 100 becomes a credit of -100, and Qty and Total are
                // negated too.
                detailsModel = detailsModel.Where(p => p.LoanTotal != 0m).Union(detailsModel.Where(p => p.BorrowTotal != 0m)).ToList();
                detailsModel.Fill(x => {
                    x.Id = IdTools.NextId(); x.Mid = indexModel.Id;
                    if (x.BorrowTotal != decimal.Zero)
                    {
                        x.LoanTotal = -x.BorrowTotal;
                        x.BorrowTotal = decimal.Zero;
                    }
                    else
                    {
                        x.BorrowTotal = -x.LoanTotal;
                        x.LoanTotal = decimal.Zero;
                    }
                    x.Qty = -x.Qty;
                    x.Total = -x.Total;
                });
                return null;
            }
            // On the ordinary path, each line only receives a new id and the header id as Mid.
            detailsModel.Fill(x => { x.Id = IdTools.NextId(); x.Mid = indexModel.Id; });
            return null;
        }

        /// <summary>
        /// 遍历模板
        /// </summary>
        private string TemplateDetailsLineProcess()
        {
            // Handlers are registered first; if none were added the event is null and an error
            // text is returned instead.
            TemplateRowSort();
            if (TemplateOrder == null)
            {
                return "未对模板方法注册!";
            }
            // Handlers run one at a time through the invocation list so that a message set by one
            // stops the rest.
            foreach (Action selector in TemplateOrder.GetInvocationList())
            {
                selector();
                if (!message.IsNullOrEmpty()) return message;
            }
            return message;
        }

        /// <summary>
        /// 结果添加到Detail
        /// </summary>
        /// <param name="config"></param>
        /// <param name="list"></param>
        internal void AddDetailLine(Ac.Model.Accounting.VoucherCreate.LineConfig config, List<Ac.Model.Accounting.VoucherCreate.LineData> list)
        {
            // Each row becomes one line; a currency id of 0 is stored as currency 1 with rate 1.
            foreach (var item in list)
            {
                //列项处理
                Ac_Bill_Voucher_Item_Db detailItem = new Ac_Bill_Voucher_Item_Db()
                {
                    Aid = config.Aid,
                    Cid = item.Cid == 0 ? 1 : item.Cid,
                    Rate = item.Cid == 0 ? 1m : item.Rate,
                    Qty = item.Qty,
                    Sid = item.Sid,
                    Bid = item.Bid,
                    Eid = item.Eid,
                    Did = item.Did,
                    Pid = item.Pid,
                };
                //列结果处理
                item.Total = item.Total == decimal.Zero ? decimal.Zero : item.Total.ToTotal();
                // Both sums pass through ToTotal unless they are zero.
                item.NTotal = item.NTotal == decimal.Zero ? decimal.Zero : item.NTotal.ToTotal();
                // The line's Total prefers the foreign-currency sum when it is nonzero, while the
                // debit or credit amount below always uses the local Total.
                detailItem.Total = item.NTotal != decimal.Zero ? item.NTotal : item.Total;
                //单价处理
                if (detailItem.Qty != decimal.Zero)
                {
                    detailItem.Qty = Math.Abs(detailItem.Qty);
                    // Price is Total divided by the absolute quantity, via ToPrice: Total 300 with
                    // Qty -3 stores Qty 3 and Price 100.
                    detailItem.Price = (detailItem.Total / detailItem.Qty).ToPrice();
                }

                // Direction true puts the amount on the credit side (LoanTotal); false puts it on
                // the debit side (BorrowTotal).
                if (config.Direction)
                {
                    detailItem.LoanTotal = item.Total;
                }
                else
                {
                    detailItem.BorrowTotal = item.Total;
                }
                // Each line copies the header comment, or an empty string when that comment is
                // null.
                detailItem.Comment = indexModel.Comment ?? string.Empty;
                detailsModel.Add(detailItem);
            }
        }

        /// <summary>
        /// 库存自动科目的方法
        /// </summary>
        protected  virtual void ItemPtypeStockAtuoProcess()
        {
        }

        /// <summary>
        /// 成本自动科目的方法
        /// </summary>
        protected virtual void ItemPtypeCostAutoProcess()
        {
        }

        /// <summary>
        /// 手工选择科目的方法一
        /// </summary>
        protected virtual void ItemManuaSelectionProcess1()
        {
        }

        /// <summary>
        /// 往来对账汇总类科目——销售收款时的折扣科目 付款时是往来科目？的方法
        /// </summary>
        protected virtual void ItemManuaSelectionProcess2()
        {
        }

        /// <summary>
        /// 往来对账汇总类科目的方法
        /// </summary>
        protected virtual void ItemIndexAtypeProcess()
        {
        }
    }
}
