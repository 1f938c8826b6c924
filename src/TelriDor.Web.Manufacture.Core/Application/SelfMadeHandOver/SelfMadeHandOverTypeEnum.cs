namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    /// <summary>
    /// 移交方式: 2 按所选产品行多次移交 (the dispatch bill's many-handover sets 2)
    /// </summary>
    public enum SelfMadeHandOverTypeEnum
    {
        MultiHandOver = 2
    }
}
