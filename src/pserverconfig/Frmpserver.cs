/*
 * Collects a database server, login, password and database name in a Windows form, tests a
 * connection with them and writes them through CreateConnFile as an encrypted connection file. Two
 * radio buttons choose the mode. In cloud mode the name is typed into a text box. In local mode
 * the name is picked from a drop-down filled with names that Dbhelp reads from the server. The
 * test, save, list-click and password-Enter handlers call Check before they reach the server, and
 * Check stops on an empty server or login and moves focus there. All state lives in the controls
 * themselves, so each handler reads the current values when it runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace pserverconfig
{
    public class Frmpserver : Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Button btnCancel;
        private Button btnEncrypt;
        private Button btnTest;
        private TextBox txtPwd;
        private Label label3;
        private TextBox txtUser;
        private Label label2;
        private TextBox txtServer;
        private Label label1;
        private Label dbLb;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label4;
        /// <summary>
        /// This is internal, unlike the other controls, so other code in the same assembly can
        /// reach the database list.
        /// </summary>
        internal ComboBox drp_master;
        private RadioButton type_rds;
        private RadioButton type_local;
        private TextBox txt_dbName;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private PictureBox pictureBox4;
        private PictureBox pictureBox3;

        public Frmpserver()
        {
            InitializeComponent();
            // Init must run after InitializeComponent because it sets values on controls that
            // InitializeComponent creates.
            Init();
        }

        private void Init()
        {
            // The designer already checks type_local, so setting it again raises no CheckedChanged
            // event and does not change which box is visible.
            type_local.Checked = true;
            type_rds.Checked = false;
            txtServer.Text = "127.0.0.1";
        }

     
        /// <summary>
        /// Returns true if any subkey of HKLM\SOFTWARE\Microsoft contains both "SQL" and "Server".
        /// The match is case-sensitive.
        /// </summary>
        private bool CheckSqlIsInstall()
        {
            //是否安装SQL Server软件 
            string path = @"SOFTWARE\Microsoft";
            bool result = false;
            RegistryKey key = Registry.LocalMachine;
            RegistryKey software = key.OpenSubKey(path);
            // Stops at the first match. For example, "Microsoft SQL Server" matches, while
            // "SQLNCLI" does not because it lacks "Server".
            foreach (string subkey in software.GetSubKeyNames())
            {
                if (subkey.Contains("SQL") && subkey.Contains("Server"))
                {
                    result = true;
                    break;
                }
            }
            key.Close();
            software.Close();
            return result;
        }

        /// <summary>
        /// 测试数据库连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTest_Click(object sender, EventArgs e)
        {
            // The name comes from the text box in both modes. In local mode that box is hidden, so
            // it is normally empty and the master fallback below applies.
            var dbName = txt_dbName.Text;
            if (string.IsNullOrWhiteSpace(dbName) && type_rds.Checked) {
                MessageBox.Show("主数据库名称不能为空");
                return;
            }

            if (type_local.Checked) {
                // In local mode only an exactly empty name falls back to master, so the test can
                // still log in to the server. A name of spaces is passed on as it is.
                dbName = (dbName == "" ? "master" : dbName);
            }

            // This runs after the name check, so a missing cloud name is reported before a missing
            // server or login.
            if (!Check())
            {
                return;
            }
            //连接到指定数据库
            bool open = Dbhelp.OpenConnection(this.txtServer.Text, this.txtUser.Text, this.txtPwd.Text, dbName);
            // Either result leaves the form open and saves nothing. Writing the file is left to
            // the encrypt button.
            if (open)
            {
                MessageBox.Show("数据库服务器测试连接成功！");
            }
            else
            {
                MessageBox.Show("数据库服务器测试连接失败！");
            }
        }

        /// <summary>
        /// 加密配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEncrypt_Click(object sender, EventArgs e)
        {
            if (!Check())
            {
                return;
            }

            // Cloud mode takes the name from the text box and local mode takes it from the
            // drop-down. The empty check below covers both modes.
            var dbName = type_rds.Checked ? txt_dbName.Text : drp_master.Text;
            if (string.IsNullOrWhiteSpace(dbName)) {
                MessageBox.Show("主数据库名称不能为空！");
                return;
            }

            //连接到指定数据库
            bool open = Dbhelp.OpenConnection(this.txtServer.Text, this.txtUser.Text, this.txtPwd.Text, dbName);
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // The {0} is left open here and is filled later with the success or failure word. The
            // missing-database line is formatted right away, so only that one placeholder is left
            // when the message is shown.
            builder.Append("数据配制文件加密{0}！");
            // A failed connection does not stop the save. It only adds a note that the database
            // may not exist yet, and the file is still written.
            if (!open)
            {
                // The note shows the name as entered, before the lower-casing and trimming applied
                // to the saved entity.
                builder.AppendFormat("\r\n\r\n请注意：服务器上不存在[{0}]数据库，请注意创建 ", dbName);
            }

            // Every field is trimmed, and the name is also lower-cased. For example, " MyDb "
            // becomes " mydb " and then "mydb", and a password loses its leading and trailing
            // spaces.
            var entity = new ConnectionEntity()
            {
                DBServer = this.txtServer.Text.Trim(),
                DBUserName = this.txtUser.Text.Trim(),
                DBPassword = this.txtPwd.Text.Trim(),
                DBName = dbName.ToLower().Trim()
            };

            CreateConnFile conn = new CreateConnFile(entity);
            // The entity is given to the constructor and Encrypt takes no arguments, so the entity
            // must be complete before construction. Only Encrypt's boolean result picks the word
            // put into the message.
            if (conn.Encrypt())
            {
                MessageBox.Show(string.Format(builder.ToString(), "成功"));
            }
            else
            {
                MessageBox.Show(string.Format(builder.ToString(), "失败"));
            }
        }

        /// <summary>
        /// 输入校验
        /// </summary>
        /// <returns></returns>
        private bool Check()
        {
            // Because of Trim, a value of only spaces counts as empty. The callers still pass the
            // untrimmed text on. The password is not checked, so an empty password passes.
            if (this.txtServer.Text.Trim() == "")
            {
                MessageBox.Show("数据库服务器不能为空！");
                this.txtServer.Focus();
                return false;
            }
            if (this.txtUser.Text.Trim() == "")
            {
                MessageBox.Show("登录账号不能为空！");
                this.txtUser.Focus();
                return false;
            }
            return true;
        }

        private void btnCancel_Click_1(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Unlike Check, this tests a single box and does not move focus, so the caller decides
        /// where focus goes next.
        /// </summary>
        private bool CheckEmpty(TextBox txtBoxItem)
        {
            if (txtBoxItem.Text.Trim().Trim() == "")
            {
                // Tag holds the field's display name, and a null Tag gives an empty name.
                MessageBox.Show(string.Format("{0}不能为空,请输入！", (txtBoxItem.Tag == null ? "" : txtBoxItem.Tag).ToString()));
                return false;
            }
            return true;
        }

        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through untouched. InitializeComponent attaches this handler to the
            // server, login and password boxes only.
            if (sender is TextBox && e.KeyCode == Keys.Enter)
            {
                TextBox txtBoxItem = (TextBox)sender;
                // Enter moves focus from server to login to password. Moving focus does not change
                // txtBoxItem, so only one branch runs per key press.
                if (txtBoxItem == txtServer)
                {
                    if (!CheckEmpty(txtBoxItem)) return;
                    txtUser.Focus();
                }
                if (txtBoxItem == txtUser)
                {
                    if (!CheckEmpty(txtBoxItem)) return;
                    txtPwd.Focus();
                }
                if (txtBoxItem == txtPwd)
                {
                    // Server and login are checked again here, because focus can reach the
                    // password box by mouse or Tab without passing the earlier Enter checks.
                    if (!Check())
                    {
                        txtPwd.Focus();
                        return;
                    }

                    try
                    {
                        // Pressing Enter in the password box loads the database names from the
                        // server and moves focus to the list. Any error is shown as its message.
                        var data = Dbhelp.OpenConnectionFxMaster(txtServer.Text, txtUser.Text, txtPwd.Text);
                        BindData(drp_master, data);
                        drp_master.Focus();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// DropDownList allows only names from the list. Each item is drawn 3 pixels below the top
        /// of its 18-pixel row.
        /// </summary>
        public  void BindData(ComboBox box, IList<string> data) {
            //可以开始设置
            box.ItemHeight = 18;//设置comboBox列表高度
            // The designer sets a 12-pixel item height and this list style. BindData replaces the
            // height with 18 and sets the style again on each call.
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            // OwnerDrawFixed makes the box raise DrawItem for each item instead of drawing the
            // text itself. Without the handler below, the items would show blank.
            box.DrawMode = DrawMode.OwnerDrawFixed;
            //绑定数据源
            box.DataSource = data;
           
            //draw的时候调用
            box.DrawItem += (object sender, DrawItemEventArgs e) => {
                // DrawItem can arrive with an index outside the list, for example -1 when nothing
                // is selected, so those calls are skipped.
                if (e.Index < 0 || e.Index >= box.Items.Count) return;
                var item = box.GetItemText(box.Items[e.Index]);
                e.DrawBackground();
                e.DrawFocusRectangle();
                // The text starts 3 pixels below the row top, so a row whose bounds start at Y=36
                // draws its text at Y=39. The brush uses the item's current fore color, so
                // selected rows follow the system colors.
                e.Graphics.DrawString(item, e.Font, new SolidBrush(e.ForeColor), e.Bounds.X, e.Bounds.Y + 3);
            };
        }

        /// <summary>
        /// Only the button that became checked acts. The name box and the list share one position,
        /// so one of them is shown at a time.
        /// </summary>
        private void type_rds_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is attached only to type_rds, so the cast always gets a RadioButton.
            var val = (sender as RadioButton).Checked;
            if (val) {
                txt_dbName.Visible = true;
                drp_master.Visible = false;
            }
        }

        private void type_local_CheckedChanged(object sender, EventArgs e)
        {
            // At start-up the list is visible and the text box hidden because of the designer
            // settings, not this handler. Checked is set there before the handler is attached.
            var val = (sender as RadioButton).Checked;
            if (val)
            {
                txt_dbName.Visible = false;
                drp_master.Visible = true;
            }
        }

        private void drp_master_DropDown(object sender, EventArgs e)
        {
           
        }

        private void drp_master_Click(object sender, EventArgs e)
        {
            // The list is cleared first, so it stays empty if validation fails or the query
            // throws, instead of showing names from an earlier server.
            drp_master.DataSource = null;
            if (!Check())
            {
                return;
            }

            try
            {
                // Each click queries the server again, so the list matches the server, login and
                // password currently entered.
                var data = Dbhelp.OpenConnectionFxMaster(txtServer.Text, txtUser.Text, txtPwd.Text);
               BindData(this.drp_master, data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, and the base Form then
            // releases the controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, puts them all inside groupBox1 and wires the click, key and
        /// checked-changed handlers. Layout is suspended until all properties are set. txt_dbName
        /// and drp_master share the position (113, 162), which is why the mode handlers show only
        /// one of them at a time.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frmpserver));
            this.groupBox1 = new GroupBox();
            this.pictureBox3 = new PictureBox();
            this.pictureBox4 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.pictureBox1 = new PictureBox();
            this.type_rds = new RadioButton();
            this.type_local = new RadioButton();
            this.drp_master = new ComboBox();
            this.label4 = new Label();
            this.dbLb = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.btnCancel = new Button();
            this.btnEncrypt = new Button();
            this.btnTest = new Button();
            this.txtPwd = new TextBox();
            this.label3 = new Label();
            this.txtUser = new TextBox();
            this.label2 = new Label();
            this.txtServer = new TextBox();
            this.label1 = new Label();
            this.txt_dbName = new TextBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBox3);
            this.groupBox1.Controls.Add(this.pictureBox4);
            this.groupBox1.Controls.Add(this.pictureBox2);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.type_rds);
            this.groupBox1.Controls.Add(this.type_local);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.dbLb);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.btnCancel);
            this.groupBox1.Controls.Add(this.btnEncrypt);
            this.groupBox1.Controls.Add(this.btnTest);
            this.groupBox1.Controls.Add(this.txtPwd);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtUser);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtServer);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txt_dbName);
            this.groupBox1.Controls.Add(this.drp_master);
            this.groupBox1.Location = new Point(6, 19);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(355, 258);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "数据库连接配置";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = ((Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new Point(83, 76);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(24, 24);
            this.pictureBox3.TabIndex = 54;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = ((Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new Point(83, 159);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new Size(24, 24);
            this.pictureBox4.TabIndex = 55;
            this.pictureBox4.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new Point(83, 117);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(24, 24);
            this.pictureBox2.TabIndex = 53;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(83, 36);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(24, 24);
            this.pictureBox1.TabIndex = 52;
            this.pictureBox1.TabStop = false;
            // 
            // type_rds
            // 
            this.type_rds.AutoSize = true;
            this.type_rds.Location = new Point(218, 19);
            this.type_rds.Name = "type_rds";
            this.type_rds.Size = new Size(71, 16);
            this.type_rds.TabIndex = 50;
            this.type_rds.TabStop = true;
            this.type_rds.Text = "云数据库";
            this.type_rds.UseVisualStyleBackColor = true;
            this.type_rds.CheckedChanged += new EventHandler(this.type_rds_CheckedChanged);
            // 
            // type_local
            // 
            this.type_local.AutoSize = true;
            this.type_local.Checked = true;
            this.type_local.Location = new Point(113, 19);
            this.type_local.Name = "type_local";
            this.type_local.Size = new Size(47, 16);
            this.type_local.TabIndex = 49;
            this.type_local.TabStop = true;
            this.type_local.Text = "本机";
            this.type_local.UseVisualStyleBackColor = true;
            this.type_local.CheckedChanged += new EventHandler(this.type_local_CheckedChanged);
            // 
            // drp_master
            // 
            this.drp_master.DropDownStyle = ComboBoxStyle.DropDownList;
            this.drp_master.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.drp_master.FormattingEnabled = true;
            this.drp_master.ItemHeight = 12;
            this.drp_master.Location = new Point(113, 162);
            this.drp_master.Name = "drp_master";
            this.drp_master.Size = new Size(175, 20);
            this.drp_master.TabIndex = 4;
            this.drp_master.DropDown += new EventHandler(this.drp_master_DropDown);
            this.drp_master.Click += new EventHandler(this.drp_master_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.Red;
            this.label4.Location = new Point(294, 166);
            this.label4.Name = "label4";
            this.label4.Size = new Size(35, 12);
            this.label4.TabIndex = 47;
            this.label4.Text = "*必填";
            // 
            // dbLb
            // 
            this.dbLb.AutoSize = true;
            this.dbLb.Location = new Point(8, 165);
            this.dbLb.Name = "dbLb";
            this.dbLb.Size = new Size(77, 12);
            this.dbLb.TabIndex = 46;
            this.dbLb.Text = "主数据库名称";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = Color.Red;
            this.label8.Location = new Point(293, 124);
            this.label8.Name = "label8";
            this.label8.Size = new Size(35, 12);
            this.label8.TabIndex = 44;
            this.label8.Text = "*必填";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = Color.Red;
            this.label7.Location = new Point(293, 83);
            this.label7.Name = "label7";
            this.label7.Size = new Size(35, 12);
            this.label7.TabIndex = 43;
            this.label7.Text = "*必填";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = Color.Red;
            this.label6.Location = new Point(293, 42);
            this.label6.Name = "label6";
            this.label6.Size = new Size(35, 12);
            this.label6.TabIndex = 42;
            this.label6.Text = "*必填";
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = ((Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(260, 214);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(64, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "退   出";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click_1);
            // 
            // btnEncrypt
            // 
            this.btnEncrypt.BackgroundImage = ((Image)(resources.GetObject("btnEncrypt.BackgroundImage")));
            this.btnEncrypt.Location = new Point(172, 214);
            this.btnEncrypt.Name = "btnEncrypt";
            this.btnEncrypt.Size = new Size(69, 23);
            this.btnEncrypt.TabIndex = 6;
            this.btnEncrypt.Text = "加   密";
            this.btnEncrypt.UseVisualStyleBackColor = true;
            this.btnEncrypt.Click += new EventHandler(this.btnEncrypt_Click);
            // 
            // btnTest
            // 
            this.btnTest.BackgroundImage = ((Image)(resources.GetObject("btnTest.BackgroundImage")));
            this.btnTest.Location = new Point(32, 214);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new Size(114, 23);
            this.btnTest.TabIndex = 5;
            this.btnTest.Text = "服务器连接测试";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new Point(113, 120);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new Size(175, 21);
            this.txtPwd.TabIndex = 3;
            this.txtPwd.Tag = "登录口令";
            this.txtPwd.KeyDown += new KeyEventHandler(this.txtBox_KeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(33, 125);
            this.label3.Name = "label3";
            this.label3.Size = new Size(53, 12);
            this.label3.TabIndex = 27;
            this.label3.Text = "登录口令";
            // 
            // txtUser
            // 
            this.txtUser.Location = new Point(113, 79);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new Size(175, 21);
            this.txtUser.TabIndex = 2;
            this.txtUser.Tag = "登录账号";
            this.txtUser.KeyDown += new KeyEventHandler(this.txtBox_KeyDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(33, 82);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 12);
            this.label2.TabIndex = 25;
            this.label2.Text = "登录账号";
            // 
            // txtServer
            // 
            this.txtServer.Location = new Point(113, 38);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new Size(175, 21);
            this.txtServer.TabIndex = 1;
            this.txtServer.Tag = "数据库服务器";
            this.txtServer.KeyDown += new KeyEventHandler(this.txtBox_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 41);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 12);
            this.label1.TabIndex = 23;
            this.label1.Text = "数据库服务器";
            // 
            // txt_dbName
            // 
            this.txt_dbName.Location = new Point(113, 162);
            this.txt_dbName.Name = "txt_dbName";
            this.txt_dbName.Size = new Size(175, 21);
            this.txt_dbName.TabIndex = 51;
            this.txt_dbName.Visible = false;
            // 
            // Frmpserver
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(371, 291);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Frmpserver";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "管家婆 天通 ERP S系列 ● 数据库连接配置工具";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
