/*
 * Builds the header custom-field values of one app bill for a given bill type. A single SQL batch
 * walks the header fields configured for that type. It copies each non-empty value from
 * Belrator_Billindex into the matching UD column of a temp table, then returns that table. The C#
 * side copies the one row into a UserDefineBillIndexDto, parsing the numeric and int columns on
 * the way. The nested TTERPSConfigData and GetWltS3GodNumberResData classes are plain data holders
 * with no behaviour of their own.
 */
namespace TelriDor.VelraLia.Invoker.WLT
{
	using global::System;
	using global::System.Data;
	using AutoMapper;
	using Galbenia.Dependency;
	using TelriDor.DbConnection;
	using TelriDor.Web.Models;
	using TelriDor.VelraLia.Dto;
	using TelriDor.VelraLia.Invoker.MainBill.Domain;
	using global::System.Web;
	using Newtonsoft.Json.Linq;
	using TelriDor.VelraLia.Invoker.Basic;
	using TelriDor.VelraLia.Dto.Input.System;
	using TelriDor.VelraLia.Dto.Input.BaseInfo;
	using TelriDor.VelraLia.Dto.Input.BillAudit;
	using TelriDor.Web.BillPublicService.UserDefine.Dto;
	using TelriDor.VelraLia.Dto.Input.MainBill;
	using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
	using TelriDor.Web.Manufacture.Core.Entitys;

	public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
	{

		#region Property


		#endregion

		#region public method

		/// <summary>
		/// 标准单据表头自定义项
		/// </summary>
		public UserDefineBillIndexDto BillHeadUserDefine(string ZTDBName, string AppBillID, int BillType)
		{
			// Stays at its defaults when the query returns no row, so callers always get a
			// non-null object.
			var userDefineBillIndexDto = new UserDefineBillIndexDto();//自定义项
			// The temp table holds at most one row for the bill header. UD1-15 and UD33-50 are
			// text, UD16-25 are numeric(28,8), UD26-31 are int and UD32 is a nullable datetime.
			// The parsing below depends on these types and on the defaults of '' and 0.
			var strsql = @"
                                    CREATE TABLE #UserDefine
                                    (
                                    [UD1] [nvarchar] (1000) DEFAULT (''),
                                    [UD2] [nvarchar] (1000) DEFAULT (''),
                                    [UD3] [nvarchar] (1000) DEFAULT (''),
                                    [UD4] [nvarchar] (1000) DEFAULT (''),
                                    [UD5] [nvarchar] (1000) DEFAULT (''),
                                    [UD6] [nvarchar] (1000) DEFAULT (''),
                                    [UD7] [nvarchar] (1000) DEFAULT (''),
                                    [UD8] [nvarchar] (1000) DEFAULT (''),
                                    [UD9] [nvarchar] (1000) DEFAULT (''),
                                    [UD10] [nvarchar] (1000) DEFAULT (''),
                                    [UD11] [nvarchar] (1000) DEFAULT (''),
                                    [UD12] [nvarchar] (1000) DEFAULT (''),
                                    [UD13] [nvarchar] (1000) DEFAULT (''),
                                    [UD14] [nvarchar] (1000) DEFAULT (''),
                                    [UD15] [nvarchar] (1000) DEFAULT (''),
                                    [UD16] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD17] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD18] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD19] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD20] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD21] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD22] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD23] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD24] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD25] [numeric] (28, 8)  DEFAULT ((0)),
                                    [UD26] [int]  DEFAULT ((0)),
                                    [UD27] [int]  DEFAULT ((0)),
                                    [UD28] [int]  DEFAULT ((0)),
                                    [UD29] [int]  DEFAULT ((0)),
                                    [UD30] [int]  DEFAULT ((0)),
                                    [UD31] [int]  DEFAULT ((0)),
                                    [UD32] [datetime] NULL,
                                    [UD33] [nvarchar] (1000)  DEFAULT (''),
                                    [UD34] [nvarchar] (1000)  DEFAULT (''),
                                    [UD35] [nvarchar] (1000)  DEFAULT (''),
                                    [UD36] [nvarchar] (1000)  DEFAULT (''),
                                    [UD37] [nvarchar] (1000)  DEFAULT (''),
                                    [UD38] [nvarchar] (1000)  DEFAULT (''),
                                    [UD39] [nvarchar] (1000)  DEFAULT (''),
                                    [UD40] [nvarchar] (1000)  DEFAULT (''),
                                    [UD41] [nvarchar] (1000)  DEFAULT (''),
                                    [UD42] [nvarchar] (1000)  DEFAULT (''),
                                    [UD43] [nvarchar] (1000)  DEFAULT (''),
                                    [UD44] [nvarchar] (1000)  DEFAULT (''),
                                    [UD45] [nvarchar] (1000)  DEFAULT (''),
                                    [UD46] [nvarchar] (1000)  DEFAULT (''),
                                    [UD47] [nvarchar] (1000)  DEFAULT (''),
                                    [UD48] [nvarchar] (1000)  DEFAULT (''),
                                    [UD49] [nvarchar] (1000)  DEFAULT (''),
                                    [UD50] [nvarchar] (1000)  DEFAULT ('')
                                    ) 

                                    DECLARE @sql NVARCHAR(4000);

                                    --循环读取字定义的字段数据
                                    DECLARE @FieldName VARCHAR(100);
                                    DECLARE @GraspField VARCHAR(100);
                                    DECLARE @DataType VARCHAR(100); 
                                    Declare UserFieldList cursor for 
                                    SELECT FieldName,GraspField,DataType FROM Belrator_BillUserField  wbuf
                                    INNER JOIN dbo.Belrator_BillNameGrasp wb ON wbuf.BillType=wb.BillType
                                    WHERE wb.BillTypeID=@BillTypeID AND HeadBody=1 AND SysRow=0;
                                    OPEN UserFieldList
                                    FETCH NEXT From UserFieldList INTO @FieldName,@GraspField,@DataType
                                    WHILE @@FETCH_STATUS = 0
                                    BEGIN	

	                                    IF( NOT EXISTS(SELECT 1 FROM #UserDefine ))
	                                    BEGIN
	                                    SET @sql='INSERT INTO #UserDefine('+@GraspField+') 
		                                    SELECT '+@FieldName+'
		                                    FROM dbo.Belrator_Billindex WB
		                                    WHERE WB.BillNumberID=@BillNumberID AND '+@FieldName+'<>'''' ';		
		                                    EXEC sp_executesql @sql, N'@BillNumberID NVARCHAR(4000)', @BillNumberID=@AppBillID;
	                                    END
	                                    ELSE
	                                    BEGIN
	                                    SET @sql='update #UserDefine set '+@GraspField+'='+@FieldName+'
			                                      FROM dbo.Belrator_Billindex WB
			                                      WHERE WB.BillNumberID=@BillNumberID AND '+@FieldName+'<>'''' ';
		                                    EXEC sp_executesql @sql, N'@BillNumberID NVARCHAR(4000)', @BillNumberID=@AppBillID;
	                                    END

                                    FETCH NEXT From UserFieldList INTO  @FieldName,@GraspField,@DataType
                                    END
                                    CLOSE UserFieldList
                                    DEALLOCATE UserFieldList

                                    SELECT * FROM #UserDefine
                                    ";

			// The custom-field tables are read from the database named by ZTDBName. The context is
			// disposed when the block ends.
			using (IDbContext dbContext = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
			{
				// Parameters are bound by name, so AppBillID and BillTypeID must match @AppBillID
				// and @BillTypeID in the SQL. The cast uses the enum type BillType, because the
				// int parameter of the same name hides the property here.
				DataTable dt = dbContext.QueryDataTable(strsql, new
				{
					AppBillID = AppBillID,
					BillTypeID = (BillType)BillType
				});
				// With no row, every configured field was empty, and the DTO is returned
				// unchanged.
				if (dt.Rows.Count > 0)
				{
					// In the batch, the cursor returns each configured header field of the bill
					// type, limited to HeadBody=1 and SysRow=0, as a Belrator_Billindex column
					// (FieldName) paired with a temp column (GraspField). The first field with a
					// non-empty value inserts the row, and every later one updates it; an empty
					// value inserts or changes nothing. For example, a field mapped to UD3 with
					// the value "A" puts "A" in UD3, which arrives here as BillDIY_Ud3. If two
					// fields map to the same UD column, the one fetched later overwrites the
					// earlier. The cursor has no ORDER BY, so that order is not fixed.
					userDefineBillIndexDto.BillDIY_Ud1 = dt.Rows[0]["UD1"].ToString();
					userDefineBillIndexDto.BillDIY_Ud2 = dt.Rows[0]["UD2"].ToString();
					userDefineBillIndexDto.BillDIY_Ud3 = dt.Rows[0]["UD3"].ToString();
					userDefineBillIndexDto.BillDIY_Ud4 = dt.Rows[0]["UD4"].ToString();
					userDefineBillIndexDto.BillDIY_Ud5 = dt.Rows[0]["UD5"].ToString();
					userDefineBillIndexDto.BillDIY_Ud6 = dt.Rows[0]["UD6"].ToString();
					userDefineBillIndexDto.BillDIY_Ud7 = dt.Rows[0]["UD7"].ToString();
					userDefineBillIndexDto.BillDIY_Ud8 = dt.Rows[0]["UD8"].ToString();
					userDefineBillIndexDto.BillDIY_Ud9 = dt.Rows[0]["UD9"].ToString();
					userDefineBillIndexDto.BillDIY_Ud10 = dt.Rows[0]["UD10"].ToString();
					userDefineBillIndexDto.BillDIY_Ud11 = dt.Rows[0]["UD11"].ToString();
					userDefineBillIndexDto.BillDIY_Ud12 = dt.Rows[0]["UD12"].ToString();
					userDefineBillIndexDto.BillDIY_Ud13 = dt.Rows[0]["UD13"].ToString();
					userDefineBillIndexDto.BillDIY_Ud14 = dt.Rows[0]["UD14"].ToString();
					userDefineBillIndexDto.BillDIY_Ud15 = dt.Rows[0]["UD15"].ToString();
					// Parse succeeds for unset columns because UD16-31 default to 0 instead of
					// NULL. A configured value that is not numeric fails in SQL Server when it is
					// written into the temp table, before it reaches this line.
					userDefineBillIndexDto.BillDIY_Ud16 = Decimal.Parse(dt.Rows[0]["UD16"].ToString());
					// The decimal read from a numeric(28,8) column keeps its eight decimal places.
					// ToString and Decimal.Parse both use the current culture, so the value
					// round-trips: a stored 12.5 comes back as 12.50000000.
					userDefineBillIndexDto.BillDIY_Ud17 = Decimal.Parse(dt.Rows[0]["UD17"].ToString());
					userDefineBillIndexDto.BillDIY_Ud18 = Decimal.Parse(dt.Rows[0]["UD18"].ToString());
					userDefineBillIndexDto.BillDIY_Ud19 = Decimal.Parse(dt.Rows[0]["UD19"].ToString());
					userDefineBillIndexDto.BillDIY_Ud20 = Decimal.Parse(dt.Rows[0]["UD20"].ToString());
					userDefineBillIndexDto.BillDIY_Ud21 = Decimal.Parse(dt.Rows[0]["UD21"].ToString());
					userDefineBillIndexDto.BillDIY_Ud22 = Decimal.Parse(dt.Rows[0]["UD22"].ToString());
					userDefineBillIndexDto.BillDIY_Ud23 = Decimal.Parse(dt.Rows[0]["UD23"].ToString());
					userDefineBillIndexDto.BillDIY_Ud24 = Decimal.Parse(dt.Rows[0]["UD24"].ToString());
					userDefineBillIndexDto.BillDIY_Ud25 = Decimal.Parse(dt.Rows[0]["UD25"].ToString());
					// UD26-31 are int columns, so a default of 0 arrives here as "0" and int.Parse
					// yields 0 for every unconfigured field. A configured value outside the int
					// range never gets this far, because the temp-table write fails first.
					userDefineBillIndexDto.BillDIY_Ud26 = int.Parse(dt.Rows[0]["UD26"].ToString());
					userDefineBillIndexDto.BillDIY_Ud27 = int.Parse(dt.Rows[0]["UD27"].ToString());
					userDefineBillIndexDto.BillDIY_Ud28 = int.Parse(dt.Rows[0]["UD28"].ToString());
					userDefineBillIndexDto.BillDIY_Ud29 = int.Parse(dt.Rows[0]["UD29"].ToString());
					userDefineBillIndexDto.BillDIY_Ud30 = int.Parse(dt.Rows[0]["UD30"].ToString());
					userDefineBillIndexDto.BillDIY_Ud31 = int.Parse(dt.Rows[0]["UD31"].ToString());
					// UD32 can be NULL, and DBNull.ToString() gives "", so an unset date comes
					// back as an empty string.
					userDefineBillIndexDto.BillDIY_Ud32 = dt.Rows[0]["UD32"].ToString();
					// UD33-50 go to the BillDisplay_ properties rather than BillDIY_. They are
					// text columns, copied as they are, with '' when unset.
					userDefineBillIndexDto.BillDisplay_Ud33 = dt.Rows[0]["UD33"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud34 = dt.Rows[0]["UD34"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud35 = dt.Rows[0]["UD35"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud36 = dt.Rows[0]["UD36"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud37 = dt.Rows[0]["UD37"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud38 = dt.Rows[0]["UD38"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud39 = dt.Rows[0]["UD39"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud40 = dt.Rows[0]["UD40"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud41 = dt.Rows[0]["UD41"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud42 = dt.Rows[0]["UD42"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud43 = dt.Rows[0]["UD43"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud44 = dt.Rows[0]["UD44"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud45 = dt.Rows[0]["UD45"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud46 = dt.Rows[0]["UD46"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud47 = dt.Rows[0]["UD47"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud48 = dt.Rows[0]["UD48"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud49 = dt.Rows[0]["UD49"].ToString();
					userDefineBillIndexDto.BillDisplay_Ud50 = dt.Rows[0]["UD50"].ToString();
					// Clearing the full-name counterparts of the int fields UD26-31 leaves only
					// the raw values from the app in the record.
					userDefineBillIndexDto.BillDIYFullname_Ud26 = "";
					userDefineBillIndexDto.BillDIYFullname_Ud27 = "";
					userDefineBillIndexDto.BillDIYFullname_Ud28 = "";
					userDefineBillIndexDto.BillDIYFullname_Ud29 = "";
					userDefineBillIndexDto.BillDIYFullname_Ud30 = "";
					userDefineBillIndexDto.BillDIYFullname_Ud31 = "";
				}
			}
			// The same DTO instance is returned whether or not a row was found. Only the
			// assignments above change it, all from row 0.
			return userDefineBillIndexDto;
		}

		#endregion

		/// <summary>
		/// A key/value pair for one configuration entry.
		/// </summary>
		public class TTERPSConfigData
		{
			/// <summary>
			/// ConfigKey and ConfigValue are plain strings with no checks, and either may be null.
			/// </summary>
			public string ConfigKey { get; set; }
			public string ConfigValue { get; set; }
		}

		/// <summary>
		/// Holds a single dogno value.
		/// </summary>
		public class GetWltS3GodNumberResData
		{
			/// <summary>
			/// By default Newtonsoft.Json serializes this property under the name dogno, in lower
			/// case, exactly as declared.
			/// </summary>
			public string dogno { get; set; }
		}
	}
}
