namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;
    using System.Collections.Generic;
    /// <summary>
    /// Barcodes for one unit; DefaultCode is one chosen code.
    /// </summary>
    public class MultCodeEntity : IEntity
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int UId { get; set; }
        /// <summary>
        /// 保存的商品码
        /// </summary>
        public List<string> Codes { get; set; }
        /// <summary>
        /// 商品唯一码ID
        /// </summary>
        public string DefaultCode { get; set; }
       
    }

    /// <summary>
    /// 附加单位
    /// </summary>
    public class PTypeAssistUnitEntity : IEntity
    {
        /// <summary>
        /// 对应的UID
        /// </summary>
        public int UId { get; set; }

        /// <summary>
        /// 商品单位值
        /// </summary>
        public decimal? UnitRate { get; set; }

        /// <summary>
        /// 是否为基础单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 1：乘法；2：除法
        /// </summary>
        public int RateType { get; set; }
    }

    /// <summary>
    /// 默认仓库
    /// </summary>
    public class PTypeDefaultStockEntity : IEntity
    {
        /// <summary>
        /// 对应的UID
        /// </summary>
        public int Sid { get; set; }

        public int? Kid { get; set; }
        public int? CargoId { get; set; }
        public string KFullName { get; set; }
        public string CargoFullName { get; set; }
      
    }

    /// <summary>
    /// 商品条码
    /// </summary>
    public class PTypeEntryCodeEntity : IEntity
    {
        public int Pid { get; set; }
        public string PfullName { get; set; }
        public string EntryCode { get; set; }
        public int UnitId { get; set; }
        public bool IsBaseUnitId { get; set; }
        /// <summary>
        /// 是否默认唯一条码
        /// </summary>
        public bool IsDefaultEntryCode { get; set; }
    }


}
