namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// This is a key pair of product and sales unit, used to look up unit-level data.
    /// </summary>
    public class PtypeUnitEntity : IEntity
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 销售单位ID
        /// </summary>
        public int MUID { get; set; }
    }
}
