/*
 * One page serves both barcode and multi-code editing and picks its mode from
 * BatchPtypecodeDto.pagetype. In multi-code mode it passes the product and supplier names to the
 * page; otherwise it blanks them and uses the barcode title.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm
{
    public class PtypeMultyUsercode : ParamsPagerController<BatchPtypecodeDto>
    {
        #region Override Methods

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Only exactly 1 selects multi-code mode; 0, which is the int default, and any other
            // number such as 2 fall through to barcode mode.
            if (base.pageParams.pagetype == 1)
            {
                base.Context["isfrom"] = true;
                base.Context["pusername"] = base.pageParams.Pusername;
                base.Context["busername"] = base.pageParams.Busername;
                base.Context["title"] = "多编码";
            }
            else
            {
                base.Context["isfrom"] = false;
                base.Context["pusername"] = "";
                base.Context["busername"] = "";
                base.Context["title"] = "条码";
            }
        }

        #endregion
    }
}
