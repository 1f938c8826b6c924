/*
 * Sets up a table-selection page: after the base setup it puts a caption and a selection data
 * source built from the current page parameters into the page context.
 */
using TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting.Dtos;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting
{
    public class BaseInfoUserParamSettingTableSelector :
        ParamsPagerController<BaseInfoUserParamSettingPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["cap"] = "名称";
            Context["dataSource"] = new BaseInfoUserParamSettingTableSource(pageParams);

        }
    }
}
