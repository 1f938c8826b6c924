using System;
using System.Collections.Generic;
using Models;

namespace Ac.Model.Bill
{
    /// <summary>
    /// 调用此参数， 保存数据， 不会调用平台服务的接口方式
    /// </summary>
    public class VoucherAddDto
    {
        /// <summary>
        /// 凭证表头信息
        /// </summary>
        public Ac_Bill_Voucher_Index_Db Index { get; set; }
        /// <summary>
        /// 凭证表体信息
        /// </summary>
        public List<Ac_Bill_Voucher_Item_Db> ListDetails { get; set; }

        /// <summary>
        /// 关联表体信息
        /// </summary>
        public List<Ac_Bill_Voucher_Relation_Db> ListRelation { get; set; }

        /// <summary>
        /// 是否启用事务
        /// </summary>
        public bool UseTransaction { get; set; }
    }
}
