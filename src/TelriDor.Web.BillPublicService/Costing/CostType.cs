namespace TelriDor.Web.BillPublicService.Costing
{
    public enum CostType
    {
        /// <summary>
        /// Monthly average cost; zero, so also the default value.
        /// </summary>
        AVE = 0,
        /// <summary>
        /// First-in-first-out.
        /// </summary>
        First = 1,
        WeightedAVE = 2,
        Specified = 3,

        /// <summary>
        /// 使用產品類型標籤裡面的 Cost 欄位值
        /// </summary>
        PTypeCost = 4,

    }
}
