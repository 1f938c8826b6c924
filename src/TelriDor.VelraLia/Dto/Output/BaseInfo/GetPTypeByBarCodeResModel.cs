using System;

namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    /// <summary>
    /// Product found by barcode, together with the unit that barcode belongs to; UnitRate is that
    /// unit's rate carried as a string.
    /// </summary>
    public class GetPTypeByBarCodeResModel
    {
        /// <summary>
        /// 内码
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 货号
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>     
        /// 品名
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 入库编码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 单位内码
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 单位系数
        /// </summary>
        public string UnitRate { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
