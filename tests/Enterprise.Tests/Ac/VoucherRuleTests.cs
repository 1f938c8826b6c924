/*
 * Checks rules that voucher and account jobs rest on. These are the attachment limits, amount
 * range and digits, the required-text length check, how the next account code is counted on, and
 * how financial parameter rows fill their settings object by key. Every check returns null when it
 * passes and a message naming the field otherwise.
 */
using System;
using System.Collections.Generic;
using Ac.Core.Cache;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Sdk.S3.Service.Utils;
using Models;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// Rules that voucher and account jobs rest on: attachments, amounts and their digits, the next
    /// account code, and the financial parameters that drive voucher numbering.
    /// </summary>
    public class VoucherRuleTests
    {
        /// <summary>
        /// Content is a zero-filled array of the given size, so only its length matters to the
        /// checks.
        /// </summary>
        private static Attach File(string name, int size) => new Attach { Name = name, Content = new byte[size] };

        [Fact]
        public void AttachmentsAreLimitedInCountNameAndSize()
        {
            // A null attachment list passes as having no attachments.
            Assert.Null(VerifyUtils.AttachProcess(null, 5));
            Assert.Null(VerifyUtils.AttachProcess(new[] { File("a.png", 10) }, 5));
            // The count is checked against the limit first. Messages number the attachments from
            // 1.
            Assert.Equal("附件限制数量为1,现总数量为2", VerifyUtils.AttachProcess(new[] { File("a", 1), File("b", 1) }, 1));
            Assert.Equal("附件1名称不能为空", VerifyUtils.AttachProcess(new[] { File("", 1) }, 5));
            Assert.Equal("附件1附件名称长度不能超过100", VerifyUtils.AttachProcess(new[] { File(new string('n', 101), 1) }, 5));
            Assert.Equal("附件2不存在或没有内容", VerifyUtils.AttachProcess(new[] { File("a", 1), File("b", 0) }, 5));
            // The limit is 15 * 1024 * 1024 bytes, and one byte over fails.
            Assert.Equal("附件1上传文件大小限制为15M", VerifyUtils.AttachProcess(new[] { File("a", 15 * 1024 * 1024 + 1) }, 5));
        }

        [Fact]
        public void AmountsMustLieInRangeWithNoMoreDigitsThanConfigured()
        {
            Assert.Null(BasicVerify.Range(1.23m, "汇率", 0, decimal.MaxValue, 2));
            Assert.Equal("汇率小数位数不能超过2位", BasicVerify.Range(1.234m, "汇率", 0, decimal.MaxValue, 2));
            // -1 lies below the minimum of 0.
            Assert.NotNull(BasicVerify.Range(-1m, "汇率", 0, decimal.MaxValue, 2));
            // A value of only whitespace counts as empty.
            Assert.Equal("科目编号不能为空", BasicVerify.Required(" ", "科目编号", 50));
            // Five characters are over the maximum length of 4.
            Assert.NotNull(BasicVerify.Required("12345", "科目编号", 4));
        }

        [Fact]
        public void NextAccountCodeCarriesAndKeepsItsWidth()
        {
            Assert.Equal("1002", "1001".EndAddOne());
            // 199 carries into 200, and the code keeps its width of 6 characters.
            Assert.Equal("100200", "100199".EndAddOne());
            // A full level wraps its suffix to zeros, which the account job reads as "no slot left".
            Assert.Equal("10000", "9999".EndAddOne());
        }

        [Fact]
        public void FinancialParameterRowsFillTheSettingsByKey()
        {
            // "voucherNoRule" still fills VoucherNoRule, and the unknown key NoSuchSetting is
            // passed over without error. The values 1 and 0 become true and false for the flag
            // settings.
            var setting = CacheFinancialParameterSetting.ToSetting(new List<Ac_Config_Financial_Parameter_Db>
            {
                new Ac_Config_Financial_Parameter_Db { ConfigKey = "voucherNoRule", ConfigValue = 2 },
                new Ac_Config_Financial_Parameter_Db { ConfigKey = "VoucherNoAtuoSupplement", ConfigValue = 1 },
                new Ac_Config_Financial_Parameter_Db { ConfigKey = "UseCashier", ConfigValue = 0 },
                new Ac_Config_Financial_Parameter_Db { ConfigKey = "NoSuchSetting", ConfigValue = 1 },
            });
            Assert.Equal(2, setting.VoucherNoRule);
            Assert.True(setting.VoucherNoAtuoSupplement);
            Assert.False(setting.UseCashier);
        }
    }
}
