using System;
using JalviTec.DogClient.Dtos;
using JalviTec.Standard.Extensions;

namespace JalviTec.DogClient
{
    /// <summary>
    /// Serializable licence snapshot. Most licence fields have internal setters, so only this
    /// assembly sets them.
    /// </summary>
    [Serializable]
    public class DogInfoWithProduct
    {
        /// <summary>
        /// 狗号
        /// </summary>
        public string? DogNo { get; internal set; }
        public string? EncryptRegisterCode { get; internal set; }

        public string? Token { get; internal set; }

        public DateTime ExpiringTime { get; internal set; }

        public DateTime ServerExpiringTime { get; internal set; }

        /// <summary>
        /// 台数
        /// </summary>
        public int UserCount { get; internal set; }

        /// <summary>
        /// 激活数
        /// </summary>
        public int ActiveNum { get; internal set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        public string? CompanyName { get; internal set; }

        /// <summary>
        /// 注册标记;0测试,1正式
        /// </summary>
        public int RegFlag { get; internal set; }


        /// <summary>
        /// 注册时间
        /// </summary>
        public string? RegTime { get; internal set; }

        /// <summary>
        /// 许可类型;0试用,1单机正式,2旗舰,5基础版 7.1基础版2(不限制云端管理台)
        /// </summary>
        public int LicenseType { get; internal set; }

        /// <summary>
        /// 是否试用
        /// </summary>
        public bool IsTryOut { get; internal set; }

        /// <summary>
        /// 获取时间
        /// </summary>
        public string CreateUtcTime { get; set; } = DateTime.UtcNow.FormatMillisecond();

        /// <summary>
        /// 购买台数
        /// </summary>
        public int MaxAccountNum { get; set; } = 99;

        /// <summary>
        /// 销售时间
        /// </summary>
        public string? SaleTime { get; set; }

        /// <summary>
        /// 全量购买标记; 1全量购买，0按需购买
        /// </summary>
        public int BuyAll { get; set; } = 1;

        /// <summary>
        /// 套餐蒲。json字符串存储
        /// </summary>
        public string? Options { get; set; }

        /// <summary>
        /// 限制功能
        /// </summary>
        public DogLimit? Limit { get; set; }

        /// <summary>
        /// IsStop, StopExpireTime and StopReason are copied as received and not read in these
        /// files.
        /// </summary>
        public int IsStop { get; set; }
        public DateTime? StopExpireTime { get; set; }
        public string? StopReason { get; set; }

        /// <summary>
        /// 允许脱离狗运行天数
        /// </summary>
        public int LimitDay { get; set; }

        /// <summary>
        /// 扫描间隔天数
        /// </summary>
        public int ScanDay { get; set; }
        /// <summary>
        /// 上次与服务端验证的时间
        /// </summary>
        public DateTime ScanCheckUtcDate { get; set; }
    }
}
