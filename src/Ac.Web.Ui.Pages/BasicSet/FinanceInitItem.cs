/*
 * Opens the detail page for one opening-balance account. Initialize copies the account's code,
 * name and balance side from the page parameters into the context, along with which auxiliary
 * dimensions it tracks. It also decides whether editing is allowed. GetItems later loads the
 * account's opening item rows by id.
 */
using System;
using System.Collections.Generic;
using SqlSugar;
using Galbenia.Web.Script;

using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.BasicSet
{
    using Ac.Model.BasicSet.Finance;
    using Ac.Model.Enum;
    using Ac.Model.System;
    using Ac.Web.Core;
    using Ac.Business.Core.Bill;
    using Models;
    using System;

    public class FinanceInitItem : PageController<FinanceInitParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["UserCode"] = pageParams.UserCode.Trim();
            this.Context["FullName"] = pageParams.FullName;
            // Direction true is shown as credit (贷) and false as debit (借).
            this.Context["Direction"] = pageParams.Direction ? "贷" : "借";
            this.Context["IsShowQty"] = pageParams.ValidQty;
            this.Context["IsShowBtype"] = pageParams.CheckBtype;
            this.Context["IsShowDepartment"] = pageParams.CheckDepartment;
            this.Context["IsShowEmployee"] = pageParams.CheckEmployee;
            this.Context["IsShowStock"] = pageParams.CheckStock;
            this.Context["IsShowBrand"] = pageParams.CheckBrand;
            this.Context["IsShowPtype"] = pageParams.CheckPtype;
            // The stype and project columns are always hidden on this page.
            this.Context["IsShowStype"] = false;
            this.Context["IsShowProject"] = false;
            var isOpen = PeriodService.IsAccountOpening(0);
            this.Context["isOpen"] = isOpen;
            // Once PeriodService.IsAccountOpening(0) returns true, editing is off regardless of
            // permission; otherwise the update permission decides.
            if (isOpen)
            {
                this.Context["CanModify"] = false;
            }
            else
            {
                this.Context["CanModify"] = UserPermission.Limit_FinancialIni_Update;
            }
            this.Context["CanModifyCurrentYear"] = pageParams.CanModifyCurrentYear;
            this.Context["Limit_FinancialIni_Print"] = UserPermission.Limit_FinancialIni_Print;
            this.Context["Limit_FinancialIni_Export"] = UserPermission.Limit_FinancialIni_Export;
        }

        [WebMethod]
        public ObjResult<List<Ac_Bas_Finance_Init_Item_Dto>> GetItems(long id)
        {
            // Loads the opening item rows for the given id and wraps them unchanged.
            var list = IocManager.Resolve<Ac.IBusiness.BasicSet.Finance.IFinanceInitService>().GetFinanceInitItemListById(id);
            return new ObjResult<List<Ac_Bas_Finance_Init_Item_Dto>>(list);
        }
    }
}
