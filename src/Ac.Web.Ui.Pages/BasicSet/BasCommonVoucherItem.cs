/*
 * Prepares the single voucher-line entry page from the parameters passed in. It turns line flags
 * into Context switches that tell the view which fields, currency choices and grid rows to show.
 */
using Models;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Ac.Model.QueryParams.BaseInfo;

namespace Ac.Web.Ui.Pages.BasicSet
{
	public class BasCommonVoucherItem : PageController<BasCommonVoucherItemParsms>
	{
		public override void Initialize()
		{
			base.Initialize();
            // Missing parameters fall back to a default object, so every flag below reads its
            // default value.
            var item = pageParams ?? new BasCommonVoucherItemParsms();
            Context["FullName"] = item.afullname ?? string.Empty;
            Context["IsShowCid"] = item.ValidCurrency;
            Context["IsEditRate"] = !item.EditCurrency;
            Context["IsShowQty"] = item.ValidQty;
            Context["IsShowBtype"] = item.CheckBtype;
            Context["IsShowDepartment"] = item.CheckDepartment;
            Context["IsShowEmployee"] = item.CheckEmployee;
            Context["IsShowBrand"] = item.CheckBrand;
            Context["IsShowPtype"] = item.CheckPtype;  

            if (item.ValidCurrency)
            {
                if (item.EditCurrency)
                {
                    // 币别
                    Ac.Web.Core.Selecter.BaseInfoQueryService service = new Ac.Web.Core.Selecter.BaseInfoQueryService();
                    Context["dataCurrency"] = service.GetCurrencylistStr();
                }
                else
                {
                    // A currency that cannot be edited shows only the line's own currency as one
                    // "cid=fullname" entry from the cache; First throws if the cache has no entry
                    // for Cid.
                    Context["dataCurrency"] = Ac.Core.Cache.CacheCurrency.Data.Where(p => p.cid == item.Cid).Select(p => p.cid + "=" + p.fullname).First();
                }
            }
            else
            {
                Context["dataCurrency"] = "";
            }
            // RowType 1 edits one existing line: one row, modify-only, grid seeded with the item
            // itself. RowType 0 shows the icon. Other values start with 15 empty rows.
            Context["DefaultRowCount"] = item.RowType == 1 ? 1 : 15;
            Context["IsShowIcon"] = item.RowType == 0;
            Context["IsModifyOnly"] = item.RowType == 1;
            Context["dataGrid"] = item.RowType !=1 ? new List<BasCommonVoucherItemParsms>():new List<BasCommonVoucherItemParsms>{item};
        }
        
	}
}
