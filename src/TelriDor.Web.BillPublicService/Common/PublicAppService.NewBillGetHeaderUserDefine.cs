/*
 * Fills the user-defined header fields of a new bill from its related base info, while keeping
 * values the user already typed. It reads the bill type's config module ID and stops if there is
 * none, or if every key ID on the new header is still zero. Otherwise it compares each nonzero key
 * ID with the previous header. An equal key copies that key's user-defined fields back from the
 * old header, and a different key marks the header as changed. Only a changed header, or one with
 * no previous version, builds a query DTO and passes it with newBillHeader to
 * QueryBillUserDefineDataProvider.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 新建单据，获取表头的用户自定义默认值
        /// </summary>
        public void NewBillGetHeaderUserDefine(BillType billType, BillHeaderDto oldBillHeader, BillHeaderDto newBillHeader)
        {
            QueryRelativeBaseInfoProvider queryBaseInfoProvider = new QueryRelativeBaseInfoProvider();
            string configModuleID = "";
            Dictionary<TableBaseInfo, List<RelativeBaseInfo>> retBaseInfoDict = queryBaseInfoProvider.GetRelativeBaseInfoByBillType(billType, out configModuleID);

            // A bill type with no config module has nothing to fill, so newBillHeader is returned
            // exactly as the caller passed it.
            if (String.IsNullOrEmpty(configModuleID)) return;

            bool isBillHeaderChanged = false; // 单据表头有变化
            // All seven keys zero means no related record has been chosen yet. BID counts as unset
            // when it is null or 0.
            if (newBillHeader.DID == 0 && newBillHeader.EID == 0 && newBillHeader.DealBID == 0 && (newBillHeader.BID == null || newBillHeader.BID == 0) && newBillHeader.KID == 0 && newBillHeader.KOutID == 0 && newBillHeader.KInID == 0)
            {
                // 表示初始化时不需要调用查询方法
                return;
            }
            isBillHeaderChanged = false;
            // 查询获取表格默认值出来
            QueryRelativeBaseInfoDto queryRelativeBaseInfoDto = new QueryRelativeBaseInfoDto();
            // With no previous header there is nothing to restore or compare, so the query always
            // runs.
            if (oldBillHeader == null)
            {
                isBillHeaderChanged = true;
            }
            else
            {
                // Each key block below follows one pattern. A zero key is skipped, so it neither
                // restores fields nor flags a change. An equal key restores its own group of
                // fields. A different key only sets the flag. For example, DealBID 5→5 and EID 3→7
                // restores Ud39–Ud42, leaves Ud33–Ud35 as they are, and triggers the query.
                if (newBillHeader.DealBID > 0)
                {
                    if (newBillHeader.DealBID == oldBillHeader.DealBID)
                    { // 相等，还原用户输入的自定义字段
                        newBillHeader.BillDisplay_Ud39 = oldBillHeader.BillDisplay_Ud39;
                        newBillHeader.BillDisplay_Ud40 = oldBillHeader.BillDisplay_Ud40;
                        newBillHeader.BillDisplay_Ud41 = oldBillHeader.BillDisplay_Ud41;
                        newBillHeader.BillDisplay_Ud42 = oldBillHeader.BillDisplay_Ud42;
                    }
                    else
                    {
                        isBillHeaderChanged = true;
                    }
                }
                // BID is nullable. With C# lifted operators, a null BID makes this test false, so
                // the block is skipped.
                if (newBillHeader.BID > 0)
                {
                    if (newBillHeader.BID == oldBillHeader.BID)
                    { // 相等，还原用户输入的自定义字段
                        newBillHeader.BillDisplay_Ud43 = oldBillHeader.BillDisplay_Ud43;
                        newBillHeader.BillDisplay_Ud44 = oldBillHeader.BillDisplay_Ud44;
                        newBillHeader.BillDisplay_Ud45 = oldBillHeader.BillDisplay_Ud45;
                    }
                    else
                    {
                        isBillHeaderChanged = true;
                    }
                }
                if (newBillHeader.EID > 0)
                {
                    if (newBillHeader.EID == oldBillHeader.EID)
                    {// 相等，还原用户输入的自定义字段
                        newBillHeader.BillDisplay_Ud33 = oldBillHeader.BillDisplay_Ud33;
                        newBillHeader.BillDisplay_Ud34 = oldBillHeader.BillDisplay_Ud34;
                        newBillHeader.BillDisplay_Ud35 = oldBillHeader.BillDisplay_Ud35;
                    }
                    else
                    {
                        isBillHeaderChanged = true;
                    }
                }
                if (newBillHeader.DID > 0)
                {
                    if (newBillHeader.DID == oldBillHeader.DID)
                    {// 相等，还原用户输入的自定义字段
                        newBillHeader.BillDisplay_Ud36 = oldBillHeader.BillDisplay_Ud36;
                        newBillHeader.BillDisplay_Ud37 = oldBillHeader.BillDisplay_Ud37;
                        newBillHeader.BillDisplay_Ud38 = oldBillHeader.BillDisplay_Ud38;
                    }
                    else
                    {
                        isBillHeaderChanged = true;
                    }
                }

                // These bill type codes decide which warehouse key (KID, KInID or KOutID) governs
                // Ud46–Ud48. The three arrays share no value, so each bill type runs at most one
                // of the three blocks. A bill type that is in none of them never restores
                // Ud46–Ud48 and never flags a change from a warehouse key.
                int[] arr320 = { 57, 183, 300, 301, 306 };
                int[] arr66 = { 14, 34, 45, 160, 201, 215 };
                int[] arr77 = { 6, 9, 11, 17, 21, 161, 202, 305 };
                if (arr320.Contains((int)billType))
                {
                    if (newBillHeader.KID > 0)
                    {
                        if (newBillHeader.KID == oldBillHeader.KID)
                        {// 相等，还原用户输入的自定义字段
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            isBillHeaderChanged = true;
                        }
                    }
                }
                if (arr66.Contains((int)billType))
                {
                    if (newBillHeader.KInID > 0)
                    {
                        if (newBillHeader.KInID == oldBillHeader.KInID)
                        {// 相等，还原用户输入的自定义字段
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            isBillHeaderChanged = true;
                        }
                    }
                }
                if (arr77.Contains((int)billType))
                {
                    if (newBillHeader.KOutID > 0)
                    {
                        if (newBillHeader.KOutID == oldBillHeader.KOutID)
                        {// 相等，还原用户输入的自定义字段
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            isBillHeaderChanged = true;
                        }
                    }
                }
            }

            // This is true only when there was no old header, or when at least one checked nonzero
            // key differs from its old value.
            if (isBillHeaderChanged)
            {
                // A null BID is sent as 0, the same value the early-exit test treats as unset.
                queryRelativeBaseInfoDto.BId = newBillHeader.BID ?? 0;
                queryRelativeBaseInfoDto.BillnumberId = newBillHeader.BillNumberId;
                queryRelativeBaseInfoDto.BillType = newBillHeader.BillType;
                queryRelativeBaseInfoDto.ConfigModuleID = configModuleID;
                queryRelativeBaseInfoDto.DealBId = newBillHeader.DealBID;
                queryRelativeBaseInfoDto.DetailPart = 0; // 单据表头重新初始化
                queryRelativeBaseInfoDto.DId = newBillHeader.DID;
                queryRelativeBaseInfoDto.EId = newBillHeader.EID;
                // Takes the first nonzero value in the order KID, KOutID, KInID. For example,
                // KID=0, KOutID=12 and KInID=4 give 12. Unlike the comparison blocks above, this
                // choice does not depend on the bill type arrays.
                queryRelativeBaseInfoDto.KId = newBillHeader.KID > 0 ? newBillHeader.KID : newBillHeader.KOutID > 0 ? newBillHeader.KOutID : newBillHeader.KInID > 0 ? newBillHeader.KInID : 0;

                QueryBillUserDefineDataProvider queryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                // NewBillGetHeaderUserDefine returns nothing, so its only effect on the caller is
                // through the objects it was given, here newBillHeader, which is passed in as the
                // target.
                queryBillUserDefineDataProvider.SetUserDefineIndexRelativeBaseInfo<BillHeaderDto>(queryRelativeBaseInfoDto, newBillHeader);
            }
        }
    }
}
