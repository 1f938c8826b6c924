using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// Ac_Items
    /// </summary>
    [Serializable]
    [TableMapper("Ac_Items")]
    public class Ac_Items
    {
        /// <summary>
        /// Parameterless constructor that sets nothing, so every numeric column starts at zero,
        /// every flag at false and every string at null until the mapper or caller fills them. For
        /// example, a new item has Level 0, SonCount 0 and FeeRate 0.
        /// </summary>
        public Ac_Items()
        { }

        /// <summary>
        /// 科目ID(自增)
        /// </summary>
        [ColumnMapper(ColumnName = "AId", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public int AId { get; set; }
        /// <summary>
        /// 科目类型 USUB:下级科目 SALE:销售科目 BUY:采购科目,DEP:部门 NOMINAL 名义科目 ITEMS 自定义科目，EXPENSES 费用科目，ASSETS 资产科目 LIABILITIES 负债科目 XINZI 工资科目 FINANCED 理财科目
        /// </summary>
        [ColumnMapper(ColumnName = "TypeID", ColumnDataType = "NVARCHAR(50)")]
        public string TypeID { get; set; }
        /// <summary>
        /// 父级科目ID
        /// </summary>
        [ColumnMapper(ColumnName = "ParId", ColumnDataType = "NVARCHAR(50)")]
        public string ParId { get; set; }
        /// <summary>
        /// 科目层级
        /// </summary>
        [ColumnMapper(ColumnName = "Level", ColumnDataType = "INT")]
        public int Level { get; set; }
        /// <summary>
        /// 科目编码
        /// </summary>
        [ColumnMapper(ColumnName = "SonNum", ColumnDataType = "INT")]
        public int SonNum { get; set; }
        /// <summary>
        /// 下级科目数
        /// </summary>
        [ColumnMapper(ColumnName = "SonCount", ColumnDataType = "INT")]
        public int SonCount { get; set; }
        /// <summary>
        /// 科目编码
        /// </summary>
        [ColumnMapper(ColumnName = "UserCode", ColumnDataType = "NVARCHAR(200)")]
        public string UserCode { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        [ColumnMapper(ColumnName = "FullName", ColumnDataType = "NVARCHAR(200)")]
        public string FullName { get; set; }
        /// <summary>
        /// 账户联系人
        /// </summary>
        [ColumnMapper(ColumnName = "Name", ColumnDataType = "NVARCHAR(200)")]
        public string Name { get; set; }
        /// <summary>
        /// 开户银行
        /// </summary>
        [ColumnMapper(ColumnName = "CreateBank", ColumnDataType = "NVARCHAR(400)")]
        public string CreateBank { get; set; }
        /// <summary>
        /// 卡类型
        /// </summary>
        [ColumnMapper(ColumnName = "BankType", ColumnDataType = "NVARCHAR(400)")]
        public string BankType { get; set; }
        /// <summary>
        /// 是否银行卡科目
        /// </summary>
        [ColumnMapper(ColumnName = "IsBank", ColumnDataType = "BIT")]
        public bool IsBank { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)")]
        public string Comment { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        [ColumnMapper(ColumnName = "PyCode", ColumnDataType = "NVARCHAR(200)")]
        public string PyCode { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        [ColumnMapper(ColumnName = "Deleted", ColumnDataType = "BIT")]
        public bool Deleted { get; set; }
        /// <summary>
        /// 类型名称
        /// </summary>
        [ColumnMapper(ColumnName = "TypeName", ColumnDataType = "NVARCHAR(4)")]
        public string TypeName { get; set; }
        /// <summary>
        /// 系统默认记录，0是否，1是。禁止删除。
        /// </summary>
        [ColumnMapper(ColumnName = "Sysrow", ColumnDataType = "TINYINT")]
        public int Sysrow { get; set; }
        /// <summary>
        /// 做过修改的科目，下次读取从新获取levelcode
        /// </summary>
        [ColumnMapper(ColumnName = "IsModify", ColumnDataType = "BIT")]
        public bool IsModify { get; set; }
        /// <summary>
        /// Mapped as BIT with no description; the shown code gives it no meaning beyond a true or
        /// false column. Note that DataVersion below is mapped to a timestamp column, which in SQL
        /// Server is a row version rather than a date, so it is held here as its bytes. SonNum
        /// and UserCode both carry the same summary text, so do not rely on those summaries to tell
        /// the two apart.
        /// </summary>
        [ColumnMapper(ColumnName = "WdSyncFlag", ColumnDataType = "BIT")]
        public bool WdSyncFlag { get; set; }
        /// <summary>
        /// 科目类型,1:系统科目 2:商品科目 3:客户科目 
        /// </summary>
        [ColumnMapper(ColumnName = "Itemtype", ColumnDataType = "INT")]
        public int Itemtype { get; set; }
        /// <summary>
        /// 时间戳,控制版本
        /// </summary>
        [ColumnMapper(ColumnName = "DataVersion", ColumnDataType = "timestamp")]
        public byte[] DataVersion { get; set; }
        /// <summary>
        /// 费率
        /// </summary>
        [ColumnMapper(ColumnName = "FeeRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FeeRate { get; set; }
    }
}
