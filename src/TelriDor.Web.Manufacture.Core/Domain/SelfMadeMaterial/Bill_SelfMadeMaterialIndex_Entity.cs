using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Manufacture.Core.Domain;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial;
using TelriDor.Web.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// 单据主表
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeIndex", "")]
    public class Bill_SelfMadeMaterialIndex_Entity : IBillIndexEntity, IEntity, IModel, ISTypeIDModel, IDto
    {
        /// <summary>
        /// This is the slip header, mapped to Bill_SelfMadeIndex. Members marked IgnoreColumn
        /// travel with the object but are not stored in that table.
        /// </summary>
        public Bill_SelfMadeMaterialIndex_Entity() { }
        /// <summary>
        /// 单据实体标识
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 数据导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int WInID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 末次成本
        /// </summary>
        public int IfGetLastMatr { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据明细总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 单据明细总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 其他出入库业务类型（原Model已停止使用，
        /// 其他入库单据中的业务类型是/Content/js/Settings定义的。
        /// 其他出库单中的业务类型使用的的是/Content/js/Public.js\PublicSettingCommon.BasicSettingList中的C_OtherIOType_B
        /// 数据存储时依然保存至OtherInOutType字段中）
        /// </summary>
        public int? OtherInOutType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 计划出货申请人
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 所属部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 自定义单据主表
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义单据明细表
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// This starts as true and is not stored in the header table.
        /// </summary>
        [IgnoreColumn]
        public bool Draft { get; set; } = true;

        /// <summary>
        /// These are the material detail rows. They are held here and not stored in the header
        /// table.
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeMaterialBill_Entity> Details { get; set; }

        /// <summary>
        /// These are the product rows. The quantity service reads each row's ShowOrder and
        /// ProcedureMaterial, so the list and each ProcedureMaterial must be non-null when saving.
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeMaterialBill_Product_Entity> Products { get; set; }
        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 全部禁用
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; }
        /// <summary>
        /// 核心数据修改权限
        /// </summary>
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; }

    }
}
