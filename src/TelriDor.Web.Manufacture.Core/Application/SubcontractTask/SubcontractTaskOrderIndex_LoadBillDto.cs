using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// 委外加工单（用来返回数据的实体）
    /// SubcontractTaskOrderIndex_LoadBillDto委外加工实体（用来返回数据的实体）
    /// </summary>
    /// <remarks>
    /// 主实体：编辑、保存。
    /// </remarks>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractTaskOrderIndex_LoadBillDto
        : INewBillResponse
        , IBillUserDefineIndexAgreeOn
        , IBillUserDefineAgreeOn
        , IObjectClone

    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据编号ID技术
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期(datetime string(date类型(年-月-日))格式：yyyy-MM-dd)
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 附件数量
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 产品明细（对应工艺路线）
        /// </summary>
        /// <see cref="SubcontractTaskBill_LoadBillDto"/>
        public List<SubcontractTaskBill_LoadBillDto> Details { get; set; }

        /// <summary>
        /// 委外加工产品列表传dto，提交的是实体
        /// </summary>
        /// <see cref="SubcontractTaskBill_Product_LoadBillDto"/>
        public List<SubcontractTaskBill_Product_LoadBillDto> Products { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构全称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 负责人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 负责人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 委托单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 委托单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 获取物料最新价格
        /// </summary>
        public int IfGetLastMatr { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// true审核
        /// </summary>
        public bool IfAudit { get; set; }

        /// <summary>
        /// 最后更改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 列表类型 0自制类、1外购类
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 增值税税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 进行采购计划关联安排过
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 暂未使用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 参照产生委外领料单
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 参照产生委外任务单
        /// </summary>
        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// 已参照需求计划
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 入库参照
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// _领料参照
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 已参照委外退料
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 产品列表（选产品总数量）
        /// </summary>
        public string MUnitCode { get; set; }

        /// <summary>
        /// 入库单  已参照标记(1已参照、null或者其他值未参照)
        /// </summary>
        public bool IsRework { get; set; }

        /// <summary>
        /// 参照生成采购计划  已参照标记
        /// </summary>
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        /// 已更新采购计划中已安排数量  是否标记为已执行
        /// </summary>
        public bool IsPQDone { get; set; }

        /// <summary>
        /// 自定义2
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 自定义3
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 自定义4
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 自定义5
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 自定义6
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 自定义7
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 自定义8
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 自定义9
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 自定义10
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 自定义11
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 自定义12
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 自定义13
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 自定义14
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 自定义15
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 自定义16
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 自定义17
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 自定义18
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 自定义19
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 自定义20
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 自定义21
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 自定义22
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 自定义23
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 自定义24
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 自定义25
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 自定义26
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 自定义27
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        /// <summary>
        /// 自定义28
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }

        /// <summary>
        /// 自定义29
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }

        /// <summary>
        /// 自定义30
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }

        /// <summary>
        /// 自定义31
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }

        /// <summary>
        /// 自定义32
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 自定义十六全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// 自定义十七全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// 自定义十八全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// 自定义十九全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// 自定义二十全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// 自定义二十一全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 自定义33
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 自定义水牌显示1
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }

        /// <summary>
        /// 自定义水牌显示2
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }

        /// <summary>
        /// 自定义水牌显示3
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }

        /// <summary>
        /// 自定义水牌显示4
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }

        /// <summary>
        /// 自定义水牌显示5
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }

        /// <summary>
        /// 自定义水牌显示6
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }

        /// <summary>
        /// 自定义水牌显示7
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }

        /// <summary>
        /// 自定义水牌显示8
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }

        /// <summary>
        /// 自定义水牌显示9
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }

        /// <summary>
        /// 自定义水牌显示10
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }

        /// <summary>
        /// 自定义水牌显示11
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }

        /// <summary>
        /// 自定义水牌显示12
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }

        /// <summary>
        /// 自定义水牌显示13
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }

        /// <summary>
        /// 自定义水牌显示14
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }

        /// <summary>
        /// 自定义水牌显示15
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }

        /// <summary>
        /// 自定义水牌显示16
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }

        /// <summary>
        /// 自定义水牌显示17
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }

        /// <summary>
        /// 自定义水牌显示18
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 委外类型(成品为1，服务为0)
        /// </summary>
        public int SubcontractType { get; set; } = 1;

        /// <summary>
        /// 主资料
        /// </summary>
        public bool IsMain { get; set; } = true;
    }
}
