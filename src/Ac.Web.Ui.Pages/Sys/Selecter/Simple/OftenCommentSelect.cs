/*
 * Selector page listing ID, UserCode and Content from Bas_OftenComment. It starts with empty text,
 * which lists every row. Non-empty text keeps rows whose UserCode or Content contains it.
 */
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class OftenCommentSelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["GridDataSource"] = new OftenCommentSelectDataSource(new BaseInfoSelecterParams() { Text = string.Empty });
        }
    }

    [Serializable]
    public class OftenCommentSelectDataSource : DbPagerDataSource<BaseInfoSelecterParams>
    {
        public OftenCommentSelectDataSource(BaseInfoSelecterParams par)
        {
            this.queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            string queryText = $@"SELECT [ID],UserCode,Content FROM Bas_OftenComment {(queryParams.Text.IsNullOrEmpty() ? string.Empty : " WHERE UserCode LIKE @text OR Content LIKE @text ")}";

            // The text goes in as a parameter wrapped in % wildcards. It is ignored when the WHERE
            // clause is left out.
            return DbManger.Ado.GetDataTable(queryText, new { text = "%" + queryParams.Text + "%" });
        }
    }
}
