/*
 * Loads the cached general-ledger financial parameters into the page context and saves edited ones
 * back as key/value configuration rows. Save forces the cashier options off when cashier use is
 * off or the product type is S1. It then turns each writable property into a row, rewrites account
 * user codes if the per-level code lengths changed, upserts the rows and clears the cache.
 * cacheData is taken from the cache when the page object is built and serves as the old values the
 * posted settings are compared against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galbenia.Web.Script;
using Ac.Business.Core;
using Ac.Core.Cache;
using Ac.Core;
using Ac.Model.BasicSet;
using Ac.Model.System;

using Galbenia.Web.Ajax;
using Galbenia;
using SqlSugar;
using Models;
using System.Resources;
using Ac.Business.Core.Bill;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Ac.Model.S3;

namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class FinancialParameterSetting : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["obj"] = cacheData;
            // The old account level and code lengths are stored as decimals by multiplying the
            // integer values by 1.0m.
            Context["odlAccountLevel"] = cacheData.AccountLevel * 1.0m;
            Context["oldNumberLength2"] = cacheData.NumberLength2 * 1.0m;
            Context["oldNumberLength3"] = cacheData.NumberLength3 * 1.0m;
            Context["oldNumberLength4"] = cacheData.NumberLength4 * 1.0m;
            Context["oldNumberLength5"] = cacheData.NumberLength5 * 1.0m;
            Context["oldNumberLength6"] = cacheData.NumberLength6 * 1.0m;
            Context["oldNumberLength7"] = cacheData.NumberLength7 * 1.0m;
            Context["oldNumberLength8"] = cacheData.NumberLength8 * 1.0m;
            Context["oldNumberLength9"] = cacheData.NumberLength9 * 1.0m;
            var par2 = IsS1();
            Context["IsS1"] = par2;
        }

        [WebMethod]
        public ObjResult<bool> Save(Ac_Sys_Finacial_Setting par)
        {
            // Cashier-dependent options are all cleared together so none of them stays on while
            // the cashier itself is off or unavailable.
            if (par.UseCashier == false || IsS1())
            {
                par.UseCashier = false;
                par.VoucherAutoDiary = false;
                par.VoucherCancelSignDeleteCashierDiary = false;
                par.VoucherDeleteCashierDiary = false;
                par.AllowModifiedBillDiary = false;
                par.AllowModifiedVoucherDiary = false;
            }

            List<Ac_Config_Financial_Parameter_Db> list = new List<Ac_Config_Financial_Parameter_Db>();
            // Each writable property becomes one row keyed by its name: UseCashier = true gives
            // ConfigKey "UseCashier" with ConfigValue "1", and other types keep their raw value.
            foreach (var aa in par.GetType().GetProperties().Where(p => p.CanWrite))
            {
                Ac_Config_Financial_Parameter_Db item = new Ac_Config_Financial_Parameter_Db { ConfigKey = aa.Name };
                if (aa.PropertyType.ToString() == "System.Boolean")
                {
                    // A boolean's ToString is "True" or "False", so it is compared
                    // case-insensitively before being mapped to "1" or "0".
                    item.ConfigValue = (aa.GetValue(par).ToString().Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : "0");
                }
                else
                {
                    item.ConfigValue = aa.GetValue(par);
                }
                list.Add(item);
            }

            //检查修改账户码长前，是否引入了账套
            AccoutnUserCodeLengthProcess(par); //修改账户码长

            // Rows whose ConfigKey already exists are updated and the rest are inserted. The
            // affected counts are added together, and the cache is cleared only when at least one
            // row changed. Any exception from the code-length step has already stopped the save
            // before this point.
            var storageResult = DbManger.BizDb.Storageable(list).WhereColumns(it => it.ConfigKey).ToStorage();
            var row = storageResult.AsInsertable.ExecuteCommand();
            row += storageResult.AsUpdateable.ExecuteCommand();
            if (row > 0)
            {
                CacheManager.InvalidFinancialParameter();
            }

            return new ObjResult<bool>(row > 0);
        }

        /// <summary>
        /// Compares the old and posted length of each level and, when a shared level's length
        /// differs, rewrites the user code of every account at or below the first changed level.
        /// </summary>
        private void AccoutnUserCodeLengthProcess(Ac_Sys_Finacial_Setting par)
        {
            var lealTypVal = cacheData.GetType();
            var postDataTyp = par.GetType();

            var orignalCodeLen = new Dictionary<int, int>();
            var posetDataCodeLen = new Dictionary<int, int>();
            for (int i = 1; i <= cacheData.AccountLevel; i++)
            {
                orignalCodeLen.Add(i, (int)lealTypVal.GetProperty(string.Format("NumberLength{0}", i)).GetValue(cacheData));
            }
            for (int i = 1; i <= par.AccountLevel; i++)
            {
                posetDataCodeLen.Add(i, (int)postDataTyp.GetProperty(string.Format("NumberLength{0}", i)).GetValue(par));
            }

            // When the level count and every length are unchanged, nothing is rewritten and no
            // account check is made.
            if (cacheData.AccountLevel == par.AccountLevel)
            {
                var hasChange = false;
                foreach (var item in posetDataCodeLen)
                {
                    if (item.Value != orignalCodeLen[item.Key])
                    {
                        hasChange = true;
                        break;
                    }
                }
                if (!hasChange)
                {
                    return;
                }
            }

            // A length or level change is refused until the account table has at least one account
            // for this Sid.
            if (DbManger.Ado.GetInt("SELECT TOP 1 1 FROM Ac_Bas_Account  WHERE Sid = @Sid", new { Sid = LoginUserInfo.Sid }) == 0)
            {
                throw new Exception("会计科目表还未引入，请在会计科目表里引入科目后再设置总账参数！");
            }

            // Holds the length change per level, only for levels present in both settings. With
            // old lengths 4,2,2 and new lengths 4,3,2, change is {2:+1} and firstChangeLeveal is
            // 2.
            var change = new Dictionary<int, int>();
            var firstChangeLeveal = 0;
            foreach (var item in posetDataCodeLen)
            {
                if (orignalCodeLen.ContainsKey(item.Key) && orignalCodeLen[item.Key] != item.Value)
                {
                    if (firstChangeLeveal == 0)
                    {
                        firstChangeLeveal = item.Key;
                    }
                    change.Add(item.Key, item.Value - orignalCodeLen[item.Key]);
                }
            }
            if (firstChangeLeveal == 0)
            {
                return;
            }

            // Only Id, UserCode and Leveal are loaded, which is all the rewrite and the column
            // update need.
            var list = DbManger.Queryable<Ac_Bas_Account_Db>()
                .Where(p => p.Sid == LoginUserInfo.Sid && p.Leveal >= firstChangeLeveal)
                .Select(p => new Ac_Bas_Account_Db { Id = p.Id, UserCode = p.UserCode, Leveal = p.Leveal }).ToList();
            if (list.Count == 0)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                Dictionary<int, string> itemCodes = new Dictionary<int, string>();
                var pos = 0;
                // Cuts the code into one segment per level using the old lengths, up to the
                // account's own level: "10010203" at level 3 gives "1001", "02", "03".
                foreach (var codelen in orignalCodeLen)
                {
                    if (codelen.Key > item.Leveal)
                    {
                        break;
                    }
                    itemCodes.Add(codelen.Key, item.UserCode.Substring(pos, codelen.Value));
                    pos += codelen.Value;
                }

                var newCode = string.Empty;
                foreach (var itemlen in itemCodes)
                {
                    if (change.ContainsKey(itemlen.Key))
                    {
                        //码长缩短时去掉前面的0，去掉的位不全是0时不能缩短
                        if (change[itemlen.Key] < 0 && itemlen.Value.Substring(0, -change[itemlen.Key]).Trim('0').Length > 0)
                        {
                            // When shortening, the leading characters that would be dropped must
                            // all be zeros, so a segment of "12" cannot shrink to one digit.
                            throw new Exception($"科目编号{item.UserCode}的第{itemlen.Key}级编码{itemlen.Value}不能缩短为{itemlen.Value.Length + change[itemlen.Key]}位！");
                        }
                        // Lengthening pads zeros on the left ("02" with +1 gives "002").
                        // Shortening drops leading characters ("002" with -1 gives "02"). So
                        // "10010203" becomes "100100203".
                        newCode += itemlen.Value.PadLeft(itemlen.Value.Length + change[itemlen.Key], '0').Substring(Math.Max(0, -change[itemlen.Key]));
                    }
                    else
                    {
                        newCode += itemlen.Value;
                    }
                }
                item.UserCode = newCode;
            }
            // Writes back only the UserCode column of the loaded accounts.
            DbManger.UpdateableAppointColumns<Ac_Bas_Account_Db>(list, m => new { UserCode = m.UserCode });
        }

        private string AssetProcess(Ac_Sys_Finacial_Setting par)
        {
            return null;
        }

        private bool IsS1()
        {
            // Reads the first ProductType entry and compares its upper-cased value with "S1". The
            // check queries the database on every call.
            return DbManger.Queryable<S3_Sys_SysData>().Where(p => p.SubName == "ProductType").First().SubValue.ToUpper().Equals("S1");
        }

        private Ac_Sys_Finacial_Setting cacheData = CacheFinancialParameterSetting.Data;
    }
}
