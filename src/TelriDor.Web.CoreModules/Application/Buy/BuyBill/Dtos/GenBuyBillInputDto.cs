using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// Request to generate receipt bills from selected rows. It is marked Serializable so it can be
    /// stored or passed as a whole, and every nested type must stay serializable too.
    /// </summary>
    [Serializable]
    public class GenBuyBillInputDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 生成类型
        /// </summary>
        public int GenType { get; set; }

        /// <summary>
        /// 已审核
        /// </summary>
        public int GenBillIsPass { get; set; }

        /// <summary>
        /// 生成范围
        /// </summary>
        public string GenScope { get; set; }

        /// <summary>
        /// 生成范围中选中行的数量（不包括未达）
        /// </summary>
        public int GridCount { get; set; }

        /// <summary>
        /// 是否记录
        /// </summary>
        public bool Record { get; set; }

        /// <summary>
        /// 页面id
        /// </summary>
        public string PageID { get; set; }

        /// <summary>
        /// 往来单位的id
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位的名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 仓库的id
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库的名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 经手人的id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人的名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门的id
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门的名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 生成范围中选中的行（明细）
        /// </summary>
        public List<GenBuyBillDetail> Details { get; set; }
    }

    /// <summary>
    /// 生成范围中选中的行（明细）
    /// </summary>
    [Serializable]
    public class GenBuyBillDetail
    {
        /// <summary>
        /// 事务标识
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 上条单据类型
        /// </summary>
        public int FailType { get; set; }

        /// <summary>
        /// 上条单据ID
        /// </summary>
        public int FailBillID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
    }
}
