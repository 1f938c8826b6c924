/*
 * Imports collection and payment item objects from spreadsheet rows. LoadVerify runs a pre-check
 * and turns the table into records. SaveExcelData copies each record into a DataTable and flags
 * fee rates that have too many decimals. It maps the sheet type to an item type code and sends
 * everything to GP_ItemObject_Import, whose result rows are returned. A validation error travels
 * in the error column instead of stopping the save.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
	public class ItemObjectImport : BaseExcelTransfer, IExcelTransfer
	{
		private int infomode;
		private int importmode;
		private int dropmode;
		private int exceltype;

		public ItemObjectImport(string connectionString, int importmode, int dropmode, int infomodel,int exceltype)
			: base(connectionString, "-1")
		{
			//ImportMode：导入模式  0 新增  1 更新
			this.importmode = importmode;
			//DropMode：导入后，Excel表格处理方式 0 拖尾   1让然保存
			this.dropmode = dropmode;
			//InfoModel：主信息处理方式    0：新增   1 更新   2如果存在就跳过
			infomode = infomodel;
			this.exceltype = exceltype;
		}
		/// <summary> Excel转换后</summary>
		public void AfterLoad()
		{
		}


		/// <summary> 校验Excel中数据是否正确，将有关数据加入至excelData中</summary>
		public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
		{
			return ExcelDataConvert.DataTabelToList(DataPreCheckWhole(excelData, columns));
		}

		/// <summary> 保存Excel数据</summary>
		public List<ResultData> SaveExcelData(List<IHashObject> excelData)
		{
			CalculationProcess calculationProcess = new CalculationProcess(IDbContext, null);
			//发票单价小数位数
			CalculationProcess.NumberType priceNumType = CalculationProcess.NumberType.INVOICE_PRICE;
			// The invoice-price decimal limit is used for the fee rate.
			int priceDecimalDigit = calculationProcess.GetDigitByType(priceNumType);
			//对Excel的数据进行验证

			#region 行处理
			string[] sArry = new string[] { "rowid", "pusercode", "usercode", "fullname", "name", "pycode", "objectinfo","comment", "error" };
			DataTable dtinfos = new DataTable();
			foreach (var sArryinfo in sArry)
			{
				DataColumn dc = new DataColumn(sArryinfo);
				dtinfos.Columns.Add(dc);
			}
			//对添加的方法的列设置数据类型
			DataColumn column = new DataColumn("feerate", typeof(decimal));
			dtinfos.Columns.Add(column);
			// Zero-based position of the record in the sheet.
			int rowID = 0;;
			foreach (var vTYPe in excelData)
			{
				// Keeps any message already set on the record unless the fee-rate check below
				// replaces it.
				string ErrMsg = vTYPe.GetValue("ErrMsg", string.Empty);
				DataRow dr = dtinfos.NewRow();
				dr["rowid"] = rowID;
				dr["pusercode"] = vTYPe["PUserCode"];
				dr["usercode"] = vTYPe["UserCode"];
				dr["fullname"] = vTYPe["FullName"];
				dr["name"] = vTYPe["Name"];
				dr["pycode"] = vTYPe["PyCode"];
				dr["comment"] = vTYPe["Comment"];
				dr["objectinfo"] = vTYPe["ObjectInfo"];
				// A missing fee rate becomes 0. With a 2-digit limit, 0.125 fails the check.
				decimal feeRate = vTYPe.GetValue("FeeRate", 0M);
				if (!CheckNumberLength(feeRate.ToString(), priceDecimalDigit))
				{
					ErrMsg = "验证失败：您填写的转款费率的小数位数大于" + priceDecimalDigit + "位！";
				}
				dr["feerate"] = feeRate;
				dr["error"] = ErrMsg;
				dtinfos.Rows.Add(dr);
				rowID++;
			}
			int collectioncountmodel = 1;//代收代付
			// Maps the sheet type to item type 1–4. Any other type keeps 1.
			switch (exceltype)
			{
				case (int)ExcelType.collectioncountInfo:
					collectioncountmodel = 1;
					break;
				case (int)ExcelType.paycountInfo:
					collectioncountmodel = 2;
					break;
				case (int)ExcelType.receiptcountInfo:
					collectioncountmodel = 3;
					break;
				case (int)ExcelType.paymentcountInfo:
					collectioncountmodel = 4;
					break;
			}

			#endregion
			// A fresh context is opened for the procedure call and disposed when the using block
			// ends.
			using (IDbContext = DbContextFacotry.Create())
			{
				SqlDbParameters parameters = new SqlDbParameters();
				parameters.Add("@infomode", infomode);//主信息处理方式 0：新增   1 更新   2如果存在就跳过
				parameters.Add("@dropmode", dropmode);//导入后的行处理模式 0 拖尾   1让然保存
				parameters.Add("@importmode", importmode);//导入模式  0 新增  1 更新
				parameters.Add("@itemtype", collectioncountmodel);//类型
				parameters.Add("@sid", UserInfoSetting.SID);
				parameters.Add("@TB_Itemobject_Base", dtinfos);
				return IDbContext.Query<ResultData>(
					"GP_ItemObject_Import",
					parameters,
					IDbContext.Transaction,
					true,
					commandType: System.Data.CommandType.StoredProcedure).ToList<ResultData>();
			}
		}


	}
}
