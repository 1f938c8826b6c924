/*
 * Carries one VIP card's fields into the card save logic and returns a code and message. In batch
 * mode the same object is reused, with VipCardCode overwritten for each card.
 */
using System;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.Core.VipCardSign.Entity
{
    public class VipCardSaveEntity
    {
        public string OperatorId
        {
            get;set;
        } = UserInfoSetting.UserTypeID;
        public string Action
        {
            get; set;
        } = "Add";
        public string KeyWord
        {
            // Save treats "-1" as a new card (action Add) and any other value as Modify, and also
            // sends this value as @VipCardId, so the default means add.
            get; set;
        } = "-1";
        public int VipCardId { get; set; }
        public string VipCardTypeid { get; set; }
        public string VipCardCode { get; set; }
        public string Bname { get; set; }
        public string Pycode { get; set; }
        public string CreateDate { get; set; }
        public string EndDate { get; set; }
        public int EId { get; set; }
        public string EfullName { get; set; }
        public int Bsex { get; set; }
        public string Bbirthday { get; set; }
        public string Btel { get; set; }
        public string Baddr { get; set; }
        public string Bpostcode { get; set; }
        public string Btrade { get; set; }
        public string BIDcard { get; set; }
        public int VipStatus { get; set; }
        public string Comment { get; set; }
        public decimal BeginMoney { get; set; }
        public decimal BeginCent { get; set; }
        public bool IsValueCard { get; set; }
        public decimal IniChargeMoney { get; set; }
        public int BID { get; set; }
        public decimal BalanceChargeMoney { get; set; }
        public int SID { get; set; } = 2;
        public int IsApplyAllStype { get; set; } = 1;
        public int IsApplyAllPos { get; set; } = 1;
        public string Cardpassword { get; set; }
        public bool IsBatch { get; set; }
        /// <summary>
        /// Comma-separated card codes, read only by the batch save; "A01,A02" saves two cards whose
        /// other fields are identical.
        /// </summary>
        public string VipCardArr { get; set; }
    }
    public class VipCardSaveOutEntity
    {
        public string Code { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Builds a result with the given message; the code stays empty unless one is supplied,
        /// such as "error" for a rejected batch.
        /// </summary>
        public static VipCardSaveOutEntity Result(string message, string code = "")
        {
            return new VipCardSaveOutEntity() { Code = code, Message = message };
        }
    }
}
