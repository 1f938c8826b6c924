using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 会计科目表
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bas_Account")]
    [System.Serializable]
    public class Ac_Bas_Account_Db
    {
        /// <summary>
        /// CreateDate takes the local time when the object is built, and the string columns start
        /// out empty.
        /// </summary>
        public Ac_Bas_Account_Db()
        {
            CreateDate = DateTime.Now;
            ModifyDate = default(System.DateTime?);
            TypeId = string.Empty;
            ParId = string.Empty;
            UserCode = string.Empty;
            FullName = string.Empty;
            Name = string.Empty;
            PyCode = string.Empty;
        }

        /// <summary>
        /// 科目Id
        /// </summary>
        [SqlSugar.SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int Id { get; set; }

        /// <summary>
        /// 科目类型
        /// 1：自动/个性；2 用户添加
        /// </summary>
        public int AcType { get; set; }

        /// <summary>
        /// CreateDate is set to the local time in the constructor.
        /// </summary>
        public System.DateTime CreateDate { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 科目类别
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 上级科目
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 级次
        /// </summary>
        public int Leveal { get; set; }

        /// <summary>
        /// 下级科目数
        /// </summary>
        public int SonNum { get; set; }

        /// <summary>
        /// 下级科目统计数
        /// </summary>
        public int SonCount { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 系统科目
        /// </summary>
        public bool IsSys { get; set; }

        /// <summary>
        /// 综合类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Second type code. Its meaning is not shown here.
        /// </summary>
        public int Type1 { get; set; }

        /// <summary>
        /// 帐簿结转
        /// </summary>
        public int SettlementInfo { get; set; }

        /// <summary>
        /// 显示格式
        /// </summary>
        public int Format { get; set; }

        /// <summary>
        /// Account-level switches for the balance direction, the currency and quantity checks, and
        /// the auxiliary item checks.
        /// </summary>
        public bool Direction { get; set; }

        public bool ValidCurrency { get; set; }

        public int ValidCid { get; set; }

        public bool FinalAdjustment { get; set; }

        public bool ValidQty { get; set; }

        public int UnitId { get; set; }

        public bool CheckBtype { get; set; }

        public bool CheckDepartment { get; set; }

        public bool CheckEmployee { get; set; }

        public bool CheckStock { get; set; }

        public bool CheckBrand { get; set; }

        public bool CheckProject { get; set; }

        public bool CheckStype { get; set; }

        public bool CheckPtype { get; set; }


    }


    /// <summary>
    /// Transfer form of an account with its balances and display fields.
    /// </summary>
    [Serializable]
    public class Ac_Bas_Account_Dto
    {
        /// <summary>
        /// Same defaults as the entity, with CreateDate set to the local time.
        /// </summary>
        public Ac_Bas_Account_Dto()
        {
            CreateDate = DateTime.Now;
            ModifyDate = default(System.DateTime?);
            TypeId = string.Empty;
            ParId = string.Empty;
            UserCode = string.Empty;
            FullName = string.Empty;
            Name = string.Empty;
            PyCode = string.Empty;
        }

        /// <summary>
        /// 科目Id
        /// </summary>
        [SugarColumn(IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        /// 科目类型
        /// 1：自动/个性；2 用户添加
        /// </summary>
        public int AcType { get; set; }

        /// <summary>
        /// Display and tree helper fields that are not part of the stored account.
        /// </summary>
        public string Content { get; set; } = string.Empty;

        //属性 ： 父级编码
        public string ParentCode { get; set; }

        public string Source { get; set; } = string.Empty;

        public string Values { get; set; } = string.Empty;

        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// Text form of CreateDate, filled in by the caller.
        /// </summary>
        public string CreateDateStr { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 科目类别
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 上级科目
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 级次
        /// </summary>
        public int Leveal { get; set; }

        /// <summary>
        /// 排序: the report row order the supplementary balance table carries over.
        /// </summary>
        public int SortId { get; set; }

        /// <summary>
        /// 下级科目数
        /// </summary>
        public int SonNum { get; set; }

        /// <summary>
        /// 下级科目统计数
        /// </summary>
        public int SonCount { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 系统科目
        /// </summary>
        public bool IsSys { get; set; }

        /// <summary>
        /// 综合类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Second type code, copied from the entity.
        /// </summary>
        public int Type1 { get; set; }

        /// <summary>
        /// 帐簿结转
        /// </summary>
        public int SettlementInfo { get; set; }

        /// <summary>
        /// 显示格式
        /// </summary>
        public int Format { get; set; }

        /// <summary>
        /// Same account-level switches as the entity.
        /// </summary>
        public bool Direction { get; set; }

        public bool ValidCurrency { get; set; }

        public int ValidCid { get; set; }

        public bool FinalAdjustment { get; set; }

        public bool ValidQty { get; set; }

        public int UnitId { get; set; }

        public bool CheckBtype { get; set; }

        public bool CheckDepartment { get; set; }

        public bool CheckEmployee { get; set; }

        public bool CheckStock { get; set; }

        public bool CheckBrand { get; set; }

        public bool CheckProject { get; set; }

        public bool CheckStype { get; set; }

        public bool CheckPtype { get; set; }

        /// <summary>
        /// 现金
        /// </summary>
        public bool TypeBank { get; set; }

        /// <summary>
        /// 银行
        /// </summary>
        public bool TypeCash { get; set; }



        /// <summary>
        /// 科目余额-本币
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 科目余额-原币
        /// </summary>
        public decimal TotalY { get; set; }

        /// <summary>
        /// 科目是否包含子集
        /// </summary>
        public bool isOpen { get; set; }

        /// <summary>
        /// 是否属于收入类科目
        /// </summary>
        public bool IsIncomeType { get; set; }

  
    }
}
