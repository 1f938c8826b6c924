/*
 * Permission check for the custom text page: Invoke casts the requested action to
 * TextCustomPagePowerItem and returns the matching LIMIT_TEXT_CUSTOM_BASE flag from LimitSetting.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment {
	/// <summary>
	/// 自定义文本权限校验类
	/// </summary>
	public class TextCustomLimitValidator : ILimitValidator, ITransientDependency {
        /// <summary>
        ///  0：查询，1：新增，2：修改，3：删除，4：打印，5：导出
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
		{

			// This is a direct cast, so LimitEnum must hold a TextCustomPagePowerItem.
			var curItem= (TextCustomPagePowerItem)data.LimitEnum;

			if(curItem==TextCustomPagePowerItem.SeePage)//查询
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_QUERY;

			if(curItem==TextCustomPagePowerItem.Add)//新增
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_ADD;

			if(curItem==TextCustomPagePowerItem.Modify)//修改
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_MODIFY;

			if(curItem==TextCustomPagePowerItem.Delete)//删除
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_DELETE;

			if(curItem==TextCustomPagePowerItem.Print)//打印
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_PRINT;

			if(curItem==TextCustomPagePowerItem.Export)//导出
				return LimitSetting.LIMIT_TEXT_CUSTOM_BASE_EXPORT;

			// Any action other than the six handled above is permitted.
			return true;

		}
	}
}
