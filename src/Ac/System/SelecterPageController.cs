using Galbenia.Web.Script;

namespace System;

/// <summary>
/// 选择器的基类Controller
/// </summary>
[NeedLogin]
public abstract class SelecterPageController : PageController<BaseInfoSelecterParams>
{
    /// <summary>
    /// 图纸初始化
    /// </summary>
    public override void Initialize()
    {
        //是否存在下拉复选功能
        this.Context["ShowHeaderCheckBox"] = this.pageParams != null ? this.pageParams.IsMultiple : false;
        //选择器是否为树形机构的控制
        this.Context["IsTree"] = this.pageParams != null ? this.pageParams.IsTree : false;
    }
}
