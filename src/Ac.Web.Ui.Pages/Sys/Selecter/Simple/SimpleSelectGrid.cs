/*
 * Generic selector page for several kinds of base data, chosen by the one-letter Type parameter.
 * SetShowValue sets the title and column captions, and SimpleSelectGridDataSource sends each query
 * to the matching ISimpleSelecterService method. Both use the same seven codes (e, p, d, b, r, k
 * and i), so a new code must be added in both places. An unknown code gives empty captions and an
 * empty table.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Business.Core.Extension;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.System;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Extensions;
using Ac.Model.Report;
using Ac.Web.Core.Service;
using Galbenia;
using Ac.Core;
using SqlSugar;
using Ac.IBusiness.Report.Selecter.Simple;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class SimpleSelectGrid : SelecterPageController
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["GridDataSource"] = new SimpleSelectGridDataSource(pageParams);

            SetShowValue();

            // Null Text becomes empty, and other text is trimmed before being shown.
            pageParams.Text = pageParams.Text.IsNullOrEmpty() ? string.Empty : pageParams.Text.Trim();
            Context["Text"] = pageParams.Text;
        }

        /// <summary>
        /// 根据查询类型来修改显示的文字信息
        /// </summary>
        private void SetShowValue()
        {
            // The captions stay empty when Type matches none of the codes.
            string strTitle = string.Empty, userCode = string.Empty, fullName = string.Empty;
            if (pageParams.Type == "e")//职员
            {
                strTitle = "职员选择";
                userCode = "职员编号";
                fullName = "职员名称";

            }
            else if (pageParams.Type == "p")//商品
            {
                strTitle = "商品选择";
                userCode = "商品编号";
                fullName = "商品名称";
            }
            else if (pageParams.Type == "d") //部门 
            {
                strTitle = "部门选择";
                userCode = "部门编号";
                fullName = "部门名称";
            }
            else if (pageParams.Type == "b") //往来单位
            {
                strTitle = "往来单位选择";
                userCode = "单位编号";
                fullName = "单位名称";
            }
            else if (pageParams.Type == "r") //品牌
            {
                strTitle = "品牌选择";
                userCode = "品牌编号";
                fullName = "品牌名称";
            }
            else if (pageParams.Type == "k") //仓库
            {
                strTitle = "仓库选择";
                userCode = "仓库编号";
                fullName = "仓库名称";
            }
            else if (pageParams.Type == "i") //项目
            {
                strTitle = "项目选择";
                userCode = "项目编号";
                fullName = "项目名称";
            }

            // These are always written, even when empty, so each key exists for the page.
            Context["title"] = strTitle;
            Context["usercode"] = userCode;
            Context["fullname"] = fullName;
        }

    }

    [Serializable]
    public class SimpleSelectGridDataSource : DbPagerDataSource<BaseInfoSelecterParams>
    {
        public SimpleSelectGridDataSource(BaseInfoSelecterParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // The service is resolved from IocManager on every query rather than held in a field.
            var selecter = IocManager.Resolve<ISimpleSelecterService>();

            // Codes are compared case-sensitively, so "E" falls through to the empty table.
            if (queryParams.Type == "e")
            {
                return selecter.GetEmployeeData(queryParams);
            }
            if (queryParams.Type == "p")
            {
                return selecter.GetProducteData(queryParams);
            }
            if (queryParams.Type == "d")
            {
                return selecter.GetDepartmentData(queryParams);
            }
            if (queryParams.Type == "b")
            {
                return selecter.GetDealData(queryParams);
            }
            if (queryParams.Type == "r")
            {
                return selecter.GetroducteBrandData(queryParams);
            }
            if (queryParams.Type == "k")
            {
                return selecter.GetKetypData(queryParams);
            }
            if (queryParams.Type == "i")
            {
                return selecter.GetAcItemData(queryParams);
            }


            // An unknown or null Type returns an empty table instead of an error.
            return new DataTable();
        }
    }
}
