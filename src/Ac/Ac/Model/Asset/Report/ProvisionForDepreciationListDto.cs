using System;
using Ac.Model.Enum.Asset;

namespace Ac.Model.Asset.Report
{
    /// <summary>
    /// 固定资产
    /// </summary>
    [Serializable]
    public class ProvisionForDepreciationListDto
    {
        /// <summary>
        /// 编号
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 固定资产
        /// </summary>
        public long AsId { get; set; }

        /// <summary>
        /// 是否已计提
        /// </summary>
        public int IsDepreciation { get; set; }

        /// <summary>
        /// 本月工作量
        /// </summary>
        public decimal CurrentWorkload { get; set; }

        /// <summary>
        /// 本月折旧
        /// </summary>
        public decimal CurrentDepreciationTotal { get; set; }

        /// <summary>
        /// 折旧费用来源
        /// </summary>
        public int DepreciationSource { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime PostingDate { get; set; }

        /// <summary>
        /// 固定资产类别
        /// </summary>
        public long ClassId { get; set; }

        /// <summary>
        /// 所属部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 固定资产类别
        /// </summary>
        public string ClassFullName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 固定资产科目
        /// </summary>
        public int DepreciationAid { get; set; }

        /// <summary>
        /// 折旧费用分配科目
        /// </summary>
        public int AllocationAid { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 折旧方式
        /// </summary>
        public bool DepreciationPolicy { get; set; }

        /// <summary>
        /// 残值率
        /// </summary>
        public decimal ResidualsRate { get; set; }

        /// <summary>
        /// 预计残值
        /// </summary>
        public decimal ResidualsRateValue { get; set; }

        /// <summary>
        /// 使用期限（月）
        /// </summary>
        public int UsageMonth { get; set; }

        /// <summary>
        /// 开始使用月份
        /// </summary>
        public int IniComputeMonth { get; set; }

        /// <summary>
        /// 开始计提月份
        /// </summary>
        public int OpenComputeMonth { get; set; }

        /// <summary>
        /// 折旧月份（月）
        /// </summary>
        public decimal CountComputeMonth { get; set; }

        /// <summary>
        /// 固定资产原值
        /// </summary>
        public decimal OriginalTotal { get; set; }

        /// <summary>
        /// 固定资产净值
        /// </summary>
        public decimal NetValue { get; set; }

        /// <summary>
        /// 会计开始累计折旧
        /// </summary>
        public decimal IniDepreciationTotal { get; set; }

        /// <summary>
        /// 会计初始化年初余额
        /// </summary>
        public decimal OpenDepreciationTotal { get; set; }

        /// <summary>
        /// 已计提折旧
        /// </summary>
        public decimal CountDepreciationTotal { get; set; }

        /// <summary>
        /// 会计开始已使用月份
        /// </summary>
        public decimal Total1 { get; set; }

        /// <summary>
        /// 会计开始提取月份余额
        /// </summary>
        public decimal Total2 { get; set; }

        /// <summary>
        /// 会计开始提取月份余额
        /// </summary>
        public decimal CountImpairmentProvision { get; set; }

        /// <summary>
        /// 会计已提取折旧
        /// </summary>
        public decimal IniImpairmentProvision { get; set; }

        /// <summary>
        /// 进项税
        /// </summary>
        public decimal InputTax { get; set; }

        /// <summary>
        /// 月折旧率
        /// </summary>
        public decimal MonthlyDepRate { get; set; }
        /// <summary>
        /// 月折旧额
        /// </summary>
        public decimal MonthlyDepTotal { get; set; }
        /// <summary>
        /// 预计总工作量
        /// </summary>
        public decimal ExpectWorkload { get; set; }
        /// <summary>
        /// 会计开始总工作量
        /// </summary>
        public decimal IniExpectWorkload { get; set; }
        /// <summary>
        /// 会计已完成月折旧
        /// </summary>
        public decimal OpenImpairmentProvision { get; set; }
        /// <summary>
        /// 会计已完成工作量
        /// </summary>
        public decimal OpenExpectWorkload { get; set; }
        /// <summary>
        /// 累计完成工作量
        /// </summary>
        public decimal CountExpectWorkload { get; set; }
    }
}
