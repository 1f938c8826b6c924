/*
 * Asset picker page that lists fixed assets filtered by text, posting date range, barcode presence
 * and the user's department permission. Initialize puts the start of the current month and today
 * into the date fields. It then fills the grid by calling GetList with the same defaults, so the
 * first rows match the criteria shown. Later searches reach GetList as a web method. GetList
 * queries the asset index, adds department, class, change type and use state names, and returns a
 * flat shape for the client.
 */
using Tallenex.Model.Asset;
namespace Ac.Web.Ui.Pages.Asset.Basic
{
    using Ac.Model.Asset;
    using Ac.Model.QueryParams.Asset;
    using Ac.Model.S3.Enum;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using System;
    using System.Linq;
    using SqlSugar;
    using Ac.IBusiness;
    using System.Linq.Expressions;
    using Ac.IBusiness.S3Service;
    using Ac.Model.QueryParams;
    using Ac.Business.Core.Extension;

    public class AssetSelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //根据用例添加或修改Page.Context中的参数
            Context["PostingDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
            Context["PostingDateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            Context["GridDataSource"] = GetList(new AssetSelectQueryParams()
            {
                PostingDateStart = DateExtension.StartMonth,
                PostingDateEnd = DateExtension.CurrentDate,
                BarCodeNotNull = true
            }).data;

        }

        [WebMethod]
        public ObjResult<object> GetList(AssetSelectQueryParams par)
        {
            // The permission filter is keyed on the department column did and the requested
            // IdDepartment, and it is applied to every query below.
            var sqlFunExtenService = IocManager.Resolve<ISqlFunExtensionService>();

            //权限
            var powerFilter = sqlFunExtenService.PermissionFiltering(par.IdDepartment, "did", BaseInfoType.Dtype);

            var query = DbManger.Queryable<Ac_Bas_Asset_Index_Db>()
                .WhereIF(!par.Text.IsNullOrEmpty(), p => p.UserCode.Contains(par.Text) || p.FullName.Contains(par.Text))
                .Where(powerFilter)
                .WhereIF(par.PostingDateStart != DateTime.MinValue, p => p.PostingDate >= par.PostingDateStart)
                .WhereIF(par.PostingDateEnd != DateTime.MinValue, p => p.PostingDate <= par.PostingDateEnd)
                .WhereIF(par.BarCodeNotNull, p => p.BarCode != "");

            var data = query.Select(p => new Ac_Bas_Asset_Index_Dto()
            {
                Id = p.Id,
                UserCode = p.UserCode,
                FullName = p.FullName,
                ClassId = p.ClassId,
                PostingDate = p.PostingDate,
                Did = p.Did,
                BarCode = p.BarCode,
                Comment = p.Comment,
                Standards = p.Standards,
                UserName = p.UserName,
                Unit = p.Unit,
                Location = p.Location,
                StateId = p.StateId,
                ChangeTypeId = p.ChangeTypeId

            }).ToList();

            // Each call fills a display-name property from its id using the given base-info type;
            // all four run on the materialized list after the query.
            BaseInfoDisplayService.SetFullName(data, p => p.Did, p => p.DFullName, BasType.Dtype);

            BaseInfoDisplayService.SetFullName(data, p => p.ClassId, p => p.ClassFullName, BasType.AssetClass);

            BaseInfoDisplayService.SetFullName(data, p => p.ChangeTypeId, p => p.ChangeTypeFullName, BasType.AssetChangeType);

            BaseInfoDisplayService.SetFullName(data, p => p.StateId, p => p.StateFullName, BasType.AssetUseState);

            // The client receives the key as lowercase id, while every other property keeps its
            // DTO name, including the four filled name fields.
            return new ObjResult<object>(data.Select(p => new
            {
                id = p.Id,
                UserCode = p.UserCode,
                FullName = p.FullName,
                ClassId = p.ClassId,
                PostingDate = p.PostingDate,
                Did = p.Did,
                BarCode = p.BarCode,
                Comment = p.Comment,
                Standards = p.Standards,
                UserName = p.UserName,
                Unit = p.Unit,
                Location = p.Location,
                StateId = p.StateId,
                ChangeTypeId = p.ChangeTypeId,
                DFullName = p.DFullName,
                ClassFullName = p.ClassFullName,
                ChangeTypeFullName = p.ChangeTypeFullName,
                StateFullName = p.StateFullName,

            }));
        }
    }
}
