using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{
    //【外发加工入库单】[001342]                                                                                            Doc:《外发加工入库单_数据库设计说明.docx》
    /// <summary>                                                                         
    /// 【外发加工入库单】               
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractIndex", "")]
    public class Bill_SubcontractIndex_Entity : IBillIndexEntity
    {
        /// <summary>
        /// The parameterless constructor is used by the ORM and serializer, and it leaves Details,
        /// Products and the other lists null.
        /// </summary>
        public Bill_SubcontractIndex_Entity() { }

        /// <summary>
        /// 单据号码                               
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型                               
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据日期                               
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 计算相关产出任务行的物料
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// 修改产出任务物料实际领用数量
        /// </summary>
        public bool ModifyProductionMaterialQty { get; set; }
        /// <summary>
        /// 是否报废出库
        /// </summary>
        public bool IfTrashInStock { get; set; }
        /// <summary>
        /// 单据编号                               
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 生产部门                               
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据部门                               
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 其他出入库类型                               
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 备注                               
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 注释                               
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 总数量                               
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 是否审核                               
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 导入类型                               
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 单据时间                               
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 制单人                               
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人                               
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// CreateDate falls back to the local clock time when the object is built, so a row loaded
        /// from the database will overwrite it and a new row gets this value unless it is set.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 最后修改时间                               
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间                               
        /// </summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// 过账时间                               
        /// </summary>
        public DateTime? Posttime { get; set; }

        /// <summary>
        /// 过账人                               
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 草稿                               
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 入库仓库                               
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 是否自动生成材料单
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }
        /// <summary>
        /// 材料仓库                               
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 配件仓库                               
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 业务员                               
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 币种                               
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率                               
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 税率                               
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 金额                               
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 本位币金额                               
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 提前天数                               
        /// </summary>
        public int AlertDay { get; set; }
        /// <summary>
        /// 往来单位                               
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 供应商                               
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 收支总额                               
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 本位币收支总额                               
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 多账户                               
        /// </summary>
        public int IfMulAccount { get; set; }
        /// <summary>
        /// 账户                               
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 优惠金额                               
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 本位币优惠金额                               
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// Every list and object marked IgnoreColumn is left out of the Bill_SubcontractIndex row,
        /// so it has to be stored through its own table.
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractReceiveBill_Entity> Details { get; set; }
        /// <summary>
        /// Products holds the received finished-goods lines, while Details holds the part lines of
        /// the same bill.
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractReceiveBill_Product_Entity> Products { get; set; }
        [IgnoreColumn]
        public List<ATypeDetailEntity> MultAType { get; set; }
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        //单据合计相关
        //应付金额
        /// <summary>
        /// 合计加工费
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// Each N-prefixed total matches the field above it, carrying the same amount in base
        /// currency.
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 合计其他费
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// NOtherFee is the base currency amount of OtherFee.
        /// </summary>
        public decimal NOtherFee { get; set; }
        /// <summary>
        /// 合计税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// NTaxMoney is the base currency amount of TaxMoney.
        /// </summary>
        public decimal NTaxMoney { get; set; }

        //加工费合计
        public decimal ProcessingCosts { get; set; }

        /// <summary>
        /// NProcessingCosts is the base currency amount of ProcessingCosts.
        /// </summary>
        public decimal NProcessingCosts { get; set; }

        /// <summary>
        /// Period holds the accounting period of the bill, as in the fee share index.
        /// </summary>
        public int Period { get; set; }


        /// <summary>
        /// 是否启用标识（启用后强制不能修改）
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; }

        /// <summary>
        /// 是否异常单据修改标识（在异常执行节点组件中清除缓存赋值）
        /// </summary>
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; }
    }
}
