namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// The stored number matters: Pass is 0 and All is 1, so reordering or renumbering changes what
    /// saved values mean.
    /// </summary>
    public enum CalcuSettleStateEnum
    {
        /// <summary>
        /// 通过
        /// </summary>
        Pass = 0,
        /// <summary>
        /// 所有
        /// </summary>
        All = 1,
    }
}
