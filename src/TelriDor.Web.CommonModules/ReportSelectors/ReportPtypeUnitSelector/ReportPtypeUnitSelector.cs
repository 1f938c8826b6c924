/*
 * Shows the units of one product for the user to choose from. Initialize reads the product id from
 * the page parameters and stores that product's unit rows in Context, along with a barcode flag
 * and the Type value. GetData returns one unit's details with its sale prices, and writes the
 * operator's configured price under preprice. Both paths choose the unit filter from the
 * DoubleUnit setting and branch on whether type is 1 or any other value.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using Newtonsoft.Json;
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeUnitSelector
{
    public class ReportPtypeUnitSelector : ParamsPagerController<ReportPtypeUnitSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // isShow is true only when the extended entry-code setting is off.
            Context["isShow"] = !UserConfigSetting.IfUseEntryCodeEXT;//判断是否使用条码
            Context["SelectUnit"] = initialGrid(pageParams.PID);//初始化表格
            Context["type"] = pageParams.Type;//根据type判断是否带出价格

        }
        public DataTable initialGrid(int pid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // With DoubleUnit on, units whose RateType is 1 are excluded; otherwise only the
                // base unit is kept. The condition is appended to the INNER JOIN's ON clause, so
                // it limits which rows are joined.
                var where = UserConfigSetting.DoubleUnit ? " AND p1.RateType<>1 " : " AND p1.IsBaseUnit=1 ";
                DataTable data = null;
                if (pageParams.Type == 1)
                {
                    // STUFF over FOR XML PATH('') joins the barcodes into one string and drops the
                    // leading comma, so codes A and B become ",A,B" and then "A,B". ISNULL turns a
                    // product with no barcodes into an empty string. In this branch, EntryCode
                    // holds the default barcodes and AllEntryCode holds all of them.
                    data = dbContext.QueryDataTable(@"SELECT p1.pid,p2.UID, 
                                                                            p2.UserCode,
                                                                            p2.FullName,
                                                                           ISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE UId=p1.uid AND IsDefaultEntryCode = 1 AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS EntryCode,
ISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE UId=p1.uid  AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS AllEntryCode,
                                                                            p1.UnitRate,
                                                                            '''' AS preprice 
                                                                            FROM dbo.Bas_PType_Unit_Assist p1  
                                                                            INNER JOIN Bas_PType_Unit p2 ON p1.UID=p2.UID " + where + "  WHERE p1.PID='" + pid.ToString() + "'");
                }
                else
                {
                    // For types other than 1, EntryCode lists every barcode, and preprice comes
                    // from the session operator's row in Sys_OperatorConfig, which is joined by a
                    // comma join.
                    data = dbContext.QueryDataTable(@"SELECT p1.pid,p2.UID, 
                                                                            p2.UserCode,
                                                                            p2.FullName,
                                                                           ISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE UId=p1.uid AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS EntryCode,
                                                                            p1.UnitRate,
                                                                            o.price AS preprice 
                                                                            FROM dbo.Sys_OperatorConfig o , dbo.Bas_PType_Unit_Assist p1  
                                                                            INNER JOIN Bas_PType_Unit p2 ON p1.UID=p2.UID " + where + "  WHERE p1.PID='" + pid.ToString() + "' AND o.eid=" + SessionManager.EID.ToString() ?? "");
                }
                return data;
            }
        }

        [WebMethod]
        public IHashObject GetData(int pid, int uid, int type, string EntryCode = "")
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var where = UserConfigSetting.DoubleUnit ? " AND p1.RateType<>1 " : " AND p1.IsBaseUnit=1 ";
                if (type == 1)
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@EntryCode", EntryCode.AsEmptyIfNull());
                    // For type 1, the EntryCode column is filled only when the given code is a
                    // default barcode of this product and unit; otherwise it is null.
                    var re = dbContext.SelectFirstRow("SELECT  UserCode,FullName,(SELECT EntryCode FROM dbo.Bas_PType_EntryCode WHERE UId=" + uid + " AND IsDefaultEntryCode = 1 AND PID =" + pid + " AND EntryCode = @EntryCode) EntryCode,p1.UnitRate,p1.uid ,pr.PreSalePrice1,pr.PreSalePrice2,pr.PreSalePrice3,pr.PreSalePrice4,pr.PreSalePrice5,pr.PreSalePrice5,pr.PreSalePrice6,pr.PreSalePrice6,pr.PreSalePrice7,pr.PreSalePrice8,pr.PreSalePrice9,pr.PreSalePrice10,pr.TopSalePrice,pr.LowSalePrice,pr.RetailPrice  FROM  dbo.Bas_PType_Unit_Assist p1 INNER JOIN dbo.Bas_PType_Price pr ON pr.PID = p1.PID AND p1.UId=pr.UID INNER JOIN Bas_PType_Unit p2 ON p1.UId=p2.UId " + where + "   WHERE p1.PID='" + pid.ToString() + "' AND P1.UId='" + uid.ToString() + "'", pars);
                    // When the operator has no config row, an empty HashObject is used in its
                    // place.
                    IHashObject t = dbContext.SelectFirstRow("select * from dbo.Sys_OperatorConfig where eid = " + SessionManager.EID.ToString() ?? "") ?? new HashObject();
                    // re is null when no unit row matches the product and unit, and null is then
                    // returned to the client as is.
                    if (re != null)
                    {
                        re["preprice"] = t.GetValue<decimal>("price");
                    }
                    return re;
                }
                else
                {
                    // For other types, all of the unit's barcodes are joined with commas, as in
                    // initialGrid.
                    var re = dbContext.SelectFirstRow("SELECT  UserCode,FullName, ISNULL((SELECT STUFF((SELECT ','+EntryCode FROM dbo.Bas_PType_EntryCode WHERE UId=p1.uid AND PID =p1.pid FOR XML PATH('')),1,1,'')),'') AS EntryCode,p1.UnitRate,p1.uid ,pr.PreSalePrice1,pr.PreSalePrice2,pr.PreSalePrice3,pr.PreSalePrice4,pr.PreSalePrice5,pr.PreSalePrice5,pr.PreSalePrice6,pr.PreSalePrice6,pr.PreSalePrice7,pr.PreSalePrice8,pr.PreSalePrice9,pr.PreSalePrice10,pr.TopSalePrice,pr.LowSalePrice,pr.RetailPrice  FROM  dbo.Bas_PType_Unit_Assist p1 INNER JOIN dbo.Bas_PType_Price pr ON pr.PID = p1.PID AND p1.UId=pr.UID INNER JOIN Bas_PType_Unit p2 ON p1.UId=p2.UId " + where + "   WHERE p1.PID='" + pid.ToString() + "' AND P1.UId='" + uid.ToString() + "'");
                    IHashObject t = dbContext.SelectFirstRow("select * from dbo.Sys_OperatorConfig where eid = " + SessionManager.EID.ToString() ?? "") ?? new HashObject();
                    if (re != null)
                    {
                        re["preprice"] = t.GetValue<decimal>("price");
                    }
                    return re;
                }

            }
        }
    }
}
