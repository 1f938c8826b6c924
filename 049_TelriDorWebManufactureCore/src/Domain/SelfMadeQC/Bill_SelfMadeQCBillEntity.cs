using System.Collections.Generic;
using TelriDor.Repository.Entitys.SelfMade;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC
{
    /// <summary>
    /// 自制生产检验单: the header (Bill_SelfMadePQIndex) with its rows, as the subcontract QC bill's Bill_SubcontractQCBillEntityDto
    /// </summary>
    public class Bill_SelfMadeQCBillEntity : Bill_SelfMadePQIndexEntity
    {
        /// <summary>
        /// 质检明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadeQCBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 不合格明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadeQCFailBillEntity> QCFailDetails { get; set; }

        /// <summary>
        /// 检验项明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadeQCItemsBillDetailEntity> QCItemsDetails { get; set; }

        /// <summary>
        /// 基础资料自定义栏位主表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 基础资料自定义栏位分表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
