/*
 * Writes product category changes to the database. Deletion detaches products from a category
 * subtree and removes that subtree. Saving calls a stored procedure and then, for modifications
 * only, queues the affected products for a cache refresh.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.FrameWorks;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service
{
  public class PtypeCategoryService : IPtypeCategoryService
  {
    public bool DoDelete(PtypeCategoryDto dto)
    {

      using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
      {
        SqlDbParameters paramets = new SqlDbParameters();

        // The three statements run as one batch: matching products get pcid 0, matching categories
        // are deleted, and the parent's sonnum drops by one.
        string strSql = "UPDATE bas_ptype SET pcid=0 where TypeId LIKE @TypeId";
        strSql += " DELETE FROM dbo.bas_PTypeCategory WHERE TypeId LIKE @TypeId";
        strSql += " UPDATE bas_PTypeCategory set sonnum=sonnum-1 where typeid= @parid";

        // Appending "%" turns TypeId into a prefix match, so deleting "00001" also affects
        // "0000101" and any other id that starts with it.
        paramets.Add("@pcid", dto.PCID).Add("@TypeId", dto.TypeId + "%").Add("@parid", dto.Parid);
        // Returns true when the batch reports any affected rows.
        return dbcontext.Execute(strSql, paramets) > 0;

      }
    }

    public void DoSave(PtypeCategoryDto dto)
    {
      using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
      {
        SqlDbParameters paramets = new SqlDbParameters();
        // An add sends an empty PCID, and Leveal is always sent as 0.
        if (dto.OpType == "a")
        {
          paramets.Add("@PCID", string.Empty);
        }
        else
        {
          paramets.Add("@PCID", dto.PCID);
        }
        paramets.Add("@UserCode", dto.UserCode).Add("@FullName", dto.FullName).Add("@Parid", dto.Parid).Add("@Leveal", 0).Add("@Comment", dto.Comment).Add("@optype", dto.OpType);//参数
        dbcontext.ExecuteNonQueryProcedure("P_Bas_SaveGoodsType", paramets);
        string strSql;
        SqlDbParameters paramets1 = new SqlDbParameters();
        // Adds skip this step. For a modify, products carrying this PCID are queued in
        // BaseInfoCacheTemp with base type 1, and the partial refresh runs only if at least one
        // row was queued.
        if (dto.OpType != "a")
        {
          paramets1.Add("@pcid", dto.PCID);
          strSql = @"insert into BaseInfoCacheTemp(BaseType,ID)
                            select 1, pid from Bas_PType where PCID = @pcid";//刷新商品资料缓存
          if (dbcontext.Execute(strSql, paramets1, dbcontext.Transaction) > 0)//如果有数据需要刷新
          {
            PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();

          }
        }
      }
    }
  }
}
