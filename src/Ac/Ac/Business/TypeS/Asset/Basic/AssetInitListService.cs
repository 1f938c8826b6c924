/*
 * Lists asset cards posted within a date range, limited by department permission and optional
 * filters, and fills in department and class names. One query applies all filters in the database
 * and maps the rows to DTOs. Names are then resolved on the mapped list.
 */
using Ac.Business.TypeS.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.Enum.Asset;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Asset;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Model.Asset;
using Ac.Business.Core.Extension;
using Ac.Model.S3.Enum;

namespace Ac.Business.TypeS.Asset.Basic
{
    public class AssetInitListService: IAssetInitListService
    {
        /// <summary>
        /// Department access is applied by PermissionFiltering on the DID column for
        /// par.IdDepartment. Choosing state 全部 does not return every card: only cards in state 在用
        /// or 已审批 are listed.
        /// </summary>
        public List<Ac_Bas_Asset_Index_Dto> GetList(AssetListQueryParams par)
        {
            // IdClass is a comma-separated list of class Ids such as "3,7"; an item that is not a
            // number makes long.Parse throw.
            long[] classIdArray = !par.IdClass.IsNullOrEmpty() ? System.Array.ConvertAll(par.IdClass.Split(','), s => long.Parse(s)) : null;

            // The posting date range is applied unconditionally, so both dates must be set.
            var list = DbManger.Queryable<Ac_Bas_Asset_Index_Db>()
                .Where(p => p.PostingDate >= par.PostingDateStart.ToBillDate() && p.PostingDate <= par.PostingDateEnd.ToBillDate())
                .WhereIF(!par.UserCode.IsNullOrEmpty(), p => p.UserCode.Contains(par.UserCode))
                .WhereIF(!par.FullName.IsNullOrEmpty(), p => p.FullName.Contains(par.FullName))
                .Where(SqlFunExtension.PermissionFiltering(par.IdDepartment, "DID", Ac.Model.S3.Enum.BaseInfoType.Department, true, 0), null)
                .WhereIF(classIdArray != null, p => classIdArray.Contains(p.ClassId))
                .WhereIF(par.AssetState != AssetStateType.全部, p => p.AssetState == par.AssetState)
                .WhereIF(par.AssetState == AssetStateType.全部, p => new AssetStateType[] { AssetStateType.在用, AssetStateType.已审批 }.Contains(p.AssetState))
                .ToList().MappingList<Ac_Bas_Asset_Index_Dto>();
            // DFullName is filled from Did as a Dtype name, and ClassFullName from ClassId as an
            // AssetClass name.
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
            list.SetFullName(p => p.ClassId, p => p.ClassFullName, BasType.AssetClass);
            return list;
        }
    }
}
