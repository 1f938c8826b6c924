/*
 * Builds the column list for the BOM Excel import. It inserts user-defined columns after fixed
 * anchor columns and drops the side-product and procedure columns when those features are switched
 * off. `AddDefine` reads the user-defined columns from the database through `GetDefineList` and
 * splits them by `DetailPart`: 0 for finished product, 1 for side product, 2 for material and 3
 * for procedure. Each group is placed right after its anchor field. The caller's list is changed
 * in place, so it must already hold the anchor data fields this code looks up.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using TelriDor.Web.FrameWorks;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Data;
using TelriDor.Web.Config;
using UdColumn = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;

namespace TelriDor.Web.BasicConfigModules.Common.Excel.Helper
{
    /// <summary>
    /// Holds no state; every call re-reads the user-defined columns from the database.
    /// </summary>
    public class BomPacketColumnList
    {
        /// <summary>
        /// 添加用户自定义列头
        /// </summary>
        /// <param name="list"></param>
        public void DynalAddColumn(List<Column> list)
        {
            AddDefine(list);
        }
        public void AddDefine(List<Column> list)
        {
            var _UserDefineColumnList = GetDefineList();
            // Finished-product user columns go straight after the "Explain" column, in query
            // order.
            var HeadColumn = _UserDefineColumnList.Where(s => s.DetailPart == 0).ToList();
            var ShelfColumn = list.IndexOf(list.Find(v => v.DataField == "Explain"));
            foreach (var column in HeadColumn)
            {
                var DataField = "Index";
                // The data field gets an "Index" prefix, and "UD" is rewritten as "Ud", so a
                // column named "UD1" becomes "IndexUd1". The other groups keep the name unchanged,
                // so a material "UD1" becomes "DetailUD1".
                Column _column = new Column
                {
                    DataField = DataField + column.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = "产成品" + column.DefaultName,
                    IsUserDefine = true
                };
                list.Insert(ShelfColumn + 1, _column);
                // Moving the insert point forward keeps the columns in query order. With "Explain"
                // at 4 and two columns, they land at 5 and then 6.
                ShelfColumn++;
            }

            var MaterialColumn = _UserDefineColumnList.Where(s => s.DetailPart == 2).ToList();
            // Material user columns are added before any removal below. Later lookups go by data
            // field, not by stored position, so the removals still find their targets.
            ShelfColumn = list.IndexOf(list.Find(v => v.DataField == "remarks"));
            foreach (var column in MaterialColumn)
            {
                var DataField = "Detail";
                Column _column = new Column
                {
                    DataField = DataField + column.UserDefineColumnName,
                    Caption = "物料" + column.DefaultName,
                    IsUserDefine = true
                };
                list.Insert(ShelfColumn + 1, _column);
                ShelfColumn++;
            }

            #region 判断是否需要副产品
            if (!UserConfigSetting.allowsideproductfunction)
            {
                // `First` throws if either field is missing, so the list must contain both. The
                // range is inclusive: with start 10 and over 13, four columns are removed.
                var start = list.IndexOf(list.First(v => v.DataField == "SideProductCode"));
                var over = list.IndexOf(list.First(v => v.DataField == "SideProductRemark"));
                list.RemoveRange(start, over - start + 1);
            }
            else
            {
                var SideProductColumn = _UserDefineColumnList.Where(s => s.DetailPart == 1).ToList();
                // The side-product user columns follow "SideProductRemark".
                ShelfColumn = list.IndexOf(list.Find(v => v.DataField == "SideProductRemark"));
                foreach (var column in SideProductColumn)
                {
                    var DataField = "SideProduct";
                    Column _column = new Column
                    {
                        DataField = DataField + column.UserDefineColumnName,
                        Caption = "副产品" + column.DefaultName,
                        IsUserDefine = true
                    };
                    list.Insert(ShelfColumn + 1, _column);
                    ShelfColumn++;
                }
            }
            #endregion

            #region 判断是否允许工序流程
            if (!UserConfigSetting.allowprocessfunction)
            {
                // Each index is looked up again after the removal before it, because every
                // `RemoveAt` shifts the positions that follow.
                list.RemoveAt(list.IndexOf(list.First(v => v.DataField == "ProcedureType")));
                list.RemoveAt(list.IndexOf(list.First(v => v.DataField == "ProcedureFullName")));
                var start = list.IndexOf(list.First(v => v.DataField == "ProcedureInfo"));
                var over = list.IndexOf(list.First(v => v.DataField == "ProcedureRemarks"));
                // Removes every column from "ProcedureInfo" through "ProcedureRemarks", both
                // included.
                list.RemoveRange(start, over - start + 1);
            }
            else
            {
                var ProcedureColumn = _UserDefineColumnList.Where(s => s.DetailPart == 3).ToList();
                ShelfColumn = list.IndexOf(list.Find(v => v.DataField == "ProcedureRemarks"));
                foreach (var column in ProcedureColumn)
                {
                    var DataField = "Procedure";
                    Column _column = new Column
                    {
                        DataField = DataField + column.UserDefineColumnName,
                        Caption = "工序流程" + column.DefaultName,
                        IsUserDefine = true
                    };
                    list.Insert(ShelfColumn + 1, _column);
                    ShelfColumn++;
                }
            }
            #endregion
        }
        //查询BOM用户自定义信息
        public List<UdColumn> GetDefineList()
        {
            // The context is disposed when the block ends. The query is materialized with `ToList`
            // inside the block, so the rows are read before disposal.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters tmpSqlDbParameters = new SqlDbParameters();
                // The first branch returns displayed user columns for bill type 800100 with their
                // own `DetailPart`. The second appends used columns of config module 524, matched
                // by `DefaultName` with `UseType` 2, and always tags them as `DetailPart` 3.
                return dbContext.Query<UdColumn>(@"select ccm.BillType,ud.DefaultName,ccm.DetailPart DetailPart, cmn.UserDefineColumnName,ud.datatypeid
                                from Sys_Column_UserDefine ud 
                                inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID = ccm.ConfigModuleID
                                inner join Sys_Column_DisplayName cmn on ud.ColumnID = cmn.ColumnID
                                WHERE ccm.BillType = 800100  and IsDisplay = 1
                                UNION ALL
                                SELECT 800100 BillType, scu.DefaultName,3 DetailPart,scudd.UserDefineColumnName,scu.datatypeid
                                FROM dbo.Sys_Column_UserDefine  scu 
                                join Sys_Column_UserDefineDisplayName scudd on scu.DefaultName=scudd.DefaultName and scudd.UseType=2  
                                WHERE scu.ConfigModuleID = '524' and IsUsed=1").ToList();
            }
        }
    }
}
