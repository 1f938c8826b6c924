/*
 * Code-behind for the product query page. Initialize puts the brand, product-classify and QC
 * switches and the custom controls for "1" into Context, and GetCodeValue serves code-value
 * lookups over AJAX.
 */
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using System.Linq;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class PtypeQuery : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;//启用商品品牌
            // Only "1" enables classification here, whereas the list page also accepts "999".
            this.Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" ? true : false;
            this.Context["AllowQC"] = UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC;
            this.Context["custormlist"] = CustomDesignHelper.GetCustomControls("1");

        }

        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //处理SqlParameters参数
                var sqlParameters = new SqlDbParameters();

                sqlParameters.Add("@codeTypeID", codeTypeID);
                // Returns the non-deleted Bas_CodeValue rows for the given code type, ordered by
                // ShowOrder; an id with no rows yields an empty table.
                return dbContext.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", sqlParameters,
                    commandType: CommandType.Text, buffered: true);
            }

        }


    }
}
