/*
 * Decides what the purchase-invoice page may do. DataBind exposes six limit flags to the page
 * under fixed keys. Invoke maps each power item to a check: SeePage goes to the base IsVisit,
 * SaveDraft picks the modify or entry limit depending on the bill ID, and the other items return
 * their own limit flag. The IsVisit override reads Draft and Maker from the given table for an
 * existing bill, and for a non-admin who is not the maker it also requires the
 * see-others'-invoices limit.
 */
using System.Linq;
using TelriDor.Web.Core.Operator;
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator.Power;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill
{
    public class BuyInvoiceBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BinderLimitList DataBind(IPageController controller)
        {

            var list = new BinderLimitList();
            // The keys are fixed strings the page reads. Each value is the current user's limit
            // setting.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_INVOICE_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_INVOICE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_INVOICE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_INVOICE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_INVOICE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_INVOICE_DELETE);
            return list;
        }

        public bool Invoke(ILimitData data)
        {
            // LimitEnum is cast directly to this page's power enum, so the caller must pass one of
            // its values.
            var Limits = (BuyInvoiceBillPagePowerItem)data.LimitEnum;
            switch (Limits)
            {
                case BuyInvoiceBillPagePowerItem.SeePage:
                    var pageparams = data.PageParams as BuyInvoiceBillPageParams;
                    // SeePage calls the base class IsVisit on table Bill_InvoiceIndex. Entry and
                    // view limits are passed as input and see, with browse and isdraft fixed to
                    // false.
                    return base.IsVisit((int)BillType.INVOICE_BUY_VCHTYPE, pageparams.BillNumberId, "Bill_InvoiceIndex", LimitSetting.LIMIT_BUY_INVOICE_BILL, false/*special参数为false应该正常录入*/, LimitSetting.LIMIT_BUY_INVOICE_VIEW, false);
                case BuyInvoiceBillPagePowerItem.SaveDraft:
                    {
                        // An ID above zero means an existing bill, so the modify limit applies.
                        // Otherwise saving is new entry and the entry limit applies.
                        if (getBillNumberID(data) > 0)
                        {
                            return LimitSetting.LIMIT_BUY_INVOICE_MODIFY;
                        }
                        else
                        {
                            return LimitSetting.LIMIT_BUY_INVOICE_BILL;
                        }
                    }
                case BuyInvoiceBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_BUY_INVOICE_MODIFY;
                case BuyInvoiceBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_BUY_INVOICE_DELETE;
                case BuyInvoiceBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_BUY_INVOICE_PRINT;
                case BuyInvoiceBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_BUY_INVOICE_EXPORT;
            }
            // Import, and any value not listed above, is always allowed.
            return true;
        }

        /// <summary>
        /// 判断能否访问相关页面
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="BillNumberId">单据ID</param>
        /// <param name="tablename">表名</param>
        /// <param name="input">total参数</param>
        /// <param name="browse">调阅参数</param>
        /// <param name="see">查看参数</param>
        /// <param name="isdraft"></param>
        /// <returns></returns>
        public override bool IsVisit(int billtype, long? BillNumberId,
            string tablename, bool input, bool browse, bool see, bool isdraft = true)
        {
            // Only IDs above zero are checked against the database. For zero or below, the input
            // limit alone decides.
            if (BillNumberId.Value > 0)
            {
                var Frobidden = false;
                // Frobidden becomes true only when both browse and see are true. For example,
                // browse=true with see=false leaves it false, and the method returns false at the
                // next check without querying.
                if (browse && see)
                {
                    Frobidden = true;
                }
                else if (browse == false && see == false)
                {
                    Frobidden = false;
                }
                if (Frobidden == false)//汇总查询如果调阅查看都无权限那么理所当然的无权限
                {
                    return Frobidden;
                }
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@billnumberid", BillNumberId);
                    param.Add("@billtype", billtype);
                    //需要增加draft的检验（查询此单的draft，如果是草稿则需要浏览权限，如果非草稿则需要查看权限）
                    var cmd = string.Format("select b.Draft,b.Maker from {0} b where b.BillNumberId=@billnumberid and b.billtype=@billtype", tablename);
                    var bill = dbContext.SelectFirstRow(cmd, param);
                    // A missing Draft gives an empty string and skips the draft branch, keeping
                    // Frobidden's current value. A missing Maker defaults to 2.
                    var draft = bill.GetValue<string>("draft", "");
                    var maker = bill.GetValue<int>("maker", 2);
                    // With isdraft set, a "False" draft uses browse and a "True" draft uses see.
                    // With isdraft cleared, either flag is enough.
                    if (isdraft)
                    {
                        if (!draft.IsNullOrEmpty())
                        {
                            if (draft == "False")
                            {
                                Frobidden = browse;
                            }
                            else if (draft == "True")
                            {
                                Frobidden = see;
                            }
                        }
                    }else
                    {
                        Frobidden = see | browse;
                    }

                    if (Frobidden == false)//汇总查询如果调阅查看都无权限那么理所当然的无权限
                    {
                        return Frobidden;
                    }
                    if (SessionManager.IsAdmin == false)
                    {
                        // A non-admin who is not the maker passes only if the see-others'-invoices
                        // limit is on. Admins skip this check.
                        if (SessionManager.EID != maker && LimitSetting.LIMIT_ALLOWSEE_THIERINVOICE == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            else
            {
                return input;
            }
        }
    }
}
