/*
 * Equipment query page set up entirely by the base page's initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    public class EquipmentQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
