using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    /// <summary>
    /// Header of a subcontract return bill mapped to Bill_SubcontractIndex. Properties marked
    /// IgnoreColumn are not mapped to columns and travel only in memory with the object.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractIndex", "")]
    public class SubcontractBackBillIndex_Entity : IBillIndexEntity, ISTypeIDModel
    {
        /// <summary>
        ///单据ID
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///     修改生产材料数量 0=否 1=是
        /// </summary>
        public int ModifyProductionMaterialQty { get; set; }

        /// <summary>
        ///      其他收发类型
        ///0--采购发票    1--采购费用单      2--商品调价单   3--辅助材料采购发票 
        ///  100--采购退货单  100--采购退货单/发票
        ///200--委托加工发票
        /// 400--销售发票    401--销售费用单     402--销售发票
        ///404--商品调价发票
        /// 
        ///50—其他出库单       51—领用申请单
        ///60—其他入库单                      10--材料采购
        ///270—采购入库单    280--采购商品验收单
        ///320—商品盘点单                    30--材料盘点
        ///430—销售出库单                    420--商品调拨出库
        ///            421--商品直接调拨出库              440--商品直接调拨
        ///385--委托加工领料单             380—委托加工出库
        ///390—委托加工入库单
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        ///单据备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        ///单据的批注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        ///is null 单据审核：0没有审核1已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        ///制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        ///修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        ///草稿标识。true表示不是草稿，false表示是草稿 
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        ///  录单时间 
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        ///导入方式
        /// </summary>
        public int ImportType { get; set; } = -999;//0：表示上端单位导入 >0 表示下端单位导入 ，负数为其他导入方式

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// This has no default, so a new instance holds 0 until it is set.
        /// </summary>
        public int EID { get; set; }

        public int CID { get; set; } //币别

        public decimal Rate { get; set; } //汇率

        public decimal Tax { get; set; }  //税率(发票使用)

        /// <summary>
        /// The foreign-currency amount sits beside NTotalMoney; Rate is stored separately on the
        /// entity.
        /// </summary>
        public decimal TotalMoney { get; set; }//单据金额

        public decimal NTotalMoney { get; set; } //本币单据金额  (发票使用)

        public int AlertDay { get; set; } = 0;  //账期

        public int Period { get; set; } = 0; //账期天数

        public int DealBID { get; set; } //往来单位内码

        public int BID { get; set; }  //经手人

        /// <summary>
        /// Paid amounts are kept in both currencies, like the totals, so each pair should be filled
        /// together.
        /// </summary>
        public decimal TotalInMoney { get; set; }//已收付款金额

        public decimal NTotalInMoney { get; set; }  //本位币已收付款金额

        public int IfMulAccount { get; set; } //是否多账款 

        /// <summary>
        /// Lines for multiple accounts are carried here and are not stored in the header table.
        /// </summary>
        [IgnoreColumn]
        public List<ATypeDetailEntity> MultAType { get; set; } //多账款科目集合

        public int AID { get; set; } //账款科目

        /// <summary>
        /// Preference amounts are stored in both currencies like the totals.
        /// </summary>
        public decimal PreferenceMoney { get; set; } //合计优惠金额

        public decimal NPreferenceMoney { get; set; } //本位币合计优惠金额

        /// <summary>
        /// 产品明细集合
        /// </summary>
        [IgnoreColumn]
        public List<SubcontractBackBill_Product_Entity> Products { get; set; }

        /// <summary>
        /// 材料明细集合
        /// </summary>
        [IgnoreColumn]
        public List<SubcontractBackBill_Material_Entity> Details { get; set; }

        /// <summary>
        /// User-defined header fields travel with the entity but are not stored in the header
        /// table.
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// The file ID list is held as one string and is not stored as a column.
        /// </summary>
        [IgnoreColumn]
        public string FileIDList { get; set; }

        /// <summary>
        /// 合计费用 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal TotalFee { get; set; } = 0;

        /// <summary>
        /// 付款人民币金额 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NTotalFee { get; set; } = 0;

        /// <summary>
        /// 其他费用 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal OtherFee { get; set; } = 0;

        /// <summary>
        /// 其他费用 本位币 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NOtherFee { get; set; } = 0;

        /// <summary>
        /// 税金 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal TaxMoney { get; set; } = 0;

        /// <summary>
        /// 税金本位币 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NTaxMoney { get; set; } = 0;

        /// <summary>
        /// 加工费 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal ProcessingCosts { get; set; } = 0;

        /// <summary>
        /// 加工费本位币 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NProcessingCosts { get; set; } = 0;

        #region 修改单据相关内容
        /// <summary>
        /// These flags steer how an edit is applied and are never written to the table.
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; }//是否是全部替换
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; }//核心数据是否修改
        #endregion
    }
}
