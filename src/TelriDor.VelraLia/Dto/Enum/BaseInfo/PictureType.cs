/*
 * Picture categories stored as numbers: 0 other, 1 goods, 2 trading unit.
 */
using System;

namespace TelriDor.VelraLia.Dto.Enum.BaseInfo
{
    /// <summary>
    /// 图片类型
    /// </summary>
    public enum PictureType
    {
        Other = 0,//其他

        Goods = 1,//商品

        Customer = 2,//往来单位

    }
}
