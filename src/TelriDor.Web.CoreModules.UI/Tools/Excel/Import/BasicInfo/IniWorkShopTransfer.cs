/*
 * Imports opening workshop stock from spreadsheet rows. LoadVerify marks cells that hold forbidden
 * characters, then merges multi-row serial data into one record per item. SaveExcelData turns each
 * record into a model and checks its warehouse, product, numbers, dates and serials, adding a
 * ResultData for every sheet row. Models that pass are collected and given in one batch to
 * ImportIniWorkShop. That method builds two table-valued parameters and runs the stored procedures
 * in one transaction. Serials from rows already checked are kept in a list shared across rows, so
 * a later repeat is rejected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfoModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Config;


namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
/// <summary>
/// 期初库存导入
/// </summary>
public class IniWorkShopTransfer : BaseExcelTransfer, IExcelTransfer
{
	private int dropmode;
	/// <summary>
	/// Cast to BaseInfoCheckerKey and stored on _configInfo when saving.
	/// </summary>
	private int infoModel;
	/// <summary>
	/// 0 treats the Price column as a unit price and 1 as an amount. It picks the message label and
	/// decimal-place rule in IniCheck and is also passed to the stored procedure.
	/// </summary>
	private int priceType;

	/// <summary>
	/// Holds the bill type, checker key, price type and service flag. SaveExcelData sets these
	/// before the warehouse and product processors receive this object.
	/// </summary>
	protected ConfigInfo _configInfo = new ConfigInfo();

	public IniWorkShopTransfer(string connectionString, int dropmode, int infoModel = 0, int priceType = 0)
		: base(connectionString, "-1")
	{
		this.dropmode = dropmode;
		this.infoModel = infoModel;
		this.priceType = priceType;
	}

	/// <summary> 保存Excel数据</summary>
	public List<ResultData> SaveExcelData(List<IHashObject> excelData)
	{
		var importModels = new List<IniWorkShopModel>();
		List<ResultData> resultData = new List<ResultData>();
		// Must be set before WtypeProcess and PtypeProcess are built below, because they are given
		// this config.
		_configInfo.SetBillType(ExcelType.IniWorkShopInfo);
		_configInfo.BaseInfoKey = (BaseInfoCheckerKey) infoModel;
		_configInfo.ischeckservice = true;
		_configInfo.PriceType = priceType;
		int ErrorRowId = 0;
		string ErrMsg = string.Empty;
		int returnId = 0;
		// Running sheet-row offset: the row reported when an unexpected exception gives no row id.
		int ErrorRowIdInit = 0;
		// The local variable and the inherited IDbContext point to the same new context, which the
		// outer finally disposes.
		IDbContext dbContext = IDbContext = DbContextFacotry.Create();
		try
		{
			// Static list, reset at the start of each save.
			PtypeProcess.serialList = new List<string>();
			List<string> allSerialArray = new List<string>();
			foreach (var item in excelData)
			{
				var iniWorkShopModel = item.ToEntity<IniWorkShopModel>();
				try
				{
					// Reset per row so that a row passing every check reports ReturnID 0.
					returnId = 0;
					ErrorRowId = iniWorkShopModel.RowId;
					List<SerialInfo> serialArray = new List<SerialInfo>();
					//验证仓库
					WtypeProcess wtypeProcess = new WtypeProcess(IDbContext, _configInfo);
					// A non-empty message means the warehouse check failed. It becomes a
					// MessageException so the catch below records it for this row.
					ErrMsg = wtypeProcess.Process(iniWorkShopModel);
					if (!string.IsNullOrEmpty(ErrMsg))
					{
						throw new MessageException(ErrMsg);
					}
					//验证商品
					if (!string.IsNullOrEmpty(ErrMsg))
					{
						throw new MessageException(ErrMsg);
					}
					PtypeProcess ptypeProcess = new PtypeProcess(IDbContext, _configInfo);
					// Null means success. A non-null Result carries its own row id and message.
					Result ptypeError = ptypeProcess.PtypeInfo(iniWorkShopModel);
					if (ptypeError != null)
					{
						throw new MessageException(ptypeError.RowId, ptypeError.errorMsg);
					}
					//校验量本位币价字段是否填写正确
					IniCheck(iniWorkShopModel);
					//校验序列号
					Checkserial(iniWorkShopModel, allSerialArray, serialArray);
					// Only models that pass every check reach the database import.
					importModels.Add(iniWorkShopModel);
				}
				catch (MessageException ex)
				{
					// Validation failure: reported on the model's own RowId, with -2 marking the
					// failure.
					ErrMsg = "导入失败：" + ex.Message;
					ErrorRowId = iniWorkShopModel.RowId;
					returnId = -2;
				}
				catch (Exception ex)
				{
					ErrMsg = "导入失败：" + ex.Message;
					// Any other exception has no row id here; -1 is replaced with the running
					// offset in the finally block.
					ErrorRowId = -1;
					returnId = -2;
				}
				finally
				{
					// Example: if earlier items used 1 and 3 sheet rows, ErrorRowIdInit is 4, so
					// the failure is reported on row 4.
					if (ErrorRowId == -1)
					{
						ErrorRowId = ErrorRowIdInit;
					}
					ResultData result = new ResultData
					{
						RowID = ErrorRowId,
						ReturnID = returnId,
						ErrMsg = ErrMsg
					};
					resultData.Add(result);
					// Each serial row other than the one already reported gets its own result with
					// the same ReturnID. On failure it gets a generic validation-failed message.
					iniWorkShopModel.SerialList.ForEach(
						serialInfo =>
						{
							if (serialInfo.RowId != ErrorRowId)
							{
								ResultData result1 = new ResultData
								{
									RowID = serialInfo.RowId,
									ReturnID = returnId,
									ErrMsg = returnId == -2 ? "导入验证失败！" : "",
								};
								resultData.Add(result1);
							}
						});
					// An item with no serials uses one sheet row, otherwise one per serial. For
					// example, 3 serials move the offset by 3.
					ErrorRowIdInit += (iniWorkShopModel.SerialList.Count == 0) ? 1 : iniWorkShopModel.SerialList.Count;
				}
			}
			if (importModels.Count > 0)
			{
				// Runs once, after every row is checked. An exception thrown there leaves this
				// method after the context is disposed.
				string error = ImportIniWorkShop(importModels, IDbContext);
				if (!string.IsNullOrEmpty(error))
				{
					ErrMsg = error;
					returnId = -2;
				}
			}
		}
		finally
		{
			if (dbContext != null)
				dbContext.Dispose();
		}

		return resultData;
	}

	/// <summary>
	/// Checks one model's numbers and dates and throws MessageException on the first problem. It
	/// also sets an empty FloatQty to "0" so the later Convert calls in ImportIniWorkShop succeed.
	/// </summary>
	private void IniCheck(IniWorkShopModel data)
	{
		string pricedesc = priceType == 0 ? "单价" : "金额";
		//验证单价或金额
		if (string.IsNullOrEmpty(data.Price))
		{
			throw new MessageException(string.Format("没有填写{0}！",pricedesc));
		}
		// Allows an optional leading minus, digits, an optional dot and more digits. "12.5", "-3"
		// and "7." pass; "1e3" and ".5" fail.
		string pattern = @"^-?\d+\.?\d*$";
		if (!Regex.IsMatch(data.Price, pattern))
		{
			throw new MessageException($"“{pricedesc}”必须为数字类型！");
		}
		decimal price = Convert.ToDecimal(data.Price);
		//验证数量
		if (string.IsNullOrEmpty(data.Qty))
		{
			throw new MessageException("没有填写数量！");
		}
		// Qty has no pattern check. Non-numeric text makes Convert throw a FormatException, which
		// SaveExcelData's general catch reports on the offset row.
		decimal qty = Convert.ToDecimal(data.Qty);
		if (qty <= 0)
		{
			throw new MessageException("数量必须为正数！");
		}
		if (price < 0)
		{
			throw new MessageException(string.Format("{0}不能为负数！",pricedesc));
		}
		if (string.IsNullOrEmpty(data.FloatQty))
		{
			data.FloatQty = "0";
		}
		decimal floatQty = Convert.ToDecimal(data.FloatQty);
		#region 未启用生产日期、效期至时应该为空
		// A production or expiry date may be filled in only when the matching user setting enables
		// it.
		if (UserConfigSetting.IfUseProduceDate == false && !string.IsNullOrEmpty(data.ProduceDate))
		{
			throw new MessageException("商品没有启用生产日期，不应该填写生产日期！");
		}
		if (UserConfigSetting.IfUseValidDate == false && !string.IsNullOrEmpty(data.ValidDate))
		{
			throw new MessageException("商品没有启用效期至，不应该填写效期至！");
		}
		#endregion
		//日期格式验证
		#region 生产日期及有效期验证
		pattern =
			@"((^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(10|12|0?[13578])([-\/\.])(3[01]|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(11|0?[469])([-\/\.])(30|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(0?2)([-\/\.])(2[0-8]|1[0-9]|0?[1-9])$)|(^([2468][048]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([3579][26]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][13579][26])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][13579][26])([-\/\.])(0?2)([-\/\.])(29)$))";
		if (!Regex.IsMatch(data.ProduceDate, pattern) && !string.IsNullOrEmpty(data.ProduceDate))
		{
			throw new MessageException("生产日期请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");
		}
		if (!Regex.IsMatch(data.ValidDate, pattern) && !string.IsNullOrEmpty(data.ValidDate))
		{
			throw new MessageException("效期至请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");
		}
		#endregion

		// Supplies the per-type decimal-digit and maximum-value limits used below.
		CalculationProcess calculationProcess = new CalculationProcess(IDbContext, null);
		//数量小数位数
		CalculationProcess.NumberType qtyNumType = CalculationProcess.NumberType.QTY;
		//单价小数位数，与金额共用
		CalculationProcess.NumberType priceNumType = CalculationProcess.NumberType.PRICE;
		//数量
		if (!calculationProcess.CheckNumberLength(qty, qtyNumType, 0))
		{
			throw new MessageException($"数量小数位数大于{calculationProcess.GetDigitByType(qtyNumType)}位!");
		}
		if (!calculationProcess.CheckNumberSize(qty, qtyNumType))
		{
			throw new MessageException("数量大小超出系统允许最大范围!最大值为" + calculationProcess.GetMaxValeByType(qtyNumType));
		}
		//浮动数量
		if (!calculationProcess.CheckNumberLength(floatQty, qtyNumType, 0))
		{
			throw new MessageException($"浮动数量小数位数大于{calculationProcess.GetDigitByType(qtyNumType)}位!");
		}
		if (!calculationProcess.CheckNumberSize(floatQty, qtyNumType))
		{
			throw new MessageException("浮动数量大小超出系统允许最大范围!最大值为" + calculationProcess.GetMaxValeByType(qtyNumType));
		}
		//单价、金额
		if ((priceType == 0 && !calculationProcess.CheckNumberLength(price, priceNumType,
			0)) || priceType == 1 && !calculationProcess.CheckNumberLength(price,
			CalculationProcess.NumberType.AMOUNT, 0))
		{
			throw new MessageException(string.Format("{0}小数位数大于", pricedesc) + calculationProcess.GetDigitByType(priceNumType) + "位!");
		}
		if (!calculationProcess.CheckNumberSize(price, priceNumType))
		{
			throw new MessageException(string.Format("{0}大小超出系统允许最大范围!最大值为", pricedesc) + calculationProcess.GetMaxValeByType(priceNumType));
		}
		if (qty < 0)
		{
			throw new MessageException("车间不允许负库存，数量不能为负数！");
		}
		if (floatQty < 0)
		{
			throw new MessageException("车间不允许负库存，浮动数量不能为负数！");
		}
		string patternr1 = @"^\-+[0-9]+(\.[0-9]+)?$";
		if (Regex.IsMatch(price.ToString(), patternr1))
		{
			throw new MessageException(string.Format("{0}不能为负数！",pricedesc));
		}
	}
	/// <summary>
	/// Trims each serial in place and throws on a repeat within this item or among serials from
	/// earlier rows. Each serial is then added to both lists.
	/// </summary>
	private void Checkserial(IniWorkShopModel data, List<string> allSerialArray, List<SerialInfo> serialArray)
	{
		List<SerialInfo> serialList = data.SerialList;
		if (serialList != null && serialList.Count > 0)
		{
			for (int j = 0; j < serialList.Count; j++)
			{
				serialList[j].Serial = serialList[j].Serial.Trim();
				if (serialArray.Contains(serialList[j]) || allSerialArray.Contains(serialList[j].Serial))
				{
					throw new MessageException("序列号" + serialList[j].Serial + "出现重复");
				}
				serialArray.Add(serialList[j]);
				allSerialArray.Add(serialList[j].Serial);
			}
		}
	}
	/// <summary>
	/// Fills an item table with one row per model and a serial table with one row per serial,
	/// joined by a zero-based RowId. It calls gp_ImportIniWorkShopDT, and optionally the
	/// serial-detail procedure, inside one transaction. Any failure rolls back and is rethrown as
	/// MessageException; success returns an empty string.
	/// </summary>
	private string ImportIniWorkShop(List<IniWorkShopModel> excelData, IDbContext IDbContext)
	{
		IDbContext.BeginTransaction();
		// Column order must match the order of the j++ assignments below.
		string[] strArry = new string[]
			{
				"PId", "WID", "SID", "ItemId", "GoodsNumber", "ProduceDate", "ValidDate", "Qty", "NQty", "Price","RowId"
			};
		DataTable dt = new DataTable();
		for (int i = 0; i < strArry.Length; i++)
		{
			dt.Columns.Add(strArry[i]);
		}

		string[] strArryin = new string[]
			{
				"PId", "WID", "Serial", "Remarks1", "Remarks2", "RowId"
			};
		DataTable dtin = new DataTable();
		for (int i = 0; i < strArryin.Length; i++)
		{
			dtin.Columns.Add(strArryin[i]);
		}
		int RowId = 0;
		foreach (var gl in excelData)
		{
			var dr = dt.NewRow();
			int j = 0;
			decimal qty = Convert.ToDecimal(gl.Qty);
			decimal floatqty = Convert.ToDecimal(gl.FloatQty);
			int pid = gl.PID;
			string floatrate = GetFloatRate(pid);
			// When the product has a float unit and no float quantity was entered, it is derived:
			// qty 24 with rate 12 gives 2.
			if (!string.IsNullOrEmpty(floatrate) && floatqty == 0)
			{
				floatqty = qty / decimal.Parse(floatrate);
			}
			dr[strArry[j++]] = pid;
			dr[strArry[j++]] = gl.WID;
			dr[strArry[j++]] = UserInfoSetting.SID;
			dr[strArry[j++]] = gl.ItemID;
			dr[strArry[j++]] = gl.GoodsNumber.Trim();
			dr[strArry[j++]] = gl.ProduceDate.Trim();
			dr[strArry[j++]] = gl.ValidDate.Trim();
			dr[strArry[j++]] = qty;
			dr[strArry[j++]] = floatqty;
			dr[strArry[j++]] = gl.Price;
			dr[strArry[j++]] = RowId;

			dt.Rows.Add(dr);

			//序列号
			foreach (SerialInfo serialInfo in gl.SerialList)
			{
				var drin = dtin.NewRow();
				int k = 0;
				drin[strArryin[k++]] = pid;
				drin[strArryin[k++]] = gl.WID;
				drin[strArryin[k++]] = serialInfo.Serial.Trim();
				drin[strArryin[k++]] = serialInfo.Remarks1.Trim();
				drin[strArryin[k++]] = serialInfo.Remarks2.Trim();
				// Serial rows share their item's RowId, which goes up once per model at the end of
				// the loop.
				drin[strArryin[k++]] = RowId;
				dtin.Rows.Add(drin);
			}
			RowId++;
		}
		string reErrMsg = string.Empty;
		try
		{
			SqlDbParameters capareter = new SqlDbParameters();
			capareter.Add("@sid", UserInfoSetting.SID);
			capareter.Add("@items", dt);
			capareter.Add("@serialList", dtin);
			capareter.Add("@pricetype", priceType);
			IDbContext.Execute("gp_ImportIniWorkShopDT", capareter, IDbContext.Transaction,
				commandType: System.Data.CommandType.StoredProcedure);

			//新增保存车间期初序列号信息
			if (!UserConfigSetting.serialRelation)
			{
				var initPTypeSerialDetail = InitPTypeSerialDetail(excelData);
				if (initPTypeSerialDetail.Rows.Count > 0)
				{
					SqlDbParameters InitPtypeparameters = new SqlDbParameters();
					InitPtypeparameters.Add("@SID", UserInfoSetting.SID);
					InitPtypeparameters.Add("@InitPTypeSerial", initPTypeSerialDetail);
					IDbContext.Execute("GP_InsertInitWorkShopSerialDT", InitPtypeparameters, IDbContext.Transaction,
						commandType: System.Data.CommandType.StoredProcedure);
				}
			}
			IDbContext.Commit();
		}
		catch (Exception ex)
		{
			IDbContext.Rollback();
			throw new TelriDor.MessageException(ex.Message);
		}
		return reErrMsg;
	}

	//初始化车间期初导入序列号信息
	private DataTable InitPTypeSerialDetail(List<IniWorkShopModel> excelData)
	{
		// Same columns as the serial table in ImportIniWorkShop, but RowID here starts at 1 and
		// also goes up for models without serials.
		string[] strArry = new string[] { "PID", "WID", "Serial", "Remarks1", "Remarks2", "RowID" };
		DataTable dt = new DataTable();
		foreach (var sArry in strArry)
		{
			dt.Columns.Add(sArry);
		}
		int rowID = 0;
		foreach (var vTYPe in excelData)
		{
			rowID++;
			//序列号
			List<SerialInfo> serialList = vTYPe.SerialList;
			if (serialList != null && serialList.Count > 0)
			{
				foreach (SerialInfo serialInfo in serialList)
				{
					var drin = dt.NewRow();
					drin["PID"] = vTYPe.PID;
					drin["WID"] = vTYPe.WID;
					drin["Serial"] = serialInfo.Serial.Trim();
					drin["Remarks1"] = serialInfo.Remarks1.Trim();
					drin["Remarks2"] = serialInfo.Remarks2.Trim();
					drin["RowID"] = rowID;
					dt.Rows.Add(drin);
				}
			}
		}
		return dt;
	}

	/// <summary>
	/// Returns the unit rate of the product's float unit as a string. It returns empty when no
	/// product row is found, when FloatUID is empty or "0", or when the LEFT JOIN finds no unit
	/// row.
	/// </summary>
	private string GetFloatRate(int productID)
	{
		IDbContext =  IDbContext = DbContextFacotry.Create();
		try
		{
			string strFloatRate = string.Empty;
			//根据浮动单位提取浮动数量
			string SqlSelect = @"SELECT P.pid, P.FloatUID,UE1.UnitRate AS floatrate
                FROM(SELECT PID, FloatUID, SaleUnitId, BuyUnitId, StockUnitId, baseunitid
                 FROM dbo.Bas_PType WHERE PID = @ProductID) P
                LEFT JOIN dbo.Bas_PType_Unit_Assist UE1 ON p.FloatUID = UE1.UId AND P.pid
                 = UE1.PID";
			SqlDbParameters SqlParams = new SqlDbParameters();
			SqlParams.Add("@ProductID", productID);
			IHashObject dataItem = IDbContext.SelectFirstRow(SqlSelect, SqlParams);
			if (dataItem == null)
				return strFloatRate;
			if (string.IsNullOrEmpty(dataItem.GetValue("FloatUID", string.Empty)) ||
				dataItem.GetValue<string>("FloatUID") == "0")
			{
				return strFloatRate;
			}
			strFloatRate = dataItem.GetValue("floatrate", string.Empty);
			return strFloatRate;
		}
		finally
		{
			if (IDbContext != null)
				IDbContext.Dispose();
		}
	}

	/// <summary> 校验Excel中数据是否正确，将有关数据加入至excelData中</summary>
	public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
	{
		// Scans each row's cells in order. At the first cell with a forbidden character it writes
		// a message naming that column's caption into ErrMsg and stops scanning the row. Captions
		// are looked up by cell position, so columns must follow the table's column order.
		foreach (DataRow row in excelData.Rows)
		{
			var i = 0;
			foreach (var item in row.ItemArray)
			{
				if (item.ToString().Trim().Contains(@"\") || item.ToString().Trim().Contains(@"[") ||
					item.ToString().Trim().Contains(@"'") || item.ToString().Trim().Contains(@"<") ||
					item.ToString().Trim().Contains(@">") || item.ToString().Trim().Contains(@"×") ||
					item.ToString().Trim().Contains(@"&") || item.ToString().Trim().Contains("]") || item.ToString().Trim().Contains("%") || item.ToString().Trim().Contains("\""))
				{
					var columnName = columns[i].Caption;
					row["ErrMsg"] = "验证失败：" + columnName + @"中不能包含特殊字符[''""\<>×&]% ,不支持导入！";
					break;
				}
				++i;
			}
		}

		// Groups the sheet's serial rows into each record's SerialList.
		return ExcelDataConvert.MultiRowToSingleRow<SerialInfo>(excelData, "SerialList", ExcelType.IniWorkShopInfo);
	}

	/// <summary> Excel转换后</summary>
	public void AfterLoad()
	{
	}
}
}
