/*
 * Describes one stock batch row for a product in a warehouse: the warehouse and cargo location,
 * product identity and description, serial flag, batch number with produce and valid dates, cost
 * order and cost price, and the queried quantity, every value as a string.
 */
using TelriDor.DbConnection;


namespace TelriDor.VelraLia.Dto.Output.MainData
{
    public class GetPTypeGoodsNumberOutputDto
    {

        public string KID { get; set; }
        public string KTypeName { get; set; }
        public string CargoID { get; set; }
        public string CargoName { get; set; }
        public string  PID { get; set; }
        public string PTypeCode { get; set; }
        public string PTypeName { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string Area { get; set; }
        /// <summary>
        /// IfSerial is carried as a string, so any flag check compares text rather than a bool.
        /// </summary>
        public string IfSerial { get; set; }
        public string GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsCostPrice { get; set; }
        /// <summary>
        /// 查询的 库存数量
        /// </summary>
        public string BaseQty { get; set; }

        

    }
}
