/*
 * Backs the add/edit dialog for one common comment or explanation. pageParams supplies ntype
 * ('exp' or 'com'), optype ('a' or 'm') and the row values shown as data. AddOrEdit hands the
 * submitted DTO to IExpAndCommentService.EditOrAdd.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Services;
using TelriDor.DbConnection;


namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    [NeedLogin]
    public class ExpAndCommentEdit : Page
    {
        public IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        public void InitContext()
        {
            // ntype and optype must both be present in pageParams, because ToString is called on
            // each.
            string NType = pageParams["ntype"].ToString();
            // For example, ntype 'com' with optype 'm' gives '常用摘要--修改'; only optype 'a' drops the
            // suffix.
            this.Context["Title"] = (NType.Equals("exp") ? "常用说明" : "常用摘要") + (pageParams["optype"].ToString() == "a" ? "" : "--修改");
            this.Context["edittitle"] = (NType.Equals("exp") ? "说明" : "摘要");
            this.Context["data"] = pageParams;
            // Only modify mode checks the modify permission. isenabled and isreadOnly are always
            // opposite, so without that permission the form opens read-only; every other optype is
            // fully editable.
            if (pageParams["optype"].ToString() == "m")
            {
                if (pageParams["ntype"].ToString() == "com")
                {
                    this.Context["isenabled"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_MODIFY;
                    this.Context["isreadOnly"] = !LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_MODIFY;
                }
                else
                {
                    this.Context["isenabled"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_MODIFY;
                    this.Context["isreadOnly"] = !LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_MODIFY;
                }
            }
            else
            {
                this.Context["isenabled"] = true;
                this.Context["isreadOnly"] = false;
            }
        }

        //添加/修改
        [WebMethod]
        public int AddOrEdit(ExpAndCommentDto dto)
        {
            using (var svcWrapper = Dependencies.GetService<IExpAndCommentService>())
            {
                return svcWrapper.Object.EditOrAdd(dto);
            };

        }


    }
}
