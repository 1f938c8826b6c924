/*
 * Test login page that starts with an empty grid list. BindGrid can replace that list with a JSON
 * list read from a text file under ~/TestFile, while Login and DbChange always return an error
 * result.
 */
using System.Collections.Generic;
using System.IO;
using Ac.Model.Test;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Test
{
    public class UserLogin : Page
    {
        /// <summary>
        /// The path is resolved when the field is initialized, through HttpContext.Current, so this
        /// page must be constructed inside a request.
        /// </summary>
        string path = System.Web.HttpContext.Current.Server.MapPath(@"~/TestFile/数据库配置.txt");
        // 界面初始化回调函数
        public override void Initialize( )
        {
            base.Initialize();
            Context["GridDataSource"] = new List<DataBaseInfo>();
        }
        /// <summary>
        /// 绑定表格
        /// </summary>
        private void BindGrid( )
        {
            // A missing file leaves the grid source as it is; a read or JSON failure resets it to
            // an empty list.
            if (!File.Exists(path)) return;
            try
            {
                Context["GridDataSource"] = GetList();
            }
            catch
            {
                Context["GridDataSource"] = new List<DataBaseInfo>();
            }
        }

        private List<DataBaseInfo> GetList( )
        {
            return File.ReadAllText(path).JsonToObject<List<DataBaseInfo>>( );
        }

        /// <summary>
        /// 登录方法
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Login( string username )
        {
            // No login happens here; the method returns false along with an error message.
            return ObjResult<bool>.Error(false, "不存在该API");
        }

        [WebMethod]
        public ObjResult<bool> DbChange(int id )
        {
            return ObjResult<bool>.Error("不存在该API");
        }
    }
}
