/*
 * Declares the serializable page parameter that adds an image type ID, defaulting to an empty
 * string, to the shared page parameters.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    #region 参数类

    [Serializable]
    public class HandleImageTypePageParam : PageBaseParams
    {
        public string ImageTypeID { get; set; } = "";
    }

    #endregion
}
