/*
 * Names ten numeric custom fields of a bill. Each carries an EnumDescription display label
 * numbered one to ten in member order.
 */
namespace TelriDor.Web.BillPublicService.Common.Dto.AuditDefine
{
    public enum BillDefineEnum
    {
        [EnumDescription("数字自定义1")]
       BillDIY_Ud16 = 0,
        /// <summary>
        /// From here on the member values run 17 to 25, matching the number in each name.
        /// </summary>
        [EnumDescription("数字自定义2")]
        BillDIY_Ud17 = 17,
        [EnumDescription("数字自定义3")]
        BillDIY_Ud18 = 18,
        [EnumDescription("数字自定义4")]
        BillDIY_Ud19 = 19,
        [EnumDescription("数字自定义5")]
        BillDIY_Ud20 = 20,
        [EnumDescription("数字自定义6")]
        BillDIY_Ud21 = 21,
        [EnumDescription("数字自定义7")]
        BillDIY_Ud22 = 22,
        [EnumDescription("数字自定义8")]
        BillDIY_Ud23 = 23,
        [EnumDescription("数字自定义9")]
        BillDIY_Ud24 = 24,
        [EnumDescription("数字自定义10")]
        BillDIY_Ud25 = 25,
    }
}
