namespace TelriDor.VelraLia.Dto.Model
{
    /// <summary>
    /// Storage location as ID, code and full name.
    /// </summary>
    public class StockCargoModel
    {
        /// <summary>
        /// 库位ID
        /// </summary>
        public string CargoID { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string CargoCode { get; set; }
        /// <summary>
        /// 库位全名
        /// </summary>
        public string CargoFullName { get; set; }

    }
}
