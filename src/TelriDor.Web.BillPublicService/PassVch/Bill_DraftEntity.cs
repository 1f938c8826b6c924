/*
 * Passes the bill type and number to the base entity and adds a list of table names. A null list
 * argument is replaced with an empty list, so construction never leaves TBName null.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.PassVch
{
    [Serializable]
    public class Bill_DraftEntity : PassBillIndexEntity
    {
        public IList<string> TBName { get; set; } = new List<string>();
        /// <summary>
        /// 单据编辑保存，必带入参
        /// </summary>
        /// <param name="billType">单据类型，来自<see cref="TelriDor.Web.Models.BillType"/>的枚举，会自动转换成int类型</param>
        /// <param name="billNumberID">单据单号</param>
        public Bill_DraftEntity(int billType, long billNumberID, IList<string> tbName) : base(billType, billNumberID)
        {
            TBName = tbName ?? new List<string>();
        }
    }
}
