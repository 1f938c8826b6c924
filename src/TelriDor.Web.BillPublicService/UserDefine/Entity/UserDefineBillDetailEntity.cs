using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.UserDefine.Entity
{
    /// <summary>
    /// Keys are lower-cased by the entity attribute, so a property name that differs from another
    /// only by case would collide.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class UserDefineBillDetailEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 明细编号
        /// </summary>
        public Int32 ID { get; set; }
        /// <summary>
        /// 进出类型
        /// </summary>
        public Int32 InOrOut { get; set; }
        /// <summary>
        /// 枚举或String类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud1 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第2个自定义列
        ///</summary>
        public string BillDIY_Ud2 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第3个自定义列
        ///</summary>
        public string BillDIY_Ud3 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第4个自定义列
        ///</summary>
        public string BillDIY_Ud4 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第5个自定义列
        ///</summary>
        public string BillDIY_Ud5 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第6个自定义列
        ///</summary>
        public string BillDIY_Ud6 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第7个自定义列
        ///</summary>
        public string BillDIY_Ud7 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第8个自定义列
        ///</summary>
        public string BillDIY_Ud8 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第9个自定义列
        ///</summary>
        public string BillDIY_Ud9 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第10个自定义列
        ///</summary>
        public string BillDIY_Ud10 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第11个自定义列
        ///</summary>
        public string BillDIY_Ud11 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第12个自定义列
        ///</summary>
        public string BillDIY_Ud12 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第13个自定义列
        ///</summary>
        public string BillDIY_Ud13 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第14个自定义列
        ///</summary>
        public string BillDIY_Ud14 { get; set; } = "";
        /// <summary>
        /// 枚举或String类型第15个自定义列
        ///</summary>
        public string BillDIY_Ud15 { get; set; } = "";
        /// <summary>
        /// decimal类型第1个自定义列
        ///</summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// decimal类型第2个自定义列
        ///</summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// decimal类型第3个自定义列
        ///</summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// decimal类型第4个自定义列
        ///</summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// decimal类型第5个自定义列
        ///</summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// decimal类型第6个自定义列
        ///</summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// decimal类型第7个自定义列
        ///</summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// decimal类型第8个自定义列
        ///</summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// decimal类型第9个自定义列
        ///</summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// decimal类型第10个自定义列
        ///</summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 对象类型第1个自定义列
        ///</summary>
        public int BillDIY_Ud26 { get; set; }
        /// <summary>
        /// Object fields hold an int id in BillDIY_Ud26..31, with the matching name text kept
        /// beside it; the name defaults to "" so it is not null.
        /// </summary>
        public string BillDIYFullName_Ud26 { get; set; } = "";
        /// <summary>
        /// 对象类型第2个自定义列
        ///</summary>
        public int BillDIY_Ud27 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud27; it follows the same id-plus-name rule as Ud26.
        /// </summary>
        public string BillDIYFullName_Ud27 { get; set; } = "";
        /// <summary>
        /// 对象类型第3个自定义列
        ///</summary>
        public int BillDIY_Ud28 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud28.
        /// </summary>
        public string BillDIYFullName_Ud28 { get; set; } = "";
        /// <summary>
        /// 对象类型第4个自定义列
        ///</summary>
        public int BillDIY_Ud29 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud29.
        /// </summary>
        public string BillDIYFullName_Ud29 { get; set; } = "";
        /// <summary>
        /// 对象类型第5个自定义列
        ///</summary>
        public int BillDIY_Ud30 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud30.
        /// </summary>
        public string BillDIYFullName_Ud30 { get; set; } = "";
        /// <summary>
        /// 对象类型第6个自定义列
        ///</summary>
        public int BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud31. Ud32 after it has no default, unlike Ud1..15, so it can stay
        /// null.
        /// </summary>
        public string BillDIYFullName_Ud31 { get; set; } = "";
        /// <summary>
        /// （产品）长文本类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Row position kept alongside the detail id; the detail DTO carries the same name, so it
        /// is copied across by name.
        /// </summary>
        public int __RowIndex { get; set; }
    }
}
