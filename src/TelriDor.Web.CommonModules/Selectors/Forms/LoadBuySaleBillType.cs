namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 往来单位类型 (btypeLx) from a bill's style: B1 gives 1, B2 gives 2, B1B2 or partners shared
    /// by customers and suppliers give 3, as the selectors' getBtypeLx return them by number
    /// </summary>
    public enum LoadBuySaleBillType
    {
        Buy = 1,
        Sale = 2,
        All = 3
    }
}
