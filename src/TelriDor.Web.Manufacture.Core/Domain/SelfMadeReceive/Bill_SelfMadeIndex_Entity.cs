using System;
using System.Collections.Generic;

using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    /// <summary>
    /// 自制完工入库单索引表。
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeIndex")]
    public class Bill_SelfMadeIndex_Entity : IBillIndexEntity
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 唯一单据ID
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 业务日期(制单或录单日期自动生成)
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据编号(必填 编码规则自动生成)
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 是否取领用后调整价(0 不取 1 取)
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// 调整方式(自定义里)
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 数量汇总
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 审核标记(0:未审核；1:已审核)
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 写入类型
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 完工入库单最后修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 领料入库类型(对应自定义类型)
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 是否自动生成材料出库单(0 不生成 1 生成)
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }
        /// <summary>
        /// 领料出库类型
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 默认废品仓
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 是否按正常成本结转
        /// </summary>
        public bool IsNormalCost { get; set; }
        /// <summary>
        /// 是否废品入库
        /// </summary>
        public bool IfTrashInStock { get; set; }
        /// <summary>
        /// 自定义单据实体
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义单据详情实体
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 完工入库单实体
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeReceiveBill_Entity> Details { get; set; }
        /// <summary>
        /// 自制完工入库从(联产)品模型集合(扩展属性)
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeReceiveBill_Product_Entity> Products { get; set; }
        /// <summary>
        /// 金额汇总
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 自动生成领料出库标记
        /// </summary>
        [IgnoreColumn]
        public bool IfGenerate { get; set; }
        /// <summary>
        /// 是否全量修改
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; }
        /// <summary>
        /// 是否修改核心数据(产品数量，产品成本)
        /// </summary>
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; }

        /// <summary>
        /// 是否改变了用料数量
        /// </summary>   
        public bool ModifyProductionMaterialQty { get; set; }
    }
}
