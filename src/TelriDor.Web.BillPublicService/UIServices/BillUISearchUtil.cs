/*
 * Looks up data used while filling in bills: product details, materials, procedures and
 * quality-check items, each fetched by a stored procedure that is given the current session's
 * employee ID. It also builds image URLs for products and employees. Every public method opens its
 * own database context from the IoC-resolved factory and disposes it before returning, so calls
 * share no connection state. The two product lookups run a second query that loads auxiliary units
 * for the returned PIDs and attach them to the matching rows. GetProcedureByBomIDAfterChoose
 * builds a procedure ID list and hands it to GetProcedureAfterChoose, and both image methods call
 * GetRootUrl before their own query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Common;

namespace TelriDor.Web.BillPublicService.UIServices
{
    /// <summary>
    /// 后加帮助列表业务
    /// </summary>
    public class BillUISearchUtil : ITransientDependency
    {
        /// <summary>
        /// 查询物料信息 BillPType为前，BillSPType为后
        /// </summary>
        /// <param name="inSearchPType">根据物料信息搜索</param>
        /// <returns></returns>
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // A fresh context per call; the using block disposes it after both queries and the
            // merge, which is why both result lists are materialized with ToList first.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // PIDs from the input list become comma-separated text, e.g. PIDs 12 and 40 give
                // "12,40"; the same text feeds the stored procedure and the auxiliary-unit split
                // below. A null PTypeList makes Select throw before any query runs.
                var pids = string.Join(",", inSearchPType.PTypeList.Select(item => item.PID).ToList());
                var dbparams = new SqlDbParameters();
                dbparams.Add("@KID", inSearchPType.KID);
                dbparams.Add("@BillType", inSearchPType.BillType);
                // The operator comes from the session, not from the DTO.
                dbparams.Add("@intOperatorID", SessionManager.EID);
                dbparams.Add("@BID", inSearchPType.BID);
                dbparams.Add("@PIDS", pids);//列表搜索因为已经带出表头数据，所以不能通过pids=0来查询表头
                // MUID from the DTO is sent under the parameter name @UID.
                dbparams.Add("@UID", inSearchPType.MUID);
                // The whole list also goes as a table-valued parameter built by ToDataTable,
                // alongside the PID text.
                dbparams.Add("@PTypeList", inSearchPType.PTypeList.ToDataTable());
                // DateTime.MinValue is the unset default, so the date parameter is only sent when
                // the caller set one, and it goes as year-month-day text with no time part.
                if (inSearchPType.StockQtyEndDate != DateTime.MinValue)
                { dbparams.Add("@stockqtyenddate", inSearchPType.StockQtyEndDate.ToString("yyyy-MM-dd")); }
                
                var result =
                    dbContext.Query<OutSearchPTypeDto>("Web_SearchPType_Details", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();

                // Auxiliary units are loaded in one query for all PIDs rather than one per row;
                // ordering by PID then UnitRate gives each product's units in ascending unit rate.
                var asspms = new SqlDbParameters();
                asspms.Add("@PIDS", pids);
                    
                var asss = dbContext.Query<Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate", asspms).ToList();

                result.ForEach(item =>
                    {
                        // Rows are matched by PID, so a product with no auxiliary units gets an
                        // empty list, and repeated PIDs in the result each get their own list of
                        // the same units.
                        var assitem = asss.Where(ass => ass.PID == item.PID);
                        if (assitem != null)
                        {
                            item.CustomAssistantUnits = assitem.ToList();
                        }

                    }
                );
                return result;
            }
        }
        

        /// <summary>
        /// 单据共用
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="ifGetLastMatr"></param>
        /// <param name="inSearchPType"></param>
        /// <param name="BomID">the BOM to take the materials from; 0 leaves the choice to the procedure</param>
        /// <returns></returns>
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype,int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType, int BomID = 0)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOperatorID", SessionManager.EID);
                dbparams.Add("@BillType", billtype);
                dbparams.Add("@ifGetLastMatr", ifGetLastMatr);
                dbparams.Add("@PTypeList", inSearchPType.ToDataTable());
                // BomID is only sent when positive; 0 or a negative value leaves the parameter out
                // entirely.
                if (BomID > 0) dbparams.Add("@BomID", BomID);

                var result =
                    dbContext.Query<OutSearchPtypeMaterialDto>("Web_SearchPType_Materials", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();

                var asspms = new SqlDbParameters();
                // Unlike GetPTypeDetailsAfterChoose, this PID text is built from the procedure's
                // result rows, so auxiliary units follow the materials the procedure returned
                // rather than the input list.
                var pids = string.Join(",", result.Select(item => item.PID).ToList());
                asspms.Add("@PIDS", pids);

                var asss = dbContext.Query<Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate", asspms).ToList();

                result.ForEach(item =>
                    {
                        var assitem = asss.Where(ass => ass.PID == item.PID);
                        if (assitem != null)
                        {
                            item.CustomAssistantUnits = assitem.ToList();
                            // After the units are attached, the Assign values overwrite KID,
                            // KFullName, Cargoid and Cargofullname, so whatever the query put in
                            // those four fields is replaced.
                            item.KID = item.AssignKid;
                            item.KFullName = item.AssignKfullname;
                            item.Cargoid = item.AssignCargoid;
                            item.Cargofullname = item.AssignCargofullname;
                        }

                    }
                );
                return result;
            }
        }
        

        /// <summary>
        /// 单据共用
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        public List<OutSearchPtypeProcedureDto> GetPTypeProcedures(BillType billtype, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOperatorID", SessionManager.EID);
                dbparams.Add("@BillType", billtype);
                // The result comes straight from the procedure; no auxiliary units or extra fields
                // are added afterwards.
                dbparams.Add("@PTypeList", inSearchPType.ToDataTable());

                var result =
                    dbContext.Query<OutSearchPtypeProcedureDto>("Web_SearchPType_Procedures", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();
                
                return result;
            }
        }

        public List<OutSearchPtypeProcedureDto> GetProcedures(BillType billtype, int ProcedureFlowID, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOperatorID", SessionManager.EID);
                dbparams.Add("@BillType", billtype);
                // Same call shape as GetPTypeProcedures, but against Web_Search_Procedures and
                // with a ProcedureFlowID added.
                dbparams.Add("@ProcedureFlowID", ProcedureFlowID);
                dbparams.Add("@PTypeList", inSearchPType.ToDataTable());

                var result =
                    dbContext.Query<OutSearchPtypeProcedureDto>("Web_Search_Procedures", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();
                return result;
            }
        }

        public List<OutSearchPtypeProcedureDto> GetProcedureAfterChoose(List<int> ProcedureID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOperatorID", SessionManager.EID);
                // IDs go as comma-separated text in list order, e.g. [3, 7] gives "3,7".
                dbparams.Add("@ProcedureID", string.Join(",", ProcedureID));

                var result =
                    dbContext.Query<OutSearchPtypeProcedureDto>("Web_SearchProcedure_Details", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();
                return result;
            }
        }

        /// <summary>
        /// The procedures of a BOM's route (its rows in bas_bomdetail_procedureflow), in their
        /// order; a BOM with no route gives the product's own procedure flow's procedures. Their
        /// details come as GetProcedureAfterChoose gives them.
        /// </summary>
        public List<OutSearchPtypeProcedureDto> GetProcedureByBomIDAfterChoose(int BomID, int PID)
        {
            // Declared outside the using block so this method's context is disposed before
            // GetProcedureAfterChoose opens its own.
            List<int> procedureIds;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@BomID", BomID);
                dbparams.Add("@PID", PID);
                // When the BOM has no route rows, the flow comes from the product's
                // Bas_ProcedureFlow_Product link with the lowest ID, so a product linked to
                // several flows gets only that one's procedures.
                procedureIds = dbContext.Query<int>(@"
                        IF EXISTS(SELECT 1 FROM bas_bomdetail_procedureflow WHERE BomID = @BomID)
                            SELECT ProcedureID FROM bas_bomdetail_procedureflow WHERE BomID = @BomID ORDER BY ShowOrder
                        ELSE
                            SELECT pd.ProcedureID FROM Bas_ProcedureFlow_Detail pd
                            INNER JOIN (SELECT TOP 1 ProcedureFlowID FROM Bas_ProcedureFlow_Product WHERE PID = @PID ORDER BY ID) pp ON pd.ProcedureFlowID = pp.ProcedureFlowID
                            ORDER BY pd.ShowOrder", dbparams).ToList();
            }
            // An empty ID list returns an empty result without calling the details procedure, so
            // GetProcedureAfterChoose is never given an empty list from here.
            return procedureIds.Count == 0 ? new List<OutSearchPtypeProcedureDto>() : GetProcedureAfterChoose(procedureIds);
        }

        public List<OutSearchPtypePQItemDto> GetPQItemAfterChoose(List<int> PQItemID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOperatorID", SessionManager.EID);
                // Same comma-separated form as the procedure IDs in GetProcedureAfterChoose.
                dbparams.Add("@PQItemID", string.Join(",", PQItemID));

                var result =
                    dbContext.Query<OutSearchPtypePQItemDto>("Web_SearchPQItem_Details", dbparams, null, true, null,
                        CommandType.StoredProcedure).ToList();
                return result;
            }
        }

        public string GetImageUrl(int pid)
        {
            // GetRootUrl opens and disposes its own context before this method opens the one for
            // the picture query.
            var rootUrl = GetRootUrl();
            var accountId = SessionManager.AccountId();
            var defaultUrl = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pyparams = new SqlDbParameters();
                pyparams.Add("@PID", pid);
                var sql_default = @"SELECT BP.FilePath FROM BAS_PTYPE_PICTURE BPP
                                INNER JOIN Bas_Picture BP ON BPP.PicID = BP.PicID
                                WHERE IsDefault = 1 AND PID = @PID AND BP.StorageType = 1 ";
                // Takes the first FilePath among the product's default pictures with StorageType
                // 1; if there is none, or the path is empty, the code falls through to the
                // generated URL.
                var exi = dbContext.QueryFirstOrDefault<string>(sql_default, pyparams);

                if (!string.IsNullOrEmpty(exi))
                {
                    // The stored path is joined to the root with one slash, e.g. root "R" and path
                    // "img/1.jpg" give "R/img/1.jpg".
                    return string.Format("{0}/{1}", rootUrl, exi);
                }
            }
            // Without a stored picture, the URL points at a server page and passes the account ID,
            // style ptype and the product ID as query values.
            defaultUrl = string.Format("{0}/FxBasic/Base/Common/BaseImage.gspx?accountid={1}&style=ptype&pid={2}", rootUrl, accountId, pid);
            return defaultUrl;
        }

        /// <summary>
        /// 获取员工图片
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public string GetImageUrlE(int eid)
        {
            var rootUrl = GetRootUrl();
            var accountId = SessionManager.AccountId();
            var defaultUrl = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pyparams = new SqlDbParameters();
                pyparams.Add("@EID", eid);
                // Same lookup as GetImageUrl, but through the employee picture table keyed by EID.
                var sql_default = @"SELECT BP.FilePath FROM Bas_EType_Picture BPP
                                INNER JOIN Bas_Picture BP ON BPP.PicID = BP.PicID
                                WHERE IsDefault = 1 AND EID = @EID AND BP.StorageType = 1 ";
                var exi = dbContext.QueryFirstOrDefault<string>(sql_default, pyparams);

                if (!string.IsNullOrEmpty(exi))
                {
                    return string.Format("{0}/{1}", rootUrl, exi);
                }
            }
            // This fallback differs from the product one only in style etype and the eid query
            // key.
            defaultUrl = string.Format("{0}/FxBasic/Base/Common/BaseImage.gspx?accountid={1}&style=etype&eid={2}", rootUrl, accountId, eid);
            return defaultUrl;
        }

        public string GetRootUrl()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pyparams = new SqlDbParameters();
                // Rows are filtered on ApiUseID 3; TOP 1 with no ORDER BY leaves it to the
                // database which URL is returned when several rows match.
                var sql_exi = @"select TOP 1 A.Url from Api_Info A where ApiUseID = 3";
                var exis = dbContext.QueryFirstOrDefault<string>(sql_exi, pyparams);

                // A missing or empty Url falls back to the application's root path, so a
                // configured URL always takes precedence.
                if (string.IsNullOrEmpty(exis))
                {
                    exis = WebUtils.AppRootPath;
                }
                return exis;
            }
        }
    }
}
