/*
 * Backs the add and modify form for a product category. Initialize reads the raw page parameters
 * as a HashObject, picks the add or modify permission from optype, and passes isreadonly through
 * for view-only use. Web methods save through PtypeCategoryHelper and look up categories by id,
 * code or name using parameterized SQL.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Operator.Power;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.PageActions;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
  [NeedLogin]
  [AuthorityProvider(typeof(PtypeCategoryPageLimit), PtypeCategoryPagePowerItem.SeePage)]
  public class PtypeCategoryEdit : OperatorPage<PtypeCategoryPageAction>
  {
    public override void Initialize()
    {
      base.Initialize();
      base.Context["data"] = base.pageParams;
      base.Context["title"] = "";
      // An optype of "a" selects the add permission and leaves the title empty; any other value
      // selects the modify permission and adds the modify suffix.
      if (((HashObject)base.pageParams)["optype"].ToString() == "a")//如果是增加
      {
        base.Context["isModify"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_ADD;

      }
      else
      {
        base.Context["title"] = "--修改";
        base.Context["isModify"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_CATEGORY_MODIFY;
      }
      base.Context["isreadonly"] = ((HashObject)base.pageParams)["isreadonly"];//是否为查看
    }


    /// <summary>
    /// 执行保存操作
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    [WebMethod]
    public string DoSave(PtypeCategoryDto dto)
    {
      return PtypeCategoryHelper.DoSave(dto);
    }

    /// <summary>
    /// 返回类型全名
    /// </summary>
    /// <param name="parid"></param>
    /// <returns></returns>
    [WebMethod]
    public  string BindParid(string parid)
    {
      using (DbHelper db = DbHelper.GetContextDbHelper())
      {
        DataTable dt = new DataTable();
        db.AddParameter("@parid", parid);
       return db.ExecuteSQL("SELECT FullName FROM dbo.Bas_PTypeCategory WHERE typeid=@parid").Rows[0]["fullname"].ToString();

      }

    }


    /// <summary>
    /// 自动查询商品类别
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    [WebMethod]
    public DataTable AutoPtypeCategory(string text)
    {
      using (DbHelper db= DbHelper.GetContextDbHelper())
      {
        DataTable dt = new DataTable();
        db.AddParameter("@text", text);
        return db.ExecuteSQL("SELECT typeid,FullName FROM dbo.Bas_PTypeCategory WHERE UserCode =@text or FullName=@text");

      }

    }


  }
}
