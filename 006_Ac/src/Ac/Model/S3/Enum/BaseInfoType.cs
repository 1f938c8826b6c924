using System;
using System.Runtime.CompilerServices;

namespace Ac.Model.S3.Enum
{
    /// <summary>
    /// 基础信息类型
    /// </summary>
    public enum BaseInfoType
    {
        /// <summary>
        /// Values are not consecutive; 5 to 8 and 10 are unused, so cast from stored numbers only
        /// to listed values.
        /// </summary>
        Ptype = 1,
        Btype = 2,
        Etype = 3,
        Ktype = 4,
        Dtype = 9,
        Stype = 11,
        /// <summary>
        /// 部门: the department filter of the asset lists (Did columns)
        /// </summary>
        Department = Dtype
    }

    /// <summary>
    /// 基础信息类型
    /// </summary>
    public enum BillBaseInfoType
    {
        /// <summary>
        /// No explicit values, so each member's number is its position; inserting a member shifts
        /// every one after it.
        /// </summary>
        Ptype,
        //商品入出库款额 
        DealType,
        Btype,
        /// <summary>
        /// 收付款方式
        /// </summary>
        BSubType,
        /// <summary>
        /// 预收付款方式
        /// </summary>
        DealSubType, 
        Etype,
        KtypeOut, 
        KtypeIn,
        KtypePrice,
        Dtype,
        Stype, 
        WorkShop,
        // 其他出入库
        OtherInOutType,
    }
}
