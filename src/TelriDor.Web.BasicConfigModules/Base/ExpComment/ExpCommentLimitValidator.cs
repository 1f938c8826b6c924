/*
 * Permission check shared by the explanation and summary pages. Invoke turns the requested page
 * action into one LimitSetting flag and returns that flag. An ExpPagePowerItem is checked against
 * the explanation flags first, and any other value is treated as a CommentPagePowerItem and
 * checked against the summary flags. The class is registered as a transient dependency through
 * ITransientDependency.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment {
	/// <summary>
	/// 常用说明和常用摘要权限校验类
	/// </summary>
	public class ExpCommentLimitValidator : ILimitValidator, ITransientDependency {
        /// <summary>
        ///  0：查询，1：新增，2：修改，3：删除，4：打印，5：导出
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
		{
            //ExpPagePowerItem和CommentPagePowerItem对应的数值都是从0开始
			if (data.LimitEnum is ExpPagePowerItem expcurrentItem)
			{

			// The pattern match binds expcurrentItem only when the boxed LimitEnum really is an
			// ExpPagePowerItem. Each check returns at once, so the order of the checks does not
			// change the result.
			if(expcurrentItem==ExpPagePowerItem.SeePage)//说明
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_VIEW;

			if(expcurrentItem==ExpPagePowerItem.Add)//说明新增
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_ADD;

			if(expcurrentItem==ExpPagePowerItem.Modify)//说明修改
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_MODIFY;

            if (expcurrentItem == ExpPagePowerItem.Delete)//说明删除
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_DELETE;
			if (expcurrentItem == ExpPagePowerItem.Print)//说明打印
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_PRINT;
			if (expcurrentItem == ExpPagePowerItem.Export)//说明导出
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_EXPORT;
			}

			var curcomment= (CommentPagePowerItem)data.LimitEnum;
			if (curcomment == CommentPagePowerItem.SeePage)//摘要
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_VIEW;

			if (curcomment == CommentPagePowerItem.Add)//摘要新增
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_ADD;

			if (curcomment == CommentPagePowerItem.Modify)//摘要修改
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_MODIFY;

			if (curcomment == CommentPagePowerItem.Delete)//摘要删除
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_DELETE;
			if (curcomment == CommentPagePowerItem.Print)//摘要打印
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_PRINT;
			if (curcomment == CommentPagePowerItem.Export)//摘要导出
				return LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_EXPORT;

			// An action outside the six listed values is allowed rather than denied.
			return true;

		}
	}
}
