using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    /// <inheritdoc />
    /// <summary>
    /// 领料单
    /// </summary>
    [Serializable]
    [TableMapperAttribute("Bill_SubcontractIndex", "")]
    public class SubcontractMaterialBillIndex_Entity : IBillIndexEntity
    {
        #region Class Properties
        /// <summary>
        /// 表头笺号
        /// </summary>
        [ColumnMapperAttribute(IsIdentity = true)]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 来源单据号码ID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 单据录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 是否引用最后一次成本
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// 品牌类别ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 组织
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 费用类别ID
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
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 录单员
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 上次修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// 过帐时间
        /// </summary>
        public DateTime? Posttime { get; set; }
        /// <summary>
        /// 过帐人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 发货方法
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 经手人EID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 是否为红单
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 送货单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        #endregion

        #region Lost Fields

        /// <summary>
        /// 单据明细
        /// </summary>
        [IgnoreColumnAttribute]
        public List<SubcontractMaterialBill_Material_Entity> Details { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        [IgnoreColumnAttribute]
        public List<SubcontractMaterialBill_Product_Entity> Products { get; set; }

        /// <summary>
        /// 自定义单据表头数据
        /// </summary>
        [IgnoreColumnAttribute]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义单据明细数据
        /// </summary>
        [IgnoreColumnAttribute]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


        /// <summary>
        /// 完全修改
        /// </summary>
        [IgnoreColumnAttribute]
        public bool IsAllModify { get; set; }
        /// <summary>
        /// 核心数据包涵修改
        /// </summary>
        [IgnoreColumnAttribute]
        public bool IsCoreDataModify { get; set; }

        /// <summary>
        /// 导入方式
        /// </summary>
        public int ImportType { get; set; } = -999;

        #endregion
    }
}
