using System;

namespace Tallenex.Sdk.S3.Model
{
    /// <summary>
    /// Common response wrapper: code 200 means success and -1 failure, with message carrying the
    /// reason.
    /// </summary>
    [Serializable]
    public class ApiResult<T>
    {
        public T data { get; set; }

        /// <summary>
        /// Defaults to 200, so any instance built without Error reports success unless code is set.
        /// </summary>
        public int code { get; set; } = 200;

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public string message { get; set; } = string.Empty;

        public ApiResult(){}

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="data"></param>
        public ApiResult(T data)
        {
            // Only data is set here; code stays 200 and message stays empty.
            this.data = data;
        }

        /// <summary>
        /// 错误信息泛型返回方法
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static ApiResult<T> Error(string message)
        {
            // Failure with no data; data keeps the default of T, such as null or false.
            return new ApiResult<T>() { code = -1, message = message };
        }

        /// <summary>
        /// 错误信息泛型返回方法
        /// </summary>
        /// <param name="t"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static ApiResult<T> Error(T t, string message)
        {
            // Failure that still carries data for the caller.
            return new ApiResult<T>() { code = -1, data = t, message = message };
        }
    }
    /// <summary>
    /// 删除凭证参数
    /// </summary>
    [Serializable]
    public class VoucherDeleteParams
    {
        /// <summary>
        /// 业务单据Id
        /// </summary>
        public long BusinessId { get; set; }

        /// <summary>
        /// 业务单据类型
        /// </summary>
        public int BillType { get; set; }
    }
    /// <summary>
    /// Ids of asset documents whose relation rows are removed; BillType chooses which relation
    /// table.
    /// </summary>
    [Serializable]
    public class AssetDeleteParams
    {
        /// <summary>
        /// 业务单据Id
        /// </summary>
        public long[] BusinessId { get; set; }

        /// <summary>
        /// 业务单据类型
        /// </summary>
        public AcBillType BillType { get; set; }
    }
    /// <summary>
    /// 生成凭证请求参数
    /// </summary>
    [Serializable]
    public class CreateVoucherParams
    {
        /// <summary>
        /// 业务单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 智能摘要
        /// </summary>
        public VoucherSummaryType SummaryType { get; set; }

        /// <summary>
        /// 业务单据ID
        /// </summary>
        public long[] BillNumberId { get; set; }
    }
}

namespace Tallenex.Sdk.S3.Model.Response
{
    /// <summary>
    /// 凭证信息返回类
    /// </summary>
    [Serializable]
    public class VoucherInfo
    {
        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }


        /// <summary>
        /// 凭证类型
        /// </summary>
        public byte Type { get; set; }

        /// <summary>
        /// 凭证状态
        /// </summary>
        public byte BillState { get; set; }

        /// <summary>
        /// 凭证红黑状态
        /// </summary>
        public byte RedState { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public byte ReviewedState { get; set; }

        /// <summary>
        /// 签章状态
        /// </summary>
        public byte SignState { get; set; }
    }
}
