namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    /// <summary>
    /// 物料信息
    /// </summary>
    public class InSearchPtypeMaterialDto
    {
        /// <summary>
        /// 物料ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工单来源行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

    }
}
