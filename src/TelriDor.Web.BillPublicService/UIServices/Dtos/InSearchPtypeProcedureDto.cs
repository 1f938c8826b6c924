namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    /// <summary>
    /// 物料工艺信息
    /// </summary>
    public class InSearchPtypeProcedureDto
    {
        /// <summary>
        /// 物料ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工单来源行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
    }
}
