using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.UserDefine
{
    public partial class QueryBillUserDefineDataProvider
    {
        /// <summary>
        /// Puts the saved header custom values of the bill (its config module's columns and their
        /// display names) on the entity; a bill with no saved row leaves the entity as it is.
        /// </summary>
        private void SetUserDefineIndexDataBinder<T>(QueryBillSelectorIndexDto queryParams, string configModuleId, T entity) where T : IBillUserDefineIndexAgreeOn
        {
            var row = GetIndexData(queryParams, QueryUserDefine_SelectorConfig(configModuleId));
            if (row == null) return;
            CopyUserDefine(row, entity, entity);
        }

        /// <summary>
        /// Fills the header display fields (BillDisplay_Ud33 to Ud50) that the config module binds
        /// to master data from the bill's stock, employee, department and partners; the fields it
        /// does not bind keep their values.
        /// </summary>
        public void SetUserDefineIndexRelativeBaseInfo<T>(QueryRelativeBaseInfoDto dto, T entity) where T : IBillUserDefineIndexAgreeOn
        {
            var data = new QueryRelativeBaseInfoProvider().GetData(dto);
            for (int i = 33; i <= 50; i++)
            {
                if (data.ContainsKey("billdisplay_ud" + i))
                    typeof(IBillUserDefineIndexAgreeOn).GetProperty("BillDisplay_Ud" + i).SetValue(entity, Convert.ToString(data["billdisplay_ud" + i]));
            }
        }

        /// <summary>
        /// Binds row to the detail; without a row, the detail's own row is taken (its ID, and of
        /// several the one of InOrOut). A detail with no saved row keeps its values.
        /// </summary>
        public void SetUserDefineDetailsDataBinder<T>(IList<BillUserDefineEntity> getUserDefineEntity, T detailBillEntity, int InOrOut, BillUserDefineEntity row) where T : IBillUserDefineDetailsAgreeOn
        {
            if (detailBillEntity == null) return;
            if (row == null)
            {
                var rows = getUserDefineEntity.Where(r => r.Id == detailBillEntity.ID).ToList();
                row = rows.FirstOrDefault(r => r.InOrOut == InOrOut) ?? rows.FirstOrDefault();
            }
            if (row == null) return;
            CopyUserDefine(row, detailBillEntity, detailBillEntity);
        }

        /// <summary>
        /// Binds the row that find picks for the detail (matched by more than its ID, its source
        /// order line, say); a detail for which find picks none keeps its values.
        /// </summary>
        public void SetUserDefineDetailsDataBinder<T>(IList<BillUserDefineEntity> getUserDefineEntity, T detailBillEntity, int InOrOut, Func<IList<BillUserDefineEntity>, T, BillUserDefineEntity> find) where T : IBillUserDefineDetailsAgreeOn
        {
            if (detailBillEntity == null) return;
            var row = find(getUserDefineEntity, detailBillEntity);
            if (row == null) return;
            CopyUserDefine(row, detailBillEntity, detailBillEntity);
        }

        private static void CopyUserDefine(BillUserDefineEntity from, IBillUserDefineAgreeOn to, IBillUserDefineBaseSelectorAgreeOn names)
        {
            to.BillDIY_Ud1 = from.BillDIY_Ud1;
            to.BillDIY_Ud2 = from.BillDIY_Ud2;
            to.BillDIY_Ud3 = from.BillDIY_Ud3;
            to.BillDIY_Ud4 = from.BillDIY_Ud4;
            to.BillDIY_Ud5 = from.BillDIY_Ud5;
            to.BillDIY_Ud6 = from.BillDIY_Ud6;
            to.BillDIY_Ud7 = from.BillDIY_Ud7;
            to.BillDIY_Ud8 = from.BillDIY_Ud8;
            to.BillDIY_Ud9 = from.BillDIY_Ud9;
            to.BillDIY_Ud10 = from.BillDIY_Ud10;
            to.BillDIY_Ud11 = from.BillDIY_Ud11;
            to.BillDIY_Ud12 = from.BillDIY_Ud12;
            to.BillDIY_Ud13 = from.BillDIY_Ud13;
            to.BillDIY_Ud14 = from.BillDIY_Ud14;
            to.BillDIY_Ud15 = from.BillDIY_Ud15;
            to.BillDIY_Ud16 = from.BillDIY_Ud16;
            to.BillDIY_Ud17 = from.BillDIY_Ud17;
            to.BillDIY_Ud18 = from.BillDIY_Ud18;
            to.BillDIY_Ud19 = from.BillDIY_Ud19;
            to.BillDIY_Ud20 = from.BillDIY_Ud20;
            to.BillDIY_Ud21 = from.BillDIY_Ud21;
            to.BillDIY_Ud22 = from.BillDIY_Ud22;
            to.BillDIY_Ud23 = from.BillDIY_Ud23;
            to.BillDIY_Ud24 = from.BillDIY_Ud24;
            to.BillDIY_Ud25 = from.BillDIY_Ud25;
            to.BillDIY_Ud26 = from.BillDIY_Ud26;
            to.BillDIY_Ud27 = from.BillDIY_Ud27;
            to.BillDIY_Ud28 = from.BillDIY_Ud28;
            to.BillDIY_Ud29 = from.BillDIY_Ud29;
            to.BillDIY_Ud30 = from.BillDIY_Ud30;
            to.BillDIY_Ud31 = from.BillDIY_Ud31;
            // as the fee accounts' binder does
            to.BillDIY_Ud32 = from.BillDIY_Ud32.FormatDateCN();
            names.BillDIYFullname_Ud26 = from.BillDIYFullname_Ud26;
            names.BillDIYFullname_Ud27 = from.BillDIYFullname_Ud27;
            names.BillDIYFullname_Ud28 = from.BillDIYFullname_Ud28;
            names.BillDIYFullname_Ud29 = from.BillDIYFullname_Ud29;
            names.BillDIYFullname_Ud30 = from.BillDIYFullname_Ud30;
            names.BillDIYFullname_Ud31 = from.BillDIYFullname_Ud31;
        }
    }
}
