/*
 * Edit page for one custom text record. Initialize passes the incoming parameters to the page and
 * sets the title and editability from optype, and AddOrEdit saves the posted record through
 * ITextCustomService.
 */
using System;

using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.BasicConfigModules.Base.TextCustom.Dtos;
using TelriDor.Web.BasicConfigModules.Base.TextCustom.Services;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom
{
    /// <summary>
    /// 线性表修改
    /// </summary>
    [NeedLogin]
    public class TextCustomEdit : Page
    {
        /// <summary>
        /// 服务dependency
        /// </summary>
        public IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }
        public override void Initialize()
        {
            base.Initialize();

            Context["data"] = pageParams;
            Context["title"] = "";
            // Only "modify" depends on the modify permission; any other optype leaves the form
            // enabled.
            if (pageParams["optype"].ToString()=="modify")
            {
                Context["title"] = "--修改";
                Context["isenabled"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_MODIFY;
            }
            else
            {
                Context["isenabled"] = true;
            }
        }

        /// <summary>
        /// 添加或修改
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int AddOrEdit(TextCustomDto dto)
        {
            // The service wrapper is resolved from the module provider and disposed after the
            // call; the save itself runs GP_DealTextCustom.
            using (var service = Dependencies.GetService<ITextCustomService>())
            {
                return service.Object.EditOrAdd(dto);
            }
        }
    }
}
