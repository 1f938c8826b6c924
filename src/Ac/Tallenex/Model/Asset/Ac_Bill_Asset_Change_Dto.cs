using Ac.Model.Enum.Asset;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产变更明细
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Change_Dto
    {
        /// <summary>
        /// This DTO has no Db base class. Each "Old" field holds the value before the change and
        /// its partner holds the value after. UserCode, FullName and the name fields are shown only
        /// on screen and have no column in the change table.
        /// </summary>
        public Int64 Id { get; set; }
        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 AsId { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 变更日期
        /// </summary>
        public DateTime ChangeDate { get; set; }

        /// <summary>
        /// 变更类型
        /// 0  基本信息修改
        /// 1  部门调拨
        /// 2  提折旧修改
        /// 3  其他信息修改
        /// </summary>
        public Byte ChangeType { get; set; }

        /// <summary>
        /// 变更人
        /// </summary>
        public Int32 ChangeEid { get; set; }

        /// <summary>
        /// 折旧方法原始值
        /// </summary>
        public DepreciationType DepreciationTypeOld { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 部门调拨修改-部门ID原始值
        /// </summary>
        public Int32 DidOld { get; set; }

        /// <summary>
        /// 部门调拨修改-部门ID
        /// </summary>
        public Int32 Did { get; set; }

        /// <summary>
        /// 部门调拨修改-原始存放地点
        /// </summary>
        public String LocationOld { get; set; }

        /// <summary>
        /// 部门调拨修改-存放地点
        /// </summary>
        public String Location { get; set; }

        /// <summary>
        /// 折旧政策修改-费用科目原始值
        /// </summary>
        public Int32 AllocationAidOld { get; set; }

        /// <summary>
        /// 折旧政策修改-费用科目
        /// </summary>
        public Int32 AllocationAid { get; set; }

        /// <summary>
        /// 折旧政策修改-残值率原始值
        /// </summary>
        public Decimal ResidualsRateOld { get; set; }

        /// <summary>
        /// 折旧政策修改-残值率
        /// </summary>
        public Decimal ResidualsRate { get; set; }

        /// <summary>
        /// 折旧政策修改-残值原始值
        /// </summary>
        public Decimal ResidualsRateValueOld { get; set; }

        /// <summary>
        /// 折旧政策修改-残值
        /// </summary>
        public Decimal ResidualsRateValue { get; set; }

        /// <summary>
        /// 折旧政策修改-使用年限原始值
        /// </summary>
        public Int32 UsageMonthOld { get; set; }

        /// <summary>
        /// 折旧政策修改-使用年限
        /// </summary>
        public Int32 UsageMonth { get; set; }

        /// <summary>
        /// 折旧政策修改-预计工作量原始值
        /// </summary>
        public Decimal ExpectWorkloadOld { get; set; }

        /// <summary>
        /// 折旧政策修改-预计工作量
        /// </summary>
        public Decimal ExpectWorkload { get; set; }

        /// <summary>
        /// 折旧政策修改-已提折旧工作量原始值
        /// </summary>
        public Decimal AlreadyExpectWorkloadOld { get; set; }

        /// <summary>
        /// 折旧政策修改-已提折旧工作量
        /// </summary>
        public Decimal AlreadyExpectWorkload { get; set; }

        /// <summary>
        /// 折旧政策修改-工作量单位原始值
        /// </summary>
        public String WorkUnitOld { get; set; }

        /// <summary>
        /// 折旧政策修改-工作量单位
        /// </summary>
        public String WorkUnit { get; set; }

        /// <summary>
        /// 提折旧修改-月折旧率原始值
        /// </summary>
        public Decimal MonthlyDepRateOld { get; set; }

        /// <summary>
        /// 提折旧修改-月折旧率
        /// </summary>		
        public Decimal MonthlyDepRate { get; set; }

        /// <summary>
        /// 提折旧修改-月折旧额原始值
        /// </summary>
        public Decimal MonthlyDepTotalOld { get; set; }

        /// <summary>
        /// 提折旧修改-月折旧额
        /// </summary>
        public Decimal MonthlyDepTotal { get; set; }

        /// <summary>
        /// 提折旧修改-期初已经映射折旧月数原始值
        /// </summary>
        public Int32 IniComputeMonthOld { get; set; }

        /// <summary>
        /// 提折旧修改-期初预计已提折旧工作量原始值
        /// </summary>
        public Decimal IniExpectWorkloadOld { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        #region 用于显示名称
        /// <summary>
        /// 变更人
        /// </summary>
        public String ChangeFullName { get; set; }

        /// <summary>
        /// 部门调拨-部门名称原始值
        /// </summary>
        public String DFullNameOld { get; set; }

        /// <summary>
        /// 部门调拨-部门名称
        /// </summary>
        public String DFullName { get; set; }

        /// <summary>
        /// 折旧政策修改-费用科目原始
        /// </summary>
        public String AllocationOldAFullName { get; set; }

        /// <summary>
        /// 折旧政策修改-费用科目
        /// </summary>
        public String AllocationAFullName { get; set; }

        #endregion

        #region 用于导出
        /// <summary>
        /// Filled only for export. It has no column in the change table.
        /// </summary>
        public String Standards { get; set; }


        #endregion
        #region 用于资产变更生成，凭证信息
        /// <summary>
        /// 凭证类型
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证id
        /// </summary>
        public long VoucherId { get; set; }

        /// <summary>
        /// 生成凭证的类型
        /// </summary>
        public int CreateVoucherType { get; set; }
        #endregion

    }
}
