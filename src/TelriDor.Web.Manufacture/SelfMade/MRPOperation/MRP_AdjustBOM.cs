/*
 * Runs the page for adding a child material to an MRP bill of materials or editing one, chosen by
 * OperateType (1 add, 2 edit). In edit mode, Initialize reloads the material's specification and
 * type from Bas_PType, then hands the parameters to the page and decides whether free item fields
 * may be edited. QueryPtypeUnit looks up a material's base unit.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    public class MRP_AdjustBOM : ReportBaseController<MRPAdjustBOMPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = pageParams.OperateType == 1 ? "新增下级物料" : "修改物料";
            int itemtypeid = 0;
            // Any OperateType other than 1 gets the edit title, but only 2 triggers this lookup.
            if (pageParams.OperateType == 2)
            {
                //MRP重载面为修改物料
                using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    SqlDbParameters args = new SqlDbParameters();
                    args.Add("@pid", pageParams.MaterialPID);
                    IHashObject drP = conn.SelectFirstRow("SELECT Standard,Type,ItemTypeid FROM dbo.Bas_PType WHERE PID=@pid", args);
                    if (drP != null)
                    {
                        pageParams.MaterialStandard = drP.GetValue<string>("standard");
                        pageParams.MaterialType = drP.GetValue<string>("type");
                        // itemtypeid becomes a 0/1 flag: 1 when the material's item type id is
                        // above zero.
                        if (drP.GetValue<int>("itemtypeid") > 0)
                        {
                            itemtypeid = 1;
                        }
                    }

                }
            }
            Context["ptypeinfo"] = pageParams;
            Context["ispid"] = pageParams.PID > 0 ? true : false;
            Context["IfUserFreeCustom"] = Config.UserConfigSetting.IsFreeItem;
            // Free item fields are editable only when the free item setting is on and the material
            // has an item type. The item type is only found in edit mode.
            Context["IfEditFree"] = (Config.UserConfigSetting.IsFreeItem && itemtypeid == 1) ? true : false;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
        #region 下级物料单位带出
        /// <summary>
        /// 根据物料pid引带出单位
        /// </summary>
        /// <param name="pid">物料pid</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject QueryPtypeUnit(long pid)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters args = new SqlDbParameters();
                args.Add("@pid", pid);
                // Joins on the material's base unit id and returns that unit's UId and FullName.
                return conn.SelectFirstRow(@"SELECT U.UId,U.FullName FROM dbo.Bas_PType P
JOIN dbo.Bas_PType_Unit U ON P.BaseUnitId=U.UId
WHERE PID=@pid", args);
            }
        }
        #endregion
    }
}
