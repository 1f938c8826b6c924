using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill
{
    /// <summary>
    /// 委外及未匹配生产任务收货单全部信息（为了修改） Dto
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractReceiveBillIndex_AllModifyLoadBillDto : SubcontractReceiveBillIndex_LoadBillDto
    {
        #region 添加2023-12-06

        /// <summary>
        /// 修改跨库标志
        /// </summary>
        public bool IsModifyBillRefer { get; set; }

        /// <summary>
        ///  更新影响库存
        /// </summary>
        public bool IsModifyTrashinStock { get; set; }

        /// <summary>
        /// 是否更新交易往来单位
        /// </summary>
        public bool IsModifyDealBid { get; set; }

        /// <summary>
        ///  是否修改往来单位
        /// </summary>
        public bool IsModifyBid { get; set; }
        #endregion
    }
}
