/*
 * Works out which charge-off bill actions the current user may take. DataBind gives the page a
 * fixed set of named permission flags. Invoke answers one check by mapping the requested page
 * operation to a single LimitSetting flag. Only the page-visit case goes through the inherited
 * IsVisit, which gets the bill type, the bill id, an index page key and the bill, load and view
 * flags.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;
using TelriDor.Web.Models;


namespace TelriDor.Web.CoreModules.UI.Arap.ChargeOffBill
{

    /// <summary>
    ///权限验证类
    /// </summary>
    public class ChargeOffBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
		/// <summary>
        /// 构造函数
        /// </summary>

		public ChargeOffBillLimitValidator()
        {

        }


		#region 权限数据绑定

		/// <summary>
        /// 实例化添加事件
        /// </summary>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller)
        {
			// Each entry pairs a LimitSetting_ key with the current value of the matching
			// charge-off flag. The set covers the operations Invoke checks, plus MODIFY and VIEW.
			BinderLimitList items = new BinderLimitList();
			items.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_CHARGEOFF_BILL);
			items.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_CHARGEOFF_PASS);
			items.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_CHARGEOFF_LOAD);
			items.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_CHARGEOFF_PRINT);
			items.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_CHARGEOFF_EXPORT);
			items.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_CHARGEOFF_MODIFY);
			items.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_CHARGEOFF_VIEW);
			items.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_CHARGEOFF_DELETE);
			return items;
			
		}

    #endregion

    #region 权限验证
    /// <summary>
    /// 调用验证方法
    /// </summary>
    /// <returns></returns>
    public bool Invoke(ILimitData data)
    {
        // Expects PageParams to be a ChargeOffBillPageParams and LimitEnum to hold a
        // ChargeOffBillPagePowerItem. param is read without a null check in the SeePage and
        // SaveDraft branches.
        var param = data.PageParams as ChargeOffBillPageParams;
        var type = (ChargeOffBillPagePowerItem)data.LimitEnum;
        // 查看单据验证
        if (type == ChargeOffBillPagePowerItem.SeePage)
        {
            return IsVisit((int)BillType.WLCancelAfterVerification,
            param.BillNumberId,
            "Bill_ARAPIndex",
            LimitSetting.LIMIT_CHARGEOFF_BILL,
            LimitSetting.LIMIT_CHARGEOFF_LOAD,
            LimitSetting.LIMIT_CHARGEOFF_VIEW);
        }
        // 保存草稿验证
        if (type == ChargeOffBillPagePowerItem.SaveDraft)
        {
            // 修改
            if (param.BillNumberId > 0)
            {
                // A positive BillNumberId means the draft is an existing bill, so it needs the
                // modify flag. An id of 0 or less is a new bill and falls through to the create
                // flag below.
                return LimitSetting.LIMIT_CHARGEOFF_MODIFY;
            }
			return LimitSetting.LIMIT_CHARGEOFF_BILL;
        }
        // 审核验证
        if (type == ChargeOffBillPagePowerItem.Pass)
        {
            return LimitSetting.LIMIT_CHARGEOFF_PASS;
        }
        // 打开单据验证
        if (type == ChargeOffBillPagePowerItem.Load)
        {
            return LimitSetting.LIMIT_CHARGEOFF_LOAD;
        }
        // 删除单据验证
        if (type == ChargeOffBillPagePowerItem.Delete)
        {
            return LimitSetting.LIMIT_CHARGEOFF_DELETE;
        }
        // 打印验证
        if (type == ChargeOffBillPagePowerItem.Print)
        {
            return LimitSetting.LIMIT_CHARGEOFF_PRINT;
        }
        if (type == ChargeOffBillPagePowerItem.Export)
        {
            return LimitSetting.LIMIT_CHARGEOFF_EXPORT;
        }
        // Any operation value without a branch above is allowed without a flag check.
        return true;
    }

        #endregion

    }	

}
