/*
 * Two property-only classes carry an item's codes, names, flags, unit choices with their rates,
 * stock and cost figures, tax values and assigned ID and name pairs, with no behaviour of their
 * own. OutSearchPtypeMaterialDto repeats every property of OutSearchPTypeDto by hand rather than
 * inheriting them. It then adds a related row ID, a cost price with its source, further ID and
 * name pairs, quantity and rate figures, procedure fields and twenty-five free-text slots. A field
 * added to one class is absent from the other until it is copied across.
 */
namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    using System.Collections.Generic;
    using TelriDor.Web.Models.Bill;
    using Galbenia.Web.Ajax;

    [EntityClass(LowerCaseKey = true)]
    public class OutSearchPTypeDto
    {
        public int PID { get; set; } 
        public string TypeID { get; set; }    
        public string ParID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string EntryCode { get; set; }   
        public bool IfUseEntryCode { get; set; }
        public bool IsMultipleEntryCode { get; set; }
        public string MultipleEntryCode { get; set; }
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// IfSerial and SerialCount are stored independently; nothing here keeps the count at zero
        /// when the flag is false.
        /// </summary>
        public bool IfSerial { get; set; }
        public int SerialCount { get; set; }
        public bool IsService { get; set; }
        public bool IsCombinationProduct { get; set; }    
        public int ItemTypeID { get; set; }
        public string AssistantUnit { get; set; }
        /// <summary>
        /// Each unit appears as an int ID with a string name beside it, for sale, buy, produce,
        /// stock and base alike; the two are set separately, so whatever fills this object must set
        /// both.
        /// </summary>
        public int SaleUnitID { get; set; }
        public string SaleUnit { get; set; }
        public int BuyUnitID { get; set; }
        public string BuyUnit { get; set; }
        public int ProduceUnitID { get; set; }
        public string ProduceUnit { get; set; }
        public int StockUnitID { get; set; }
        public string StockUnit { get; set; }
        public int BaseUnitID { get; set; }
        public string BaseUnit { get; set; }
        public decimal FloatStockQty { get; set; }  
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CostingMethod { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public string customercode { get; set; }      
        public int UsefulLifeDay { get; set; }       
        public decimal Integral { get; set; }
        /// <summary>
        /// BuyTax and SaleTax are nullable, so a missing value stays null and can be told apart
        /// from a tax of zero; every other decimal in this class defaults to 0 when unset.
        /// </summary>
        public decimal? BuyTax { get; set; }
        public decimal? SaleTax { get; set; }
        public int AssignKid { get; set; }
        public string AssignKfullname { get; set; }
        public int AssignCargoid { get; set; }
        public string AssignCargofullname { get; set; }  
        /// <summary>
        /// UId, Unit and Rate form one unit triple, as do MUID, MUnit and MunitRate (plus
        /// MUnitCode) and FloatUID, FloatUnit and FloatUnitRate; each rate is a decimal beside its
        /// unit.
        /// </summary>
        public int UId { get; set; }
        public string Unit { get; set; }   
        public decimal Rate { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }      
        public decimal MunitRate { get; set; }
        public string MUnitCode { get; set; }    
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }     
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 自定义计量单位,只用套打.前台显示用没用。
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }
    }


    [EntityClass(LowerCaseKey = true)]
    public class OutSearchPtypeMaterialDto
    {
       
        public int PID { get; set; } 
        /// <summary>
        /// RelativeProductRowID exists only in this class; as an int it reads 0 when nothing sets
        /// it.
        /// </summary>
        public int RelativeProductRowID { get; set; }    
        public string TypeID { get; set; }    
        public string ParID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string EntryCode { get; set; }   
        public bool IfUseEntryCode { get; set; }
        public bool IsMultipleEntryCode { get; set; }
        public string MultipleEntryCode { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IfSerial { get; set; }
        public int SerialCount { get; set; }
        public bool IsService { get; set; }
        public bool IsCombinationProduct { get; set; }    
        public int ItemTypeID { get; set; }
        public string AssistantUnit { get; set; }
        public int SaleUnitID { get; set; }
        public string SaleUnit { get; set; }
        public int BuyUnitID { get; set; }
        public string BuyUnit { get; set; }
        public int ProduceUnitID { get; set; }
        public string ProduceUnit { get; set; }
        public int StockUnitID { get; set; }
        public string StockUnit { get; set; }
        public int BaseUnitID { get; set; }
        public string BaseUnit { get; set; }
        public decimal FloatStockQty { get; set; }  
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CostingMethod { get; set; }
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 成本价 and its 价格来源, as the profit estimate's cost price lookup gives them
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// PriceSource is set independently of CostPrice above; this class does not tie them, so
        /// one may be filled while the other is null.
        /// </summary>
        public string PriceSource { get; set; }
        public string customercode { get; set; }      
        public int UsefulLifeDay { get; set; }       
        public decimal Integral { get; set; }
        public decimal? BuyTax { get; set; }
        public decimal? SaleTax { get; set; }
        public int AssignKid { get; set; }
        public string AssignKfullname { get; set; }
        public int AssignCargoid { get; set; }
        public string AssignCargofullname { get; set; }
        /// <summary>
        /// AssignWID with AssignWFullName and Cargoid with Cargofullname extend the AssignKid and
        /// AssignCargoid pairs shared with OutSearchPTypeDto; each ID is paired with its name
        /// string.
        /// </summary>
        public int AssignWID { get; set; }
        public string AssignWFullName { get; set; }
        public int Cargoid { get; set; }
        public string Cargofullname { get; set; }        
        public int UId { get; set; }
        public string Unit { get; set; }   
        public decimal Rate { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }      
        public decimal MunitRate { get; set; }
        public string MUnitCode { get; set; }    
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }     
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 自定义计量单位,只用套打.前台显示用没用。
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        /// The quantity and rate fields in this block are decimal, so their arithmetic stays in
        /// base ten; BomPID is an int and Remarks is a free string.
        /// </summary>
        public decimal ParBomQty { get; set; } 
        public decimal BomQty { get; set; }
        public decimal LossRate { get; set; }
        public int BomPID { get; set; }
        public string Remarks { get; set; }
        public decimal BomRefRate { get; set; }
        public decimal BomRefQty { get; set; }
        #region 
        /// <summary>
        /// The unnamed region holds the procedure ID with its code and name, then twenty-five
        /// string slots, billdiy_Ud1 to billdiy_Ud25; they are separate properties, not a
        /// collection, so adding a slot means adding a property.
        /// </summary>
        public int ProcedureID { get; set; }  
        public string ProcedureUsercode { get; set; }
        public string ProcedureFullname { get; set; }
        public string billdiy_Ud1 { get; set; }
        public string billdiy_Ud2 { get; set; }
        public string billdiy_Ud3 { get; set; }
        public string billdiy_Ud4 { get; set; }
        public string billdiy_Ud5 { get; set; }
        public string billdiy_Ud6 { get; set; }
        public string billdiy_Ud7 { get; set; }
        public string billdiy_Ud8 { get; set; }
        public string billdiy_Ud9 { get; set; }
        public string billdiy_Ud10 { get; set; }
        public string billdiy_Ud11 { get; set; }
        public string billdiy_Ud12 { get; set; }
        public string billdiy_Ud13 { get; set; }
        public string billdiy_Ud14 { get; set; }
        public string billdiy_Ud15 { get; set; }
        public string billdiy_Ud16 { get; set; }
        public string billdiy_Ud17 { get; set; }
        public string billdiy_Ud18 { get; set; }
        public string billdiy_Ud19 { get; set; }
        public string billdiy_Ud20 { get; set; }
        public string billdiy_Ud21 { get; set; }
        public string billdiy_Ud22 { get; set; }
        public string billdiy_Ud23 { get; set; }
        public string billdiy_Ud24 { get; set; }
        public string billdiy_Ud25 { get; set; }
        
        #endregion

       
    }
}
