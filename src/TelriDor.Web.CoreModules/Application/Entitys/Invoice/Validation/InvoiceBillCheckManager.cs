/*
 * Picks an invoice validator from the input's MakeOutMode once at construction and runs its
 * source-bill stop check on Execute. Mode 1 gets InvoiceBillWithBillValidator and mode 2 gets
 * InvoiceBillWithPTypeValidator; any other mode gets none, and Execute then returns null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation
{
    /// <summary>
    /// 发票单据管理对象
    /// </summary>
    public class InvoiceBillCheckManager
    {
        private int MakeoutMode { get; set; }
        private readonly Bill_InvoiceIndexInput input;
        private readonly IDbContext dbContext;
        //发票的单据管理
        private IInvoiceBillCheck childCheck = null;
        public InvoiceBillCheckManager(IDbContext dbContext, Bill_InvoiceIndexInput input)
        {
        this.dbContext = dbContext;
        this.input = input;
        // Reads input directly, so a null input throws here.
        this.MakeoutMode = input.MakeOutMode;
        // Must follow the three assignments above, because create reads MakeoutMode, dbContext and
        // input.
        this.childCheck = create();
        }
        //根据开票方式创建对象
        IInvoiceBillCheck create()
        {
            if (this.MakeoutMode==1)
            {
                return new InvoiceBillWithBillValidator(dbContext, input);
            }
            else if(this.MakeoutMode ==2)
            {
                return new InvoiceBillWithPTypeValidator(dbContext, input);
            }else
                return null;
        }
        /// <summary>
        /// 扩展接口
        /// </summary>
        public List<ValidationResult> Execute()
        {
            if (this.childCheck == null)
                return null;
            List<ValidationResult> results = new List<ValidationResult>();
            //实现操作类的单据状态检查，能否生成按订单生成的发票
            results = this.childCheck.CheckSourceBillIsStop();
            // Null comes back both when no validator exists and when the check yields null, so
            // callers get the same value in either case.
            if (results != null) return results;
            return null;
        }
    }
}
