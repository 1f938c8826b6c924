/*
 * Test page that builds six fixed login users, lets a caller sign in as one of them without
 * credentials when the AcConfig:IsAcTest setting is on, and reports who the session provider sees
 * as logged in. Login copies the chosen user's tenant id, user id, connection string and model
 * into the ASP.NET session, which GetLoginUserInfo then reads back through the resolved
 * ISessionProvider. A separate web method draws a four-character check code onto a small GIF and
 * returns it as Base64.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using Ac.Core;
using Ac.Core.Session;
using Ac.Model.System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Test
{
    public class tenant : Page
    {
        // 界面初始化回调函数
        public override void Initialize( )
        {
            base.Initialize();
            // Exposes the same six users that Login indexes into, so a grid row's position lines
            // up with the userid a caller sends.
            Context["gridDataSource"] = InitData();
        }

        /// <summary>
        /// 启动者的值初始化
        /// </summary>
        [WebMethod]
        public string Login(IHashObject data )
        {
            // 不验证身份直接登录，只在测试模式（AcConfig:IsAcTest）下可用
            if (!GalbeniaWebSection.AppSettings.GetBool("AcConfig:IsAcTest"))
            {
                throw new Exception("测试登录只在测试模式下可用");
            }
            var index = data.GetValue<int>("userid", 0);
            // The userid is 1-based, so user 3 maps to list slot 2; a missing userid (default 0)
            // or any value outside 1–6 makes the list indexer throw.
            SetOpManageInfo(InitData()[index-1]);
            return "用户id：" + index + " 登陆";
        }
        /// <summary>
        /// 获取当前的登录者
        /// </summary>
        [WebMethod]
        public string GetLoginUserInfo()
        {
            ISessionProvider sessionProver = IocManager.Resolve<ISessionProvider>();
            // The "hh" pattern gives a 12-hour hour with no AM/PM marker.
            string result = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + "  ";
            LoginUserModel user = sessionProver.GetLoginUserInfo();
            if (user == null || user.UserID <= 0)
            {
                result += "未获取到当前用户信息";
                return result;
            }
            result += "登录用户：" + user.UserCode;
            return result;
        }
        /// <summary>
        /// 初始化的数据
        /// </summary>
        /// <returns></returns>
        private List<LoginUserModel> InitData()
        {
            List<LoginUserModel> tempLoginUserInfos = new List<LoginUserModel>();
            // Odd indexes share catalog S3_Demo and even ones S3_DemoB, so users 1, 3 and 5 hit
            // one database and 2, 4 and 6 the other, while AccountID (10, 20, …, 60) still differs
            // per user.
            for (int index = 1; index <= 6; index++)
            {
                //指向同一租户
                string dtSuffix = index % 2 == 1 ? "" : "B";

                LoginUserModel temp = new LoginUserModel()
                {
                    UserID = index,
                    AccountID=index*10,
                    UserCode = "User__"+index.ToString(),
                    FullName = "Tenant" + dtSuffix,
                    ConnectionString = string.Format("Data Source=localhost;User ID=sa;Password=YOUR_PASSWORD;Initial Catalog=S3_Demo{0};Persist Security Info=True;", dtSuffix)
                };
                tempLoginUserInfos.Add(temp);
            }
            return tempLoginUserInfos;
        }
        /// <summary>
        /// 设置operate管理信息
        /// </summary>
        /// <param name="loginInfo">登录信息</param>
        public void SetOpManageInfo(LoginUserModel loginInfo)
        {
            // The session keys written here are the state the session provider reads back in
            // GetLoginUserInfo.
            System.Web.HttpContext.Current.Session[S3SessionSettings.SessionTenantIdKey] = loginInfo.AccountID;
            System.Web.HttpContext.Current.Session[S3SessionSettings.SessionUserKey] = loginInfo.UserID;
            System.Web.HttpContext.Current.Session[S3SessionSettings.SessionConnectionKey] = loginInfo.ConnectionString;
            System.Web.HttpContext.Current.Session[S3SessionSettings.SessionUserInfo] = loginInfo;
        }

        #region 生成验证码相关
        /// <summary>
        /// 生成验证码
        /// </summary>
        /// <returns></returns>
        private string GenerateCheckCode()
        {
            int number;
            char code;
            string checkCode = String.Empty;

            System.Random random = new Random();

            for (int i = 0; i < 4; i++)
            {
                // Random.Next returns a non-negative value, so the modulo results below are never
                // negative.
                number = random.Next();

                // Parity picks the branch and also the character: an even number such as 48 gives
                // '8', so only even digits appear, and an odd number such as 37 gives 37 % 26 =
                // 11, 'L', so only every other letter from 'B' to 'Z' appears.
                if (number % 2 == 0)
                    code = (char)('0' + (char)(number % 10));
                else
                    code = (char)('A' + (char)(number % 26));

                checkCode += code.ToString();
            }

            return checkCode;
        }
        /// <summary>
        /// 创建验证码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string CreateCheckCodeImage( )
        {
            string checkCode = this.GenerateCheckCode();

            // Width is 12.5 pixels per character rounded up, so the four-character code gives a 50
            // by 22 bitmap.
            System.Drawing.Bitmap image = new System.Drawing.Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);
            Graphics g = Graphics.FromImage(image);

            try
            {
                //生成随机生成器

                Random random = new Random();



                //清空图片背景色

                g.Clear(Color.White);



                //画图片的背景噪音线
                int i;
                for (i = 0; i < 2; i++)
                {

                    int x1 = random.Next(image.Width);

                    int x2 = random.Next(image.Width);

                    int y1 = random.Next(image.Height);

                    int y2 = random.Next(image.Height);



                    g.DrawLine(new Pen(Color.Black), x1, y1, x2, y2);

                }

                Font font = new System.Drawing.Font("Arial", 12, (FontStyle.Bold | FontStyle.Italic));

                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height),

                 Color.Blue, Color.DarkRed, 1.2f, true);

                g.DrawString(checkCode, font, brush, 2, 2);



                //画图片的前景噪音点
                for (i = 0; i < 100; i++)
                {

                    int x = random.Next(image.Width);

                    int y = random.Next(image.Height);



                    // Passing a non-negative int as ARGB keeps alpha at 127 or below, so the noise
                    // dots are partly transparent.
                    image.SetPixel(x, y, Color.FromArgb(random.Next()));

                }

                //画图片的边框线
                g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);
                //保存图片数据
                MemoryStream stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                byte[] imageData = new byte[stream.Length];
                // Save leaves the stream positioned at its end, so it is rewound before the bytes
                // are copied out.
                stream.Position = 0;

                stream.Read(imageData, 0, (int)stream.Length);
                stream.Close();
                //页面输出图片
                return System.Convert.ToBase64String(imageData);
            }
            finally
            {
                // Runs whether drawing succeeds or throws, releasing the GDI+ graphics and bitmap
                // handles.
                g.Dispose();
                image.Dispose();
            }
        }
        #endregion
    }
}
