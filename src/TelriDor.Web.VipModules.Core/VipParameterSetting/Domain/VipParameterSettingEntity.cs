/*
 * Holds the VIP parameter settings that the settings service flattens into ConfigName/ConfigValue
 * rows, one per property, using the property name as the name.
 */
namespace TelriDor.Web.VipModules.Core.VipParameterSetting.Domain
{
    /// <summary>
    /// Renaming or adding a property changes or adds a stored ConfigName, because the names come
    /// from reflection.
    /// </summary>
    public class VipParameterSettingEntity
    {

        //消费时是否可以改变会员折扣
        public int RepairItemsIntegral { get; set; } = 0;

        //最小使用余额
        public decimal MinCanUseCent { get; set; } = 0;

        //余额不足是否允许不输入密码
        public int VipCardDoNotInput { get; set; }

        //余额不足是否允许模糊查询
        public int VipCardBlurSearch { get; set; }

        //积分改变选项
        public int VipJfChangeHip { get; set; } = 0;

        //积分超出
        public int VipJfChangeNumber { get; set; } = 0;

        //积分余额超过自动返货
        public int VipOverage { get; set; } = 0;

        //积分小于自动兑换金额
        public int VipLowerNumber { get; set; } = 0;

        //积分余额超出自动发货数
        public int VipOverageSend { get; set; } = 0;

        public bool UpgradePoint { get; set; } = false;

        public int UpGradePointToVip { get; set; } = 0;

        public int RepairItemsDiscountType { get; set; } = 0;

        /// <summary>
        /// 退货生成储值卡是否按柜组存储
        /// </summary>
        public bool VipBillStoredByStypeid { get; set; }

        /// <summary>
        /// 新建会员卡时输入授权码
        /// </summary>
        public bool NewCardNeedPassword { get; set; } = false;

        /// <summary>
        /// Has no initializer, so it is sent as 0 unless set.
        /// </summary>
        public int VipCardType { get; set; }

        public bool UseCardReaderEquipment { get; set; } = false;

        public string VipCardCom { get; set; } = "0";

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string VipCardBaud { get; set; } = "";


    }
}
