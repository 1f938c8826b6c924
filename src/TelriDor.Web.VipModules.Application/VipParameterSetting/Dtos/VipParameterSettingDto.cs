using Galbenia.AutoMappers;
using TelriDor.Web.VipModules.Core.VipParameterSetting.Domain;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos
{
    /// <summary>
    /// 会员参数设置
    /// </summary>
    [CreateMapTo(typeof(VipParameterSettingEntity))]
    public class VipParameterSettingDto
    {
        /// <summary>
        /// 维修单明细积分(floatType)
        /// </summary>
        public int RepairItemsIntegral { get; set; }

        /// <summary>
        /// 现金最低消费金额
        /// </summary>
        public decimal MinCanUseCent { get; set; }
        /// <summary>
        /// 新卡无储值的入会类型单据零售时【0:不允许填卡号自动生成, 1:允许填卡号省略长度】(====> vip_ParameterSet.VipCardDoNotInput)
        /// </summary>
        public int VipCardDoNotInput { get; set; }

        /// <summary>
        /// 会员登记时，是否允许模糊查询:2 模糊查询、1 起头查询、0 精确查询 ====> vip_ParameterSet.VipCardBlurSearch
        /// </summary>
        public int VipCardBlurSearch { get; set; }

        /// <summary>
        /// 消费积分1元= n(=====> vip_ParameterSet.GiftValuePerAmount )
        /// </summary>
        public int VipJfChangeHip { get; set; }
        /// <summary>
        /// 消费积分数 n =1 元(=====> vip_ParameterSet.LowerNumber)
        /// </summary>
        public int VipJfChangeNumber { get; set; }
        /// <summary>
        /// 积分转储值 1 积分 = n (元) 储值(=====> vip_ParameterSet.Overage)
        /// </summary>
        public int VipOverage { get; set; }

        /// <summary>
        /// 积分转储值 n (元) 储值 = 1 积分(=====> vip_ParameterSet.LowerNumber)
        /// </summary>
        public int VipLowerNumber { get; set; }
        /// <summary>
        /// 储值金额 1 元 = n (积分)(=====> vip_ParameterSet.OverageSend)
        /// </summary>
        public int VipOverageSend { get; set; }
        /// <summary>
        /// 是否积分自动升级(=====> vip_ParameterSet.IsUpgradePoint)
        /// </summary>
        public bool UpgradePoint { get; set; }

        /// <summary>
        /// 达到积分数，自动升级(=====> vip_convertParameter.pointToVip)
        /// </summary>
        public int UpGradePointToVip { get; set; }

        /// <summary>
        /// 维修单结算方式share.Value("BalanceMode")(====> vip_ParameterSet.RepairItemsDiscountType)
        /// `Discount-会员打折方式, Point-积分换现金方式, Vercharge-储值承购方式, none-无折扣"                     
        /// </summary>
        public int RepairItemsDiscountType { get; set; }

        /// <summary>
        /// 会员储值账是否根据门店存储
        /// </summary>
        public bool VipBillStoredByStypeid { get; set; }

        /// <summary>
        /// 新办会员是否强制修改密码
        /// </summary>
        public bool NewCardNeedPassword { get; set; }

        /// <summary>
        /// 会员卡类型 1=魔登卡 2=三维普通卡
        /// </summary>
        public int VipCardType { get; set; }

        /// <summary>
        /// 会员卡Com口
        /// </summary>
        public string VipCardCom { get; set; } = "0";

        /// <summary>
        /// 会员卡是否使用刷卡器设备
        /// </summary>
        public bool UseCardReaderEquipment { get; set; }

        /// <summary>
        /// 会员卡波特率
        /// </summary>
        public string VipCardBaud { get; set; } = "";

    }
}
