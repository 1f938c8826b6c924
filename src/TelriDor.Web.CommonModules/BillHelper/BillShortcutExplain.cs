/*
 * Sets a fixed set of true/false flags that tell the shortcut-key help view which entries to show
 * for one bill type. Initialize first writes every flag as false, then tests the requested bill
 * type against a hard-coded integer list per shortcut and switches on each flag whose list
 * contains it. The nested parameter class carries the bill type and related identifiers, and only
 * BillType is read by Initialize. Each flag is decided independently, so the order of the list
 * checks does not change the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;


namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 快捷键说明
    /// </summary>
    public class BillShortcutExplain : ParamsPagerController<BillShortcutExplain.BillShortcutExplainPageParam>
    {
        /// <summary>
        /// The page decides which shortcut-key entries to show for one bill type. A bill type found
        /// in none of the lists below ends up with every flag false.
        /// </summary>
        public override void Initialize()
        {
            // This runs before any flag is written, and every check below reads
            // pageParams.BillType only after it has returned.
            base.Initialize();
            // Every flag is set to false first so the view always finds each key defined. The
            // checks below only ever switch flags on, never off.
            Context["bidV"] = false;
            Context["eidV"] = false;
            Context["kidV"] = false;
            Context["priceV"] = false;
            Context["barcodeV"] = false;
            Context["promoteV"] = false;
            Context["vipV"] = false;
            Context["munitsV"] = false;
            Context["pusercodeV"] = false;
            Context["stateV"] = false;
            Context["cpV"] = false;
            Context["cgV"] = false;
            Context["depositV"] = false;
            Context["cashV"] = false;
            Context["sheetV"] = false;
            Context["inOriginalV"] = false;
            Context["inDraftV"] = false;
            Context["saveDraftV"] = false;
            Context["saveBillV"] = false;
            Context["inBillV"] = false;
            Context["saveV"] = false;
            Context["postingV"] = false;
            Context["printV"] = false;
            Context["stockV"] = false;
            Context["creditV"] = false;
            Context["importV"] = false;
            Context["distributionV"] = false;
            Context["barcodeCheckV"] = false;
            Context["enclosureV"] = false;
            Context["refreshBookInventoryV"] = false;
            Context["refreshVirtualInventoryV"] = false;
            Context["modifyV"] = false;
            Context["redWordV"] = false;



            // Each list holds the bill types for which that shortcut applies. To add a new bill
            // type to a shortcut, put its number in the matching list. Lists that look alike are
            // still maintained separately, because they differ in membership.
            var bidType = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 201, 202, 162, 163, 450, 4, 66, 189, 190, 36, 93, 183 };
            // Contains compares whole integers, so membership is exact. For example, bill type 183
            // is in this list and sets bidV to true, while 17 is not and leaves bidV false.
            if (bidType.Contains(pageParams.BillType))
                Context["bidV"] = true;


            // Every number in bidType also appears here, so any bill type showing the bid entry
            // also shows this one. The reverse does not hold: 17 sets eidV but not bidV.
            var eid = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14, 162, 163, 116, 115, 128, 129, 130, 131, 450, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 312, 183 };
            if (eid.Contains(pageParams.BillType))
                Context["eidV"] = true;


            // This list and the barcode list hold the same twenty numbers, so kidV and barcodeV
            // switch on together. Editing one list leaves the other unchanged, and the two would
            // then diverge.
            var kid = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14 };
            if (kid.Contains(pageParams.BillType))
                Context["kidV"] = true;

            // These are the first sixteen numbers of the kid list. Bill types 202, 306, 9 and 14
            // show the kid entry but not the price entry.
            var priceV = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 17, 21, 201 };
            if (priceV.Contains(pageParams.BillType))
                Context["priceV"] = true;

            var barcode = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14 };
            if (barcode.Contains(pageParams.BillType))
                Context["barcodeV"] = true;

            // Only four bill types show the promotion entry. Any other value, including 215 and
            // 300, leaves promoteV false.
            var promote = new List<int> { 305, 11, 12, 46 };
            if (promote.Contains(pageParams.BillType))
                Context["promoteV"] = true;

            // None of 34, 6 or 161 is here, although all three appear in the neighbouring unit and
            // state lists.
            var vip = new List<int> { 305, 215, 300, 11, 45, 313, 12, 46, 301 };
            if (vip.Contains(pageParams.BillType))
                Context["vipV"] = true;

            // This list and the state list hold the same thirteen numbers, so munitsV and stateV
            // currently switch on for the same bill types.
            var munits = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161 };
            if (munits.Contains(pageParams.BillType))
                Context["munitsV"] = true;

            // The kid list's twenty numbers plus 162 and 163, so those two bill types show only
            // this entry among the three.
            var pusercode = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14, 162, 163 };
            if (pusercode.Contains(pageParams.BillType))
                Context["pusercodeV"] = true;

            var state = new List<int> { 305, 215, 300, 11, 45, 160, 313, 12, 46, 301, 34, 6, 161 };
            if (state.Contains(pageParams.BillType))
                Context["stateV"] = true;

            // Only bill type 34 shows this shortcut.
            var CP = new List<int> { 34 };
            if (CP.Contains(pageParams.BillType))
                Context["cpV"] = true;

            // Unlike most of the longer lists, 300 and 301 are absent here, so those bill types
            // leave cgV false.
            var CG = new List<int> { 305, 215, 11, 45, 160, 313, 12, 46 };
            if (CG.Contains(pageParams.BillType))
                Context["cgV"] = true;

            // Three bill types show the deposit entry. Each of them is also in the vip list.
            var deposit = new List<int> { 300, 313, 301 };
            if (deposit.Contains(pageParams.BillType))
                Context["depositV"] = true;

            // Only bill type 305 shows the cash shortcut.
            var cash = new List<int> { 305 };
            if (cash.Contains(pageParams.BillType))
                Context["cashV"] = true;

            // Neither 300 nor 301 is in this list, although both are in the kid list.
            var sheet = new List<int> { 305, 215, 11, 45, 160, 313, 12, 46, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14 };
            if (sheet.Contains(pageParams.BillType))
                Context["sheetV"] = true;

            // 305 and 11 are absent, so those bill types do not show the original-bill entry.
            var inOriginal = new List<int> { 215, 45, 160, 313, 12, 6, 161, 162, 163, 450, 4, 66 };
            if (inOriginal.Contains(pageParams.BillType))
                Context["inOriginalV"] = true;

            // This list and the save-draft list differ by one number each: 158 is only here and
            // 181 is only in save-draft. Bill type 158 shows inDraftV alone, and 181 shows
            // saveDraftV alone.
            var inDraft = new List<int> { 305, 215, 11, 45, 160, 313, 12, 46, 34, 6, 161, 201, 202, 9, 14, 116, 115, 128, 129, 130, 131, 450, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 312, 183, 17, 21 };
            if (inDraft.Contains(pageParams.BillType))
                Context["inDraftV"] = true;

            var saveDraft = new List<int> { 305, 215, 11, 45, 160, 313, 12, 46, 34, 6, 161, 201, 202, 9, 14, 116, 115, 128, 129, 130, 131, 450, 4, 66, 189, 190, 36, 93, 205, 206, 159, 57, 181, 312, 183, 17, 21 };
            if (saveDraft.Contains(pageParams.BillType))
                Context["saveDraftV"] = true;

            // These bill types show "save bill", while 306, 162 and 163 use the plain "save" flag
            // below instead.
            var saveBill = new List<int> { 300, 139, 301 };
            if (saveBill.Contains(pageParams.BillType))
                Context["saveBillV"] = true;

            // 139 appears here and in the save-bill list, but in neither draft list.
            var inBill = new List<int> { 300, 11, 139, 12, 301, 34, 4, 66, 189, 190 };
            if (inBill.Contains(pageParams.BillType))
                Context["inBillV"] = true;

            var save = new List<int> { 306, 162, 163 };
            if (save.Contains(pageParams.BillType))
                Context["saveV"] = true;

            // Bill types 300, 301, 313, 139, 306, 162 and 163 are absent, so none of them shows
            // the posting entry.
            var posting = new List<int> { 305, 215, 11, 45, 160, 12, 46, 34, 6, 161, 17, 21, 201, 202, 9, 14, 116, 115, 128, 129, 130, 131, 450, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 181, 312, 183 };
            if (posting.Contains(pageParams.BillType))
                Context["postingV"] = true;

            // 139 is in this list although it is absent from bidType and eid, so it can show the
            // print entry without the first two.
            var print = new List<int> { 305, 215, 300, 11, 45, 160, 139, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 306, 9, 14, 162, 163, 116, 115, 128, 129, 130, 131, 450, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 181, 312, 183 };
            if (print.Contains(pageParams.BillType))
                Context["printV"] = true;

            // 215 and 313 are absent, although both are in most of the other long lists.
            var stock = new List<int> { 305, 300, 11, 45, 160, 139, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 9, 14 };
            if (stock.Contains(pageParams.BillType))
                Context["stockV"] = true;

            // The credit shortcut applies only to bill types 11 and 12.
            var credit = new List<int> { 11, 12 };
            if (credit.Contains(pageParams.BillType))
                Context["creditV"] = true;

            // 57 is the only number here above 45 apart from 300 and 301.
            var import = new List<int> { 300, 11, 45, 301, 34, 6, 17, 21, 9, 14, 57 };
            if (import.Contains(pageParams.BillType))
                Context["importV"] = true;

            // Four bill types, three of which (300, 11, 12) are also in the import list, while 139
            // is not.
            var distribution = new List<int> { 300, 11, 139, 12 };
            if (distribution.Contains(pageParams.BillType))
                Context["distributionV"] = true;

            // 34 is the only member here that is not also in the distribution list.
            var barcodeCheck = new List<int> { 11, 139, 12, 34 };
            if (barcodeCheck.Contains(pageParams.BillType))
                Context["barcodeCheckV"] = true;

            // 450, 306, 162, 163, 181 and 312 are absent, so those bill types leave enclosureV
            // false.
            var enclosure = new List<int> { 305, 215, 300, 11, 45, 160, 139, 12, 46, 301, 34, 6, 161, 17, 21, 201, 202, 9, 14, 116, 115, 128, 129, 130, 131, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 183 };
            if (enclosure.Contains(pageParams.BillType))
                Context["enclosureV"] = true;

            // 300 and 301 are absent, while both appear in the virtual-inventory list below.
            var refreshBookInventory = new List<int> { 305, 11, 160, 12, 34, 161, 17, 21, 201, 202 };
            if (refreshBookInventory.Contains(pageParams.BillType))
                Context["refreshBookInventoryV"] = true;

            // 160, 11 and 12 appear in both inventory lists, so those bill types show both refresh
            // entries.
            var refreshVirtualInventory = new List<int> { 305, 300, 11, 160, 139, 12, 301, 17, 21, 202 };
            if (refreshVirtualInventory.Contains(pageParams.BillType))
                Context["refreshVirtualInventoryV"] = true;

            // The modify list also controls the red-word entry. Both flags always switch on
            // together, so red-word has no list of its own.
            var modify = new List<int> { 305, 215, 11, 45, 160, 12, 46, 34, 6, 161, 17, 21, 201, 202, 9, 14, 116, 115, 128, 129, 130, 131, 4, 66, 189, 190, 36, 158, 93, 205, 206, 159, 57, 183 };
            // A single Contains result sets both flags, so a bill type outside this list, such as
            // 300, leaves modifyV and redWordV false together.
            if (modify.Contains(pageParams.BillType))
            {
                Context["modifyV"] = true;
                Context["redWordV"] = true;
            }

        }

        [Serializable]
        public class BillShortcutExplainPageParam : PageBaseParams
        {
            /// <summary>
            /// BillNumberid defaults to "-1" when the caller supplies none, so the value is never
            /// null after construction.
            /// </summary>
            public BillShortcutExplainPageParam()
            {
                BillNumberid = "-1";
            }

            /// <summary>
            /// This value is matched against the integer lists in Initialize. The default of 0 is
            /// in none of them.
            /// </summary>
            public int BillType { get; set; }
            public string BillindexType { get; set; }
            public string Guid { get; set; }
            public string BillNumberid { get; set; }
        }
    }
}
