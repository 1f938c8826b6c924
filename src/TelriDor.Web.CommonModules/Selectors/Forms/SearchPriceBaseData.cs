/*
 * Fills the page context for a price base data search with three items: a data provider built from
 * the page params, a fixed list of audit state choices, and the user's IfSType setting.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SearchPriceBaseData : ParamsPagerController<SearchPriceBaseDataPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = new SearchPriceBaseDataDataProvider(this.pageParams); 
            Context["statetype"] = GetPriceBaseDataState();
            Context["showStype"] = UserConfigSetting.IfSType;
        }

        public IHashObjectList GetPriceBaseDataState()
            {
           // The list keeps insertion order, so the combined "all states" choice comes first. It
           // is followed by not audited (2), partly audited (1), fully audited (0) and voided (3).
           var  stateList= new HashObjectList();
            {
                IHashObject hashObject = new HashObject();
                // Unlike the other entries, this stateid holds all four codes, quoted and
                // comma-separated, rather than a single code.
                hashObject["stateid"] = "'0','1','2','3'";
                hashObject["fullname"] = "所有状态";
                IHashObject hashObject2 = new HashObject();
                hashObject2["stateid"] = "2";
                hashObject2["fullname"] = "未审核";
                IHashObject hashObject3 = new HashObject();
                hashObject3["stateid"] = "1";
                hashObject3["fullname"] = "部分审核";
                IHashObject hashObject4 = new HashObject();
                hashObject4["stateid"] = "0";
                hashObject4["fullname"] = "全审核";
                IHashObject hashObject5 = new HashObject();
                hashObject5["stateid"] = "3";
                hashObject5["fullname"] = "作废";
                stateList.Add(hashObject);
                stateList.Add(hashObject2);
                stateList.Add(hashObject3);
                stateList.Add(hashObject4);
                stateList.Add(hashObject5);
            }
            return stateList;
            }
    }
}
