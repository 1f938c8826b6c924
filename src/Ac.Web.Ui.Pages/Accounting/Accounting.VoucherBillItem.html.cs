/*
 * Prepares the voucher detail-line dialog. Initialize copies the line's flags from
 * AccountingVoucherItemParsms into Context, which decides the visible columns, the offered
 * currency list and the starting grid rows.
 */
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core.Selecter;
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Web.Script;
using Ac.Core.Cache;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 凭证明细
    /// </summary>
    [NeedLogin]
    public class AccountingVoucherBillItem : PageController<AccountingVoucherItemParsms>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Without parameters, a default AccountingVoucherItemParsms is used, so every flag
            // below reads its default.
            var par = pageParams ?? new AccountingVoucherItemParsms();
            
            Context["FullName"] =par.afullname??string.Empty;
            Context["IsShowCid"] = par.ValidCurrency;
            // IsEditRate is the inverse of EditCurrency.
            Context["IsEditRate"] =!par.EditCurrency;
            Context["IsShowQty"] =par.ValidQty;
            Context["IsShowBtype"] = par.CheckBtype;
            Context["IsShowDepartment"] = par.CheckDepartment;
            Context["IsShowEmployee"] = par.CheckEmployee;
            Context["IsShowBrand"] = par.CheckBrand;
            Context["IsShowPtype"] = par.CheckPtype;
            if (par.ValidCurrency)
            {
                // An editable currency offers the full list. Otherwise only the line's own Cid is
                // offered, as a single "cid=fullname" string taken from the cached currencies.
                if (par.EditCurrency)
                {
                    Context["dataCurrency"] = new BaseInfoQueryService().GetCurrencylistStr();
                }
                else
                {
                    Context["dataCurrency"] = CacheCurrency.Data.Where(p =>  p.cid == par.Cid).Select(p =>  p.cid + "=" + p.fullname).First();
                }
            }
            else
            {
                Context["dataCurrency"] = "";
            }

            // RowType 1 starts the grid with one row holding par itself and makes it modify-only.
            // Any other RowType gives 15 rows and an empty grid, and only RowType 0 shows the +/-
            // icons.
            Context["DefaultRowCount"] = par.RowType == 1 ? 1 : 15; //默认行数
            Context["IsShowIcon"] = par.RowType == 0 ; //显示右边的-+按钮
            Context["IsModifyOnly"] = par.RowType == 1;//刚创建行不能修改
            Context["dataGrid"] = par.RowType == 1?new List<AccountingVoucherItemParsms>() {par}:new List<AccountingVoucherItemParsms>();
        }

        
    }
}
