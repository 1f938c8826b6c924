namespace TelriDor.Web.BillPublicService.Serial.Entity
{
    /// <summary>
    /// One serial number per row, keyed by bill ID, detail row and position, ready for the
    /// temporary table before saving.
    /// </summary>
    public class SerialEntity
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 序列号序号
        /// </summary>
        public int BillDetailID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        #region 备注
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }      
    }

    /// <summary>
    /// SerialEntity plus an in or out flag, so one detail row can hold separate serial lists per
    /// direction.
    /// </summary>
    public class SerialInOutEntity
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 序列号序号
        /// </summary>
        public int BillDetailID { get; set; }
        /// <summary>
        /// 进出标识
        /// </summary>
        public int InOrOut { get; set; }  
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        #region 备注
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
