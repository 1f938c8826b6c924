/*
 * Backs the quality-inspection scheme list report. Initialize puts a QcOptionListDataSource built
 * from the page parameters into Context. It also adds the pqradius display switch and one flag for
 * each scheme permission, so the page can show or hide the add, modify, delete, export, print and
 * import actions. DeleteAll and Save are web methods that only pass requests to
 * IQcOptionAppService. GetPageInfo names the report page.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.QcOption;
using TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 商品质检方案查询界面
    /// </summary>
    public class QcOptionList : ReportBaseController<QcOptionListPageParam> {
        private IQcOptionAppService qcOptionAppService;

        public QcOptionList() {
            qcOptionAppService = base.Resolve<IQcOptionAppService>();
        }

        public override void Initialize() {
            base.Initialize();
            // The data source keeps pageParams as its query filters; QcOptionListDataSource.Query
            // reads them when the report loads data.
            Context["QcOptionDataSource"] = new QcOptionListDataSource(pageParams);
            Context["showpqradius"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");

            // These flags only control what the page shows. The web methods below do not check
            // them before calling the service.
            Context["isAdd"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_DELETE;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_PTYPE_QC_OPTION_IMPORT;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="data">参数</param>
        [WebMethod]
        public ResultInfo DeleteAll(DeleteQcOptionInput data) {
            return qcOptionAppService.DeleteAll(data);
        }

        /// <summary>
        /// 新增/修改质检方案
        /// </summary>
        /// <param name="data">参数</param>
        [WebMethod]
        public ResultInfo Save(QcOptionInput data) {
            return qcOptionAppService.SaveQcOption(data);
        }

        public override ReportPageInfo GetPageInfo() {
            // PageID repeats the name of the view permission that LimitSetting exposes as
            // LIMIT_PTYPE_QC_OPTION_VIEW.
            return new ReportPageInfo() { PageID = "LIMIT_PTYPE_QC_OPTION_VIEW", PageTitle = "商品质检方案" };
        }
    }
}
