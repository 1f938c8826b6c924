using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.VelraLia.UIPage.Other;
using JalviTec.ORM;
using TelriDor.Web.BillEngine;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BillEngine;
using TelriDor.Web.Core.Controllers;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Views.WebForms;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Common;
using Galbenia.Web.Ajax;
using ICSharpCode.SharpZipLib.Zip;
using TelriDor.Web.Core.Views.ModelBinding;
using Newtonsoft.Json;
using TelriDor.Web.Bindings.Mapper;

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
