using TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos;

namespace TelriDor.Web.VipModules.Application.VipCardTypeSet
{
    public interface IVipCardTypeSetAppService
    {
        bool DealLxSet(VipCardTypeSetDto dto);

        /// <summary>
        /// 删除类型设置
        /// 返回0,代表成功
        /// 返回1,代表参数有误
        /// 返回2,代表已被会员卡使用，不可删除
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        int DelLxSet(string nid);
    }
}
