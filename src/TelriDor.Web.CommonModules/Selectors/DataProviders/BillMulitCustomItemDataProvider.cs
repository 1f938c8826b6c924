/*
 * Supplies the stock table for several custom items of one product, and the extra grid columns
 * that go with that table. Query calls Web_QueryMulitItemInfo and keeps the result in the table
 * field. ExpandColumns then reads that table's column names to build the Customer and customitem
 * column groups, so Query must run before ExpandColumns. The private helpers build SQL filter
 * fragments and look up the display names of custom items and item types. SetQueryParams updates
 * only some fields of the existing parameter object; the other fields keep the values given to the
 * constructor.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
	
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Text;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {

	[Serializable]
	public class BillMulitCustomItemDataProvider : MemoryDataProviderBase<BillCustomItemParam>, IPagerDataColumnExpands {

		/// <summary>
		/// Holds the result of the last Query so that ExpandColumns can read its column layout.
		/// Until Query runs it is an empty table with no columns.
		/// </summary>
		private System.Data.DataTable table = new DataTable();
		
		public BillMulitCustomItemDataProvider(BillCustomItemParam param): base(DbConnection.ConnectionUtils.GetSessionConnectionString, param, false) {
		}
		
		/// <summary>
		/// Builds extra conditions on the gq alias, each starting with " and ", so the result can
		/// be added after an existing WHERE clause. If no condition applies it returns an empty
		/// string. Example: type 2, WID 5, Costing not 3 and GoodsNumber A'1 give " and gq.wid= 5
		/// and gq.goodsnumber= 'A''1'".
		/// </summary>
		private string GenerateLatitudeCondtion(int type)
		{
		    var sbCondtion = new StringBuilder();
		    //type=1表示装货地点、仓位的筛选，2表示往来单位，3表示往来部门
		    if (type == 1)//装货地点和仓位
		    {
		        // Ids of zero or less mean "no filter", so no condition is added for them.
		        if (base.queryParams.KID > 0)
		        {
		            sbCondtion.Append(" and gq.kid= " + base.queryParams.KID + "" );
		        }
				//NOTE:STARTREGION:175|仓位
				//仓位是否开启
				if (base.queryParams.CargoId > 0 && UserConfigSetting.mngcargospace) {
					sbCondtion.Append(" and gq.cargoid= " + base.queryParams.CargoId + "" );
				}
				//ENDREGION
		    }
		    else if(type == 2)//往来单位
		    {
				//NOTE:STARTREGION:176|往来单位
				if (base.queryParams.WID > 0) {
					sbCondtion.Append(" and gq.wid= " + base.queryParams.WID + "" );
				}
				//ENDREGION
		    }
		    else if (type == 3)//往来部门
		    {
				//NOTE:STARTREGION:177|往来部门
				if (base.queryParams.DealBID > 0) {
					sbCondtion.Append(" and gq.dealbid= " + base.queryParams.DealBID + "" );
				}
				//ENDREGION
		    }
            // Costing mode 3 filters by the whole batch: production date, valid date, batch number
            // and cost price. This applies only when a batch cost price above zero is given. In
            // every other mode, only a batch number that is not empty is filtered on.
            if (UserConfigSetting.Costing == 3)
            {
				//NOTE:STARTREGION:178|成本计算（按批）
				if (base.queryParams.GoodsNumberCostPrice > 0) {
					// Single quotes are doubled so that a quote inside the value stays part of the
					// string literal. A null value becomes an empty string, which gives an
					// equality test against ''.
					sbCondtion.Append(" and gq.producedate= '" + base.queryParams.ProduceDate.AsEmptyIfNull().Replace("'", "''") + "'");
					sbCondtion.Append(" and gq.validdate= '" + base.queryParams.ValidDate.AsEmptyIfNull().Replace("'", "''") + "'");
					sbCondtion.Append(" and gq.goodsnumber= '" + base.queryParams.GoodsNumber.AsEmptyIfNull().Replace("'", "''") + "'");
					sbCondtion.Append(" and gq.goodscostprice= '" + base.queryParams.GoodsNumberCostPrice + "'");
				}
				//ENDREGION
            }
            else if(!string.IsNullOrEmpty(base.queryParams.GoodsNumber))
            {
				//NOTE:STARTREGION:179|批号（非按批）
				sbCondtion.Append(" and gq.goodsnumber= '" + base.queryParams.GoodsNumber.Replace("'", "''") + "'");
				//ENDREGION
            }

		    return sbCondtion.ToString();
		}

		/// <summary>
		/// The stored procedure receives every filter as a parameter, including the flags for the
		/// warehouse, workshop and outsourced stock on the books, and IsCombined.
		/// </summary>
		protected override DataTable Query() {

			var param = new SqlDbParameters();
			param.Add("@ItemTypeId", base.queryParams.ItemTypeId);
			param.Add("@PID", base.queryParams.PID);
			param.Add("@KID", base.queryParams.KID);
			param.Add("@Cargoid", base.queryParams.CargoId); //仓位专用
			param.Add("@WID", base.queryParams.WID);
			param.Add("@DealBid", base.queryParams.DealBID);
			param.Add("@GoodsNumberCostPrice", base.queryParams.GoodsNumberCostPrice);
			param.Add("@producedate", base.queryParams.ProduceDate);
			param.Add("@validdate", base.queryParams.ValidDate);
			param.Add("@goodsnumber", base.queryParams.GoodsNumber);
			param.Add("@ShowAccountQty", base.queryParams.ShowAccountQty); //是否显示仓库账面
			param.Add("@ShowWorkShopAccountQty", base.queryParams.ShowWorkShopAccountQty); //是否显示车间账面
			param.Add("@ShowAllotAccountQty", base.queryParams.ShowAllotAccountQty); //是否显示委外账面
			param.Add("@IsCombined", base.queryParams.IsCombined);
			param.Add("@MUID", base.queryParams.MUID);
			using (var db = this.DbContextFactory.Create()) {
				// Column names keep their original case here, because ExpandColumns matches them
				// against fixed suffixes.
				this.table = db.QueryDataTable("Web_QueryMulitItemInfo", param, null, null, System.Data.CommandType.StoredProcedure, false);
			}
			return table;
		}
		
		/// <summary>
		/// The layout it expects is column 1 for the customer, then groups of four columns per
		/// custom item from column 2 onward. Each group's first column name ends in the
		/// six-character suffix 单位账面库存.
		/// </summary>
		public void ExpandColumns(ColumnExpandInfoList list) {
			// When results are not combined, no column groups are added and the grid keeps only
			// its default columns.
			if (this.queryParams.IsCombined == 0) {
				//不合并往来单位或商品时不显示往来单位列和 商品列
				return;
			}
            list.Add(new ColumnExpandInfo()
            {
                Name = "Customer"
            });
			list.Add(new ColumnExpandInfo() { Name = "customitem" });
			// The loop covers every entry in the list, including entries added by earlier code.
			// Any entry named Customer or customitem is filled in.
			foreach (var x in list) {
				if (x.Name == "Customer") {
					//查询单位列名
                    var customerColName = this.table.Columns[1].ColumnName;
					x.Captions.Add(customerColName);
					x.DataFields.Add(customerColName);
				}
				if (x.Name == "customitem") {
					//查询自定义栏位列名
					var strCustomItemColName = "";
					// Steps by four, one custom item per group. Example: with 10 columns, i takes
					// the values 2 and 6, which gives two captions and eight data fields.
					for (int i = 2; i < this.table.Columns.Count; i += 4) {
                        strCustomItemColName = this.table.Columns[i].ColumnName;
						
						// Removes the six-character suffix. For example, a column named 红色单位账面库存
						// gives the caption 红色. A name shorter than six characters makes Substring
						// throw.
						strCustomItemColName = strCustomItemColName.Substring(0, strCustomItemColName.Length - 6);
						x.Captions.Add(strCustomItemColName);
						x.DataFields.Add(strCustomItemColName + "单位账面库存");
						x.DataFields.Add(strCustomItemColName + "单位车间库存");
						x.DataFields.Add(strCustomItemColName + "单位委外库存");
						//资料本身没有这一列所以就不要用了
						if (strCustomItemColName == "小计") {
							x.DataFields.Add("sumqty");
						} else {
							x.DataFields.Add(strCustomItemColName + "_qty");
						}
						
					}
				}
            }
        }

        /// <summary>
        /// Finds the items that the custom item type refers to and returns their full names as
        /// colname rows. It returns an empty list when there are none.
        /// </summary>
        private IHashObjectList GetExpandColumnNameCollection(int customId, int customitemform, IDbContext db)
        {
            var param = new SqlDbParameters();
            param.Add("@itemtypeid", customId);

            var currentIdList = db.Select("select referenceitemid from Bas_PType_Item where itemtypeid=@itemtypeid", param: param); ;

            if (currentIdList.Count <= 0)
            {
                return new HashObjectList();
            }

            var whereSql = new StringBuilder();
            for (int i = 0; i < currentIdList.Count; i++)
            {
                param.Add(string.Format("@referenceitemid{0}", i),
                    currentIdList[i].GetValue("referenceitemid", "").Split('я')[1]);
                // Each id gets its own numbered parameter, so the ids are never put into the SQL
                // text.
                whereSql.Append(string.Format("itemid=@referenceitemid{0} or ", i));
            }
            // Example: two ids give "itemid=@referenceitemid0 or itemid=@referenceitemid1 or ".
            // The trailing four-character " or " is removed before the select.
            if (whereSql.Length <= 4)
            {
                return new HashObjectList();
            }
            return db.Select(string.Format("select fullname as colname  from  Bas_PType_Item where {0}",
                whereSql.Remove(whereSql.Length - 4, 4).ToString()), param: param);
        }

	    /// <summary>
	    /// Returns a hash with one key, itemname. Its value is the full name of the referenced
	    /// parent item type and the full name of the child type, joined with a backslash, for
	    /// example Parent\Child. The hash stays empty when there is no reference.
	    /// </summary>
	    private IHashObject GetItemTypeExpandColumnName(int customId,int customitemform, IDbContext db) {
	        var hash = new HashObject();
            var param = new SqlDbParameters();
            param.Add("@itemtypeid", customId);
	        var currentId =
	            db.SelectFirstRow("select referenceitemtypeid from Bas_PType_Itemtype where itemtypeid=@itemtypeid",
	                param: param);
	        // A missing row or a blank reference means the item type has no reference, so no
	        // lookup is made.
	        if (currentId == null || string.IsNullOrWhiteSpace(currentId.GetValue("referenceitemtypeid","")))
	        {
	            return hash;
	        }
	        var currenId = currentId.GetValue("referenceitemtypeid", "");
	        // The reference holds two item type ids around the separator character: the first is
	        // looked up as the left name and the second as the right name.
	        param.Add("@itemtypeid0", currenId.Split('я')[0]);
	        param.Add("@itemtypeid1", currenId.Split('я')[1]);
	        hash["itemname"] = db.QueryFirstOrDefault<string>("select fullname as itemname  from  Bas_PType_Itemtype where itemtypeid=@itemtypeid0", param: param)
	                +"\\"
	                +db.QueryFirstOrDefault<string>("select fullname as colname  from  Bas_PType_Itemtype where itemtypeid=@itemtypeid1", param: param);
            return hash;
	    }

	    /// <summary>
	    /// Only the "all" flag, the name filter and the three stock-on-books flags are copied. A
	    /// null name filter is stored as an empty string.
	    /// </summary>
	    public override void SetQueryParams(BillCustomItemParam queryParams)
        {
            base.queryParams.IsAll = queryParams.IsAll;
            base.queryParams.FullNameValue = queryParams.FullNameValue.AsEmptyIfNull();
			base.queryParams.ShowAccountQty = queryParams.ShowAccountQty;
			base.queryParams.ShowAllotAccountQty = queryParams.ShowAllotAccountQty;
			base.queryParams.ShowWorkShopAccountQty = queryParams.ShowWorkShopAccountQty;
        }
	}
}
