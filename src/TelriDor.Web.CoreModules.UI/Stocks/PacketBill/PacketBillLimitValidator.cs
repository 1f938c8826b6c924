/*
 * Decides whether the current operator may carry out each packet bill page action, and exposes the
 * product permission flags to the page. Invoke maps the action in the limit data to a single
 * LimitSetting flag. Viewing the page instead goes through the inherited IsVisit check. Saving a
 * draft picks modify or create rights depending on whether the bill already exists. DataBind
 * publishes the same flags under fixed keys.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    public class PacketBillLimitValidator : ValidatorIsVisit, ILimitValidator , Galbenia.Dependency.ITransientDependency, IPageContextWithLimitSettings
    {
        public PacketBillLimitValidator()
          
        {
        }

        //权限比较处理主要是 这里，如果数据 为true则 进行下个权限 的验证， 
        public bool Invoke(ILimitData data)
        {
            //根据 按钮的动作 不同 返回 读取数据库用 的权限配置类型。
            var limitEnumItem = (PacketBillPagePowerItem)data.LimitEnum;//每个项权限各自不同。
            // Most actions return one boolean flag directly, so the result reflects the operator's
            // right for that single action.
            switch (limitEnumItem)
            {
                case PacketBillPagePowerItem.SeePage:
                    PacketBillPageParams param = data.PageParams as PacketBillPageParams;

                  
                        
                    // Viewing is decided by the inherited IsVisit. It receives the bill id, the
                    // "Bill_StockIndex" name, the create, load and view flags, and a trailing
                    // true.
                    return this.IsVisit(
                    //sotckinIndex
                     16,
                    param.BillNumberId as long?,
                    "Bill_StockIndex",

                    LimitSetting.LIMIT_PRODUCT_BILL,
                    LimitSetting.LIMIT_PRODUCT_LOAD ,
                    LimitSetting.LIMIT_PRODUCT_VIEW
                     ,true
                    );

                case PacketBillPagePowerItem.SaveDraft:
                    // A positive id means an existing bill is being saved again, which needs
                    // modify rights. Zero or below means a new bill, which needs create (BILL)
                    // rights.
                    var billId = base.getBillNumberID(data);
                    if (billId > 0)
                        return LimitSetting.LIMIT_PRODUCT_MODIFY;
                    else
                        return LimitSetting.LIMIT_PRODUCT_BILL;
                case PacketBillPagePowerItem.Modify:
                    return  LimitSetting.LIMIT_PRODUCT_MODIFY;

                case PacketBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_PRODUCT_PASS;

                case PacketBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_PRODUCT_LOAD;

                case PacketBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_PRODUCT_DELETE;

                case PacketBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_PRODUCT_PRINT;


                case PacketBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_PRODUCT_EXPORT;

                // Any action without a case of its own is allowed without a check.
                default:
                    return true;
            }
        }


        /// <summary>
        /// Pairs each "LimitSetting_" key suffix with the flag of the same name, eight entries in
        /// all, so the page can read each permission by key.
        /// </summary>
        public BinderLimitList  DataBind(IPageController controller)
        {
            //把按钮的 权限 读取出来 绑定到 页面 上。

            var lst = new BinderLimitList();
            lst.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PRODUCT_BILL);
            lst.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PRODUCT_PASS);
            lst.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PRODUCT_LOAD);
            lst.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PRODUCT_PRINT);
            lst.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PRODUCT_EXPORT);
            lst.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PRODUCT_MODIFY);
            lst.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PRODUCT_VIEW);
            lst.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PRODUCT_DELETE);
            return lst;
        }
    }
}
