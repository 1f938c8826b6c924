/*
 * Answers a permission check for one product category page action. Invoke reads the action from
 * data.LimitEnum as a PtypeCategoryPagePowerItem and returns the LimitSetting flag that the chain
 * of branches pairs with it. Classify, and any value the chain does not list, is always allowed.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;

using TelriDor.Web.Config;



namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
    /// <summary>
    /// 页面权限
    /// </summary>   
    public class PtypeCategoryPageLimit : ILimitValidator, ITransientDependency
    {
        /// <summary>
        /// 方法名不能改变,不可更改,因为反射代入的方法名是这个
        /// </summary>
        /// <param name="data">包含权限的ILimitData</param>       
        public bool Invoke(ILimitData data)
        {
            // The cast assumes the caller passes a PtypeCategoryPagePowerItem value in LimitEnum.
            PtypeCategoryPagePowerItem itemLimit = (PtypeCategoryPagePowerItem)data.LimitEnum;          

            if (itemLimit == PtypeCategoryPagePowerItem.SeePage)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_VIEW;
            else if (itemLimit == PtypeCategoryPagePowerItem.Add)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_ADD;
            else if (itemLimit == PtypeCategoryPagePowerItem.Modify)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_MODIFY;
            else if (itemLimit == PtypeCategoryPagePowerItem.Classify)
                return true;
            else if (itemLimit == PtypeCategoryPagePowerItem.Stop)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_STOP;
            else if (itemLimit == PtypeCategoryPagePowerItem.Delete)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_DELETE;
            else if (itemLimit == PtypeCategoryPagePowerItem.Print)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_PRINT;
            else if (itemLimit == PtypeCategoryPagePowerItem.Import)
                 return LimitSetting.LIMIT_PTYPE_CATEGORY_IMPORT;
            else if (itemLimit == PtypeCategoryPagePowerItem.Export)
                return LimitSetting.LIMIT_PTYPE_CATEGORY_EXPORT;
            else
                return true;
        }
    }
}
