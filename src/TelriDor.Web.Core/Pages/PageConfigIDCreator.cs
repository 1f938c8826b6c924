/*
 * Builds the configuration id for a page. A null entity gives an empty id. A controller that
 * implements IBillPages gets "<BillTypes>_<ini>", where ini is the integer from the query string.
 * Any other controller gets the MD5 of the controller name.
 */
using Galbenia.Common;
using Galbenia.Dependency;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Core.Pages
{
    public class PageConfigIDCreator : IConfigIdCreator
    {
        public string GenerateID(ConfigIdCreatorEntity entity)
        {
            if (entity == null)
            {
                return string.Empty;
            }

            if (entity.Controller != null)
            {
                return Bill_GenerateID(entity);
            }
            else
            {
                return StringUtils.MD5(entity.ControlerName);
            }

        }

        private string Bill_GenerateID(ConfigIdCreatorEntity controller)
        {
            if (controller.Controller == null)
            {
                return string.Empty;
            }
            var paramsController = controller.Controller as IBillPages;
            if (paramsController != null)
            {
                var isIni = IsIni(controller.Controller);
                return string.Format("{0}_{1}", paramsController.BillTypes.ToString(), isIni);
            }
            else
            {
                return StringUtils.MD5(controller.ControlerName);
            }
        }

        private int IsIni(Controller controller)
        {
            if (controller == null)
            {
                return 0;
            }

            if (controller.Request == null)
            {
                return 0;
            }

            var queryParams = controller.Request.QueryString;

            // A missing ini key reads as "0", and a value that fails int.TryParse leaves ini at 0.
            // So if BillTypes prints as X, the query ?ini=2 gives "X_2" and ?ini=abc gives "X_0".
            var iniStr = queryParams["ini"] ?? "0";

            var ini = 0;

            int.TryParse(iniStr, out ini);

            return ini;
        }
    }
}
