namespace TelriDor.Web.BillPublicService.BillPager
{
    /// <summary>
    /// GP_ExactMatchInfoQuery 的 @Flag：精确匹配的基本信息类型
    /// (the numbers the selectors' services send: 35 品牌, 42 工序)
    /// </summary>
    public enum ExactMatchQueryType
    {
        PtypeBrand = 35,
        Procedure = 42
    }
}
