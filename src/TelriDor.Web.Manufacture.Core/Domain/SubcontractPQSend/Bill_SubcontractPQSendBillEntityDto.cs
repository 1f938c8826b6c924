/*
 * Extends the subcontract PQ index entity with a list of detail rows plus user-defined index and
 * detail data. Each of these three properties is marked ColumnMapper with IsIgnored set.
 */
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend
{
    public class Bill_SubcontractPQSendBillEntityDto : Bill_SubcontractPQIndexEntity
    {
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractPQSendBillEntity> Details { get; set; }

        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
