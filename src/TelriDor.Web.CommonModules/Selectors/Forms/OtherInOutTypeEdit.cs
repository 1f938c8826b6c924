/*
 * Drives the edit form for an other-inbound or other-outbound category. Initialize picks the label
 * and the allowed direction list from the bill type, then loads the existing record into Context
 * or blanks the fields for a new one. Save hands the posted DTO to a stored procedure that adds or
 * updates it. The finance setting decides which account table the loader reads and which Context
 * keys it fills.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
	/// <summary>
	/// 其他收支类型编辑
	/// </summary>
	public class OtherInOutTypeEdit : ParamsPagerController<OtherInOutTypeEditPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["billtype"] = pageParams.BillType;
            // Bill types other than these two leave atypelabel and inouttype unset; inouttype 0
            // means inbound and 1 outbound, the same codes the DTO uses.
            if (pageParams.BillType == (int)BillType.OTHERINBILLL_VCHTYPE)
            {
                Context["atypelabel"] = "入库项目：";
                Context["inouttype"] = "0";
            }
            else if (pageParams.BillType == (int)BillType.OTHEROUTBILL_VCHTYPE)
            {
                Context["atypelabel"] = "出库项目：";
                Context["inouttype"] = "1"; 
            }
            // A positive ID means editing an existing category, so its name and accounts are
            // loaded; zero or a negative ID opens an empty form.
            if (pageParams.ID > 0)
            {
                Context["id"] = pageParams.ID;
                GetOtherInOutTypeInfo(pageParams.ID, pageParams.BillType);
            }
            else
            {
                // Only the non-finance keys are blanked here, so acid and acfullname stay unset
                // for a new record even when finance is on.
                Context["id"] = 0;
                Context["fullname"] = "";
                Context["aid"] = "";
                Context["afullname"] = "";
                Context["aid1"] = "";
                Context["afullname1"] = "";
            }
            Context["InOutTypeList"] = getInOutTypeList(pageParams.BillType);
            Context["finance"] = UserConfigSetting.Finance;
            Context["accountlimit"] = Config.LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
        }

        /// <summary>
        /// Builds the value=text list for the direction dropdown: type 201 offers inbound or both,
        /// and any other type offers outbound or both, where 2 means both directions.
        /// </summary>
        string getInOutTypeList(int type)
        {
            string str = string.Empty;

            if (type == 201)
            {
                str = "0=入库,2=出入库";
            }
            else
            {
                str = "1=出库,2=出入库";
            }
            return str;
        }

        /// <summary>
        /// 其他收支类型对象
        /// </summary>
        public class OtherInOutTypeSaveDto
        {
            /// <summary>
            /// 编号
            /// </summary>
            public int ID { get; set; }
            /// <summary>
            /// 收支项目名称
            /// </summary>
            public string FullName { get; set; }
            /// <summary>
            /// 收支项目类型 , 0-入库 , 1-出库 , 2-出入库
            /// </summary>
            public int InOutType { get; set; }
            /// <summary>
            /// 出库科目 
            /// </summary>
            public int AID { get; set; }
            /// <summary>
            /// 入库科目
            /// </summary>
            public int AID1 { get; set; }
            /// <summary>
            /// 单据类型
            /// </summary>
            public int BillType { get; set; }
            /// <summary>
            /// 出库科目 
            /// </summary>
            public int ACID { get; set; }
            /// <summary>
            /// 入库科目
            /// </summary>
            public int ACID1 { get; set; }
        }

       

        /// <summary>
        /// Fills Context with the name and the two linked accounts of one category, found through a
        /// link row that matches the bill type or has InOutType 2.
        /// </summary>
        void GetOtherInOutTypeInfo(int ID, int BillType)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ID", ID);
                param.Add("@BillType", BillType);

                DataRow rowInOut;
                // With finance on, the accounts come from Ac_Bas_Account through AcOutID and
                // AcInID; otherwise from Ac_Items through AOutID and AInID. The left joins keep
                // the row even when an account is missing.
                if (UserConfigSetting.Finance)
                {
                    rowInOut = context.ExecuteFirstRowSQL(
                   @"
                    SELECT    O.FullName ,
                O.acoutid AcID ,
                A.FullName acfullname,
                O.acinid AcID1,
                A1.FullName acfullname1
      FROM      Sys_OtherInOutType O
                INNER JOIN Sys_OtherInOutType_BillType B ON O.ID = B.OtherInOutType
                LEFT JOIN Ac_Bas_Account A ON A.Id = O.AcOutID
                LEFT JOIN dbo.Ac_Bas_Account A1 ON A1.Id = O.AcInID
      WHERE     O.ID = @ID
                AND (B.BillType = @BillType OR B.InOutType = 2);
                ", param);
                }
                else
                {
                    rowInOut = context.ExecuteFirstRowSQL(
                   @"
                    SELECT    O.FullName ,
                O.AOutID AID ,
                A.FullName afullname,
                O.AInID AID1,
                A1.FullName afullname1
      FROM      Sys_OtherInOutType O
                INNER JOIN Sys_OtherInOutType_BillType B ON O.ID = B.OtherInOutType
                LEFT JOIN Ac_Items A ON A.AId = O.AOutID
                LEFT JOIN dbo.Ac_Items A1 ON A1.AId = O.AInID
      WHERE     O.ID = @ID
                AND (B.BillType = @BillType OR B.InOutType = 2);
                ", param);
                }
                // A DataRow looked up by name falls back to a case-insensitive match, so lowercase
                // keys find aliases such as FullName and AcID.
                Context["fullname"] = rowInOut["fullname"];

                if (UserConfigSetting.Finance)
                {
                    Context["acid"] = rowInOut["acid"];
                    Context["acfullname"] = rowInOut["acfullname"];
                    Context["acid1"] = rowInOut["acid1"];
                    Context["acfullname1"] = rowInOut["acfullname1"];

                    // The finance account values are copied to the aid keys as well, so a view
                    // that reads only aid and afullname still shows them.
                    Context["aid"] = rowInOut["acid"];
                    Context["afullname"] = rowInOut["acfullname"];
                    Context["aid1"] = rowInOut["acid1"];
                    Context["afullname1"] = rowInOut["acfullname1"];
                }
                else
                {
                    Context["aid"] = rowInOut["aid"];
                    Context["afullname"] = rowInOut["afullname"];
                    Context["aid1"] = rowInOut["aid1"];
                    Context["afullname1"] = rowInOut["afullname1"];
                }
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public string Save(OtherInOutTypeSaveDto dto)
        {
            // The message is chosen before the call: ID 0 reports an add, and any other ID reports
            // a modification.
            string result = (dto.ID == 0 ? "添加" : "修改") + "成功！";
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@ID", dto.ID);
                    param.Add("@FullName", dto.FullName);
                    param.Add("@InOutType", dto.InOutType);
                    param.Add("@AID", dto.AID);
                    param.Add("@AID1", dto.AID1);
                    param.Add("@acid", dto.ACID);
                    param.Add("@acid1", dto.ACID1);
                    param.Add("@BillType", dto.BillType);
                    // Both the item accounts and the finance accounts are passed on every save,
                    // whatever the finance setting.
                    context.ExecuteNonQueryProcedure("Web_OtherInOutTypeSaveOrUpdate", param);
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes the returned text with the exception message, so callers
                // must read the string to tell success from failure.
                result = (dto.ID == 0 ? "添加" : "修改") + "异常，" + ex.Message;
            }
            return result;
        }
    }
}
