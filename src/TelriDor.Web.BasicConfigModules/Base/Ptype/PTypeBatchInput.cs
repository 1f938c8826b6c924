/*
 * Opens a batch-entry page for products and chooses the caption of the input field from the page's
 * type. The first two captions come from the language text table with built-in fallbacks, and the
 * last two are fixed strings.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Language;
namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    public class PtypeMultyInput : ParamsPagerController<BatchPtypecodeDto>
    {

        /// <summary>
        /// 初始化函数
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Any type outside 1 to 4 leaves "typename" unset in the context, so the view must
            // cope with its absence.
            switch (pageParams.type)
            {
                case 1:
                    Context["typename"] = AppLanguage.GetText("PTYPE_USERCODE", "商品编号");
                    break;
                case 2:
                    Context["typename"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称");
                    break;
                case 3:
                    Context["typename"] = "商品条码";
                    break;
                case 4:
                    Context["typename"] = "多编码";
                    break;
            }
        }
    }
    /// <summary>
    /// 商品批量输入参数
    /// </summary>
    public class BatchPtypecodeDto : PageBaseParams
    {
        /// <summary>
        /// 字段类型   1编号  2名称 3条形码  4多编码
        /// </summary>
        public int type { get; set; }
    }

    

}
