/*
 * Serves a simple selector for several kinds of base data, chosen by a one-letter Type in
 * pageParams. Initialize installs a grid source over pageParams, sets the title and column
 * captions for that type, and trims the search Text before publishing it. The grid source switches
 * on the same Type to pick the matching service query, so the letters in SetShowValue and DoQuery
 * must stay in step. An unknown type gets empty captions and an empty table.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Ac.IBusiness.Report.Selecter.Simple;
using Ac.Model;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class SimpleSelectReport : SelecterPageController
    {
        //在Load前初始化。
        public override void Initialize()
        {
            base.Initialize();
            Context["GridDataSource"] = new SelectEmployeeReportDataSource(pageParams);
            SetShowValue();
            // A null or empty Text becomes string.Empty; any other text loses its leading and
            // trailing whitespace.
            pageParams.Text = pageParams.Text.IsNullOrEmpty() ? string.Empty: pageParams.Text.Trim();
            Context["Text"] = pageParams.Text;
        }

        /// <summary>
        /// 设置页面显示的值
        /// </summary>
        private void SetShowValue()
        {
            string title = string.Empty;
            string usercode = string.Empty;
            string fullname = string.Empty;
            // Each recognised Type sets the title and the code and name column captions; any other
            // Type leaves all three empty.
            if (pageParams.Type == "e")
            {
                title = "职员选择";
                usercode = "职员编号";
                fullname = "职员名称";
            }
            else if (pageParams.Type == "p")
            {
                title = "商品选择";
                usercode = "商品编号";
                fullname = "商品名称";
            }
            else if (pageParams.Type == "d")
            {
                title = "部门选择";
                usercode = "部门编号";
                fullname = "部门名称";
            }
            else if (pageParams.Type == "b")
            {
                title = "往来单位选择";
                usercode = "单位编号";
                fullname = "单位名称";
            }
            else if (pageParams.Type == "r")
            {
                title = "品牌选择";
                usercode = "品牌编号";
                fullname = "品牌名称";
            }
            else if (pageParams.Type == "k")
            {
                title = "仓库选择";
                usercode = "仓库编号";
                fullname = "仓库名称";
            }

            Context["title"] = title;
            Context["usercode"] = usercode;
            Context["fullname"] = fullname;
        }

    }


    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
   public class SelectEmployeeReportDataSource : DbPagerDataSource<BaseInfoSelecterParams>
    {
        public SelectEmployeeReportDataSource(BaseInfoSelecterParams par)
        {
            queryParams = par;
        }

        //数据
        protected override DataTable DoQuery()
        {
            var service = IocManager.Resolve<ISimpleSelecterService>();

            // These type letters match those in SetShowValue; adding a type needs a branch in both
            // places.
            switch (queryParams.Type)
            {
                case "e":
                    return service.GetEmployeeData(queryParams);
                case "p":
                    return service.GetProducteData(queryParams);
                case "d":
                    return service.GetDepartmentData(queryParams);
                case "b":
                    return service.GetDealData(queryParams);
                case "r":
                    return service.GetroducteBrandData(queryParams);
                case "k":
                    return service.GetKetypData(queryParams);
                // An unrecognised type returns an empty table without calling the service.
                default:
                    return new DataTable();
            }
        }
    }
}
