/*
 * Simple picker for asset base data, where the Type code chooses among five tables. Initialize
 * hands the parameters to a paged data source, sets the captions and column flags for that type,
 * and trims the search text. The data source builds a SELECT from fixed table and column names for
 * the type. It adds a LIKE filter on code and name only when text is given, and it orders by
 * UserCode.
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
using Ac.Model.Asset;
using Ac.Model.Cashier;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class AssetSelect : PageController<BaseInfoSelecterParams>
    {
        public override void Initialize()
        {
            base.Initialize();
  
            Context["ShowHeaderCheckBox"] = pageParams != null && pageParams.IsMultiple; ;//是否显示选择框

            Context["GridDataSource"] = new AssetSelectDataSource(pageParams);

            SetShowValue();

            // Null or empty Text becomes an empty string, and other text is trimmed before the
            // page echoes it.
            pageParams.Text = pageParams.Text.IsNullOrEmpty() ? string.Empty : pageParams.Text.Trim();
            Context["Text"] = pageParams.Text;
        }


        /// <summary>
        /// 根据类型设置页面显示的信息
        /// </summary>
        private void SetShowValue()
        {
            //固定资产类别
            string strTitle = string.Empty, userCode = string.Empty, fullName = string.Empty;
            bool showClassColumn = false;
            bool showChangeTypeColumn = false;
            bool showAsset = false;
            int userCodeWidth = 0;
            // An unknown Type leaves the title and captions empty and the width at 0; for example,
            // c sets the change type captions, width 180 and showChangeTypeColumn.
            if (pageParams.Type == "t")
            {
                strTitle = "资产类别选择";
                userCode = "资产类别编号";
                fullName = "资产类别名称";
                showClassColumn = true;
                userCodeWidth = 140;
            }
            else if (pageParams.Type == "c")//变动方式
            {
                strTitle = "变动方式选择";
                userCode = "变动方式编号";
                fullName = "变动方式名称";
                showChangeTypeColumn = true;
                userCodeWidth = 180;
            }
            //使用状态
            else if (pageParams.Type == "s")
            {
                strTitle = "使用状态选择";
                userCode = "使用状态编号";
                fullName = "使用状态名称";
                userCodeWidth = 220;
            }
            else if (pageParams.Type == "d") //存放地点
            {
                strTitle = "存放地点选择";
                userCode = "存放地点编号";
                fullName = "存放地点名称";
                userCodeWidth = 220;
            }
            else if (pageParams.Type == "a") //固定资产
            {
                strTitle = "固定资产选择";
                userCode = "资产编号";
                fullName = "资产名称";
                userCodeWidth = 150;
                showAsset = true;
            }

            Context["title"] = strTitle;
            Context["usercode"] = userCode;
            Context["fullname"] = fullName;
            Context["showClassColumn"] = showClassColumn;
            Context["showChangeTypeColumn"] = showChangeTypeColumn;
            Context["userCodeWidth"] = userCodeWidth;
            Context["showAsset"] = showAsset;
        }
    }

    /// <summary>
    /// Serializable paged source whose query depends only on the Type and Text of the selecter
    /// parameters.
    /// </summary>
    [Serializable]
    public class AssetSelectDataSource : DbPagerDataSource<BaseInfoSelecterParams>
    {
        public AssetSelectDataSource(BaseInfoSelecterParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            //类型对应的表和列：t 资产类别、c 变动方式、s 使用状态、d 存放地点、a 固定资产
            string table, columns = "Id,UserCode,FullName";
            // columns starts with Id,UserCode,FullName, and t, c and a append their own fields, so
            // s and d return only those three.
            switch (queryParams.Type)
            {
                case "t":
                    table = "Ac_Bas_Asset_Class";
                    columns += ",Unit,DepreciationType,UsageMonth,ResidualsRate";
                    break;
                case "c":
                    table = "Ac_Bas_Asset_Change_Type";
                    columns += ",ChangeType";
                    break;
                case "s":
                    table = "Ac_Bas_Asset_State";
                    break;
                case "d":
                    table = "Ac_Bas_Asset_Address";
                    break;
                case "a":
                    table = "Ac_Bas_Asset_Index";
                    columns += ",Standards,Unit,Location";
                    break;
                // An unknown Type is reported through CustomError.Check and yields no table.
                default:
                    CustomError.Check($"未知的资产选择类型【{queryParams.Type}】");
                    return null;
            }

            // Table and column names come only from the literals above, while the text goes in as
            // the @text parameter. For example, Type a with Text A1 runs SELECT
            // Id,UserCode,FullName,Standards,Unit,Location FROM Ac_Bas_Asset_Index WHERE UserCode
            // LIKE @text OR FullName LIKE @text ORDER BY UserCode, with @text set to %A1%.
            string queryText = $"SELECT {columns} FROM {table} {(queryParams.Text.IsNullOrEmpty() ? string.Empty : " WHERE UserCode LIKE @text OR FullName LIKE @text ")} ORDER BY UserCode";
            // The parameter object is always passed; when Text is empty, no WHERE clause refers to
            // it.
            return DbManger.Ado.GetDataTable(queryText, new { text = "%" + queryParams.Text + "%" });
        }
    }
}
