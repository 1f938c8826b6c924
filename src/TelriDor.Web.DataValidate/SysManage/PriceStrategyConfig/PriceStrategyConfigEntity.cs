using System;
using System.Web;

namespace TelriDor.Web.DataValidate.SysManage.PriceStrategyConfig
{
   /// <summary>
   /// One price strategy row. PriorityOrder ranges over 1 to 7, and PriceType lists the price codes
   /// it keeps, separated by English commas. For example, "1,4,5" means purchase, wholesale and
   /// retail price.
   /// </summary>
   [Serializable]
   public class PriceStrategyConfigEntity
    {
        /// <summary>
        /// (不显示在前端)产品版本 1.维修 3.1.零售(无销售单)  3.2.零售(有销售单) 4.进销存+WMS(无销售单) 5 进销存+WMS(有销售单) 6.物资采购(无销售单) 7.物资采购(有销售单) 
        /// </summary>
        public string ProductVersion { get; set; }
        /// <summary>
        /// 启用类型 101316
        /// </summary>
        public int UseType { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        ///是否系统(不显示在前端)
        /// </summary>
        public bool IsSys { get; set; }
        /// <summary>
        /// (不显示在前端)优先级1-7
        /// </summary>
        public int PriorityOrder { get; set; }
        /// <summary>
        /// 价格类型  记录保留类型加英文逗号隔开 1采购价 2成本价 3历史最低采购价 4批发价 5零售价 6历史最低零售价 7最近一期采购价 8最近一期零售价
        /// </summary>
        public string PriceType { get; set; }
    }
}
