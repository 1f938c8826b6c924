using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save
{
    /// <summary>
    /// 自产派工发料单保存接口工序明细Dto
    /// </summary>
    public class SelfMadeDispatchBillProcedureFlow_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int
    {
        #region IBillDetailIDAgreeOn
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int ID { get; set; }
        #endregion

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 工件
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工件行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 作业班组
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 保管员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 作业班组
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// 作业机台
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 本道工序
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 下道工序
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 工序结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 工时单价
        /// </summary>
        public decimal Salary { get; set; }

        /// <summary>
        /// 工时
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 交出数量
        /// </summary>
        public decimal HandOverQty { get; set; }

        /// <summary>
        /// 汇报数量
        /// </summary>
        public decimal ReportQty { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 完工合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 自制废品数量
        /// </summary>
        public decimal SelfMadeScrapQty { get; set; }

        /// <summary>
        /// 材料废品数量
        /// </summary>
        public decimal MaterialScrapQty { get; set; }

        /// <summary>
        /// 让步验收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 合计材料废品数量
        /// </summary>
        public decimal SumMaterialScrapQty { get; set; }

        /// <summary>
        /// 合计自制废品数量
        /// </summary>
        public decimal SumSelfMadeScrapQty { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        public decimal SumScrapQty { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 工序来源
        /// </summary>
        public string ProcedureSource { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int PricingType { get; set; }

        /// <summary>
        /// 允许超额转移
        /// </summary>
        public bool AllowOverMove { get; set; }

        /// <summary>
        /// 是否关联
        /// </summary>
        public bool IsRefer { get; set; }

        /// <summary>
        /// 是否关联工票
        /// </summary>
        public bool IsTicketRefer { get; set; }

        #region 主从业务特有字段

        /// <summary>
        /// 转结来源自产派工发料单据内码
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 转结来源自产派工发料单行号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 转结来源自产派工发料单据类型
        /// </summary>
        public int FromBillType { get; set; }

        #endregion

        /// <summary>
        /// 交接状态
        /// </summary>
        public int HandOverState { get; set; }
        /// <summary>
        /// 前端保存该Index表记录 
        /// </summary>
        public int __RowIndex { get; set; }
    }
}
