namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 单据来源（ImportType）：接口调入的单据 (numbers not shown by the project)
    /// </summary>
    public enum ImportSourceEnum
    {
        接口调入 = 4600,
        代调出参 = 4601,
    }
}
