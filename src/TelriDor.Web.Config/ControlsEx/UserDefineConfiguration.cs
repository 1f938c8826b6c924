/*
 * Sets the ReplaceText of a user query parameter from LimitSetting flags chosen by the parameter's
 * DataTypeID. When the flag allows viewing, the text is empty; otherwise it is "****".
 */
using TelriDor.Web.Core.UserParam;

namespace TelriDor.Web.Config.ControlsEx
{
    /// <summary>
    /// 用户自定义查询配置
    /// </summary>
    public class UserDefineConfiguration : IUserDefineConfiguration
    {
        public void DataBind(UserParamFieldDto userParam)
        {
            // DataTypeID values outside the listed cases leave ReplaceText unchanged.
            switch (userParam.DataTypeID)
            {
                case 4:
                    userParam.ReplaceText = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
                    break;
                case 5:
                    userParam.ReplaceText = LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
                    break;
                case 6:
                    // Type 6 needs both flags to be true before its text is left empty.
                    userParam.ReplaceText = LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? "" : "****";
                    break;
                case 7:
                    userParam.ReplaceText = LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****";
                    break;
                case 8:
                    userParam.ReplaceText = LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****";
                    break;
                case 13:
                    userParam.ReplaceText = LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****";
                    break;
            }
        }
    }
}
