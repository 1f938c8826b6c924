using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;

using AutoMapper;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill {
    /// <summary>
    /// 分单明细_列表展示(单据详情_加载所需)
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeDispatchBillDetail_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn {
        // 【SEP:1】1. Start　访问基类公共属性
        /// <summary>
        /// 【SEP:1】访问单据ID
        /// </summary>
        public int BillType { get; set; }
        // 【SEP:1】1. End


        // 【SEP:2、3、4、5】2、3、4、5. Start 物料(物品)供应商的属性
        #region 【SEP:2、3、4、5】物料(物品)供应商的属性




        /// <summary>
        /// 【SEP:2、3、4、5】供应商键值
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 【SEP:2、3、4、5】供应商全称
        /// </summary>
        public string SFullName { get; set; }
        #endregion
        // 【SEP:2、3、4、5】2、3、4、5. End




        // 【SEP:6、7、8、9】6、7、8、9. Start 物料_配色_纱支_物品
        #region 【SEP:6、7、8、9】物品

        /// <summary>
        /// 【SEP:6、7、8、9】物品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】员工Ilv.1
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】员工Ilv.2全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】班组
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】班组Ilv.2全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】车间
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】车间全称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】工艺流程表ID——车间工艺流程形式(0自产)
        /// </summary>
        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】工艺流程表_类型：临时/复制工艺中删条码/删工序
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】车间工艺流程Code(串码样式8位)
        /// </summary>
        public string ProcedureFlowUserCode { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】车间工艺流程条码-是否启用
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】车间工艺流程条码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】物品键值
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 【SEP:6、7、8、9】物品全称
        /// </summary>
        public string ItemName { get; set; }
        #endregion
        // 【SEP:6、7、8、9】6、7、8、9. End






        // 【SEP:10、12、13】10、12、13. Start 单位_库位_批次
        #region 【SEP:10、12、13】库位

        /// <summary>
        /// 【SEP:10、12、13】主单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】备注-基类是"Remarks"
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】辅计量单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】辅计量单位名
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】辅计量单位比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】辅位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 【SEP:10、12、13】辅助单位款数
        /// </summary>
        public string FloatUnitMsg { get; set; }
        #endregion
        // 【SEP:10、12、13】10、12、13. End




        #region 计量单位

        public string UserCode { get; set; }

        /// <summary>
        /// UserCode and FullName are declared with no summary here; the section header places them
        /// with the unit grouping, and no other member in this class carries a second unit name.
        /// </summary>
        public string FullName { get; set; }
        #endregion
        // 【SEP:10、12、13】10、12、13. End


        // 【SEP:14、15、16、17、18、19、20】14、15、16、17、18、19、20. Start 工序_子工序_派工数量
        #region 【SEP:14、15、16、17、18、19、20】车间单据子工序(主单位)


        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】已交出数量
        /// </summary>
        public decimal HandOverQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】已接收数量
        /// </summary>
        public decimal ReceiveQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】已验合格数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】本工序自制报废数量
        /// </summary>
        public decimal SelfMadeScrapQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】本工序材料报废数量
        /// </summary>
        public decimal MaterialScrapQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】让步接收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】投入状态
        /// </summary>
        public int HandOverState { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】本工序报废合计(主单位)
        /// </summary>
        public decimal SumScrapQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】报工数量
        /// </summary>
        public decimal ReportQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】废品接收数量
        /// </summary>
        public decimal ReceiveTrashQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】良品接收数量
        /// </summary>
        public decimal ReceiveNormalQty { get; set; }

        /// <summary>
        /// 【SEP:14、15、16、17、18、19、20】已接收未接收数量(无入账)
        /// </summary>
        public decimal NoReceiveQty { get; set; }
        #endregion
        // 【SEP:14、15、16、17、18、19、20】14、15、16、17、18、19、20. End



        // 【SEP:21、22、23、24】21、22、23、24. Start 工序_子工序_派工数量(辅位数量)
        #region 【SEP:21、22、23、24】车间单据子工序_派工数量(辅位数量)


        /// <summary>
        /// 【SEP:21、22、23、24】已交出辅单位数量
        /// </summary>
        public decimal HandOverFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】已接收辅单位数量
        /// </summary>
        public decimal ReceiveFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】已验合格辅单位数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】合格辅单位数量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】本工序自制报废辅单位数量
        /// </summary>
        public decimal SelfMadeScrapFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】本工序材料报废辅单位数量
        /// </summary>
        public decimal MaterialScrapFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】让步接收辅单位数量
        /// </summary>
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】本工序报废合计辅单位数量
        /// </summary>
        public decimal SumScrapFloatQty { get; set; }


        /// <summary>
        /// 【SEP:21、22、23、24】废品辅位接收数量
        /// </summary>
        public decimal ReceiveTrashFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】良品辅位接收数量
        /// </summary>
        public decimal ReceiveNormalFloatQty { get; set; }

        /// <summary>
        /// 【SEP:21、22、23、24】已交出未接收辅位数量(公式=已派工辅数量-合格辅数量-让步辅数量)
        /// </summary>
        public decimal NoReceiveFloatQty { get; set; }

        #endregion
        // 【SEP:21、22、23、24】21、22、23、24. End
        public int IsDone { get; set; }

        /// <summary>
        /// IsStop, IsDone and the refer flags are int on this detail DTO, while the procedure-flow
        /// DTO declares IsDone, IsStop and the refer flags as bool, so values copied between the
        /// two need an explicit conversion.
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// StopReason is a free-text string kept beside IsStop; nothing in this class ties the two
        /// together or requires it when IsStop is set.
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// IsHandOverRefer and IsReceiveRefer are int here but IsReceiveRefer is bool on the index
        /// DTO, so the same name carries different types across these carriers.
        /// </summary>
        public int IsHandOverRefer { get; set; }

        /// <summary>
        /// Paired with IsHandOverRefer; both are plain ints with no range enforced by this class.
        /// </summary>
        public int IsReceiveRefer { get; set; }

        /// <summary>
        /// SelfMadeType is an int code with no values defined in this file.
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// FromBillNumberID is long while FromBillID is int, matching the procedure-flow DTO where
        /// they are described as the task bill ID and the task bill detail ID.
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// The row ID of the source detail; together with FromBillNumberID and FromBillType it
        /// identifies the line this dispatch line was drawn from.
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// FromBillType is a plain int here, while BillType on the index DTO uses the BillType
        /// type, so a cast is needed when the two are compared.
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// CustomAssistantUnit is a single string kept alongside the CustomAssistantUnits list;
        /// this class does not keep them in step.
        /// </summary>
        public string CustomAssistantUnit { get; set; }

        /// <summary>
        /// May be null when loaded; nothing here initialises the list.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        /// Named the same as RelativeProductRowID on the procedure-flow DTO, where it is documented
        /// as the related production-bill attribute row ID.
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 任务单号
        /// </summary>
        public long TaskBillNumberId { get; set; }
        /// <summary>
        /// 任务单号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public long OrderBillNumberId { get; set; }
        /// <summary>
        /// 订单单号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 计划单号
        /// </summary>
        public long PlanBillNumberId { get; set; }
        /// <summary>
        /// 计划单号
        /// </summary>
        public string PlanBillCode { get; set; }
        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 计划/生产天数
        /// </summary>
        public decimal? UsedDays { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public string MUnitCode { get; set; }
        /// <summary>
        /// 引用工票
        /// </summary>
        public bool IsTicketRefer { get; set; }

        /// <summary>
        /// WithPic is an int flag kept next to ImageUrl; nothing here ties one to the other.
        /// </summary>
        public int WithPic { get; set; }

        /// <summary>
        /// ImageUrl can be null or empty when the line has no picture.
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// 生产数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 派工数量
        /// </summary>
        public decimal ProductDispatchQty { get; set; }
        /// <summary>
        /// 是否需要检验
        /// </summary>
        public int TaskIsReceive { get; set; }
        /// <summary>
        /// 产品质量报检类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// PQRatio has no documented unit here, so whether it is a fraction or a percentage cannot
        /// be read from this class.
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 送检合格数量
        /// </summary>
        public decimal PQReachQty { get; set; }
        /// <summary>
        /// 送检合格辅助数量
        /// </summary>
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// 已质检数量
        /// </summary>
        public decimal QCReachQty { get; set; }
        /// <summary>
        /// 已质检辅数量
        /// </summary>
        public decimal QCReachFloatQty { get; set; }
        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal PQQualifiedQty { get; set; }
        /// <summary>
        /// 送检辅数量
        /// </summary>
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// 送检让步数量
        /// </summary>
        public decimal PQConcessionQty { get; set; }
        /// <summary>
        /// 送检让步辅数量
        /// </summary>
        public decimal PQConcessionFloatQty { get; set; }
        /// <summary>
        /// 送检废品数量
        /// </summary>
        public decimal PQRejectQty { get; set; }
        /// <summary>
        /// 送检废品辅数量
        /// </summary>
        public decimal PQRejectFloatQty { get; set; }

        /// <summary>
        /// 有引用质检报检单
        /// </summary>
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        /// 送检是否完成
        /// </summary>
        public bool IsPQDone { get; set; }
        /// <summary>
        /// 质检是否完成
        /// </summary>
        public bool IsQCDone { get; set; }
    }
}
