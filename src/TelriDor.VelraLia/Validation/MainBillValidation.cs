/*
 * For the two bill-submission API methods, rewrites the bill head's Explain text before
 * submission: it reads system settings from the account database named in the request and,
 * depending on whether the bill is new or edited, appends a timestamp, the user name and a fixed
 * tag. The result is written back into the request parameter, so later handlers see the changed
 * Explain.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.VelraLia.Validation
{
    /// <summary>
    /// 单据验证
    /// 生成单据验证
    /// </summary>
    public class MainBillValidation : IValidation
    {
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Static, so the Explain rewrite is serialized across every instance in the process.
        /// </summary>
        private static object lockObject = new object();
        public ValidationResult Validate(ApiParameter parameter)
        {
            var MethodName = parameter.s3PostParm.Method.ToString();
            if ((new string[2] { "fxvelralia.wltapi.submitbillofptype", "fxvelralia.wltapi.submitbillofmoney" }).Contains(MethodName))
            {
                string DBName = parameter.s3PostParm.ReqData.ZTDBName;
                string BillExplain = parameter.s3PostParm.ReqData.BillHeadData.Explain;
                string UserName = parameter.s3PostParm.ReqData.UserName;
                string IfEditBill = parameter.s3PostParm.ReqData.BillHeadData.IfEditBill;
                string EditBillNumberId = parameter.s3PostParm.ReqData.BillHeadData.EditBillNumberID;
                string BillType = parameter.s3PostParm.ReqData.BillHeadData.BillType;
                IDbContextFactory dbContextFactory = Manger.Resolve<IDbContextFactory>();
                using (var db = dbContextFactory.CreateString(DBName))
                {
                    string sql = "SELECT TOP 1 TypeValues FROM dbo.Belrator_Sysdata WHERE TypeName ='BillExplainAutoGenerate' AND Deleted ='0'";
                    var dr = db.SelectFirstRow(sql);
                    // A missing new-bill setting row aborts with an error before Explain is
                    // touched, even for edits.
                    if (dr == null) return new ValidationResult(ApiCode.Error, $"获取附加说明中自动生成提示人、提交时间信息失败");
                    lock (lockObject)
                    {
                        // Any value other than "1", including null, is handled as a new bill.
                        if (IfEditBill != "1")
                        {
                            if (dr.GetValue<string>("typevalues") == "是")
                            {
                                BillExplain = BillExplain + " 时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";业务员:" + UserName + ";【星河商务】开单生成";
                            }
                        }
                        else
                        {
                            //获取旧单的的附加说明
                            sql = "select Explain from V_BillIndexTable where BillNumberId=@BillNumberId and BillType=@BillType;";
                            var Explaindr = db.SelectFirstRow(sql, new { BillNumberId = EditBillNumberId, BillType = BillType });
                            // The old text is joined with no separator, so new "A" and old "B"
                            // give "AB"; if no old row is found, null is appended and Explain is
                            // unchanged.
                            BillExplain += Explaindr?.GetValue<string>("explain");
                            sql = "SELECT TOP 1 TypeValues FROM dbo.Belrator_Sysdata WHERE TypeName ='BillExplainAutoGenerateModifyInfo' AND Deleted ='0'";
                            var drmodify = db.SelectFirstRow(sql);
                            // A missing modify-setting row yields null here, so nothing is
                            // appended.
                            if (drmodify?.GetValue<string>("typevalues") == "是")
                            {
                                BillExplain = BillExplain + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 业务员:" + UserName + ";【星河商务】修改单据";
                            }
                        }
                        //把修改好的BillExplain存入
                        parameter.s3PostParm.ReqData.BillHeadData.Explain = BillExplain;
                    }
                }
            }
            // Other methods, and every path that reaches here, pass with an empty result.
            return ValidationResult.Empty;
        }
    }
}
