using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.UserDefine.Entity
{
    /// <summary>
    /// Fee-account rows reuse the same Ud1..32 layout as bill details, so index-based handling of
    /// Ud columns covers both.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class UserDefineFeeAccountEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// The DTO has no BillID member, so this value is not filled by name mapping and keeps its
        /// default of 0.
        /// </summary>
        public int BillID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 明细编号
        /// </summary>
        public long FeeAccountID { get; set; }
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
        /// Object field Ud26 keeps its name text beside the id. This entity's FullName property
        /// uses a capital N, while the header DTO spells it "Fullname".
        /// </summary>
        public string BillDIYFullName_Ud26 { get; set; } = "";
        /// <summary>
        /// 对象类型第2个自定义列
        ///</summary>
        public int BillDIY_Ud27 { get; set; }
        /// <summary>
        /// Paired with BillDIY_Ud27.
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
        /// Paired with BillDIY_Ud31.
        /// </summary>
        public string BillDIYFullName_Ud31 { get; set; } = "";
        /// <summary>
        /// （产品）长文本类型第1个自定义列
        ///</summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Row position, copied from the DTO member of the same name.
        /// </summary>
        public int __RowIndex { get; set; }
    }
}
