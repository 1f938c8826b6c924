/*
 * Serializable input for a batch material edit, registered with EntityClass using lower-case keys,
 * carrying product ids, BOM ids, quantity, loss rate and required quantity.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BatchEditMaterialsInput
    {
        public int PId
        {
            get;
            set;
        }

        /// <summary>
        /// 新产品Id
        /// </summary>
        public int NewPId { get; set; }

        /// <summary>
        /// Holds BOM ids as one string, next to the single integer BomId below.
        /// </summary>
        public string BomIds { set; get; }

        public int BomId
        {
            get;
            set;
        }


        public decimal Qty
        {
            get;
            set;
        }


        /// <summary>
        /// 存储在库中
        /// </summary>
        public decimal LossRate { get; set; }

        public decimal RequireQty
        {
            get;
            set;
        }
    }
}
