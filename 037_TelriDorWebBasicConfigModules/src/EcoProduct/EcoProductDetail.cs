using Galbenia.Web.Ajax;
using Galbenia.Web.Controls;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Exceptions;
using TelriDor.Repository.Entitys.CloudModule;
using TelriDor.Web.BasicConfigModules.ApplicationService;
using TelriDor.Web.BasicConfigModules.Domain.Publics;
using TelriDor.Web.BasicConfigModules.Model.EnumType.EnumProject;
using TelriDor.Web.BasicConfigModules.Model.EnumType.EnumStaffGroup;
using TelriDor.Web.BasicConfigModules.Model.EnumType.EnumSystemInfo;
using TelriDor.Web.BasicConfigModules.May.BaseSetInfo;
using TelriDor.Web.BasicConfigModules.SetUp;
using TelriDor.Web.BasicConfigModules.SysManage;
using TelriDor.Web.BasicConfigModules.SysManage.EcoProduct;
using TelriDor.Web.BasicConfigModules.Utilities;
using TelriDor.Web.BasicConfigModules.Valid;
using TelriDor.Web.BasicConfigModules.Valid.Ver2025;
using TelriDor.Web.BasicConfigModules.Valid.Ver2025.May;
using TelriDor.Web.BasicConfigModules.Valid.Ver2025.May.ECOModel;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.BasicConfigModules.SetUp;
using TelriDor.Web.Models.BasicConfigModules.SysManage;
using TelriDor.Web.Models.BasicConfigModules.SysManage.EcoProduct;
using TelriDor.Web.OpManage;
using TelriDor.Web.PushMessage;
using TelriDor.Web.SystemManage;
using TelriDor.Web.WMS;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcoProductDetail : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            
        }
    }
}
