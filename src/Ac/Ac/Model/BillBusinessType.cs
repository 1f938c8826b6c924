namespace Ac.Model
{
    /// <summary>
    /// 单据业务类型: the business a service reads its default posting dates for. The number is the
    /// page's query scheme (QuerySchemeType.AssetDepreciationScheduleList).
    /// </summary>
    public enum BillBusinessType
    {
        /// <summary>
        /// 固定资产折旧表
        /// </summary>
        DepreciationScheduleListService = 6020
    }
}
