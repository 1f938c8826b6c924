using System.Collections.Generic;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQC
{
    /// <summary>
    /// 分包采购质检单Dto
    /// </summary> 
    public class Bill_SubcontractQCBillEntityDto : Bill_SubcontractPQIndexEntity
    {
        /// <summary>
        /// 分包采购质检单列表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractQCBillEntity> Details { get; set; }
        /// <summary>
        /// 分包采购质检单不合格明细列表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractQCFailBillEntity> QCFailDetails { get; set; }

        /// <summary>
        /// 分包采购质检单检验项明细列表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractQCItemsBillDetailEntity> QCItemsDetails { get; set; }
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
