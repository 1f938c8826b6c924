/*
 * A login-only page controller for creating a product item type. Initialize reads the IsCombined
 * page parameter and sets the context values for the page. When IsCombined is 1, it turns on a
 * combined section 300 high and attaches a pager source that lists the non-combined item types.
 * Save hands the new type to the item service. CheckFullNameExists checks for name clashes
 * directly against Bas_PType_ItemType.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem
{
    /// <summary>
    /// AddItemType
    /// </summary>
    [NeedLogin]
    public class AddItemType : ParamsPagerController<AddItemTypePageParams>
    {
        /// <summary>
        /// Save takes IPtypeItemService from this provider; CheckFullNameExists does not use it and
        /// resolves its own database context.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;
        public override void Initialize()
        {
            base.Initialize();
            // Every combined-section value depends on IsCombined == 1. Any other value, including
            // 0, hides the section with height 0 and a null data source.
            Context["iscombined"] = pageParams.IsCombined;
            Context["showcombined"] = pageParams.IsCombined == 1;
            Context["combinedheight"] = pageParams.IsCombined == 1 ? 300 : 0;
            Context["BasicItemTypes"] = pageParams.IsCombined == 1 ? new GetBasicItemTypesPagerDataSource() : null;
        }
        [WebMethod]
        public bool Save(PtypeItemTypeDto dto)
        {
            // The service wrapper is disposed by the using block, so the call must go through
            // .Object inside it.
            using (var iservice = Dependecies.GetService<IPtypeItemService>())
            {
                return iservice.Object.InsertPtypeItemType(dto);
            }
        }

        [WebMethod]
        public bool CheckFullNameExists(int ItemTypeid, string fullName)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@ItemTypeID", ItemTypeid);
                para.Add("@FullName", fullName);
                // The ItemTypeID<>@ItemTypeID condition leaves out the row being edited, so saving
                // a type under its own name does not count as a clash. The method returns true as
                // soon as any other row has the same FullName.
                return dbContext.SelectFirstRow("SELECT TOP 1 1 FROM dbo.Bas_PType_ItemType WHERE ItemTypeID<>@ItemTypeID AND FullName=@FullName", para) != null;
            }
        }
    }

    /// <summary>
    /// GetBasicItemTypesPagerDataSource
    /// </summary>
    [Serializable]
    public class GetBasicItemTypesPagerDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            using (var db = base.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // The 0 is formatted straight into the SQL, so this source only lists types with
                // IsCombined=0, in ItemTypeID order, with no filter from the page.
                string sql = string.Format("SELECT ItemTypeID,FullName,Comment FROM Bas_PType_ItemType WHERE IsCombined={0} order by ItemTypeID",0);
                return db.ExecuteSQL(sql);
            }
        }
    }

    /// <summary>
    /// AddItemTypePageParams
    /// </summary>
    [Serializable]
    public class AddItemTypePageParams : PageBaseParams
    {
        /// <summary>
        /// 是否是组合产品0：产品种类 1：组合产品种类
        /// </summary>
        public int IsCombined { get; set; }
    }
}
