using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.UserDefine.Dto
{
    /// <summary>
    /// Maps to UserDefineBillDetailEntity. Nullable DTO fields meet non-nullable entity fields, so
    /// ID and the Ud26..31 object ids go from int? to int, and BillType? goes to BillType.
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(UserDefineBillDetailEntity))]
    public class UserDefineBillDetailDto : IBillUserDefineDetailsEntityAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType? BillType { get; set; }
        /// <summary>
        /// 明细编号
        /// </summary>
        public Int32? ID { get; set; }
        /// <summary>
        /// Not nullable, unlike ID, so a missing value arrives as 0.
        /// </summary>
        public int __RowIndex{ get; set; }
        /// <summary>
        /// 进出类型
        /// </summary>
        public Int32 InOrOut { get; set; }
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
        [SkipHandler]
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// decimal类型第2个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// decimal类型第3个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// decimal类型第4个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// decimal类型第5个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// decimal类型第6个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// decimal类型第7个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// decimal类型第8个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// decimal类型第9个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// decimal类型第10个自定义列
        ///</summary>
        [SkipHandler]
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 对象类型第1个自定义列
        ///</summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 对象类型第2个自定义列
        ///</summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 对象类型第3个自定义列
        ///</summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 对象类型第4个自定义列
        ///</summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 对象类型第5个自定义列
        ///</summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 对象类型第6个自定义列
        ///</summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// （产品）长文本类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud32 { get; set; }
    }
}
