/*
 * Result types returned by bill handling. BillHandleResult covers one bill and
 * BillBatchHandleResult covers a batch. BatchGenerateMetaData holds per-bill entries for the front
 * end, and the static helper builds a success result for a saved bill.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings
{
    [Serializable]
    public class BillHandleResult
    {
        public Validation.MsgShowDialog ShowDialog { get; set; }

        /// <summary>
        /// GenerateBills treats a value of 0 or less as a failed save.
        /// </summary>
        public long BillNumberid { get; set; } = 0;

        public string BillCode { get; set; }

        public string Message { get; set; }

        public BillHandleState State { get; set; }

        public int SkipOrder { get; set; }

        public MsgType Type { get; set; }

        public object MetaData { get; set; }

        public int ID { get; set; } = 0;

        public IfAuditStatus AuditStatu { get; set; }

        public DateTime BillDate { get; set; }
    }



    public class BillBatchHandleResult
    {
        /// <summary>
        /// GenerateBills fills this with the ids of saved bills only, in save order.
        /// </summary>
        public IList<long> BillNumberid { get; set; }


        /// <summary>
        /// GenerateBills puts a List&lt;string&gt; of bracketed bill codes here.
        /// </summary>
        public object MetaData { get; set; }
        public string Message { get; set; }
        public BillHandleState State { get; set; }
    }


    /// <summary>
    /// 返回到前台处理
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BatchGenerateMetaData
    {
        /// <summary>
        /// 生成的单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 生成的单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 单据处理状态
        /// </summary>
        public BillHandleState State { get; set; }
    }

    public static class BillHandleResult_Instance
    {
        public static BillHandleResult Success(long billnumberid, string billcode = "", string appendMsg = "")
        {

            // billcode is used only in the message text; the BillCode property stays null.
            // Example: Success(15, "X01", " ok") gives the message "编号为：X01的单据保存成功！ ok".
            return new BillHandleResult()
            {
                State = BillHandleState.Success,
                Type = MsgType.WithOk,

                BillNumberid = billnumberid,
                Message = string.Format("编号为：{0}的单据保存成功！", billcode) + appendMsg
            };

        }
    }


}
