namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 基础资料类型: the @BaseInfoType by which Web_SearchSelectorConfig picks a selector's column
    /// configuration (the other selectors pass 1 products, 2 partners, 5 stock, 100 QC items)
    /// </summary>
    public enum BaseInfoTypeEnum
    {
        EType = 4,
        // numbers not shown by the project
        Department = 6
    }
}
