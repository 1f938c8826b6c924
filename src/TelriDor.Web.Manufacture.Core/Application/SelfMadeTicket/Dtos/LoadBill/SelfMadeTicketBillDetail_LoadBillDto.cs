using Ajax = Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill
{
    /// <summary>
    /// LowerCaseKey makes Galbenia.Web's Ajax serializer emit property names in lower case, so client
    /// scripts must read keys like "qualifiedqty", not the C# casing.
    /// </summary>
    [Ajax.EntityClass(LowerCaseKey = true)]
    public class SelfMadeTicketBillDetail_LoadBillDto : BillBase_DetailsModel, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public int CostingMethod { get; set; }

        public string GoodsNumber { get; set; }

        public int IfSerial { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 工作中心ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 工作中心名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 员工代码
        /// </summary>
        public String EUserCode { get; set; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string ProcedureCode { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureName { get; set; }
        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 工序清单ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 工序清单行类型
        /// </summary>
        public int ItemTypeid { get; set; }
        /// <summary>
        /// 工序清单名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 工序组
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// Display name paired with WorkGroupID; it is carried alongside the id so the grid can
        /// show the group without another lookup.
        /// </summary>
        public string WorkGroupFullName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 让步数量
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        public decimal ReportQty { get; set; }

        /// <summary>
        /// 副数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 合格副数量
        /// </summary>
        public decimal MQualifiedQty { get; set; }

        /// <summary>
        /// 让步副数量
        /// </summary>
        public decimal MConcessionQty { get; set; }

        /// <summary>
        /// 报废副数量
        /// </summary>
        public decimal MReportQty { get; set; }
        /// <summary>
        /// 计件单价
        /// </summary>
        public decimal Salary { get; set; }
        /// <summary>
        /// 副计件单价
        /// </summary>
        public decimal MSalary { get; set; }
        /// <summary>
        /// 其它工资
        /// </summary>
        public decimal OtherSalary { get; set; }

        /// <summary>
        /// Kept separate from SumSalary; the two totals are independent fields and nothing here
        /// keeps them in step.
        /// </summary>
        public decimal SumSalaryNum { get; set; }

        /// <summary>
        /// 工时
        /// </summary>
        public decimal ReportHour { get; set; }
        /// <summary>
        /// 工价汇总
        /// </summary>
        public decimal SumSalary { get; set; }

        /// <summary>
        /// 计时工价
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 工时工资汇总
        /// </summary>
        public decimal SumSalaryHor { get; set; }

        /// <summary>
        /// 产品单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 副单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// Tells whether UID is the product's base unit; quantities with the M prefix are in the
        /// MUID unit, related through MUnitRate.
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 产品单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 副单位名称
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 副单位代码
        /// </summary>
        public string MUnitCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// The source bill is identified by this number id, FromBillID and FromBilltype together;
        /// the id is long while FromBillID is int.
        /// </summary>
        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBilltype { get; set; }

        public int PricingType { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public string OrderfromBillCode { get; set; }
        /// <summary>
        /// 订单来源ID
        /// </summary>
        public string OrderfromBillNumberID { get; set; }
        /// <summary>
        /// 生产订单ID
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 计划来源
        /// </summary>
        public string PlanBillCode { get; set; }
        /// <summary>
        /// 计划来源ID
        /// </summary>
        public string PlanBillNumberID { get; set; }
        /// <summary>
        /// 任务来源
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 任务来源ID
        /// </summary>
        public string TaskBillNumberID { get; set; }
        /// <summary>
        /// 派工单来源
        /// </summary>
        public string DispatchBillCode { get; set; }
        /// <summary>
        /// 派工单来源ID
        /// </summary>
        public string DispatchBillNumberID { get; set; }
        /// <summary>
        /// 工序交接单来源
        /// </summary>
        public string HandOverbillcode { get; set; }
        /// <summary>
        /// 工序交接单来源ID
        /// </summary>
        public string HandOverBillNumberID { get; set; }


        /// <summary>
        /// 自定义辅助单位
        /// </summary>
        public string CustomAssistantUnit {set;get;}

        /// <summary>
        /// Structured form of the CustomAssistantUnit string above; both are carried and either may
        /// be empty.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }

        public int FromMultiHandOverID { get; set; }

        public int ReportType { get; set; }

        /// <summary>
        /// Links this row to a product row on the same bill by row id.
        /// </summary>
        public int RelativeProductRowID { get; set; }
    }
}
