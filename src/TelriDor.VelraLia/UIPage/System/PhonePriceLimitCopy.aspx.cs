/*
 * Copies one operator's price permission rows to operators chosen on the page. Initialize places
 * the heading, the source EID and a paging data source in the context. The data source lists
 * candidate app users, excluding deleted ones, Typeid '00000' and '00001', and the source operator
 * itself. Save either replaces each target's rows with the source's rows or adds only the rows a
 * target lacks. The chosen statements run as one batch inside a single transaction.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
namespace TelriDor.VelraLia.UIPage.System
{
    // CodeBehind类
    public class PhonePriceLimitCopy : ParamsPagerController<PhonePriceLimitCopyPageParam>
    {
        #region 价格功能权限分配
        //初始化函数
        public override void Initialize()
        {
            base.Initialize();
            this.Context["title"] = "操作员价格功能权限控制";
            this.Context["text"] = string.Format("将操作员【{0}】的价格权限复制到所选中的操作员上", pageParams.Fullname);
            this.Context["userlistcopy"] = new PhonePriceLimitCopyDataProvider(pageParams);
            this.Context["eid"] = pageParams.EID;
        }

        #endregion

        #region Ajax方法
        //////保存
        [WebMethod]
        public bool Save(PhonePriceLimitCopyEntity data)
        {
            try
            {
                //需要处理的操作员EID，List转Array
                string[] LoginIDs = data.SelectedRow.Select(x => x.EID).ToArray();
                // @EID is the source operator's int id, and @LoginIDs holds the target EIDs as
                // strings. A null SelectedRow throws before any SQL runs.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", data.EID);
                parameters.Add("@LoginIDs", LoginIDs);
                StringBuilder strSql = new StringBuilder();
                // SelectedIndex 0 selects replace mode; any other value selects merge mode.
                if (data.SelectedIndex == 0)
                {
                    // The delete filters only on WSP.LoginID, so the LEFT JOIN to Bas_Employee
                    // removes nothing from the result. Every selected target loses all its rows.
                    strSql.AppendLine(" DELETE FROM WSP FROM dbo.Wlt_Sys_PriceLimit WSP ");
                    strSql.AppendLine(" LEFT JOIN dbo.Bas_Employee BE ON WSP.LoginID = BE.EID ");
                    strSql.AppendLine(" WHERE WSP.LoginID IN @LoginIDs; ");
                    strSql.AppendLine(@"  ");
                    // Each source row is paired with each target that has IsApp 1, IsSys not 1 and
                    // is not the source. For example, 4 source rows and 2 targets give 8 rows. An
                    // IsSys 1 target is cleared by the delete above but receives nothing here.
                    strSql.AppendLine(" INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy ) ");
                    strSql.AppendLine(" SELECT  L.EID,WSP.PriceType,WSP.Comment,WSP.SaleOrBuy ");
                    strSql.AppendLine(" FROM ( SELECT  PriceType, Comment, SaleOrBuy FROM dbo.Wlt_Sys_PriceLimit WHERE LoginID=@EID ) WSP ");
                    strSql.AppendLine(" LEFT JOIN dbo.Sys_Loginuser L ON L.IsSys<>1 AND L.EID<>@EID ");
                    strSql.AppendLine(" WHERE L.IsApp=1 AND L.EID IN @LoginIDs ");
                    strSql.AppendLine(" ORDER BY L.EID;  ");
                }
                else
                {
                    strSql.AppendLine(" INSERT INTO dbo.Wlt_Sys_PriceLimit ( LoginID, PriceType, Comment,SaleOrBuy  ) ");
                    strSql.AppendLine(" SELECT  L.EID,WSP.PriceType,WSP.Comment,WSP.SaleOrBuy ");
                    strSql.AppendLine(" FROM ( SELECT  PriceType, Comment,SaleOrBuy FROM dbo.Wlt_Sys_PriceLimit WHERE LoginID=@EID ) WSP ");
                    strSql.AppendLine(" LEFT JOIN dbo.Sys_Loginuser L ON L.IsSys<>1 AND L.EID<>@EID ");
                    // NOT EXISTS keeps merge mode from duplicating a PriceType and SaleOrBuy pair
                    // that a target already holds.
                    strSql.AppendLine(" WHERE L.IsApp=1 AND L.EID IN @LoginIDs  AND NOT EXISTS ( ");
                    strSql.AppendLine(@" 	SELECT 1 FROM Wlt_Sys_PriceLimit WSPE WHERE WSPE.LoginID=L.EID AND WSPE.PriceType=WSP.PriceType AND WSPE.SaleOrBuy=WSP.SaleOrBuy ");
                    strSql.AppendLine(@" ) ");
                    strSql.AppendLine(" ORDER BY L.EID; ");
                }
                using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        // Delete and insert share one transaction, so in replace mode a failed
                        // insert also undoes the delete.
                        IDbTransaction tran = dc.BeginTransaction();
                        dc.Execute(strSql.ToString(), parameters, tran);
                        dc.Commit();
                    }
                    catch (Exception)
                    {
                        if (dc.HasBeginTransaction())
                        {
                            // After rolling back, throw; rethrows the same exception so the caller
                            // sees the failure.
                            dc.Rollback();
                        }
                        throw;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

    }

    [Serializable]
    public class PhonePriceLimitCopyPageParam : PageBaseParams
    {
        public string Fullname { get; set; }
        public int EID { get; set; }
    }

    [Serializable]
    public class PhonePriceLimitCopyDataProvider : DbPagerDataSource
    {
        private PhonePriceLimitCopyPageParam _pageParams { get; set; }
        /// <summary>
        /// The page parameters are kept so that DoQuery can exclude the source operator by EID.
        /// </summary>
        public PhonePriceLimitCopyDataProvider(PhonePriceLimitCopyPageParam pageParams)
        {
            _pageParams = pageParams;
        }
        protected override DataTable DoQuery()
        {
            DataTable resultTable = new DataTable();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@" SELECT BE.EID,BE.Typeid LoginID,BE.UserCode,BE.FullName,BE.IsSys  ");
            strSql.AppendLine(@" FROM dbo.Bas_Employee BE ");
            strSql.AppendLine(@" INNER JOIN dbo.Sys_Loginuser SL ON SL.EID = BE.EID AND SL.IsApp=1 ");
            // The source operator and Typeid '00000' and '00001' are excluded, so none of them can
            // be chosen as a copy target.
            strSql.AppendLine(@" WHERE BE.Deleted=0 AND BE.Typeid NOT IN('00000','00001') AND BE.EID<>@EID; ");
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The anonymous object supplies @EID by property name.
                resultTable = dc.QueryDataTable(strSql.ToString(), new { EID = _pageParams.EID });
            }
            return resultTable;
        }
    }
    /// <summary>
    /// SelectedIndex is mapped by an explicit JSON name. SelectedRow and EID rely on Json.NET's
    /// default name matching, which ignores case.
    /// </summary>
    public class PhonePriceLimitCopyEntity
    {
        [JsonProperty(PropertyName = "selectedindex")]
        public int SelectedIndex { get; set; }
        public List<SelectUser> SelectedRow { get; set; }
        public int EID { get; set; }
    }
    public class SelectUser
    {
        public string EID { get; set; }
        public string FullName { get; set; }
    }
}
