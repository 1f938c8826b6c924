/*
 * Exposes a long run of read-only static boolean properties on the partial LimitSetting class.
 * Each property is a one-line wrapper that passes the OperatorLimit member of the same name to the
 * class's GetValue method and returns its answer unchanged. No property stores anything, so every
 * read makes a fresh GetValue call, and the properties share no state of their own and need no
 * call order. The properties fall into runs that share a name prefix and differ by a final suffix
 * such as _QUERY, _EXPORT, _PRINT, _VIEW, _MODIFY or _DELETE. This gives callers a compile-checked
 * name for each OperatorLimit key instead of passing the key themselves.
 */
using System.Web;


namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
		/// <summary>
		/// Reading this property calls GetValue(OperatorLimit.LIMIT_ALLOTAPPLYK_BILL_PRINT) and
		/// returns that bool as is. Two reads make two calls, so the property always reflects
		/// whatever GetValue answers at that moment. The K after ALLOTAPPLY appears in both the
		/// property and the OperatorLimit member, and callers must spell it as it stands.
		/// </summary>
		public static bool LIMIT_ALLOTAPPLYK_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLYK_BILL_PRINT); } }
		/// <summary>
		/// LIMIT_ALLOTAPPLY_BILL_EXPORT and LIMIT_ALLOTAPPLY_EXPORT further down are distinct
		/// properties that read distinct OperatorLimit members, so one cannot stand in for the
		/// other.
		/// </summary>
		public static bool LIMIT_ALLOTAPPLY_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_BILL_EXPORT); } }
		/// <summary>
		/// Starts the ALLOTRETURN run: the bare _BILL key, then _PASS, _LOAD, _BILL_MODIFY,
		/// _BILL_VIEW and _BILL_PRINT. Each of these properties makes its own separate GetValue
		/// lookup.
		/// </summary>
		public static bool LIMIT_ALLOTRETURN_BILL { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_BILL); } }
		public static bool LIMIT_ALLOTRETURN_PASS { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_PASS); } }
		public static bool LIMIT_ALLOTRETURN_LOAD { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_LOAD); } }
		public static bool LIMIT_ALLOTRETURN_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_BILL_MODIFY); } }
		public static bool LIMIT_ALLOTRETURN_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_BILL_VIEW); } }
		public static bool LIMIT_ALLOTRETURN_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURN_BILL_PRINT); } }
		/// <summary>
		/// The export key in this run carries a B after ALLOTRETURN in both the property and the
		/// OperatorLimit member. It must be used in that exact form, because C# binds the
		/// identifier at compile time.
		/// </summary>
		public static bool LIMIT_ALLOTRETURNB_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOTRETURNB_BILL_EXPORT); } }
		/// <summary>
		/// The _QUERY, _EXPORT, _PRINT triple begins here and repeats for ALLOTBILL_RECEIVECHECK,
		/// ALLOTBILL_GOODSONROUTE, ALLOYBACK, SALEORDERBUYQUERYREPORT, both FLUCTUATIONANALYSIS
		/// prefixes and QP_PACKAGESTAT. A new run of this shape needs three properties here and
		/// three matching OperatorLimit members, since each getter names its member directly.
		/// </summary>
		public static bool LIMIT_ALLOTAPPLY_QUERY { get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_QUERY); } }
		public static bool LIMIT_ALLOTAPPLY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_EXPORT); } }
		public static bool LIMIT_ALLOTAPPLY_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_PRINT); } }
		/// <summary>
		/// The RECEIVECHECK and GOODSONROUTE triples share the ALLOTBILL prefix but read six
		/// separate OperatorLimit members.
		/// </summary>
		public static bool LIMIT_ALLOTBILL_RECEIVECHECK_QUERY { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_RECEIVECHECK_QUERY); } }
		public static bool LIMIT_ALLOTBILL_RECEIVECHECK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_RECEIVECHECK_EXPORT); } }
		public static bool LIMIT_ALLOTBILL_RECEIVECHECK_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_RECEIVECHECK_PRINT); } }
		public static bool LIMIT_ALLOTBILL_GOODSONROUTE_QUERY { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_GOODSONROUTE_QUERY); } }
		public static bool LIMIT_ALLOTBILL_GOODSONROUTE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_GOODSONROUTE_EXPORT); } }
		public static bool LIMIT_ALLOTBILL_GOODSONROUTE_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOTBILL_GOODSONROUTE_PRINT); } }
		/// <summary>
		/// LIMIT_ALLOTALLAY_BILL_STOP has no sibling keys with its prefix in this class. Like every
		/// getter here it adds no default or fallback, so its value comes wholly from GetValue.
		/// </summary>
		public static bool LIMIT_ALLOTALLAY_BILL_STOP { get { return GetValue(OperatorLimit.LIMIT_ALLOTALLAY_BILL_STOP); } }
		/// <summary>
		/// This key stands alone between the ALLOT and ALLOY runs. Declaration order of static
		/// properties has no effect at run time, so its position only matters for readers.
		/// </summary>
		public static bool LIMIT_ALLOWMODIFY_STOCK_QTY { get { return GetValue(OperatorLimit.LIMIT_ALLOWMODIFY_STOCK_QTY); } }
		/// <summary>
		/// The ALLOYBACK triple follows the same _QUERY, _EXPORT, _PRINT order as the runs above
		/// it.
		/// </summary>
		public static bool LIMIT_ALLOYBACK_QUERY { get { return GetValue(OperatorLimit.LIMIT_ALLOYBACK_QUERY); } }
		public static bool LIMIT_ALLOYBACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOYBACK_EXPORT); } }
		public static bool LIMIT_ALLOYBACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOYBACK_PRINT); } }
		/// <summary>
		/// SALEORDERBUYQUERYREPORT, SALEFLUCTUATIONANALYSIS and BUYFLUCTUATIONANALYSIS each take
		/// the same three suffixes in the same order. Comparing the runs line by line shows at once
		/// if an entry is missing.
		/// </summary>
		public static bool LIMIT_SALEORDERBUYQUERYREPORT_QUERY { get { return GetValue(OperatorLimit.LIMIT_SALEORDERBUYQUERYREPORT_QUERY); } }
		public static bool LIMIT_SALEORDERBUYQUERYREPORT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALEORDERBUYQUERYREPORT_EXPORT); } }
		public static bool LIMIT_SALEORDERBUYQUERYREPORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALEORDERBUYQUERYREPORT_PRINT); } }
		/// <summary>
		/// SALEFLUCTUATIONANALYSIS and BUYFLUCTUATIONANALYSIS differ only in their first word, so
		/// each name must be checked in full when it is copied.
		/// </summary>
		public static bool LIMIT_SALEFLUCTUATIONANALYSIS_QUERY { get { return GetValue(OperatorLimit.LIMIT_SALEFLUCTUATIONANALYSIS_QUERY); } }
		public static bool LIMIT_SALEFLUCTUATIONANALYSIS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALEFLUCTUATIONANALYSIS_EXPORT); } }
		public static bool LIMIT_SALEFLUCTUATIONANALYSIS_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALEFLUCTUATIONANALYSIS_PRINT); } }
		public static bool LIMIT_BUYFLUCTUATIONANALYSIS_QUERY { get { return GetValue(OperatorLimit.LIMIT_BUYFLUCTUATIONANALYSIS_QUERY); } }
		public static bool LIMIT_BUYFLUCTUATIONANALYSIS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BUYFLUCTUATIONANALYSIS_EXPORT); } }
		public static bool LIMIT_BUYFLUCTUATIONANALYSIS_PRINT { get { return GetValue(OperatorLimit.LIMIT_BUYFLUCTUATIONANALYSIS_PRINT); } }
		/// <summary>
		/// LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE is one key whose name covers add, modify and
		/// delete together. The WORKSHOP_BASE, BOM and similar runs below keep _ADD, _MODIFY and
		/// _DELETE as separate keys instead.
		/// </summary>
		public static bool LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE { get { return GetValue(OperatorLimit.LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE); } }
		public static bool LIMIT_PACKETMODEL_IMPORT { get { return GetValue(OperatorLimit.LIMIT_PACKETMODEL_IMPORT); } }
		/// <summary>
		/// LIMIT_PACKETBILL_IMPORT sits inside the PACKETMODEL run but uses the PACKETBILL prefix.
		/// It therefore reads a different OperatorLimit member from LIMIT_PACKETMODEL_IMPORT just
		/// above it.
		/// </summary>
		public static bool LIMIT_PACKETBILL_IMPORT { get { return GetValue(OperatorLimit.LIMIT_PACKETBILL_IMPORT); } }
		/// <summary>
		/// The PACKETMODEL run ends with the usual _QUERY, _EXPORT, _PRINT triple after its import
		/// and edit keys.
		/// </summary>
		public static bool LIMIT_PACKETMODEL_QUERY { get { return GetValue(OperatorLimit.LIMIT_PACKETMODEL_QUERY); } }
		public static bool LIMIT_PACKETMODEL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PACKETMODEL_EXPORT); } }
		public static bool LIMIT_PACKETMODEL_PRINT { get { return GetValue(OperatorLimit.LIMIT_PACKETMODEL_PRINT); } }
		/// <summary>
		/// The QP_PACKAGESTAT triple is the last of the query, export and print runs in this class.
		/// </summary>
		public static bool LIMIT_QP_PACKAGESTAT_QUERY { get { return GetValue(OperatorLimit.LIMIT_QP_PACKAGESTAT_QUERY); } }
		public static bool LIMIT_QP_PACKAGESTAT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_QP_PACKAGESTAT_EXPORT); } }
		public static bool LIMIT_QP_PACKAGESTAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_QP_PACKAGESTAT_PRINT); } }
		/// <summary>
		/// The five APP keys share a prefix but no suffix pattern. Each is a single key with no
		/// _VIEW or _MODIFY split.
		/// </summary>
		public static bool LIMIT_APP_PRICE_LIMIT { get { return GetValue(OperatorLimit.LIMIT_APP_PRICE_LIMIT); } }
		public static bool LIMIT_APP_DATA_CLEAN { get { return GetValue(OperatorLimit.LIMIT_APP_DATA_CLEAN); } }
		public static bool LIMIT_APP_GLOBAL_CONFIGURATION { get { return GetValue(OperatorLimit.LIMIT_APP_GLOBAL_CONFIGURATION); } }
		/// <summary>
		/// The identifier LIMIT_APP_REGITER is the same in the property and in OperatorLimit, and
		/// callers must use it in that form.
		/// </summary>
		public static bool LIMIT_APP_REGITER { get { return GetValue(OperatorLimit.LIMIT_APP_REGITER); } }
		public static bool LIMIT_APP_LOGININFO { get { return GetValue(OperatorLimit.LIMIT_APP_LOGININFO); } }
		/// <summary>
		/// WORKSHOP_BASE is the widest base run here, with nine keys: _VIEW, _ADD, _MODIFY,
		/// _ADDLOWERLIMIT, _STOP, _DELETE, _PRINT, _EXPORT and _IMPORT.
		/// </summary>
		public static bool LIMIT_WORKSHOP_BASE_VIEW { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_VIEW); } }
		public static bool LIMIT_WORKSHOP_BASE_ADD { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_ADD); } }
		public static bool LIMIT_WORKSHOP_BASE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_MODIFY); } }
		/// <summary>
		/// _ADDLOWERLIMIT and _STOP occur only in the WORKSHOP_BASE run. _ADDLOWERLIMIT is looked
		/// up separately from _ADD, with its own OperatorLimit member.
		/// </summary>
		public static bool LIMIT_WORKSHOP_BASE_ADDLOWERLIMIT { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_ADDLOWERLIMIT); } }
		public static bool LIMIT_WORKSHOP_BASE_STOP { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_STOP); } }
		public static bool LIMIT_WORKSHOP_BASE_DELETE { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_DELETE); } }
		public static bool LIMIT_WORKSHOP_BASE_PRINT { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_PRINT); } }
		public static bool LIMIT_WORKSHOP_BASE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_EXPORT); } }
		public static bool LIMIT_WORKSHOP_BASE_IMPORT { get { return GetValue(OperatorLimit.LIMIT_WORKSHOP_BASE_IMPORT); } }
		/// <summary>
		/// The SUBSTITUTESREL_BASE run has six keys, _VIEW through _EXPORT, and has no _IMPORT key,
		/// unlike WORKSHOP_BASE and BOM_BASE.
		/// </summary>
		public static bool LIMIT_SUBSTITUTESREL_BASE_VIEW { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_VIEW); } }
		public static bool LIMIT_SUBSTITUTESREL_BASE_ADD { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_ADD); } }
		public static bool LIMIT_SUBSTITUTESREL_BASE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_MODIFY); } }
		public static bool LIMIT_SUBSTITUTESREL_BASE_DELETE { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_DELETE); } }
		public static bool LIMIT_SUBSTITUTESREL_BASE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_PRINT); } }
		public static bool LIMIT_SUBSTITUTESREL_BASE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBSTITUTESREL_BASE_EXPORT); } }
		/// <summary>
		/// The BOM_BASE run has seven keys: the six of SUBSTITUTESREL_BASE plus _IMPORT.
		/// </summary>
		public static bool LIMIT_BOM_BASE_VIEW { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_VIEW); } }
		public static bool LIMIT_BOM_BASE_ADD { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_ADD); } }
		public static bool LIMIT_BOM_BASE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_MODIFY); } }
		public static bool LIMIT_BOM_BASE_DELETE { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_DELETE); } }
		public static bool LIMIT_BOM_BASE_PRINT { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_PRINT); } }
		public static bool LIMIT_BOM_BASE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_EXPORT); } }
		public static bool LIMIT_BOM_BASE_IMPORT { get { return GetValue(OperatorLimit.LIMIT_BOM_BASE_IMPORT); } }
		/// <summary>
		/// ORDERBOM_BASE mirrors BOM_BASE without _IMPORT. LIMIT_BOM_BASE_VIEW and
		/// LIMIT_ORDERBOM_BASE_VIEW read different OperatorLimit members, so a change to one run
		/// leaves the other untouched.
		/// </summary>
		public static bool LIMIT_ORDERBOM_BASE_VIEW { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_VIEW); } }
		public static bool LIMIT_ORDERBOM_BASE_ADD { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_ADD); } }
		public static bool LIMIT_ORDERBOM_BASE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_MODIFY); } }
		public static bool LIMIT_ORDERBOM_BASE_DELETE { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_DELETE); } }
		public static bool LIMIT_ORDERBOM_BASE_PRINT { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_PRINT); } }
		public static bool LIMIT_ORDERBOM_BASE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ORDERBOM_BASE_EXPORT); } }
		/// <summary>
		/// The bill runs start here with a bare _BILL key followed by _BILL_-suffixed keys.
		/// SELFMADEPLAN has seven: _BILL, _LOAD, _PRINT, _EXPORT, _MODIFY, _VIEW and _DELETE.
		/// </summary>
		public static bool LIMIT_SELFMADEPLAN_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_LOAD); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_PRINT); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_VIEW); } }
		public static bool LIMIT_SELFMADEPLAN_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPLAN_BILL_DELETE); } }
		/// <summary>
		/// The MRPOPERATION run has five keys: _BILL, _DELETE, _PRINT, _EXPORT and _VIEW, with no
		/// _LOAD or _MODIFY key.
		/// </summary>
		public static bool LIMIT_MRPOPERATION_BILL { get { return GetValue(OperatorLimit.LIMIT_MRPOPERATION_BILL); } }
		public static bool LIMIT_MRPOPERATION_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_MRPOPERATION_BILL_DELETE); } }
		public static bool LIMIT_MRPOPERATION_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_MRPOPERATION_BILL_PRINT); } }
		public static bool LIMIT_MRPOPERATION_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_MRPOPERATION_BILL_EXPORT); } }
		public static bool LIMIT_MRPOPERATION_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_MRPOPERATION_BILL_VIEW); } }
		/// <summary>
		/// SELFMADETASK takes the SELFMADEPLAN set plus a trailing _BILL_IMPORT, for eight keys in
		/// all.
		/// </summary>
		public static bool LIMIT_SELFMADETASK_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL); } }
		public static bool LIMIT_SELFMADETASK_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_LOAD); } }
		public static bool LIMIT_SELFMADETASK_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_PRINT); } }
		public static bool LIMIT_SELFMADETASK_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADETASK_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADETASK_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_VIEW); } }
		public static bool LIMIT_SELFMADETASK_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_DELETE); } }
		/// <summary>
		/// Here _IMPORT comes last in its run, while in SUBCONTRACTTASKBILL it sits after _EXPORT.
		/// Only the names bind to OperatorLimit, so this ordering has no effect.
		/// </summary>
		public static bool LIMIT_SELFMADETASK_BILL_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADETASK_BILL_IMPORT); } }
		/// <summary>
		/// SELFMADEMATERIAL has eight keys, counting an approval-style key placed second in the
		/// run.
		/// </summary>
		public static bool LIMIT_SELFMADEMATERIAL_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL); } }
		/// <summary>
		/// This key uses _SALE_PASS where the SELFMADEMATERIALBACK, SELFMADERECEIVE and
		/// SELFMADESHAREFEE runs use _BILL_PASS, and it must be spelled as it stands.
		/// </summary>
		public static bool LIMIT_SELFMADEMATERIAL_SALE_PASS { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_SALE_PASS); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_LOAD); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_PRINT); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_VIEW); } }
		public static bool LIMIT_SELFMADEMATERIAL_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIAL_BILL_DELETE); } }
		/// <summary>
		/// SELFMADEMATERIALBACK, SELFMADERECEIVE and SELFMADESHAREFEE share one eight-key shape:
		/// _BILL, _BILL_PASS, then _BILL_LOAD, _BILL_PRINT, _BILL_EXPORT, _BILL_MODIFY, _BILL_VIEW
		/// and _BILL_DELETE.
		/// </summary>
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_PASS { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_PASS); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_LOAD); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_PRINT); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_VIEW); } }
		public static bool LIMIT_SELFMADEMATERIALBACK_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_BILL_DELETE); } }
		/// <summary>
		/// SELFMADERECEIVE repeats the eight-key shape of SELFMADEMATERIALBACK, with each property
		/// bound to its own OperatorLimit member.
		/// </summary>
		public static bool LIMIT_SELFMADERECEIVE_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_PASS { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_PASS); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_LOAD); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_PRINT); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_VIEW); } }
		public static bool LIMIT_SELFMADERECEIVE_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADERECEIVE_BILL_DELETE); } }
		/// <summary>
		/// SELFMADESHAREFEE is the last SELFMADE run and follows the same eight-key shape as the
		/// two runs before it.
		/// </summary>
		public static bool LIMIT_SELFMADESHAREFEE_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_PASS { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_PASS); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_LOAD); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_PRINT); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_EXPORT); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_MODIFY); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_VIEW); } }
		public static bool LIMIT_SELFMADESHAREFEE_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADESHAREFEE_BILL_DELETE); } }
		/// <summary>
		/// SUBCONTRACTPLAN mirrors SELFMADEPLAN key for key, but each of its properties reads its
		/// own SUBCONTRACTPLAN member rather than the SELFMADEPLAN one.
		/// </summary>
		public static bool LIMIT_SUBCONTRACTPLAN_BILL { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_LOAD); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_PRINT); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_EXPORT); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_MODIFY); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_VIEW); } }
		public static bool LIMIT_SUBCONTRACTPLAN_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLAN_BILL_DELETE); } }
		/// <summary>
		/// The prefix SUBCONTRACTTASKBILL already ends in BILL, so the bare key reads
		/// LIMIT_SUBCONTRACTTASKBILL_BILL. This run has eight keys, with _BILL_IMPORT placed after
		/// _BILL_EXPORT.
		/// </summary>
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_LOAD); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_PRINT); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_EXPORT); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_IMPORT); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_MODIFY); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_VIEW); } }
		public static bool LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE); } }
		/// <summary>
		/// SUBCONTRACTMATERIAL keeps the _BILL segment on every key, including _BILL_PASS, for
		/// eight keys in all.
		/// </summary>
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_PASS { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_PASS); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_LOAD); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_PRINT); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_EXPORT); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_MODIFY); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_VIEW); } }
		public static bool LIMIT_SUBCONTRACTMATERIAL_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_BILL_DELETE); } }
		/// <summary>
		/// SUBCONTRACTMATERIALBACK drops the _BILL segment after its first key: the names read
		/// _PASS, _LOAD, _PRINT, _EXPORT, _MODIFY, _VIEW and _DELETE directly on the prefix.
		/// </summary>
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_BILL { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_BILL); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_PASS { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_PASS); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_LOAD); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_PRINT); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_EXPORT); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_MODIFY); } }
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_VIEW); } }
		/// <summary>
		/// This is the last property in this part of LimitSetting. A new key added after it needs
		/// only a matching OperatorLimit member and the same one-line GetValue getter.
		/// </summary>
		public static bool LIMIT_SUBCONTRACTMATERIALBACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_DELETE); } }

	}
}
