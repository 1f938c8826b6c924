/*
 * Adjusts audit-reason texts for particular bill types. ModifyReasonTitle rewrites two fixed
 * phrases in a reason title according to the bill type, and ModifyDatatableReasonTitle applies it
 * to every row of a reason table. ModifyReasonValue reads the bill type's user-defined column
 * names once. For each reason with ID 50 to 58, it then builds a name=display list of the columns
 * in that reason's detail part and column range through ModifyAuditUserDefine.
 */
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public class ReplaceBillAuditingReason
    {
        /// <summary>
        /// 替换审核原因内容
        /// </summary>
        /// <param name="reasonid">原因ID</param>
        /// <param name="reasontitle">原因标题</param>
        /// <param name="billtype">单据类型</param>
        /// <returns>替换后的标题</returns>
        public string ModifyReasonTitle(int reasonid, string reasontitle, int billtype)
        {
	        // Only reason IDs 50 through 58 are rewritten; 49 or 59, for example, return the title
	        // unchanged. Each bill-type branch below replaces the same two phrases with wording
	        // for that bill's sections, and a type in no branch leaves the title as it was.
	        if (reasonid < 50 || reasonid > 58) return reasontitle;
            #region 单据类型替换标题

            if (billtype == (int)BillType.SALEGOODS_EXCHANGE_VCHTYPE)
            {
                reasontitle = reasontitle.Replace("单据明细", "单据入库明细").Replace("下表体", "单据出库");
            }

            if (billtype == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE || billtype == (int)BillType.PACKET_VCHTYPE)
            {
                reasontitle = reasontitle.Replace("单据明细", "单据出库明细").Replace("下表体", "单据入库");  //其他出库单与领料单修改明细标题
            }

            if (billtype == (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE)
            {
                reasontitle = reasontitle.Replace("单据明细", "单据产成品明细").Replace("下表体", "单据物料");
            }

            if (billtype == (int)BillType.SELFMADE_SHAREFEEBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE || billtype == (int)BillType.BUYSHAREFEEBILL_VCHTYPE || billtype == (int)BillType.SALESHAREFEEBILL_VCHTYPE)
            {
                reasontitle = reasontitle.Replace("单据明细", "单据费用明细").Replace("下表体", "单据待分摊");
            }
            if (billtype == (int)BillType.MONEY_CHANGE_VCHTYPE)
            {
                reasontitle = reasontitle.Replace("单据明细", "单据转入明细").Replace("下表体", "单据转出明细");
            }
            #endregion
            return reasontitle;
        }

        /// <summary>
        /// 替换审核原因内容
        /// </summary>
        /// <param name="table">审核原因表</param>
        /// <param name="billtype">单据类型</param>
        /// <returns>替换后的表</returns>
        public DataTable ModifyDatatableReasonTitle(DataTable table, int billtype)
        {
            #region 单据类型替换标题
            foreach (DataRow item in table.Rows)
            {
                // Passing 51 only gets past the 50 to 58 gate, so every row is rewritten whatever
                // reason it holds; rows change in place and the same table is returned.
                item["reasontext"] = ModifyReasonTitle(51, item["reasontext"].ToString(), billtype);
            }
            #endregion
            return table;
        }

        /// <summary>
        /// Row shape for the user-defined column query, with property names matching its selected
        /// columns.
        /// </summary>
        public class AuditUserDefineModel
        {
            public int ColumnID { set; get; }
            public string ColumnName { set; get; }
            public string DisplayName { set; get; }
            public int DetailPart { set; get; }
        }
        /// <summary>
        /// 替换审核原因内容
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="data">审核集合</param>
        /// <param name="billtype">单据类型</param>
        public void ModifyReasonValue(IDbContext db, List<AuditingReasonPreData> data, int billtype)
        {
            // Columns above 135 are excluded here, so the last range in ModifyAuditUserDefine in
            // effect covers 131 to 135. Rows come back ordered by column id, which fixes the order
            // of the built lists.
            string sql = string.Format(@"select b.columnid,a.DetailPart,b.DisplayName,c.columnname from Sys_Column_ConfigMoudle a inner join
            Sys_Column_UserDefine b on a.ConfigModuleID = b.ConfigModuleID
            inner join Sys_Column_UserDefineDisplayName c on b.columnid = c.columnid
            where a. billtype = {0} and b.columnid <= 135 order by b.columnid", billtype);
            List<AuditUserDefineModel> UserDefineList = db.Query<AuditUserDefineModel>(sql).ToList();
            // With no user-defined columns, the reasons keep their existing values instead of
            // being cleared.
            if (UserDefineList.Count <= 0) return;
            foreach (var item in data)
            {
                // Reason IDs come in triples, one per detail part: 50 to 52 use part 0, 53 to 55
                // use part 1, and 56 to 58 use part 2; other IDs are left untouched.
                if (item.ReasonID == 50 || item.ReasonID == 51 || item.ReasonID == 52)
                {
                    item.ReasonValue = ModifyAuditUserDefine(UserDefineList, 0, item.ReasonID);
                }
                if (item.ReasonID == 53 || item.ReasonID == 54 || item.ReasonID == 55)
                {
                    item.ReasonValue = ModifyAuditUserDefine(UserDefineList, 1, item.ReasonID);
                }
                if (item.ReasonID == 56 || item.ReasonID == 57 || item.ReasonID == 58)
                {
                    item.ReasonValue = ModifyAuditUserDefine(UserDefineList, 2, item.ReasonID);
                }
            }
        }

        public string ModifyAuditUserDefine(List<AuditUserDefineModel> UserDefineList, int DetailPart, int ReasonID)
        {
            string result = string.Empty;
            // Filtering rebinds the local variable to new lists, so the caller's list, shared by
            // all reasons, is not altered.
            UserDefineList = UserDefineList.Where(S => S.DetailPart == DetailPart).ToList();
            //单表头  双表头头
            if (ReasonID == 50 || ReasonID == 53 || ReasonID == 56)
            {
                UserDefineList = UserDefineList.Where(S => S.ColumnID <= 120).ToList();
            }
            //单表体 双表体1
            else if (ReasonID == 51 || ReasonID == 54 || ReasonID == 57)
            {
                UserDefineList = UserDefineList.Where(S => S.ColumnID > 120 && S.ColumnID < 131).ToList();
            }
            //双表体2
            else
            {
                // Any ReasonID outside the first two position groups lands here, including values
                // outside 50 to 58.
                UserDefineList = UserDefineList.Where(S => S.ColumnID >= 131).ToList();
            }
            foreach (var item in UserDefineList)
            {
                result = result + item.ColumnName.ToString()+ "=" + item.DisplayName.ToString() + ",";
            }
            // Drops the trailing comma; for columns 121 colA/A and 122 colB/B the result is
            // colA=A,colB=B.
            string Reason = result.Length > 0 ? result.Substring(0, result.Length - 1) : result;
            return Reason;
        }
    }
}
