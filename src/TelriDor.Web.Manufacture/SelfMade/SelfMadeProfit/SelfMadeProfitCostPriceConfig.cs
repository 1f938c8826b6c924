/*
 * Backs the page that sets the order in which self-made profit cost prices are taken, together
 * with the material expand level. Initialize puts three things into the script context: the fixed
 * price catalog from GetPriceNameList, the saved order from GetPriceList, and the level read from
 * sys_userconfig. Both lists pass through GetPreBuyPriceNameList, which replaces default names
 * with any custom names found in Bas_PriceNameSet. SaveConfig writes the level, deletes every
 * saved row and inserts the posted list, setting ShowOrder from each line's position.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.SelfMade.SelfMadeProfit;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
    public class SelfMadeProfitCostPriceConfig : ParamsPagerController<SelfMadeProfitCostPriceConfigPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["pricenamelist"] = GetPriceNameList().ToHashObjectList();
            Context["priceconfig"]= GetPriceList();
            Context["level"]=GetMaterialExpandLevel();

        }
        [WebMethodAttribute]
        public List<HashObject> GetPriceList()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Rows come back sorted by saved ShowOrder, which is the order last written by
                // SaveConfig.
                var listraw =  db.Queryable<Bill_SelfMadeProfit_CostPriceConfig>().OrderBy(t=>t.ShowOrder).ToList();
                // This is done for each of the four cost-average codes. The first row whose code
                // matches case-insensitively through ToLower has its Stock text replaced with a
                // RowNoConfigIcon div. A code with no saved row is skipped by the null check.
                var groupCostPrice = listraw.Find(t =>{
                                                               return t.PriceCode.ToLower() == "goodscostprice";
                });
                if (groupCostPrice != null)
                {
                    groupCostPrice.Stock = "<div class=\"RowNoConfigIcon\"></div>";
                }
                var accountingCostPrice = listraw.Find(t =>{
                                                               return t.PriceCode.ToLower() == "stockcostprice";
                });
                if (accountingCostPrice != null)
                {
                    accountingCostPrice.Stock = "<div class=\"RowNoConfigIcon\"></div>";
                }
                var workshopCostPrice = listraw.Find(t =>{
                                                               return t.PriceCode.ToLower() == "workshopcostprice";
                });
                if (workshopCostPrice != null)
                {
                    workshopCostPrice.Stock = "<div class=\"RowNoConfigIcon\"></div>";
                }
                var subcontractCostPrice = listraw.Find(t =>{
                                                               return t.PriceCode.ToLower()=="subcontractcostprice";
                });
                if (subcontractCostPrice != null)
                {
                    subcontractCostPrice.Stock = "<div class=\"RowNoConfigIcon\"></div>";
                }
                // Renaming runs after the markup step and changes only PriceName, so the Stock
                // markup is kept.
                listraw = GetPreBuyPriceNameList(listraw);
                return listraw.ToHashObjectList();
            }
        }
        public List<Bill_SelfMadeProfit_CostPriceConfig> GetPriceNameList()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                List<Bill_SelfMadeProfit_CostPriceConfig> listraw = new List<Bill_SelfMadeProfit_CostPriceConfig>();
                // A fixed catalog of thirteen choices. The four current cost averages share
                // ShowOrder 0, and the remaining entries count upward from 1.
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "当前成本均价", PriceCode="goodscostprice",ShowOrder=0});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "当前账面库存成本均价", PriceCode="stockcostprice",ShowOrder=0});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "当前车间成本均价", PriceCode="workshopcostprice",ShowOrder=0});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "当前委外成本均价", PriceCode="subcontractcostprice",ShowOrder=0});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "最近进价", PriceCode="recprice",ShowOrder=1});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "指定供货商最近进价", PriceCode="btyperecprice",ShowOrder=2});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "月结存成本均价", PriceCode="monthprocprice",ShowOrder=3});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "参考成本价", PriceCode="refercostprice",ShowOrder=4});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "预设进价1", PriceCode="prebuyprice1",ShowOrder=5});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "预设进价2", PriceCode="prebuyprice2",ShowOrder=6});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "预设进价3", PriceCode="prebuyprice3",ShowOrder=7});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "预设进价4", PriceCode="prebuyprice4",ShowOrder=8});
                listraw.Add(new Bill_SelfMadeProfit_CostPriceConfig(){PriceName = "预设进价5", PriceCode="prebuyprice5",ShowOrder=9});
                listraw = GetPreBuyPriceNameList(listraw);
                return listraw ;
            }
        }

        public List<Bill_SelfMadeProfit_CostPriceConfig> GetPreBuyPriceNameList(List<Bill_SelfMadeProfit_CostPriceConfig> list)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only rows whose filedname starts with prebuyprice or equals monthprocprice are
                // read, aliased onto PriceCode and PriceName. Only those catalog entries can
                // therefore be renamed.
                var pricelist = db.Query<Bill_SelfMadeProfit_CostPriceConfig>("select filedname as PriceCode,setname as PriceName from Bas_PriceNameSet where filedname like 'prebuyprice%' or filedname = 'monthprocprice'").ToList();
                foreach(var item in list)
                {
                    // Matching is an exact, case-sensitive comparison, and an entry with no match
                    // keeps its default name. For example, if Bas_PriceNameSet maps prebuyprice2
                    // to a custom name, that entry takes it while prebuyprice3 keeps its default.
                    // The list is changed in place and also returned.
                    var linePrice = pricelist.Find(t => t.PriceCode == item.PriceCode);
                    if (linePrice != null)
                    {
                        item.PriceName = linePrice.PriceName;
                    }
                }
                return list;
            }
        }

        public int GetMaterialExpandLevel()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A missing row or empty value gives 0. Any other value goes to int.Parse, which
                // throws a FormatException if the stored text is not an integer.
                var level = db.QueryFirstOrDefault<string>("select value from sys_userconfig where configname = 'materialexpandlevel'");
                
                if (!string.IsNullOrEmpty(level))
                {
                    return int.Parse(level);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
    /// 保存
    /// </summary>
    [WebMethod]
        public string SaveConfig(SelfMadeProfitCostPriceConfigPageParams input)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // This check runs before any write. A list naming the same PriceCode twice
                    // returns the message and leaves the stored level and rows unchanged.
                    if (input.list.GroupBy(n=>n.PriceCode).Any(g=>g.Count()>1))
                    {
                        return "取价顺序中存在重复项，请确认后重试！";
                    }
                    var parameter = new SqlDbParameters();
                    parameter.Add("@value", input.materialexpandlevel);
                    // This only updates an existing materialexpandlevel row; no row is inserted
                    // when none exists.
                    db.Execute("update sys_userconfig set value = @value where configname = 'materialexpandlevel'", parameter);
                    var lines = input.list;
                    //删除所有单身
                    db.Execute(@"delete from Bill_SelfMadeProfit_CostPriceConfig where 1=1", null);
                    if (lines != null)
                    {
                        foreach (var line in lines)
                        {
                            // ShowOrder becomes the zero-based list position, so the third posted
                            // line gets 2. GetPriceList later sorts by this value.
                            line.ShowOrder = lines.IndexOf(line);
                            line.KIDs = line.KIDs.AsEmptyIfNull();
                            line.SubcontractBIDs = line.SubcontractBIDs.AsEmptyIfNull();
                            line.WIDs = line.WIDs.AsEmptyIfNull();
                        }
                        //增加新单身
                        db.Insert(lines);
                    }
                    // An empty string means success, while the catch returns the exception message
                    // instead. Callers must test the returned string rather than rely on an
                    // exception.
                    return "";
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }

    /// <summary>
    /// Posted by the config page to SaveConfig, carrying the level as text and the price list in
    /// its chosen order.
    /// </summary>
    [Serializable]
    public  class SelfMadeProfitCostPriceConfigPageParams : IPageParams
    {
        public string materialexpandlevel { get; set; }
        public List<Bill_SelfMadeProfit_CostPriceConfig> list { get; set; }
    }
}
