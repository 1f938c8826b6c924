using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.UserDefine.Entity
{
    /// <summary>
    /// Header-level custom fields. Unlike the detail and fee-account entities, the string fields
    /// here have no "" default, so unset values stay null.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class UserDefineBillIndexEntity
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
        /// 枚举或String类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 枚举或String类型第2个自定义列
        ///</summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 枚举或String类型第3个自定义列
        ///</summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 枚举或String类型第4个自定义列
        ///</summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 枚举或String类型第5个自定义列
        ///</summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 枚举或String类型第6个自定义列
        ///</summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 枚举或String类型第7个自定义列
        ///</summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 枚举或String类型第8个自定义列
        ///</summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 枚举或String类型第9个自定义列
        ///</summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 枚举或String类型第10个自定义列
        ///</summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 枚举或String类型第11个自定义列
        ///</summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 枚举或String类型第12个自定义列
        ///</summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 枚举或String类型第13个自定义列
        ///</summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 枚举或String类型第14个自定义列
        ///</summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 枚举或String类型第15个自定义列
        ///</summary>
        public string BillDIY_Ud15 { get; set; }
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
        /// 对象类型第2个自定义列
        ///</summary>
        public int BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 对象类型第3个自定义列
        ///</summary>
        public int BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 对象类型第4个自定义列
        ///</summary>
        public int BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 对象类型第5个自定义列
        ///</summary>
        public int BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 对象类型第6个自定义列
        ///</summary>
        public int BillDIY_Ud31 { get; set; }
        /// <summary>
        /// （产品）长文本类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// Ud33..50 are display-only text columns that exist only on the header entity and its DTO.
        /// The numbering continues after the Ud1..32 data columns.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// This is the last display slot, so the header has 50 numbered columns in all.
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
    }
}
