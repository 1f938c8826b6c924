/*
 * Works out which permission flag controls each MRP compute bill page action, and lists the MRP
 * bill permission flags for the page. Invoke reads the page parameters and the requested action
 * from the limit data and returns the matching LimitSetting value. DataBind publishes the same
 * flags under fixed keys. MRPComputePageParams adds a stop flag to the bill page parameters.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor;
using Galbenia.Web.UI;
using TelriDor.Web.CommonModules;
using System.Web;
namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    public class MRPComputePageLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public MRPComputePageLimitValidator()
        {
        }

        public bool Invoke(ILimitData data)
        {
            var dataP = data.PageParams as MRPComputePageParams;

            // An Ini value of 1 skips every action check, and the request depends only on the
            // initial-bill search permission.
            if (dataP.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            var limitData = (MRPComputePagePowerItem)data.LimitEnum;

            if (limitData == MRPComputePagePowerItem.SaveDraft)
            {
                // Saving a draft of an existing bill (id above zero) needs the view permission. A
                // new bill (id zero or less) needs the bill permission.
                if (dataP.BillNumberId > 0)
                {
                    return LimitSetting.LIMIT_MRPOPERATION_BILL_VIEW;
                }

                return LimitSetting.LIMIT_MRPOPERATION_BILL;
            }
            else
            if (limitData == MRPComputePagePowerItem.SaveDraft)
            {
                if (this.getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_MRPOPERATION_BILL;
                }
                return LimitSetting.LIMIT_MRPOPERATION_BILL;
            }
            else if (limitData == MRPComputePagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_MRPOPERATION_BILL_DELETE;
            }
            else if (limitData == MRPComputePagePowerItem.Print)
            {
                return LimitSetting.LIMIT_MRPOPERATION_BILL_PRINT;
            }
            else if (limitData == MRPComputePagePowerItem.Export)
            {
                return LimitSetting.LIMIT_MRPOPERATION_BILL_EXPORT;
            }

            // Any action not matched above is allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            // These five keys each carry one MRP bill permission flag to the page.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_MRPOPERATION_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_MRPOPERATION_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_MRPOPERATION_BILL_EXPORT);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_MRPOPERATION_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_MRPOPERATION_BILL_DELETE);
            return list;
        }
    }

    public class MRPComputePageParams : BillPageBaseParams
    {        
        public bool IsStop { get; set; }      
    }
}
