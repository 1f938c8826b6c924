namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据索引类型：加在单据类型编号上，指单据的修改、下推等
    /// </summary>
    public enum BillIndxType
    {
        // numbers not shown by the project
        Update = 1,
        UpdateDown = 2
    }
}
