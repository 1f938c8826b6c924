using System;

namespace Ac.Model.Enum.Voucher
{
    /// <summary>
    /// 非会计科目效验类型 0无效 2往来单位 4客户供应商 8职员 16其他往来 128客户 256供应商 512单价 1024其他出库单位 2048其他入库单位 必须为累加
    /// </summary>
    public enum PermissionType
    {
        /// <summary>
        /// 0无效是无限制类型
        /// </summary>
        None=0,
        /// <summary>
        /// 2往来单位
        /// </summary>
        DealBtype=2,
        /// <summary>
        /// 客户供应商
        /// </summary>
        Btype = 4,
        /// <summary>
        /// 职员
        /// </summary>
        WwDealBtype=8,
        /// <summary>
        /// 16其他往来  
        /// </summary>
        WwBtype=16,
        /// <summary>
        /// 128客户
        /// </summary>
        KOut=128,
        /// <summary>
        /// 256供应商
        /// </summary>
        KIn=256,
        /// <summary>
        /// 512单价
        /// </summary>
        KPrice=512,
        /// <summary>
        /// 1024其他出库单位
        /// </summary>
        OutBtype=1024,
        /// <summary>
        /// 2048其他入库单位
        /// </summary>
        InBtype = 2048,

        /// <summary>
        /// The names the business-bill import gives the same flags, by their numbers
        /// </summary>
        PermissionType2 = DealBtype,
        PermissionType4 = Btype,
        PermissionType8 = WwDealBtype,
        PermissionType16 = WwBtype,
        PermissionType128 = KOut,
        PermissionType256 = KIn,
        PermissionType512 = KPrice,
        PermissionType1024 = OutBtype,
        PermissionType2048 = InBtype
    }
}
