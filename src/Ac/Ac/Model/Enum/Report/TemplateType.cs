namespace Ac.Model.Enum.Report
{
    /// <summary>
    /// 报表模板类型: 1 利润表, 2 资产负债表 (as the report formula service compares them)
    /// </summary>
    public enum TemplateType : byte
    {
        ProfitStatement = 1,
        BalanceSheet = 2
    }
}
