
/*
 * Declares two internal enums, product editions and finance variants, each member carrying an
 * EnumDescription label; values are set explicitly with gaps, so members cannot be derived by
 * counting.
 */
namespace TelriDor.Web.Core.Versions
{
    /// <summary>
    /// 版本信息
    /// </summary>
    enum EditionInfo
    {
        [EnumDescription("基础解决方案")]
        None = 1,      //基础版

        [EnumDescription("通讯行业解决方案")]
        Communication = 2,      //通讯行业

        [EnumDescription("离线管理系统")]
        OffLine = 4,       //离线管理系统

        [EnumDescription("电脑行业解决方案")]
        Computer = 5,  //电脑行业解决方案

        [EnumDescription("食品行业解决方案")]
        Food = 6,       //食品行业解决方案

        [EnumDescription("DC解决方案")]
        DC = 8,         //DC解决方案
    }
    /// <summary>
    /// 版本信息
    /// </summary>
    enum SoftFinanceType
    {
        /// <summary>
        /// Values 9 and 10 do not overlap any EditionInfo value.
        /// </summary>
        [EnumDescription("非总账版")]
        Finance = 9,


        [EnumDescription("总账版")]
        Business = 10
    }
}
