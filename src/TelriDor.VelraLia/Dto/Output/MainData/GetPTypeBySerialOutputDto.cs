/*
 * Holds one product row found by serial number: its cargo location, product identity and
 * description, batch number with produce and valid dates, cost order and cost price, base quantity
 * and two comments, every value as a string.
 */
using TelriDor.DbConnection;


namespace TelriDor.VelraLia.Dto.Output.MainData
{
    public class GetPTypeBySerialOutputDto
    {

        public string CargoID { get; set; }
        public string CargoName { get; set; }
        public string  PID  { get; set; }
        public string PTypeCode { get; set; }
        public string PTypeName { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string Area { get; set; }
        public string GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsCostPrice { get; set; }
        /// <summary>
        /// BaseQty is text, so callers must parse it before any arithmetic.
        /// </summary>
        public string BaseQty { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }

    }
}
