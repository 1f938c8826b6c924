using System;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos
{
    /// <summary>
    /// 自制任务单的详细生产工序行项
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SelfMadeTaskBill_ProcedureFlow_LoadBillDto:IDto,IBillDetailsIDAgreeOn,IBillDetailsIDAgreeOn<int>,IBillUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据编号内码
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 元ID单据主键
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 源头来源单据编号
        /// </summary>
        public long FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        //以下分别是业务数据。
        /// <summary>
        /// BOMID
        /// </summary>
        public int BomID { get; set; }
        /// <summary>
        /// 工序类型：自动生成：默认候选；显示为“-”
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 生产工艺ID
        /// </summary>
        public int ProcedureFlowID { get; set; }
        /// <summary>
        /// 生产工艺流程 用于程序自动生成
        /// </summary>
        public string ProcedureFlowUserCode { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 产品料号
        /// </summary>
        public string PUserCode { get; set; }

        /// <summary>
        /// 工序ID ~BD_PMProcedure
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 工序编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 下道工序
        /// </summary>
        public int NextProcedureID { get; set; }
        /// <summary>
        /// 下道工序编码
        /// </summary>
        public string NextUserCode { get; set; }
        /// <summary>
        /// 下道工序名称
        /// </summary>
        public string NextFullName { get; set; }
        /// <summary>
        /// 作业组ID ~BD_PMWorkGroup
        /// </summary>
        public int WorkGroupID { get; set; }
        /// <summary>
        /// 作业组
        /// </summary>
        public string WorkGroupFullName { get; set; }
        /// <summary>
        /// 生产开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 生产结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 生产数量
        /// </summary>
        public decimal Productqty { get; set; }
        /// <summary>
        /// 工价 
        /// </summary>
        public decimal Salary { get; set; }
        /// <summary>
        /// 横向移动工价
        /// </summary>
        public decimal SalaryHor { get; set; }
        /// <summary>
        /// 允许横向移动 0不允许 1允许横向移动
        /// </summary>
        public int AllowOverMove { get; set; }
        /// <summary>
        /// 是否允许横向移动
        /// </summary>
        public string AllowOverMoveStr { get; set; }
        /// <summary>
        /// 工价计算方式
        /// </summary>
        public int PricingType { get; set; }
        /// <summary>
        /// 服务供应商ID ~BD_PMEmployee
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 服务供应商
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 责任工作中心
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 工作中心
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 设备ID ~BD_PMToolingInspection
        /// </summary>
        public int EquipmentID { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string EQFullName { get; set; }
        /// <summary>
        /// Like the other quantities in this row, this is a decimal, so fractional amounts are
        /// kept. It reads as 0 when not supplied.
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 关联产品表行号
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 本道工序已经派工的数量
        /// </summary>
        public decimal DispatchQty { get; set; }
        /// <summary>
        /// 本道工序已经交工的数量
        /// </summary>
        public decimal HandOverQty { get; set; }
        /// <summary>
        /// 本道工序车间报工数量
        /// </summary>
        public decimal ReportQty { get; set; }
        /// <summary>
        /// 销售来源
        /// </summary>
        public string ProcedureSource { get; set; }
        /// <summary>
        /// 已经领料数量
        /// </summary>
        public decimal GetMaterialQty { get; set; }
        /// <summary>
        /// 已经退料数量
        /// </summary>
        public decimal BackMaterialQty { get; set; }
        /// <summary>
        /// 产品入仓数量
        /// </summary>
        public decimal IniReportQty { get; set; }
        /// <summary>
        /// 是否已经引用派工
        /// </summary>
        public bool IsRefer { get; set; }
        /// <summary>
        /// 已报工且已入仓的报废数量
        /// </summary>
        public decimal SelfMadeScrapQty { get; set; }
        /// <summary>
        /// 已报工且已入仓的退料报废数量
        /// </summary>
        public decimal MaterialScrapQty { get; set; }
        /// <summary>
        /// 已报工且已入仓的合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }


        /// <summary>
        /// 是否已经引用领料
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 是否已经引用退料
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }
        /// <summary>
        /// 是否已经引用交工
        /// </summary>
        public bool IsHandOverRefer { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 出入库
        /// </summary>
        public int InOrOut { get; set; }
        #region IUserDefine
        /// <summary>
        /// Ud1
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// Ud2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// Ud3
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// Ud4
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// Ud5
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// Ud6
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// Ud7
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        ///Ud8
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        ///Ud9
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// Ud10
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// Ud11
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// Ud12
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// Ud13
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// Ud14
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// Ud15
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Ud16
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// Ud17
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// Ud18
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// Ud19
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// Ud20
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// Ud21
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// Ud22
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// Ud23
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// Ud24
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// Ud25
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Ud26
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// Ud27
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// Ud28
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// Ud29
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// Ud30
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// Ud31
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Ud32
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Ud26Txt
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// Ud27Txt
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// Ud28Txt
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// Ud29Txt
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// Ud30Txt
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// Ud31Txt
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion
    }
}
