/*
 * Runs the page's base setup and then InitS3DB.InitS3DBWeb on every initialization, with no other
 * page state or callable methods of its own.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.VelraLia.UIPage.Other;
using JalviTec.ORM;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Common;
using Galbenia.Web.Ajax;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.UIPage.System
{
    public class PhoneDataClean:Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitS3DB iS3 = new InitS3DB();
            iS3.InitS3DBWeb();

        }

    }

}
