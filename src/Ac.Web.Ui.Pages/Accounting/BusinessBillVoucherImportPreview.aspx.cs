/*
 * Shows voucher lines held in session under a per-user key: it reads them, removes the key so they
 * show only once, maps them to display rows and fills in account full names.
 */
using Ac.Business.Core.Extension;
using Ac.Core.Session;
using Ac.Model.Enum;
using Galbenia.Web;
using Galbenia.Web.Script;
using Models;
using System.Collections.Generic;

namespace Ac.Web.Ui.Pages.Accounting
{
    public class BusinessBillVoucherImportPreview : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var key = $"BusinessBillVoucherPreview{LoginUserInfo.UserID}";
            var list = SessionTools.GetValue<List<Ac_Bill_Voucher_Item_Db>>(key).MappingList<Models.Ac_Bill_Voucher_Item_Dto>();
            SessionTools.Remove(key);
            list.SetFullName(p => p.Aid, p => p.afullname, BasType.Atype);
            Context["GridDataSource"] = list;

        }
    }
}
