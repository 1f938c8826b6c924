/*
 * Backs a selector over the Bas_PQItems table. Initialize publishes a QCItemSelectorDataProvider
 * built from the page parameters, together with display flags derived from those parameters and
 * user settings. The web methods answer client calls independently. Each opens and disposes its
 * own database context from IocInstance, and they share no state beyond pageParams. Query results
 * come back either as JSON text from a serialized DataTable, or as an IHashObject, depending on
 * the method.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;
using JalviTec.ORM;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 物料选择器
    /// </summary>
    public class QCItemSelector : ParamsPagerController<QCItemSelecotrPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new QCItemSelectorDataProvider(pageParams);
            // ParId is published through AddClientContext, while the other values go through the
            // Context indexer.
            AddClientContext("parid", pageParams.ParId);
            Context["PagerNumericButtonCount"] = 5;
            Context["ifmult"] = pageParams.IfMult;
            Context["IsGrid"] = pageParams.IsGrid;
            // The float quantity column is shown only when the selector is a grid and the
            // DoubleUnit setting is on.
            Context["IsShowFloatQty"] = pageParams.IsGrid && UserConfigSetting.DoubleUnit;
            Context["CanAddQCItem"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_ADD;
            Context["ispic"] = pageParams.IsPic;
            Context["type"] = pageParams.Type;
        }

        /// <summary>
        /// 获取下级物料类别
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetChildQCtype(string typeid, int Type)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // A null or empty typeid becomes "00000", which the WHERE clause treats as no
                // type-prefix filter at all.
                p.Add("@Parid", typeid.IsNullOrEmpty() ? "00000" : typeid);
                p.Add("@Type", Type);
                // Only leaf items (SonNum = 0) that are not deleted are returned, with TypeID
                // starting with the given type, so "00001" matches "0000100002". @Type 0, 1 and 2
                // require IsBuy, IsSelfMade and IsSubcontract respectively, 3 accepts every item,
                // and any other value matches nothing. UD1 to UD10 are replaced by their
                // Bas_CodeValue text through subqueries; UD11 to UD50 are returned as stored. The
                // pqud.* projection also adds KeyID.
                string strsql = @"
                SELECT a.TypeID,a.PQID,a.FullName PQFullName,a.UserCode PQUserCode,a.PQNorm,a.Comment,a.deleted,a.IsBuy,a.IsSelfMade,a.IsSubcontract,a.sonnum,a.Level,a.ParId,
                ISNULL(e.DID,0) DID,ISNULL(a.EID,0) EID,ISNULL(e.FullName,'') EFullName,ISNULL(d.FullName,'') DFullName,pqud.* 
                FROM Bas_PQItems a
                LEFT JOIN Bas_Employee e ON a.EID=e.EID
                LEFT JOIN Bas_Department d ON e.DID = D.DID
                LEFT JOIN (
                SELECT  PQID KeyID,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD1
	            ) AS UD1 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD2
	            ) AS UD2 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD3
	            ) AS UD3 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD4
	            ) AS UD4 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD5
	            ) AS UD5 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD6
	            ) AS UD6 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD7
	            ) AS UD7 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD8
	            ) AS UD8 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD9
	            ) AS UD9 ,
	            ( SELECT    ISNULL(cv.CodeValue, '''')
		            FROM      dbo.Bas_CodeType ct
				            INNER JOIN Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID
		            WHERE     cv.CodeValueID = UD10
	            ) AS UD10 ,
	            UD11 ,
	            UD12 ,
	            UD13 ,
	            UD14 ,
	            UD15 ,
	            UD16 ,
	            UD17 ,
	            UD18 ,
	            UD19 ,
	            UD20 ,
	            UD21 ,
	            UD22 ,
	            UD23 ,
	            UD24 ,
	            UD25 ,
	            UD26 ,
	            UD27 ,
	            UD28 ,
	            UD29 ,
	            UD30 ,
	            UD31 ,
	            UD32 ,
	            UD33 ,
	            UD34 ,
	            UD35 ,
	            UD36 ,
	            UD37 ,
	            UD38 ,
	            UD39 ,
	            UD40 ,
	            UD41 ,
	            UD42 ,
	            UD43 ,
	            UD44 ,
	            UD45 ,
	            UD46 ,
	            UD47 ,
	            UD48 ,
	            UD49 ,
	            UD50
	            FROM    dbo.Bas_PQItems_UserDefine
	            ) pqud ON a.PQID = pqud.KeyID
                WHERE ((@Parid='00000' OR a.TypeID LIKE @ParID+'%') AND a.SonNum=0)
                AND a.Deleted=0
                AND ((@Type=0 AND a.IsBuy=1) OR (@Type=1 AND a.IsSelfMade=1) OR (@Type=2 AND a.IsSubcontract=1) OR @Type=3)   
                ";
                DataTable dt = dc.QueryDataTable(strsql, p);
                // Json.NET writes the DataTable as an array of row objects keyed by column name.
                return  JsonConvert.SerializeObject(dt);
            }

        }/// <summary>
        /// 获取表格展示菜单配置信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // The stored procedure is keyed by the current session's EID, with IsReport 0 and
                // BaseInfoType "100".
                p.Add("@OperatorID", SessionManager.EID);
                p.Add("@IsReport", 0);
                p.Add("@BaseInfoType", "100");
                // The result replaces the empty table created above, and serialization happens
                // after the context is disposed.
                dt = dc.QueryDataTable("Web_SearchSelectorConfig", p, null, null, CommandType.StoredProcedure);
            }
            return JsonConvert.SerializeObject(dt);

        }
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Only the single highest UserCode among items whose ParId equals the argument is
            // read.
            string strSql = @"select top 1 UserCode from Bas_PQItems where ParId=@partypeId order by UserCode desc";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@partypeId", partypeId);
            string result = "";
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = dc.ExecuteScalar<string>(strSql, p);
            }
            // When no item matches, ExecuteScalar yields null and the caller receives an empty
            // string instead.
            return result ?? "";
        }
        /// <summary>
        /// 保存最近选择的物料信息（暂未启用）
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public void SaveLastSelectPtypeinfo(IHashObject QCItemInfo, int selectedIndex)
        {
        }

        /// <summary>
        /// 获取物料选择器数据
        /// </summary>

        [WebMethod, NeedSyncProxy]
        public IHashObject GetQCItemInfo()
        {
            // A fresh provider is built from the current pageParams on every call, so the result
            // reflects the parameters at call time.
            IHashObject QCItemInfo = new QCItemSelectorDataProvider(pageParams).ToHashObject();
            return QCItemInfo;
        }
        /// <summary>
        /// 获取按显示顺序排列的第一条物料信息
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject GetLastSelectQCItemInfo()
        {

            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject QCItemInfo = new HashObject();
                SqlDbParameters p = new SqlDbParameters();
                p = new SqlDbParameters();
                // The first undeleted item in ShowOrder order is selected, with the employee name
                // joined in.
                string strsql = @"
                                SELECT TOP 1
                                            a.PQID ,
                                            a.ParId ,
                                            a.UserCode ,
                                            a.FullName ,
                                            a.Name,
                                            a.PQNorm,
                                            a.Comment,
                                            ISNULL(e.FullName,'') EFullName
                                            
                                FROM    dbo.Bas_PQItems a
                                LEFT JOIN   Bas_Employee e
                                ON a.EID=e.EID
                                WHERE a.deleted = 0
                                ORDER BY a.ShowOrder
                                ";
                var row = dc.ExecuteFirstRowSQL(strsql, p);
                // When there are no undeleted items, the HashObject is returned empty and the
                // parent check below is skipped.
                if (row != null)
                {
                    QCItemInfo["pqid"] = row["pqid"];
                    QCItemInfo["parid"] = row["parid"];
                    QCItemInfo["usercode"] = row["usercode"];
                    QCItemInfo["fullname"] = row["fullname"];
                    QCItemInfo["name"] = row["name"];
                    QCItemInfo["pqnorm"] = row["pqnorm"];
                    QCItemInfo["comment"] = row["comment"];
                }

                // The parent check runs only when a non-empty parid was copied from the row.
                if (QCItemInfo.ContainsKey("parid") && !string.IsNullOrEmpty(QCItemInfo.GetValue<string>("parid", "")))
                {
                    // If no Bas_PQItems row has this ParId, parid is replaced by "00000", the same
                    // value GetChildQCtype treats as unfiltered.
                    strsql = "SELECT TOP 1 1 FROM Bas_PQItems WHERE parid=@ParId";
                    SqlDbParameters parParams = new SqlDbParameters();
                    parParams.Add("@ParId", QCItemInfo.GetValue<string>("parid", ""));
                    object obj = dc.ExecuteFirstRowSQL(strsql, parParams);
                    if (obj == null || obj == DBNull.Value || string.IsNullOrEmpty(obj.ToString()))
                    { QCItemInfo["parid"] = "00000"; }
                }
                return QCItemInfo;
            }

        }
    }
}
