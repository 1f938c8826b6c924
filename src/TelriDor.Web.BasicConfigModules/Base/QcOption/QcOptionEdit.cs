/*
 * Backs the page for adding, editing, copy-adding and batch-editing a product quality-inspection
 * scheme. Initialize calls GetEditData, which picks a query by pageParams.Type (2 copy-add, 5
 * batch edit, anything else add or edit). It returns a hash of scheme fields plus a "details" list
 * of inspection items, and Initialize puts that hash, a title suffix and the pqradius switch into
 * Context. Save hands the form to IQcOptionAppService.SaveQcOption, and GetQcItemAfterChoose turns
 * chosen item ids into item rows through BillUISearchUtil. GetPageConfigID ties the page's grid to
 * config id "100".
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.QcOption;
using TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 新增、修改商品质检参数
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(QcOptionLimitValidator), QcOptionPagePowerItem.SeePage)]
    public class QcOptionEdit : ParamsPagerController<QcOptionEditPageParams> {
        private IQcOptionAppService qcOptionAppService;
        /// <summary>
        /// Created once per controller in the constructor and used only by GetQcItemAfterChoose.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        public QcOptionEdit() {
            qcOptionAppService = base.Resolve<IQcOptionAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }

        /// <summary>
        /// 用来传参控制页面布局js
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            // Starts empty so add and copy-add get no suffix; only the two branches below set one.
            Context["title"] = "";
            Context["pqsid"] = pageParams.PQSId;

            //获取页面查询数据
            IHashObject data = GetEditData();

            Context["data"] = data;
            // True only when SysDataSetting.ProdcutClassify is "1" or "999"; the page uses it to
            // decide whether the pqradius column built in GetEditData is shown.
            Context["showpqradius"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");

            // Type 2 is excluded because a copy keeps the source PQSId in the parameters but is
            // saved as a new scheme. The else-if only runs when PQSId is blank: with Type 5 and
            // PQSId "A", the first test already holds and the title is "--修改".
            if (!string.IsNullOrWhiteSpace(pageParams.PQSId) && pageParams.Type != 2) {
                Context["title"] = "--修改";
            } else if (pageParams.Type == 5) {
                Context["title"] = "--批量修改";
            }
        }

        /// <summary>
        /// 获取页面查询数据
        /// </summary>
        public IHashObject GetEditData() {
            // Starts as an empty hash so every path returns a non-null object, even when a query
            // finds no row.
            IHashObject _dt = new HashObject();

            // The context is disposed at the end of the using block, so every query result must be
            // read inside it.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                SqlDbParameters sqlpars = new SqlDbParameters();

                // Copy-add loads the whole source row, then clears its id so the page treats it as
                // a new scheme.
                if (pageParams.Type == 2)//复制新增
                {
                    sqlpars.Add("@PQSId", pageParams.PQSId);
                    _dt = dbContext.SelectFirstRow("SELECT * FROM Bas_PQSolution where PQSId = @PQSId", param: sqlpars, commandType: CommandType.Text);
                    // A copy needs an existing source row, so a missing one stops the request with
                    // this error.
                    ApplicationUtil.CheckError(_dt == null, "部门已被删除，请刷新后重试！");
                    // Blanking pqsid makes the later save create a new scheme instead of
                    // overwriting the source; the details below are still loaded by the source id
                    // still held in @PQSId.
                    _dt["pqsid"] = "";
                }
                else if (pageParams.Type == 5)//批量修改商品质检方案
                {
                    // Batch edit has no single scheme row: PIDS and PFullNames carry the chosen
                    // products' ids and names as single strings. The early return skips the
                    // details query, so this hash never has a "details" entry.
                    _dt["pid"] = pageParams.PIDS;
                    _dt["pfullname"] = pageParams.PFullNames;

                    _dt["pqscomment"] = pageParams.PQSComment;
                    return _dt;
                }
                else {
                    sqlpars.Add("@PQSId", pageParams.PQSId);
                    // Loads the scheme and joins bas_ptype to add the product's full name as
                    // pfullname.
                    _dt = dbContext.SelectFirstRow(@"SELECT TOP 1 pq.*,p.fullname pfullname
FROM Bas_PQSolution  pq
inner join bas_ptype p on pq.pid=p.pid
where pq.PQSId = @PQSId"
                            , param: sqlpars, commandType: CommandType.Text);
                    // The error is raised only when an id was given and no row came back. For a
                    // new scheme the id is blank, so a missing row is expected and falls through
                    // to the empty hash below.
                    ApplicationUtil.CheckError(!String.IsNullOrWhiteSpace(pageParams.PQSId) && _dt == null, "商品质检方案已被删除，请刷新后重新查询！");
                }

                // With no row there is nothing to load items for, so the page gets an empty hash
                // with no "details" entry.
                if (_dt == null) {
                    _dt = new HashObject();
                }
                else {
                    // @PQSId is already in sqlpars from the branch above, so the details query
                    // filters by both the scheme id and pageParams.PID.
                    sqlpars.Add("@PID", pageParams.PID);
                    // pqradius joins the item's sources into one text. Each flag adds "、" and its
                    // label, and STUFF removes the first "、" found by CHARINDEX. With isbuy = 1
                    // and issubcontract = 1 the text "、采购、委外加工" becomes "采购、委外加工". With no flag
                    // set, CHARINDEX returns 0 and SQL Server's STUFF gives NULL. ptype_ud1 to
                    // ptype_ud10 look up a code value by the id held in UD1 to UD10. ptype_ud11 to
                    // ptype_ud50 come directly from the left-joined user-defined table, so they
                    // are NULL for items with no row there.
                    _dt["details"] = dbContext.Select(@"SELECT p.PQID,p.UserCode,p.FullName,p.Comment,p.PQNorm,p.EID,e.FullName EFullName, STUFF(
                            (case when p.isbuy = 1 then '、采购' else '' end +
                            case when p.isselfmade = 1 then '、生产' else '' end +
                            case when p.issubcontract = 1 then '、委外加工' else '' end)
                            , CHARINDEX('、',
                            (case when p.isbuy = 1 then '、采购' else '' end +
                            case when p.isselfmade = 1 then '、生产' else '' end +
                            case when p.issubcontract = 1 then '、委外加工' else '' end)), 1, '') as pqradius,pqs.Remarks
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD1) AS ptype_ud1
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD2) AS ptype_ud2
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD3) AS ptype_ud3
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD4) AS ptype_ud4
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD5) AS ptype_ud5
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD6) AS ptype_ud6
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD7) AS ptype_ud7
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD8) AS ptype_ud8
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD9) AS ptype_ud9
,(SELECT ISNULL(cv.CodeValue, '''') FROM dbo.Bas_CodeType ct INNER JOIN  Bas_CodeValue cv ON cv.CodeTypeID = ct.CodeTypeID WHERE cv.CodeValueID = UD10) AS ptype_ud10
, bu.ud11 ptype_ud11, bu.ud12 ptype_ud12, bu.ud13 ptype_ud13, bu.ud14 ptype_ud14, bu.ud15 ptype_ud15, bu.ud16 ptype_ud16, bu.ud17 ptype_ud17, bu.ud18 ptype_ud18
, bu.ud19 ptype_ud19, bu.ud20 ptype_ud20, bu.ud21 ptype_ud21, bu.ud22 ptype_ud22, bu.ud23 ptype_ud23, bu.ud24 ptype_ud24, bu.ud25 ptype_ud25, bu.ud26 ptype_ud26
, bu.ud27 ptype_ud27, bu.ud28 ptype_ud28, bu.ud29 ptype_ud29, bu.ud30 ptype_ud30, bu.ud31 ptype_ud31, bu.ud32 ptype_ud32, bu.ud33 ptype_ud33, bu.ud34 ptype_ud34
, bu.ud35 ptype_ud35, bu.ud36 ptype_ud36, bu.ud37 ptype_ud37, bu.ud38 ptype_ud38, bu.ud39 ptype_ud39, bu.ud40 ptype_ud40, bu.ud41 ptype_ud41, bu.ud42 ptype_ud42
, bu.ud43 ptype_ud43, bu.ud44 ptype_ud44, bu.ud45 ptype_ud45, bu.ud46 ptype_ud46, bu.ud47 ptype_ud47, bu.ud48 ptype_ud48, bu.ud49 ptype_ud49, bu.ud50 ptype_ud50
FROM Bas_PQSolution pqs
   inner join Bas_PQItems p on pqs.PQID=p.PQID
   left join Bas_PQItems_UserDefine bu on bu.PQID = p.PQID
   left join Bas_Employee e on e.EID = p.EID
   where PQSId = @PQSId and PID=@PID"
                       , param: sqlpars, commandType: CommandType.Text);
                }
            }

            return _dt;
        }

        /// <summary>
        /// 新增/修改质检项
        /// </summary>
        /// <param name="obj">参数</param>
        [WebMethod]
        public ResultInfo Save(QcOptionInput obj) {
            return qcOptionAppService.SaveQcOption(obj);
        }

        [WebMethod]
        public List<OutSearchPtypePQItemDto> GetQcItemAfterChoose(List<Int32> PQItemID) {
            // Given the PQItemID list the page selected in its item chooser, returns the matching
            // item rows for the page to add to its grid.
            return billUISearchUtils.GetPQItemAfterChoose(PQItemID);
        }

        /// <summary>
        /// 返回表格的IdentityName
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID) {
            Dictionary<string, string> _rlist = new Dictionary<string, string>();

            // The pageConfigID argument is ignored; the grid always maps to "100", the same value
            // QcOptionListDataSource.reportName returns.
            _rlist.Add("QcOptionEdit_Grid", "100");

            return _rlist;
        }
    }
}
