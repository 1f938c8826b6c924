using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain
{
    /// <summary>
    /// 质检报告实体
    /// </summary>
    [TableMapper("Bill_BuyPQIndex")]
    public class BuyQCItemsBillEntity : IEntity, IModel
    {
        #region 头部属性
        /// <summary>
        /// 编号
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        /// <summary>
        /// 来源行商品ID
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int PID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 仓位号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 部门号
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 经办员号
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 单据创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 是否暂存 true：暂存 false：保存
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据行编号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 暂时还未确定保存方式的附件列表，多个id用逗号分隔
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string FileIDList { get; set; }

        /// <summary>
        /// 导入的类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 是否整单修改，包含明细行
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsAllModify { get; set; } = false;

        /// <summary>
        /// 核心数据改变 核心数据：金额、数量
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsCoreDataModify { get; set; } = false;

        /// <summary>
        /// 单据自定义栏目
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义栏目
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        #endregion

        /// <summary>
        /// 明细列表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<BuyQCItemsBillDetailEntity> Details { get; set; } = new List<BuyQCItemsBillDetailEntity>();
    }
}
