using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 核算类型参数
    /// </summary>
    [Serializable]
    public class ATypeSelecotrPageParam : PageBaseParams
    {
        /// <summary>
        /// Defaults to 41; callers that need another flag must set it explicitly.
        /// </summary>
        public int Flag { get; set; } = 41;

        /// <summary>
        ///  核算类型参数
        /// </summary>
        public ATypeSelecotrPageParam()
        {
            // Defaults to the session operator, turns exact-query skipping off and starts with an
            // empty filter, so Mode begins empty.
            OperatorId = SessionManager.EID;
            IsSkipExactQuery = false;
            Filter = string.Empty;
        }

        /// <summary>
        /// 是否强制跳过精准查询模式
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorId { get; set; }
        
        /// <summary>
        /// 核算类型主键
        /// </summary>
        public string ParId { get; set; }
        
        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }
        
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        
        /// <summary>
        /// Passed through unchanged; it has no default.
        /// </summary>
        public string PreType { get; set; }

        /// <summary>
        /// 默认取当前帐套商家，当调转换函数的时候会传当前表格的商家
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 当前供应商商家ID
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 当前往来单位ID
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 当前往来商家ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Non-empty Filter text selects the full-name-or-user-code search mode.
                return Filter.IsNotNullOrEmpty()
                     ? "FullNameOrUserCode"
                     : string.Empty;
            }
        }
        
        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }
        
        /// <summary>
        /// 是否是表格内的单元格选择
        /// </summary>
        public bool IsGridColumn { get; set; }
        
        /// <summary>
        /// 标记往来单位聚合方案
        /// </summary>
        public string GatherTag { get; set; }

        /// <summary>
        /// 下拉控件查询前N条数据
        /// </summary>
        public bool DropDownInfoQuery { get; set; }
    }
}
