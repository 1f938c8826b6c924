/*
 * Defines the request and response shapes for saving a VIP card. VipCardSaveInput maps to
 * VipCardSaveEntity and names VipCardValidator as its validator, and the app service reads its
 * IsBatch flag to choose between the batch and single saves. VipCardSaveOutput is either mapped
 * from the domain's VipCardSaveOutEntity or built directly through Result when validation or
 * saving fails.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.VipModules.Core.VipCardSign.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.VipModules.Application.VipCardSign.Dtos
{
    /// <summary>
    /// 会员卡保存输入类
    /// </summary>
    [CreateMapTo(typeof(VipCardSaveEntity))]
    [Validator(typeof(VipCardValidator))]
    public class VipCardSaveInput : BillEntityDto
    {
        /// <summary>
        /// Initialised from UserInfoSetting.UserTypeID each time an instance is constructed, so it
        /// holds whatever that setting is at construction unless the caller overwrites it.
        /// </summary>
        public string OperatorId { get; set; } = UserInfoSetting.UserTypeID;
        public string VipCardTypeid { get; set; }
        public string KeyWord { get; set; }
        public string VipCardCode { get; set; }
        public string Bname { get; set; }
        public string Pycode { get; set; }
        public string CreateDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// VipCardValidator requires this id to match a row in Bas_Employee with sonnum = 0 and
        /// deleted = 0; otherwise validation fails with EfullName in the message.
        /// </summary>
        public int EId { get; set; }
        public string EfullName { get; set; }
        /// <summary>
        /// Defaults to "Add", and SID defaults to 2, when the caller does not set them.
        /// </summary>
        public string Action { get; set; } = "Add";
        public int SID { get; set; } = 2;
        public int Bsex { get; set; }
        public string Bbirthday { get; set; }
        public string Btel { get; set; }
        public string Baddr { get; set; }
        public string Bpostcode { get; set; }
        public string Btrade { get; set; }
        public string BIDcard { get; set; }
        public int VipStatus { get; set; }
        public int Deleted { get; set; }
        public string Comment { get; set; }
        public decimal BeginMoney { get; set; }
        public decimal BeginCent { get; set; }
        /// <summary>
        /// Both apply-all flags default to 1.
        /// </summary>
        public int IsApplyAllStype { get; set; } = 1;
        public int IsApplyAllPos { get; set; } = 1;
        /// <summary>
        /// When false, VipCardValidator rejects the input if the card identified by KeyWord still
        /// has a nonzero BalanceChargeMoney.
        /// </summary>
        public bool IsValueCard { get; set; }
        public decimal IniChargeMoney { get; set; }
        public int BID { get; set; }
        public decimal BalanceChargeMoney { get; set; }
        public string Cardpassword { get; set; }
        /// <summary>
        /// True routes the save to SaveVipCardSignBatch; false routes it to SaveVipCard.
        /// </summary>
        public bool IsBatch { get; set; }
        public string VipCardArr { get; set; }
    }

    [CreateMapFrom(typeof(VipCardSaveOutEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class VipCardSaveOutput
    {
        public string Code { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Builds an output without a domain result; code defaults to an empty string, while the
        /// app service's failure paths pass "error".
        /// </summary>
        public static VipCardSaveOutput Result(string message, string code = "")
        {
            return new VipCardSaveOutput
            {
                Code = code,
                Message = message
            };
        }
    }
}
