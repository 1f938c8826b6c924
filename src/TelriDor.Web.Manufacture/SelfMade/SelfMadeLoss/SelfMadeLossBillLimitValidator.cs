/*
 * Decides whether the operator may perform a requested action on the self-made loss bill page, and
 * gives the page the same limit settings. Invoke maps each power item to one LimitSetting flag,
 * with two special cases: initial bills and saving a draft. DataBind lists eight of those flags
 * under fixed keys so the page can read them.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
	using Galbenia.Dependency;
	using TelriDor.Web.Config;
	using TelriDor.Web.Core.Operator;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.Models;

	public class SelfMadeLossBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        #region ILimitValidator 成员
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SelfMadeLossBillPageParams;
            // Initial bills return the initial-bill search limit for every requested action,
            // before the power item is even read.
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            var flag = (SelfMadeLossBillPagePowerItem)data.LimitEnum;
            if (flag == SelfMadeLossBillPagePowerItem.SeePage)
            {
                // Page access goes to the base visit check with this bill type, the bill id, a
                // page key and the bill, load and view limits.
                return base.IsVisit((int)BillType.SELFMADE_LOSS_VCHTYPE, pageParams.BillNumberId, "Bill_SelfMadeStockIndex", LimitSetting.LIMIT_SELFMADELOSS_BILL, LimitSetting.LIMIT_SELFMADELOSS_BILL_LOAD, LimitSetting.LIMIT_SELFMADELOSS_BILL_VIEW, true);
            }
            if (flag == SelfMadeLossBillPagePowerItem.SaveDraft)
            {
                // An existing bill (id > 0) needs the modify right to save as a draft, and a new
                // bill (id 0) needs the basic bill right.
                var billnumberID = this.getBillNumberID(data);
                return billnumberID > 0 ? LimitSetting.LIMIT_SELFMADELOSS_BILL_MODIFY : LimitSetting.LIMIT_SELFMADELOSS_BILL;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_MODIFY;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_PASS;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_LOAD;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_DELETE;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_PRINT;
            }
            if (flag == SelfMadeLossBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADELOSS_BILL_EXPORT;
            }
            // Any power item not handled above is allowed.
            return true;
        }
        /// <summary>
        /// Lists the bill, pass, load, print, export, modify, view and delete limits under
        /// LimitSetting_ keys for the page.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADELOSS_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADELOSS_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADELOSS_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADELOSS_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADELOSS_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADELOSS_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADELOSS_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADELOSS_BILL_DELETE);
            return list;
        }
        #endregion
    }

}
