using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    /// <summary>
    /// 单据表
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeIndex")]
    public class Bill_SelfMadeMaterialBackIndex_Entity : IBillIndexEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 导单
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 单据代码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary> 账套 </summary>
        public int SID { get; set; }
        /// <summary> 转出仓库 </summary>
        public int WOutID { get; set; }
        /// <summary>经办人 </summary>
        public int EID { get; set; }
        /// <summary> 是否使用最后一次材料计价 </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>备注 </summary>
        public string Explain { get; set; }
        /// <summary>批注 </summary>
        public string Comment { get; set; }
        /// <summary>总数量 </summary>
        public decimal TotalQty { get; set; }
        /// <summary>总数额 </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>审核状态 </summary>
        public int IfAudit { get; set; }
        /// <summary>出入库原因 </summary>
        public int? OtherInOutType { get; set; }
        /// <summary>单据时间 </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>创建人 </summary>
        public int Maker { get; set; }
        /// <summary>修改人 </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// No default value: null until the bill has been updated.
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Not set anywhere in this service.
        /// </summary>
        public DateTime? PostTime { get; set; }
        /// <summary>
        /// Overwritten with the current time on insert and not part of the update.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary> 转入仓库 </summary>
        public int KInID { get; set; }
        /// <summary> 出库部门 </summary>
        public int DID { get; set; }
        /// <summary>
        /// Not a database column; the index insert skips it.
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary> 材料明细 </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeMaterialBackBill_Entity> Details { get; set; }
        /// <summary> 产品明细 </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeMaterialBackBill_Product_Entity> Products { get; set; }
        /// <summary>
        /// The insert path forces Draft to true; the header update does not change it.
        /// </summary>
        public bool Draft { get; set; }
        public int RedWord { get; set; }
    }
}
