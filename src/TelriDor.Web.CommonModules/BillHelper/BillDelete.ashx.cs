/*
 * Holds the bill-deletion helpers of a partial web service class. The first is a lookup that turns
 * a numeric bill type into one delete-permission flag read from LimitSetting. The other two
 * forward the removal of linked accounting records to an IBillDeleteService from the assembly
 * referenced under the AcSdk extern alias. The extern alias has to stay above every using and
 * namespace, since C# allows extern alias directives only there. The permission check and the two
 * forwarding methods share no state and need no call order. Each forwarding method resolves its
 * own service from IocInstance and sends all its requests in one call, while a nested serializable
 * class carries bill header fields as page parameters.
 */
extern alias AcSdk;
namespace TelriDor.Web.CommonModules.BillHelper
{
    using Galbenia;
    using AcBillType = AcSdk::Tallenex.Sdk.S3.Model.AcBillType;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.PushMessageSDK;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.SessionState;

    /// <summary>
    /// BillDelete 的摘要说明
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Resolved from the container when the instance is built, so every service instance gets
        /// its own logger reference unless a caller replaces it through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Static, so it is read once per AppDomain when the type is first used; that first use
        /// must happen inside a request, since HttpContext.Current is null otherwise and the
        /// fallback path would throw. The default path ends with a backslash, so callers append
        /// only a file name.
        /// </summary>
        internal static string FilePath = Galbenia.Configuration.AppSettings.GetString("UploadFilePath", HttpContext.Current.Request.PhysicalApplicationPath + "UploadFiles\\AttachFiles\\");

        /// <summary>
        /// Serializable so it can be kept with page state between requests; every field must stay
        /// serializable.
        /// </summary>
        [Serializable]
        public class BillAuditDeletePageParam : PageBaseParams
        {
            /// <summary>
            /// Declared long, unlike the int ids below, so assigning it to any of them needs an
            /// explicit cast, and that cast can lose values above int.MaxValue.
            /// </summary>
            public long BillNumberId { get; set; }

            /// <summary>
            /// Held as the BillType enum, while HasBillDraftDelete takes an int, so a caller
            /// passing this value there must convert it; an enum value with no matching case there
            /// is denied.
            /// </summary>
            public BillType BillType { get; set; }

            public string BillName { get; set; }

            public string MakerName { get; set; }

            public int SID { get; set; }

            public string SFullName { get; set; }

            /// <summary>
            /// Kept as a string, unlike PostTime, so the bill date keeps whatever text form it was
            /// set with; no date parsing or validation happens here.
            /// </summary>
            public string BillDate { get; set; }

            public string BillCode { get; set; }

            public int EID { get; set; }

            public string EFullName { get; set; }

            public int BID { get; set; }

            public string BFullName { get; set; }

            public int DID { get; set; }

            public string DFullName { get; set; }

            public string Explain { get; set; }

            public string Comment { get; set; }

            /// <summary>
            /// TotalQty is a decimal while NTotalMoney below is a string, so only the quantity can
            /// be used in arithmetic without parsing first.
            /// </summary>
            public decimal TotalQty { get; set; }

            public string NTotalMoney { get; set; }

            /// <summary>
            /// RedWord, IsIni and Draft are ints, not bools, so nothing in this class limits them
            /// to 0 and 1; each holds 0 when never set.
            /// </summary>
            public int RedWord { get; set; }

            public int IsIni { get; set; }

            public int Draft { get; set; }

            /// <summary>
            /// Defaults to an empty string rather than null, so it can be bound or concatenated
            /// without a null check.
            /// </summary>
            public string RedReason { get; set; } = string.Empty;

            public int Poster { get; set; }

            /// <summary>
            /// Not nullable, so a bill whose post time was never set holds DateTime.MinValue rather
            /// than null; any "not set" check must compare against that value.
            /// </summary>
            public DateTime PostTime { get; set; }

            public int FromType { get; set; }
        }

        /// <summary>
        /// Maps a numeric bill type to the current user's delete-draft permission flag in
        /// LimitSetting. Zero or negative types return false at once. Any type not listed also
        /// returns false, so a new bill type cannot be deleted as a draft until a case is added
        /// here.
        /// </summary>
        public bool HasBillDraftDelete(int billtype)
        {
            // Every case label below is positive, so the switch would also give false for these
            // inputs; the guard only returns before the lookup. Example: -3 returns false here,
            // while 999 passes the guard, falls to default and also returns false.
            if (billtype <= 0)
            {
                return false;
            }

            // Starts as false so that the default branch and any unmatched type deny deletion.
            bool l_Result = false;
            // Each case reads exactly one LimitSetting member at the moment it runs, and nothing
            // is cached, so the value seen is the one current at this call. Case labels are not in
            // numeric order, so search for a number before adding it; C# rejects a repeated case
            // label at compile time.
            switch (billtype)
            {
                // Example: billtype 184 passes the guard, matches this case and returns whatever
                // LIMIT_PRICE_RESPONSE_DELETE holds, true or false; the break jumps straight to
                // the single return.
                case 184://LIMIT_PRICE_RESPONSE_DELETE
                    l_Result = LimitSetting.LIMIT_PRICE_RESPONSE_DELETE;
                    break;
                case 300://LIMIT_SALE_ORDER_DELETE
                    l_Result = LimitSetting.LIMIT_SALE_ORDER_DELETE;
                    break;
                case 313://LIMIT_COMBINATION_ORDER_DELETE
                    l_Result = LimitSetting.LIMIT_COMBINATION_ORDER_DELETE;
                    break;
                case 305://LIMIT_RETAIL_DELETE
                    l_Result = LimitSetting.LIMIT_RETAIL_DELETE;
                    break;
                case 11://LIMIT_SALE_DELETE
                    l_Result = LimitSetting.LIMIT_SALE_DELETE;
                    break;
                // From here on, each case pairs a bill type with its own delete flag. The inline
                // names on some earlier cases give the same flag as the line below them.
                case 12:
                    l_Result = LimitSetting.LIMIT_COMBINATION_SALE_DELETE;
                    break;
                case 45:
                    l_Result = LimitSetting.LIMIT_SALE_BACK_DELETE;
                    break;
                case 46:
                    l_Result = LimitSetting.LIMIT_COMBINATION_SALE_BACK_DELETE;
                    break;
                case 160:
                    l_Result = LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_DELETE;
                    break;
                case 139:
                    l_Result = LimitSetting.LIMIT_GIVE_DELETE;
                    break;
                case 140:
                    l_Result = LimitSetting.LIMIT_COMMISSION_SALE_SEND_DELETE;
                    break;
                case 142:
                    l_Result = LimitSetting.LIMIT_COMMISSION_SALE_BACK_DELETE;
                    break;
                case 143:
                    l_Result = LimitSetting.LIMIT_COMMISSION_SALE_CHANGE_PRICE_DELETE;
                    break;
                // 141 is listed after 142 and 143. The order of case labels has no effect on which
                // one matches, because each value can appear only once in the switch.
                case 141:
                    l_Result = LimitSetting.LIMIT_COMMISSION_SALE_GATHERING_DELETE;
                    break;
                case 215://LIMIT_RETAIL_BACK_DELETE
                    l_Result = LimitSetting.LIMIT_RETAIL_BACK_DELETE;
                    break;
                case 402:
                    l_Result = LimitSetting.LIMIT_SEND_DELETE;
                    break;
                case 403:
                    l_Result = LimitSetting.LIMIT_SEND_BACK_DELETE;
                    break;
                case 204:
                    l_Result = LimitSetting.LIMIT_BUY_REQUEST_DELETE;
                    break;
                case 185://LIMIT_ASK_PRICE_DELETE
                    l_Result = LimitSetting.LIMIT_ASK_PRICE_DELETE;
                    break;
                case 301://LIMIT_BUY_ORDER_DELETE
                    l_Result = LimitSetting.LIMIT_BUY_ORDER_DELETE;
                    break;
                case 34:
                    l_Result = LimitSetting.LIMIT_BUY_DELETE;
                    break;
                case 6:
                    l_Result = LimitSetting.LIMIT_BUY_BACK_DELETE;
                    break;
                case 161:
                    l_Result = LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_DELETE;
                    break;
                case 126:
                    l_Result = LimitSetting.LIMIT_GIVEME_DELETE;
                    break;
                case 144:
                    l_Result = LimitSetting.LIMIT_COMMISSION_BUY_SEND_DELETE;
                    break;
                case 146:
                    l_Result = LimitSetting.LIMIT_COMMISSION_BUY_BACK_DELETE;
                    break;
                case 147:
                    l_Result = LimitSetting.LIMIT_COMMISSION_BUY_CHANGE_PRICE_DELETE;
                    break;
                case 145:
                    l_Result = LimitSetting.LIMIT_COMMISSION_BUY_GATHERING_DELETE;
                    break;
                case 400:
                    l_Result = LimitSetting.LIMIT_APPRAISAL_DELETE;
                    break;
                case 401:
                    l_Result = LimitSetting.LIMIT_APPRAISAL_BACK_DELETE;
                    break;
                case 17://LIMIT_ALLOT_DELETE
                    l_Result = LimitSetting.LIMIT_ALLOT_DELETE;
                    break;
                case 21://LIMIT_PRICE_ALLOT_DELETE
                    l_Result = LimitSetting.LIMIT_PRICE_ALLOT_DELETE;
                    break;
                case 187:
                    l_Result = LimitSetting.LIMIT_STYPE_ALLOTOUT_DELETE;
                    break;
                case 188:
                    l_Result = LimitSetting.LIMIT_STYPE_ALLOTIN_DELETE;
                    break;
                case 9:
                    l_Result = LimitSetting.LIMIT_LOSE_DELETE;
                    break;
                case 14:
                    l_Result = LimitSetting.LIMIT_OVERFLOW_DELETE;
                    break;
                case 87:
                    l_Result = LimitSetting.LIMIT_LEND_DELETE;
                    break;
                case 71:
                    l_Result = LimitSetting.LIMIT_BORROW_DELETE;
                    break;
                case 88:
                    l_Result = LimitSetting.LIMIT_LEND_BACK_DELETE;
                    break;
                case 72:
                    l_Result = LimitSetting.LIMIT_BORROW_BACK_DELETE;
                    break;
                case 16:
                    l_Result = LimitSetting.LIMIT_PRODUCT_DELETE;
                    break;
                case 201://LIMIT_OTHERIN_DELETE
                    l_Result = LimitSetting.LIMIT_OTHERIN_DELETE;
                    break;
                case 202:
                    l_Result = LimitSetting.LIMIT_OTHEROUT_DELETE;
                    break;
                case 418:
                    l_Result = LimitSetting.LIMIT_STORAGE_STOCKIN_DELETE;
                    break;
                case 419:
                    l_Result = LimitSetting.LIMIT_STORAGE_STOCKOUT_DELETE;
                    break;
                case 420:
                    l_Result = LimitSetting.LIMIT_STORAGE_ALLOT_DELETE;
                    break;
                case 306:
                    l_Result = LimitSetting.LIMIT_STOCKCHECK_BILL_DELETE;
                    break;
                case 162:
                    l_Result = LimitSetting.LIMIT_SALE_INVOICE_DELETE;
                    break;
                case 163:
                    l_Result = LimitSetting.LIMIT_BUY_INVOICE_DELETE;
                    break;
                case 116:
                    l_Result = LimitSetting.LIMIT_GATHERING_ADD_DELETE;
                    break;
                case 115:
                    l_Result = LimitSetting.LIMIT_GATHERING_REDUCE_DELETE;
                    break;
                case 128:
                    l_Result = LimitSetting.LIMIT_PAY_ADD_DELETE;
                    break;
                case 129:
                    l_Result = LimitSetting.LIMIT_PAY_REDUCE_DELETE;
                    break;
                case 4:
                    l_Result = LimitSetting.LIMIT_GATHERING_DELETE;
                    break;
                case 189:
                    l_Result = LimitSetting.LIMIT_PREGATHER_DELETE;
                    break;
                case 66:
                    l_Result = LimitSetting.LIMIT_PAY_DELETE;
                    break;
                case 190:
                    l_Result = LimitSetting.LIMIT_PREPAY_DELETE;
                    break;
                case 148:
                    l_Result = LimitSetting.LIMIT_ADVANTAGE_DELETE;
                    break;
                case 150:
                    l_Result = LimitSetting.LIMIT_ADVANTAGE_GET_DELETE;
                    break;
                case 149:
                    l_Result = LimitSetting.LIMIT_PRICEPROTECT_DELETE;
                    break;
                case 151:
                    l_Result = LimitSetting.LIMIT_PRICEPROTECT_GET_DELETE;
                    break;
                case 404:
                    l_Result = LimitSetting.LIMIT_BUY_APPRASIAL_INVOICE_DELETE;
                    break;
                case 405:
                    l_Result = LimitSetting.LIMIT_SALE_SEND_INVOICE_DELETE;
                    break;
                case 450:
                    l_Result = LimitSetting.LIMIT_CHARGEOFF_DELETE;
                    break;
                case 36:
                    l_Result = LimitSetting.LIMIT_EXPENSE_DELETE;
                    break;
                case 158:
                    l_Result = LimitSetting.LIMIT_CASH_EXPENSE_DELETE;
                    break;
                case 77:
                    l_Result = LimitSetting.LIMIT_TRANSFER_DELETE;
                    break;
                case 93:
                    l_Result = LimitSetting.LIMIT_OTHER_INCOME_DELETE;
                    break;
                case 5:
                    l_Result = LimitSetting.LIMIT_EXPENSE_HAPPEN_DELETE;
                    break;
                case 10:
                    l_Result = LimitSetting.LIMIT_EXPENSE_ALLOCATE_DELETE;
                    break;
                case 84:
                    l_Result = LimitSetting.LIMIT_FIXED_BUY_ITEMS_DELETE;
                    break;
                case 85:
                    l_Result = LimitSetting.LIMIT_FIXED_SALE_ITEMS_DELETE;
                    break;
                case 78:
                    l_Result = LimitSetting.LIMIT_FIXED_DEPRECIATION_ITEMS_DELETE;
                    break;
                case 57:
                    l_Result = LimitSetting.LIMIT_CHANGE_PRICE_DELETE;
                    break;
                case 159:
                    l_Result = LimitSetting.LIMIT_ACCOUNT_CREDENCE_DELETE;
                    break;
                case 205:
                    l_Result = LimitSetting.LIMIT_BUY_SHAREFEE_DELETE;
                    break;
                case 206:
                    l_Result = LimitSetting.LIMIT_SALE_SHAREFEE_DELETE;
                    break;
                case 165:
                    l_Result = LimitSetting.LIMIT_WX_ENGAGE_DELETE;
                    break;
                case 166:
                    l_Result = LimitSetting.LIMIT_WX_SELF_DELETE;
                    break;
                case 167:
                    l_Result = LimitSetting.LIMIT_WX_GETBACK_DELETE;
                    break;
                case 168:
                    l_Result = LimitSetting.LIMIT_WX_REPLACE_DELETE;
                    break;
                case 169:
                    l_Result = LimitSetting.LIMIT_WX_SEND_DELETE;
                    break;
                case 170:
                    l_Result = LimitSetting.LIMIT_WX_SENDBACK_DELETE;
                    break;
                case 171:
                    l_Result = LimitSetting.LIMIT_WX_CALL_DELETE;
                    break;
                case 172:
                    l_Result = LimitSetting.LIMIT_WX_GOTO_DELETE;
                    break;
                case 173:
                    l_Result = LimitSetting.LIMIT_WX_IN_DELETE;
                    break;
                case 174:
                    l_Result = LimitSetting.LIMIT_WX_OUT_DELETE;
                    break;
                case 175:
                    l_Result = LimitSetting.LIMIT_WX_MOVE_DELETE;
                    break;
                case 183:
                    l_Result = LimitSetting.LIMIT_CENTCHANGE_DELETE;
                    break;
                case 181:
                    l_Result = LimitSetting.LIMIT_VIPCZ_DELETE;
                    break;
                case 312:
                    l_Result = LimitSetting.LIMIT_VIPCZ_BATCH_DELETE;
                    break;
                case 212:
                    l_Result = LimitSetting.LIMIT_FIXED_ADD_DELETE;
                    break;
                case 213:
                    l_Result = LimitSetting.LIMIT_FIXED_REDUCE_DELETE;
                    break;
                case 214:
                    l_Result = LimitSetting.LIMIT_FIXED_DEPRECIATION_DELETE;
                    break;
                case 310:
                    l_Result = LimitSetting.LIMIT_TELLER_FUNDSMOVEBILL_DELETE;
                    break;
                // The 700s and 800s hold two parallel runs whose flag names use SELFMADE and
                // SUBCONTRACT. A type added to one run has no counterpart in the other until it
                // gets its own case.
                case 700:
                    l_Result = LimitSetting.LIMIT_SELFMADEPLAN_BILL_DELETE;
                    break;
                case 701:
                    l_Result = LimitSetting.LIMIT_SELFMADETASK_BILL_DELETE;
                    break;
                case 703:
                    l_Result = LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_DELETE;
                    break;
                case 704:
                    l_Result = LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_DELETE;
                    break;
                case 705:
                    l_Result = LimitSetting.LIMIT_SELFMADERECEIVE_BILL_DELETE;
                    break;
                case 706:
                    l_Result = LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_DELETE;
                    break;
                case 800:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_DELETE;
                    break;
                case 801:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE;
                    break;
                case 802:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_DELETE;
                    break;
                case 803:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_DELETE;
                    break;
                case 804:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_DELETE;
                    break;
                case 805:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_DELETE;
                    break;
                case 806:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_DELETE;
                    break;
                case 807:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_DELETE;
                    break;
                // 711, 712, 809, 810, 710, 808 and 707 to 709 extend the two runs that begin at
                // 700 and 800, but they are placed here out of numeric order.
                case 711:
                    l_Result = LimitSetting.LIMIT_SELFMADELOSS_BILL_DELETE;
                    break;
                case 712:
                    l_Result = LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_DELETE;
                    break;
                case 809:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_DELETE;
                    break;
                case 810:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_DELETE;
                    break;
                case 710:
                    l_Result = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE;
                    break;
                case 808:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE;
                    break;
                case 707:
                    l_Result = LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_DELETE;
                    break;
                case 708:
                    l_Result = LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_DELETE;
                    break;
                case 709:
                    l_Result = LimitSetting.LIMIT_SELFMADETICKET_BILL_DELETE;
                    break;
                // 107 to 109, 727 to 729 and 827 to 829 form three matching triples. In each
                // triple the first two types read a flag and the third returns true without one.
                case 107:
                    l_Result = LimitSetting.LIMIT_BUY_PQSEND_DELETE;
                    break;
                case 108:
                    l_Result = LimitSetting.LIMIT_BUY_QC_DELETE;
                    break;
                case 109:
                    // This type is always allowed, with no permission flag checked. The same holds
                    // for 729 and 829, which sit in the same position within their groups.
                    l_Result = true;
                    break;
                case 727:
                    l_Result = LimitSetting.LIMIT_SELFMADE_PQSEND_DELETE;
                    break;
                case 728:
                    l_Result = LimitSetting.LIMIT_SELFMADE_QC_DELETE;
                    break;
                case 729:
                    // Always allowed, as with 109 and 829.
                    l_Result = true;
                    break;
                case 827:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DELETE;
                    break;
                case 828:
                    l_Result = LimitSetting.LIMIT_SUBCONTRACT_QC_DELETE;
                    break;
                case 829:
                    // Always allowed, as with 109 and 729.
                    l_Result = true;
                    break;
                default:
                    break;
            }
        
            // This is the only exit after the guard. Every matched case sets l_Result and breaks
            // to here, and no case returns early.
            return l_Result;
        }

        /// <summary>
        /// Removes the accounting-side records linked to the given fixed-asset bills. The whole id
        /// list goes out in one call. Only FIXED_ADD_VCHTYPE maps to AssetEntryBill; every other bill
        /// type, including FIXED_REDUCE_VCHTYPE, is sent as AssetDecreaseBill.
        /// </summary>
        public void HandleACAssetBillDelete(List<long> billnumberids, BillType billType)
        {
            // The AcSdk:: qualifier takes the interface from the assembly referenced under that
            // extern alias, not from any same-named type reachable through the usings. It is
            // resolved on every call and is not kept on the instance.
            var service = IocInstance.Resolve<AcSdk::Tallenex.Sdk.S3.Service.IBillDeleteService>();
            // The default covers every bill type not named in the branches below.
            var tmpBillType = AcBillType.AssetDecreaseBill;
            if (billType == BillType.FIXED_ADD_VCHTYPE)
                tmpBillType = AcBillType.AssetEntryBill;

            else if (billType == BillType.FIXED_REDUCE_VCHTYPE)
                tmpBillType = AcBillType.AssetDecreaseBill;

            // The ids are copied into an array. An empty list still results in a call, with no
            // business ids.
            service.AssetBillDelete(new AcSdk::Tallenex.Sdk.S3.Model.AssetDeleteParams()
            {
                // List<long>.ToArray is an instance call, so a null list throws
                // NullReferenceException here, before the service is reached. Every id in the
                // array goes out under the single tmpBillType, so a caller holding both entry and
                // decrease bills must make two calls. Example: ids [7, 8] with FIXED_ADD_VCHTYPE
                // become one request with BusinessId [7, 8] and AssetEntryBill.
                BusinessId = billnumberids.ToArray(),
                BillType = tmpBillType
            });
        }

        /// <summary>
        /// Turns a map of bill type to business ids into one flat list of voucher delete requests,
        /// one request per id, and sends them all in a single call. For example, {type A: [1, 2],
        /// type B: [3]} becomes three requests.
        /// </summary>
        public void HandleACBillDelete(Dictionary<BillType, List<long>> deleteBills)
        {
            // Resolved on each call, separately from the instance in HandleACAssetBillDelete. Both
            // use the same interface but call different methods on it: VoucherBillDelete here and
            // AssetBillDelete there.
            var voucherService = IocInstance.Resolve<AcSdk::Tallenex.Sdk.S3.Service.IBillDeleteService>();
            // Filled completely before the service is called. If building it fails, nothing is
            // sent: a null dictionary throws in the foreach, and a null id list throws
            // ArgumentNullException in Select.
            var deleteList = new List<AcSdk::Tallenex.Sdk.S3.Model.VoucherDeleteParams>();
            // Requests are grouped by key in the dictionary's enumeration order, which Dictionary
            // does not promise to match insertion order. Duplicates are kept: an id listed twice
            // under one type, or the same id under two types, gives two requests. Example: {X: [5,
            // 5], Y: [5]} yields three requests, two for X and one for Y.
            foreach (var item in deleteBills)
            {
                // Each request carries the bill type's integer value, so the receiving side must
                // use the same numbering as BillType.
                deleteList.AddRange(item.Value.Select(x => new AcSdk::Tallenex.Sdk.S3.Model.VoucherDeleteParams()
                {
                    // AddRange enumerates the Select at once, so each lambda reads the current
                    // item before the loop moves on. Every request built in this pass therefore
                    // carries that pair's key.
                    BillType = item.Key.ToInt(),
                    BusinessId = x
                }));
            }

            // Called even when the dictionary is empty, in which case the list is empty.
            voucherService.VoucherBillDelete(deleteList);
        }
    }

}
