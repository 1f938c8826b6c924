/*
 * Carries the three temporary table names a draft-posting call needs, on top of the bill type and
 * number ID handed to the base.
 */
using TelriDor.Web.Models;
using System;
namespace TelriDor.Web.BillPublicService.PassVch
{
    [Serializable]
    public class UpdateDraftEntity : PassBillIndexEntity
    {
        /// <summary>
        /// The only constructor, so both values must be supplied.
        /// </summary>
        public UpdateDraftEntity(int billType, long billNumberID)
           : base(billType, billNumberID)
        {

        }

        /// <summary>
        /// 单据主表临时表名称
        /// </summary>
        public string IndexTableName { get; set; }

        /// <summary>
        /// 单据明细表明临时表名称
        /// </summary>
        public string DetailsTableName { get; set; }

        /// <summary>
        /// 产意表临时表名称
        /// </summary>
        public string ProductTableName { get; set; }

    }
}
