/*
 * Parameters for the accounting subject selector, serializable and built on PageBaseParams.
 * Content starts empty, and the constructor sets TypeId, ParId, UserCode, FullName, Name and
 * PyCode to empty strings, so those optional text filters are not null unless a caller assigns
 * null. Type and Type1 share the same category codes, from 0 for all subjects through 6 for profit
 * and loss. The Check, Valid and Type flags default to false.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 科目选单
    /// </summary>
    [System.Serializable]
    public class SubjectSelectorPageParam : PageBaseParams
    {
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Empty strings here mean "no filter", so these values can be compared or concatenated
        /// without null checks when the front end leaves them out.
        /// </summary>
        public SubjectSelectorPageParam()
        {
            TypeId = string.Empty;
            ParId = string.Empty;

            // 前端内容是可选
            UserCode = string.Empty;
            FullName = string.Empty;
            Name = string.Empty;
            PyCode = string.Empty;
        }

        /// <summary>
        /// 请求的方案类型
        /// </summary>
        public int AcType { get; set; }

        public int Sid { get; set; }

        public string TypeId { get; set; }
        public string ParId { get; set; }
        /// <summary>
        /// Leveal, SonNum and SonCount are ints that stay 0 when not supplied.
        /// </summary>
        public int Leveal { get; set; }

        public int SonNum { get; set; }

        public int SonCount { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string PyCode { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否系统科目
        /// </summary>
        public bool IsSys { get; set; }

        /// <summary>
        /// 符合的科目类别
        /// 0：显示全部科目
        /// 1：显示资产类科目
        /// 2：显示负债类科目
        /// 3：其他类可选
        /// 4：显示成本类科目
        /// 5：显示权益类科目
        /// 6：显示损益类科目
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 符合的科目类别
        /// 0：显示全部科目
        /// 1：显示资产类科目
        /// 2：显示负债类科目
        /// 3：其他类可选
        /// 4：显示成本类科目
        /// 5：显示权益类科目
        /// 6：显示损益类科目
        /// </summary>
        public int Type1 { get; set; }

        /// <summary>
        /// SettlementInfo, Format, ValidCid and UnitId are ints left at 0. The flags that follow
        /// are bools left at false. The constructor touches none of them.
        /// </summary>
        public int SettlementInfo { get; set; }
        public int Format { set; get; }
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
        public bool TypeBank { get; set; }
        public bool TypeCash { get; set; }
        /// <summary>
        /// Total and TotalY are decimals defaulting to 0; no relation between them is enforced
        /// here.
        /// </summary>
        public decimal Total { get; set; }
        public decimal TotalY { get; set; }

        /// <summary>
        /// 用于财务启用界面下级科目初始化时
        /// </summary>
        public bool isOpen { get; set; }
    }
}
