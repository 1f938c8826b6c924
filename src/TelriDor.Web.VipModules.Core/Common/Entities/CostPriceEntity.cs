namespace TelriDor.Web.VipModules.Core.Common.Entities
{
    /// <summary>
    /// 计算库存成本
    /// </summary>
    public class CostPriceEntity
    {       
        public  int PID { get; set; }
        public  int KID { get; set; }
        public  string ProduceDate { get; set; }
        public  string ValidDate { get; set; }
        public  int ItemID { get; set; }
        public  string GoodsNumber { get; set; }

        public int CargoID { get; set; }//货位ID
        /// <summary>
        /// Codes 0–7 cover more document types than the 1/2 used by the serial and stock-alarm
        /// records. Don't pass this value there unchecked.
        /// </summary>
        public int InOrOut { get; set; }//0：其他单据 1：入库 2：出库 3：盘点 4：转码 5：委托加工 6：委托加工退货 7：装卸
    }
}
