/*
 * Whether a location check passed: 0 no, 1 yes.
 */
using System;

namespace TelriDor.VelraLia.Dto.Enum.LegWork
{
    /// <summary>
    /// 转跳标记
    /// </summary>
    public enum LocationTagEnum
    {
        No = 0,//没通过定位
        Yes=1,//通过定位
    }
}
