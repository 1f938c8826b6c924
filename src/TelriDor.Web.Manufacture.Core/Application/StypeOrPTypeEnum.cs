namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 分支机构/商品表格信息 (the hand-over bill's operation log names it)
    /// </summary>
    public enum StypeOrPTypeEnum
    {
        STypeGridInfo = 3705 // numbers not shown by the project
    }
}
