/*
 * Turns source bills into draft purchase bills and reports how each generation went.
 * GetGenBuyBillOutputIookup loads the source lines through a stored procedure and groups them by a
 * string key. GenBuyBillInput then turns each group into one or more BuyBillInput drafts, split
 * into pages of at most gridCount lines. Both read GenScope through GetGroupKey, so the grouping
 * key and the header overrides use the same key names. After saving, GetGenBuyBillSavedData reads
 * back the saved index rows, and GetGenBuyBillResult turns the per-bill metadata and error lists
 * into output items.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Collections.Generic;
	using Galbenia.AutoMappers;
	using Castle.Core;
	using TelriDor.Web.BillPublicService.Common.Dto;
	using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
	using TelriDor.Web.Core.Billings;
	using TelriDor.Web.Models;
	using TelriDor.Web.Models.Bill;
	using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
	
	using TelriDor;
	using TelriDor.DbConnection;
	using TelriDor.Web.Config;
	using TelriDor.Web.Core;
	using TelriDor.Web.FrameWorks;
	using TelriDor.Web.Logger;
	using TelriDor.Web.Languages;

	public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
	{
		/// <summary>
		/// Picks one default buy price for a detail. The LimitSetting flags are checked in a fixed
		/// order and the first true flag wins; for example, if BUYPRICE1 is false and BUYPRICE2 is
		/// true, PreBuyPrice2 is used even when later flags are also true. PtypeTaxPreBuyPrice
		/// decides whether the price goes into NMTaxPrice or NMPrice. Only that one field is
		/// written; the other is left as it was.
		/// </summary>
		private void GetGenerateBuyPrice(BuyBillInputDetail detail, PtypeSupplierEntity ptypeEntity)
		{
			// Each returned row maps a "filedname" to its display "setname". Each First call below
			// throws if its field name has no row, so all eight names must come back.
			var pricenamelist = appService.GetPriceNameByFiledName(new List<string>{ 
				"prebuyprice1","prebuyprice2","prebuyprice3","prebuyprice4","prebuyprice5","topbuyprice","retailprice","recprice"});
			if(LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.PreBuyPrice1;
					// The tax-inclusive branch adds the "(含税)" suffix to the label, so the shown
					// source tells the user the price includes tax.
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice1")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.PreBuyPrice1;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice1")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.PreBuyPrice2;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice2")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.PreBuyPrice2;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice2")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.PreBuyPrice3;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice3")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.PreBuyPrice3;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice3")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.PreBuyPrice4;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice4")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.PreBuyPrice4;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice4")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.PreBuyPrice5;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice5")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.PreBuyPrice5;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "prebuyprice5")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.TopBuyPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "topbuyprice")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.TopBuyPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "topbuyprice")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.RetailPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "retailprice")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.RetailPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "retailprice")["setname"].ToString();
				}
			}
			else if(LimitSetting.LIMIT_CHECKRECPRICE)
			{
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = ptypeEntity.RecPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "recprice")["setname"].ToString()+"(含税)";
				}
				else
				{
					detail.NMPrice = ptypeEntity.RecPrice;
					detail.PriceSource = pricenamelist.First(a=>a["filedname"].ToString().ToLower() == "recprice")["setname"].ToString();
				}
			}
			else
			{
				// When no flag is set, the chosen price field is zeroed and the source label is
				// emptied.
				if(UserConfigSetting.PtypeTaxPreBuyPrice)//是否采购价含税
				{
					detail.NMTaxPrice = 0;
				}
				else
				{
					detail.NMPrice = 0;
				}
				detail.PriceSource = "";
			}
		}

		/// <summary>
		/// Returns the source lines grouped so that each key becomes one generated bill, or several
		/// when it is paged later.
		/// </summary>
		private ILookup<string, GenBuyBillOutput> GetGenBuyBillOutputIookup(GenBuyBillInputDto input)
		{
			IEnumerable<GenBuyBillOutput> outList;
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				#region DataBase
				SqlDbParameters sqlDbParameters = new SqlDbParameters();
				sqlDbParameters.Add("@OperatorId", SessionManager.EID);
				sqlDbParameters.Add("@BillType", input.BillType);
				// The IDs are sent twice: once as a comma-joined list here, and once in the table
				// parameter below, one row per detail.
				sqlDbParameters.Add("@BillNumberIds", string.Join(",", input.Details.Select(s => s.BillNumberID)));
				//传入入库单
				string[] aaNames = new string[] {"BillNumberId","ID", "FailType", "FailBillID", "ShowOrder" };  
				DataTable transferInfo = new DataTable();  
				foreach (string temp in aaNames)
				{
					transferInfo.Columns.Add(temp);  
				}
				// ShowOrder records the position of each detail in input.Details, starting at 0.
				int showOrder = 0;
				foreach(var detail in input.Details)
				{
					DataRow dr=transferInfo.NewRow();  
					dr["BillNumberId"]= detail.BillNumberID;  
					dr["ID"]= detail.ID;  
					dr["FailType"]= detail.FailType;  
					dr["FailBillID"]= detail.FailBillID;  
					// Works even though the column was added as "ShowOrder", because DataTable
					// column lookup by name ignores case.
					dr["showOrder"]= showOrder;  
					showOrder ++;
					transferInfo.Rows.Add(dr);  
				}
				sqlDbParameters.Add("@transferInfo", transferInfo);
				outList =  db.Query<GenBuyBillOutput>("Web_Buy_Transfer_GenLoad", sqlDbParameters, null, true, 1200, CommandType.StoredProcedure);
				#endregion
			}

			ILookup<string, GenBuyBillOutput> orderLookup;
			// With GenType 0, each source bill and CID pair forms its own group, for example
			// "1001_34_1".
			if (input.GenType == 0)
			{
				orderLookup = outList.ToLookup(s => string.Format("{0}_{1}_{2}",
					s.BillNumberID,
					s.BillType,
					s.CID));
			}
			else
			{
				string[] keys = GetGroupKey(input.GenScope);
				// The key parts always follow the fixed order of these checks (dealbid, bid, kid,
				// eid, did), whatever order GenScope lists them in. So "3,1" and "1,3" both give
				// keys like "5_12_1" (BID_EID_CID). CID is always appended last, so lines with
				// different CID values never share a group.
				orderLookup = outList.ToLookup(s =>
				{
					List<int> ids = new List<int>(keys.Length);

					if (keys.Contains("dealbid"))
						ids.Add(s.DealBID);
					if (keys.Contains("bid"))
						ids.Add(s.BID);
					if (keys.Contains("kid"))
						ids.Add(s.KID);
					if (keys.Contains("eid"))
						ids.Add(s.EID);
					if (keys.Contains("did"))
						ids.Add(s.DID);
					ids.Add(s.CID);
					return string.Join("_", ids);
				});
			}
			return orderLookup;
		}

		/// <summary>
		/// Turns a comma-separated GenScope into key names, position for position. "0" to "3" map
		/// to dealbid, bid, kid and eid, and any other token maps to "did". For example, "0,4"
		/// gives ["dealbid","did"], and an empty string gives ["did"].
		/// </summary>
		private string[] GetGroupKey(string genScope)
		{
			string[] pars = genScope.Split(',');
			string[] keys = new string[pars.Length];
			foreach (var par in pars)
			{
				string type = string.Empty;
				switch (par)
				{
					case "0":
						type = "dealbid";
						break;
					case "1":
						type = "bid";
						break;
					case "2":
						type = "kid";
						break;
					case "3":
						type = "eid";
						break;
					default:
						type = "did";
						break;
				}
				keys[Array.IndexOf(pars, par)] = type;
			}
			return keys;
		}

		private void GenBuyBillInput(GenBuyBillInputDto input, ILookup<string, GenBuyBillOutput> loadDtoLookup,
			List<BuyBillInput> buyBillInputList)
		{
			// A GridCount of 0 means the page size falls back to the user setting BillMaxCount.
			int gridCount = input.GridCount;
			if (gridCount == 0)
				gridCount = UserConfigSetting.BillMaxCount;
			CargoStockDto cargo = null;
			string[] groupKey = GetGroupKey(input.GenScope);
			foreach (IGrouping<string, GenBuyBillOutput> genBillInputDtos in loadDtoLookup)
			{
				string key = genBillInputDtos.Key;
				// This is the same sequence as the group being iterated, fetched again by its key.
				var grouDetails = loadDtoLookup[key];
				// Header fields for every page of a group come from the group's first line.
				GenBuyBillOutput firstBill = grouDetails.FirstOrDefault();

				// Splits a group into bills of at most gridCount lines. For example, 25 lines with
				// gridCount 10 give 3 bills holding 10, 10 and 5 lines.
				decimal pageCount = Math.Ceiling(grouDetails.Count() / (decimal)gridCount);
				for (int j = 0; j < pageCount; j++)
				{
					BuyBillInput buyBillInput = new BuyBillInput();
					List<BuyBillInputDetail> details = new List<BuyBillInputDetail>();

					buyBillInput.DealBID = firstBill.DealBID;
					buyBillInput.DealBName = firstBill.DealBName;
					buyBillInput.BID = firstBill.BID;
					buyBillInput.BFullName = firstBill.BFullName;
					buyBillInput.KInID = firstBill.KID;
					buyBillInput.KInFullName = firstBill.KFullName;
					//第二部门
					if (input.GenType == 0)
					{
						//生成信息为明细如果是生成的信息中的部门
						buyBillInput.EID = firstBill.EID;
						buyBillInput.EFullName = firstBill.EFullName;
						buyBillInput.DID = firstBill.DID;
						buyBillInput.DFullName = firstBill.DFullName;
					}
					else
					{
						//如果不包含eid且设置了转入单的第二部门。那么就赋值为转入单的第二部门
						buyBillInput.EID = (!groupKey.Contains("eid") && input.EID > 0) ? input.EID : firstBill.EID;
						buyBillInput.EFullName = (!groupKey.Contains("eid") && input.EID > 0) ? input.EFullName : firstBill.EFullName;
						buyBillInput.DID = (!groupKey.Contains("did") && input.DID > 0) ? input.DID : firstBill.DID;
						buyBillInput.DFullName = (!groupKey.Contains("did") && input.DID > 0) ? input.DFullName : firstBill.DFullName;
					}

					//生成货位信息
					if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUYORDER_VCHTYPE).ToString()) != 1)
						cargo = appService.GetDefaultCargo((int)buyBillInput.KInID);

					// This 0 is overwritten below by UserInfoSetting.SID.
					buyBillInput.SID = 0;
					//采购单调入采购入库
					buyBillInput.BillType = BillType.BUYORDER_VCHTYPE;
					// The -1 bill number and the Draft flag mark this as a new, unsaved draft
					// rather than an edit of an existing bill.
					buyBillInput.BillNumberId = -1;
					buyBillInput.ImportType = (int)ImportTypeEnum.GenerateBill;
					//预付款金额为转入单据中的合计付款/自付金额

					buyBillInput.PrePriceNum = firstBill.PrePriceNum;
					buyBillInput.BillDate = DateTime.Now.FormatCN();
					buyBillInput.SID = UserInfoSetting.SID;
					buyBillInput.SFullName = UserInfoSetting.SFullName;
					buyBillInput.CID = firstBill.CID;
					buyBillInput.Rate = firstBill.CRate;
					buyBillInput.Maker = SessionManager.EID;
					buyBillInput.MakerName = SessionManager.UserName;
					buyBillInput.Discount = UserConfigSetting.ZekouValue;
					buyBillInput.Tax = UserConfigSetting.Alltaxrate;
					buyBillInput.Draft = true;
					//生成时用到的关联信息
					buyBillInput.FromBillNumberID = (int)firstBill.BillNumberID;
					buyBillInput.FromBillType = firstBill.BillType;
					//功能说明与增加备注中的固定内容
					buyBillInput.Comment = "";
					int showOrder = 0;
					// Takes this page's slice of the group. ShowOrder and __RowIndex restart at 0
					// on each page.
					foreach (GenBuyBillOutput item in grouDetails.Skip(j * gridCount).Take(gridCount))
					{
						BuyBillInputDetail detail =
							mapper.Map<BuyBillInputDetail>(item);
						// The From* and Order* fields keep the link back to the source line.
						// BillNumberId and ID are then reset to 0 so that the detail is saved as a
						// new row.
						detail.FromBillNumberID = (int)item.BillNumberID;
						detail.FromBillType = item.BillType;
						detail.FromBillID = item.ID;
						detail.FromFailBillID = item.FailBillID;
						detail.OrderBillNumberID = item.OrderBillNumberID;
						detail.OrderBillType = item.OrderBillType;
						detail.OrderBillID = item.OrderBillID;
						detail.BillNumberId = 0;
						detail.BillType = BillType.BUYORDER_VCHTYPE;
						detail.ID = 0;
						detail.ShowOrder = showOrder;
						detail.__RowIndex = showOrder;
						
						detail.Draft = true;
						if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUYORDER_VCHTYPE).ToString()) != 1)
						{
							// The line's warehouse is forced to the bill's inbound warehouse. The
							// default cargo is copied only if the line's CargoKID already equals
							// that warehouse and a cargo was found.
							detail.KID = buyBillInput.KInID;
							detail.KFullName = buyBillInput.KInFullName;
							if (item.CargoKID == detail.KID && cargo != null)
							{
								detail.CargoID = cargo.CargoID;
								detail.CargoFullName = cargo.CargoFullName;
							}
						}
						details.Add(detail);
						showOrder++;
					}
					buyBillInput.Details = details;
					buyBillInputList.Add(buyBillInput);
				}
			}
		}

		/// <summary>
		/// Reads the saved index rows for the given bill numbers and type. The IDs are passed as
		/// one comma-joined string, which the query splits with dbo.f_split.
		/// </summary>
		private IEnumerable<BillBatchPassInfoDetail> GetGenBuyBillSavedData(IList<long> BillNumberid, BillType billType)
		{
			IEnumerable<BillBatchPassInfoDetail> datalist;
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				#region DataBase
				SqlDbParameters sqlDbParameters = new SqlDbParameters();
				sqlDbParameters.Add("@BillType", billType);
				sqlDbParameters.Add("@BillNumberIds", String.Join(",", BillNumberid));

				datalist = db.Query<BillBatchPassInfoDetail>("select * from Bill_BuyIndex where BillNumberID in(select t.a from dbo.f_split(@BillNumberIds,',') t) and BillType=@BillType", sqlDbParameters, null, true, null, CommandType.Text);
				#endregion
			}
			return datalist;
		}

		/// <summary>
		/// Builds one output item per metadata entry, in the order of the metadata list.
		/// </summary>
		private List<GenBillOutputPro> GetGenBuyBillResult(object metaData,
			IList<long> errorBillNumberID, IList<string> errorMsg)
		{
			List<GenBillOutputPro> results = new List<GenBillOutputPro>();
			List<BatchGenerateMetaData> buyBillMetaList = metaData as List<BatchGenerateMetaData>;

			foreach (BatchGenerateMetaData generateMetaData in buyBillMetaList)
			{
				GenBillOutputPro item = new GenBillOutputPro();
				// A message already on the entry is reported as Fail, and the error lists are not
				// consulted for it.
				if (!string.IsNullOrWhiteSpace(generateMetaData.Message))
				{
					item.Result = GenBillOutputStatus.Fail;
					item.data = generateMetaData.Message;
					results.Add(item);
					continue;
				}
				// Error IDs and messages are matched by position. For example, with IDs [101,205]
				// and messages ["a","b"], the entry for bill 205 gets "b". An ID with no message
				// at its position is left without one.
				if (errorBillNumberID.Count > 0)
				{
					long index = generateMetaData.BillNumberID;
					int pos = errorBillNumberID.IndexOf(index);
					if (pos != -1 && errorMsg.Count > pos)
						generateMetaData.Message = errorMsg.ElementAt(pos);
				}
				else if (errorMsg.Count > 0)
				{
					// When no error IDs are given but messages are, the first message is applied
					// to every remaining entry.
					generateMetaData.Message = errorMsg.FirstOrDefault();
				}
				// A message found through the error lists replaces the bill-code text in data, and
				// the status stays Success.
				if (!string.IsNullOrWhiteSpace(generateMetaData.Message))
				{
					item.IsOk = true;
					item.Result = GenBillOutputStatus.Success;
					item.data = generateMetaData.Message;
				}
				else
				{
					item.IsOk = true;
					item.data = "生成的采购入库单单据编号为:【" + generateMetaData.BillCode + "】";
					item.Result = GenBillOutputStatus.Success;
				}
				results.Add(item);
			}
			return results;
		}
	}
}
