/*
 * Serves the product category list page. Initialize puts the tree data source, the add, modify,
 * delete, print, export and import permission flags, and a title into the page context. Web
 * methods answer the page's calls: child rows, the whole tree and filtered tables all come from
 * Web_PtypeCategorySelector with different parameter sets, while deletion goes to
 * PtypeCategoryHelper. Each query opens its own database context and disposes it before returning.
 */
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
  [NeedLogin]
  public class PtypeCategory : ParamsPagerController<PtypeCategoryPageParams>
  {
    public override void Initialize()
    {
        Context["dataSource"] = new PtypeCategoryDataSource(pageParams);
        Context["isAdd"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_ADD;
        Context["isModify"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_MODIFY;
        Context["isDelete"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_DELETE;
        Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_PRINT;
        Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_EXPORT;
        Context["title"] = "";
        Context["isImport"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_IMPORT;
        // A non-empty PID means an existing category was passed in, so the title gets the modify
        // suffix.
        if (!string.IsNullOrEmpty(pageParams.PID))
        {
            Context["title"] = "--修改";
        }
    }
    [WebMethod]
    public IHashObjectList LoadChilds(string typeid)
    {
        using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
        {
            var dbParameters = new SqlDbParameters()
                .Add("@OperatorID", SessionManager.EID)//当前操作员ID
                .Add("@parid", typeid)
                .Add("@sort", 1);//是否要排序（1排序，0不排序）

            return CustomDapperExtensions.Select(dbcontext, "Web_PtypeCategorySelector", dbParameters);
        }
    }

    [WebMethod]
    public IHashObjectList LoadAllChilds()
    {
        using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
        {
            var dbParameters = new SqlDbParameters().Add("@OperatorID", SessionManager.EID);
            return CustomDapperExtensions.Select(dbcontext, "Web_PtypeCategorySelector", dbParameters);
        }
    }
    [WebMethod]
    public bool DoDelete(PtypeCategoryDto dto)
    {
      return PtypeCategoryHelper.DoDelete(dto);
    }
    /// <summary>
    /// Returns an empty table for a null argument; otherwise passes Filter, TypeID and PID under
    /// the same parameter names the data sources use.
    /// </summary>
    protected DataTable DoQuery(queryParams qq)
    {
      using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
      {
        SqlDbParameters dbParameters = new SqlDbParameters();
        if (qq == null)
        {
          return new DataTable();
        }
        dbParameters.Add("@OperatorID", SessionManager.EID)
            .Add("@Filter", qq.Filter)
            .Add("@TypeId", qq.TypeID)
            .Add("@ptypeid", qq.PID);

        return CustomDapperExtensions.QueryDataTable(dbcontext, "Web_PtypeCategorySelector", dbParameters);
      }
    }
    [WebMethod]
    public string GetMaxUsercode()
    {
      string strSql = "select top 1 UserCode from Bas_PTypeCategory where typeid<>'00000' order by UserCode desc";
      string obj = "";
      using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
      {
        obj = dbcontext.ExecuteScalar<string>(strSql);
      }
      if (obj != null)
        return obj;
      return "";
    }

    public class queryParams
    {
      public string Filter { get; set; }
      public string TypeID { get; set; }
      public string PID { get; set; }
    }
  }
}
