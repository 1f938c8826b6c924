using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save
{
    /// <summary>
    /// This is one line of the work report. The validator relies on PID, UID, EID, BID, the
    /// quantity fields, PricingType, the From* source fields, and __RowIndex.
    /// </summary>
    public class SelfMadeTicketBillDetail_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int
    {
        public int ID { get; set; }
        /// <summary>
        /// 单据库存ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 生产车间
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 工序流程
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 工作组
        /// </summary>
        public int WorkGroupID { get; set; }
        /// <summary>
        /// 标准数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 让步接收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }
        /// <summary>
        /// 报工数量
        /// </summary>
        public decimal ReportQty { get; set; }
        /// <summary>
        /// 实际数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 实际合格数量
        /// </summary>
        public decimal MQualifiedQty { get; set; }
        /// <summary>
        /// 实际让步接收数量
        /// </summary>
        public decimal MConcessionQty { get; set; }
        /// <summary>
        /// 实际报工数量
        /// </summary>
        public decimal MReportQty { get; set; }
        /// <summary>
        /// 计件工资
        /// </summary>
        public decimal Salary { get; set; }
        /// <summary>
        /// 实际计件工资
        /// </summary>
        public decimal? MSalary { get; set; }
        /// <summary>
        /// 其他计时工资
        /// </summary>
        public decimal OtherSalary { get; set; }
        /// <summary>
        /// 计件工资合计
        /// </summary>
        public decimal SumSalaryNum { get; set; }
        /// <summary>
        /// 报工工时
        /// </summary>
        public decimal ReportHour { get; set; }
        /// <summary>
        /// 工时工资合计
        /// </summary>
        public decimal SumSalary { get; set; }
        /// <summary>
        /// 计时工资
        /// </summary>
        public decimal SalaryHor { get; set; }
        /// <summary>
        /// 工时工资合计
        /// </summary>
        public decimal SumSalaryHor { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 是否属于包含该辅助单位的计量单位组
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 流水号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否服务商品
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 是否启用自动流水号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 是否启用序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 次序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 来源单据库存ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBilltype { get; set; }
        /// <summary>
        /// 按工时算工资
        /// </summary>
        public int PricingType { get; set; }
        /// <summary>
        /// 来源组合移交指示单ID
        /// </summary>
        public int FromMultiHandOverID { get; set; }
        /// <summary>
        /// 报工方式
        /// </summary>
        public int ReportType { get; set; }

        /// <summary>
        /// This is the zero-based position of the line in the grid. Every row error is reported as
        /// this value plus one.
        /// </summary>
        public int __RowIndex { get; set; }
    }
}
