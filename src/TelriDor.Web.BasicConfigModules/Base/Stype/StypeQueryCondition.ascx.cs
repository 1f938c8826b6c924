using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 分支机构简单查询UI
    /// </summary>
    [NeedLogin()]
    public class StypeQueryCondition : Galbenia.Web.Script.Page
    {
    }
}
