namespace TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo
{
    /// <summary>
    /// 价格表操作(PriceBillEntity.Flag): 1 is the approval (the domain service answers 审核成功 for Flag 1)
    /// </summary>
    public enum ePriceBillOper
    {
        Save = 0, // numbers not shown by the project
        Check = 1,
        UnCheck = 2 // numbers not shown by the project
    }
}
