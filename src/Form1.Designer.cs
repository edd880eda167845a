namespace Pellano.Pic.Firmware.Updater
{
	partial class Form1
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.btnFlashMpfs = new System.Windows.Forms.Button();
			this.barFlashMpfsStatus = new System.Windows.Forms.ProgressBar();
			this.lblFlashMpfsStatus = new System.Windows.Forms.Label();
			this.btnFlashMain = new System.Windows.Forms.Button();
			this.barFlashMainStatus = new System.Windows.Forms.ProgressBar();
			this.lblFlashMainStatus = new System.Windows.Forms.Label();
			this.btnFlashBootup = new System.Windows.Forms.Button();
			this.barFlashBootupStatus = new System.Windows.Forms.ProgressBar();
			this.lblFlashBootupStatus = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabBoot = new System.Windows.Forms.TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.edtBootupFileName = new System.Windows.Forms.TextBox();
			this.btnSelectBootupImage = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.tabMain = new System.Windows.Forms.TabPage();
			this.label9 = new System.Windows.Forms.Label();
			this.edtMainFileName = new System.Windows.Forms.TextBox();
			this.btnSelectMainImage = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnPing = new System.Windows.Forms.Button();
			this.edtDeviceIp = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.edtWebAdminPasswd = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.edtWebAdminLogin = new System.Windows.Forms.TextBox();
			this.btnFlashStm = new System.Windows.Forms.Button();
			this.barFlashStmStatus = new System.Windows.Forms.ProgressBar();
			this.lblFlashStmStatus = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabBoot.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnFlashMpfs
			// 
			this.btnFlashMpfs.Enabled = false;
			this.btnFlashMpfs.Location = new System.Drawing.Point(7, 213);
			this.btnFlashMpfs.Name = "btnFlashMpfs";
			this.btnFlashMpfs.Size = new System.Drawing.Size(110, 27);
			this.btnFlashMpfs.TabIndex = 23;
			this.btnFlashMpfs.Text = "Обновить. Этап 2";
			this.btnFlashMpfs.UseVisualStyleBackColor = true;
			this.btnFlashMpfs.Click += new System.EventHandler(this.btnFlashMpfs_Click);
			// 
			// barFlashMpfsStatus
			// 
			this.barFlashMpfsStatus.Location = new System.Drawing.Point(123, 216);
			this.barFlashMpfsStatus.Name = "barFlashMpfsStatus";
			this.barFlashMpfsStatus.Size = new System.Drawing.Size(180, 23);
			this.barFlashMpfsStatus.TabIndex = 24;
			// 
			// lblFlashMpfsStatus
			// 
			this.lblFlashMpfsStatus.Location = new System.Drawing.Point(309, 220);
			this.lblFlashMpfsStatus.Name = "lblFlashMpfsStatus";
			this.lblFlashMpfsStatus.Size = new System.Drawing.Size(201, 20);
			this.lblFlashMpfsStatus.TabIndex = 25;
			this.lblFlashMpfsStatus.Text = "ERROR";
			// 
			// btnFlashMain
			// 
			this.btnFlashMain.Enabled = false;
			this.btnFlashMain.Location = new System.Drawing.Point(7, 180);
			this.btnFlashMain.Name = "btnFlashMain";
			this.btnFlashMain.Size = new System.Drawing.Size(110, 27);
			this.btnFlashMain.TabIndex = 23;
			this.btnFlashMain.Text = "Обновить. Этап 1";
			this.btnFlashMain.UseVisualStyleBackColor = true;
			this.btnFlashMain.Click += new System.EventHandler(this.btnFlashMain_Click);
			// 
			// barFlashMainStatus
			// 
			this.barFlashMainStatus.Location = new System.Drawing.Point(123, 182);
			this.barFlashMainStatus.Name = "barFlashMainStatus";
			this.barFlashMainStatus.Size = new System.Drawing.Size(180, 23);
			this.barFlashMainStatus.TabIndex = 24;
			// 
			// lblFlashMainStatus
			// 
			this.lblFlashMainStatus.Location = new System.Drawing.Point(309, 187);
			this.lblFlashMainStatus.Name = "lblFlashMainStatus";
			this.lblFlashMainStatus.Size = new System.Drawing.Size(201, 18);
			this.lblFlashMainStatus.TabIndex = 25;
			this.lblFlashMainStatus.Text = "ERROR";
			// 
			// btnFlashBootup
			// 
			this.btnFlashBootup.Enabled = false;
			this.btnFlashBootup.Location = new System.Drawing.Point(6, 183);
			this.btnFlashBootup.Name = "btnFlashBootup";
			this.btnFlashBootup.Size = new System.Drawing.Size(110, 27);
			this.btnFlashBootup.TabIndex = 23;
			this.btnFlashBootup.Text = "Обновить";
			this.btnFlashBootup.UseVisualStyleBackColor = true;
			this.btnFlashBootup.Click += new System.EventHandler(this.btnFlashBootup_Click);
			// 
			// barFlashBootupStatus
			// 
			this.barFlashBootupStatus.Location = new System.Drawing.Point(122, 185);
			this.barFlashBootupStatus.Name = "barFlashBootupStatus";
			this.barFlashBootupStatus.Size = new System.Drawing.Size(180, 23);
			this.barFlashBootupStatus.TabIndex = 24;
			// 
			// lblFlashBootupStatus
			// 
			this.lblFlashBootupStatus.Location = new System.Drawing.Point(308, 190);
			this.lblFlashBootupStatus.Name = "lblFlashBootupStatus";
			this.lblFlashBootupStatus.Size = new System.Drawing.Size(204, 18);
			this.lblFlashBootupStatus.TabIndex = 25;
			this.lblFlashBootupStatus.Text = "ERROR";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabBoot);
			this.tabControl1.Controls.Add(this.tabMain);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 124);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(629, 309);
			this.tabControl1.TabIndex = 127;
			// 
			// tabBoot
			// 
			this.tabBoot.Controls.Add(this.btnFlashBootup);
			this.tabBoot.Controls.Add(this.barFlashBootupStatus);
			this.tabBoot.Controls.Add(this.lblFlashBootupStatus);
			this.tabBoot.Controls.Add(this.label6);
			this.tabBoot.Controls.Add(this.edtBootupFileName);
			this.tabBoot.Controls.Add(this.btnSelectBootupImage);
			this.tabBoot.Controls.Add(this.label4);
			this.tabBoot.Location = new System.Drawing.Point(4, 22);
			this.tabBoot.Name = "tabBoot";
			this.tabBoot.Padding = new System.Windows.Forms.Padding(3);
			this.tabBoot.Size = new System.Drawing.Size(621, 283);
			this.tabBoot.TabIndex = 0;
			this.tabBoot.Text = "Обновление загрузчика";
			this.tabBoot.UseVisualStyleBackColor = true;
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label6.Location = new System.Drawing.Point(6, 6);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(609, 123);
			this.label6.TabIndex = 130;
			this.label6.Text = resources.GetString("label6.Text");
			// 
			// edtBootupFileName
			// 
			this.edtBootupFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.edtBootupFileName.Location = new System.Drawing.Point(6, 157);
			this.edtBootupFileName.Name = "edtBootupFileName";
			this.edtBootupFileName.Size = new System.Drawing.Size(573, 20);
			this.edtBootupFileName.TabIndex = 128;
			this.edtBootupFileName.WordWrap = false;
			// 
			// btnSelectBootupImage
			// 
			this.btnSelectBootupImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectBootupImage.Location = new System.Drawing.Point(585, 155);
			this.btnSelectBootupImage.Name = "btnSelectBootupImage";
			this.btnSelectBootupImage.Size = new System.Drawing.Size(30, 23);
			this.btnSelectBootupImage.TabIndex = 127;
			this.btnSelectBootupImage.Text = "...";
			this.btnSelectBootupImage.UseVisualStyleBackColor = true;
			this.btnSelectBootupImage.Click += new System.EventHandler(this.btnSelectBootupImage_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(8, 141);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(119, 13);
			this.label4.TabIndex = 126;
			this.label4.Text = "Прошивка загрузчика";
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.btnFlashStm);
			this.tabMain.Controls.Add(this.barFlashStmStatus);
			this.tabMain.Controls.Add(this.lblFlashStmStatus);
			this.tabMain.Controls.Add(this.label9);
			this.tabMain.Controls.Add(this.edtMainFileName);
			this.tabMain.Controls.Add(this.btnFlashMpfs);
			this.tabMain.Controls.Add(this.barFlashMpfsStatus);
			this.tabMain.Controls.Add(this.btnFlashMain);
			this.tabMain.Controls.Add(this.lblFlashMpfsStatus);
			this.tabMain.Controls.Add(this.barFlashMainStatus);
			this.tabMain.Controls.Add(this.btnSelectMainImage);
			this.tabMain.Controls.Add(this.lblFlashMainStatus);
			this.tabMain.Controls.Add(this.label5);
			this.tabMain.Location = new System.Drawing.Point(4, 22);
			this.tabMain.Name = "tabMain";
			this.tabMain.Padding = new System.Windows.Forms.Padding(3);
			this.tabMain.Size = new System.Drawing.Size(621, 283);
			this.tabMain.TabIndex = 1;
			this.tabMain.Text = "Обновление основной прошивки";
			this.tabMain.UseVisualStyleBackColor = true;
			// 
			// label9
			// 
			this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label9.Location = new System.Drawing.Point(6, 6);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(607, 126);
			this.label9.TabIndex = 133;
			this.label9.Text = resources.GetString("label9.Text");
			// 
			// edtMainFileName
			// 
			this.edtMainFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.edtMainFileName.Location = new System.Drawing.Point(7, 154);
			this.edtMainFileName.Name = "edtMainFileName";
			this.edtMainFileName.Size = new System.Drawing.Size(572, 20);
			this.edtMainFileName.TabIndex = 131;
			this.edtMainFileName.WordWrap = false;
			// 
			// btnSelectMainImage
			// 
			this.btnSelectMainImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectMainImage.Location = new System.Drawing.Point(585, 152);
			this.btnSelectMainImage.Name = "btnSelectMainImage";
			this.btnSelectMainImage.Size = new System.Drawing.Size(30, 23);
			this.btnSelectMainImage.TabIndex = 130;
			this.btnSelectMainImage.Text = "...";
			this.btnSelectMainImage.UseVisualStyleBackColor = true;
			this.btnSelectMainImage.Click += new System.EventHandler(this.btnSelectMainImage_Click);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8, 138);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(110, 13);
			this.label5.TabIndex = 129;
			this.label5.Text = "Основная прошивка";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnPing);
			this.groupBox1.Controls.Add(this.edtDeviceIp);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.edtWebAdminPasswd);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.edtWebAdminLogin);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(629, 124);
			this.groupBox1.TabIndex = 127;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Настройки";
			// 
			// btnPing
			// 
			this.btnPing.Location = new System.Drawing.Point(240, 17);
			this.btnPing.Name = "btnPing";
			this.btnPing.Size = new System.Drawing.Size(75, 23);
			this.btnPing.TabIndex = 127;
			this.btnPing.Text = "ping";
			this.btnPing.UseVisualStyleBackColor = true;
			this.btnPing.Click += new System.EventHandler(this.btnPing_Click);
			// 
			// edtDeviceIp
			// 
			this.edtDeviceIp.Location = new System.Drawing.Point(124, 19);
			this.edtDeviceIp.Name = "edtDeviceIp";
			this.edtDeviceIp.Size = new System.Drawing.Size(110, 20);
			this.edtDeviceIp.TabIndex = 117;
			this.edtDeviceIp.Text = "192.168.1.123";
			this.edtDeviceIp.WordWrap = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(209, 13);
			this.label3.TabIndex = 126;
			this.label3.Text = "Web учетка с правами администратора";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(93, 74);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 13);
			this.label1.TabIndex = 123;
			this.label1.Text = "Имя";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 22);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(110, 13);
			this.label8.TabIndex = 118;
			this.label8.Text = "IP адрес устройства";
			// 
			// edtWebAdminPasswd
			// 
			this.edtWebAdminPasswd.Location = new System.Drawing.Point(124, 97);
			this.edtWebAdminPasswd.Name = "edtWebAdminPasswd";
			this.edtWebAdminPasswd.Size = new System.Drawing.Size(110, 20);
			this.edtWebAdminPasswd.TabIndex = 124;
			this.edtWebAdminPasswd.Text = "admin";
			this.edtWebAdminPasswd.WordWrap = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(77, 100);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 125;
			this.label2.Text = "Пароль";
			// 
			// edtWebAdminLogin
			// 
			this.edtWebAdminLogin.Location = new System.Drawing.Point(124, 71);
			this.edtWebAdminLogin.Name = "edtWebAdminLogin";
			this.edtWebAdminLogin.Size = new System.Drawing.Size(110, 20);
			this.edtWebAdminLogin.TabIndex = 122;
			this.edtWebAdminLogin.Text = "admin";
			this.edtWebAdminLogin.WordWrap = false;
			// 
			// btnFlashStm
			// 
			this.btnFlashStm.Enabled = false;
			this.btnFlashStm.Location = new System.Drawing.Point(7, 246);
			this.btnFlashStm.Name = "btnFlashStm";
			this.btnFlashStm.Size = new System.Drawing.Size(110, 27);
			this.btnFlashStm.TabIndex = 134;
			this.btnFlashStm.Text = "Обновить. Этап 3";
			this.btnFlashStm.UseVisualStyleBackColor = true;
			this.btnFlashStm.Click += new System.EventHandler(this.btnFlashStm_Click);
			// 
			// barFlashStmStatus
			// 
			this.barFlashStmStatus.Location = new System.Drawing.Point(123, 249);
			this.barFlashStmStatus.Name = "barFlashStmStatus";
			this.barFlashStmStatus.Size = new System.Drawing.Size(180, 23);
			this.barFlashStmStatus.TabIndex = 135;
			// 
			// lblFlashStmStatus
			// 
			this.lblFlashStmStatus.Location = new System.Drawing.Point(309, 253);
			this.lblFlashStmStatus.Name = "lblFlashStmStatus";
			this.lblFlashStmStatus.Size = new System.Drawing.Size(201, 20);
			this.lblFlashStmStatus.TabIndex = 136;
			this.lblFlashStmStatus.Text = "ERROR";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 433);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "Pellano Device Firmware Updater";
			this.tabControl1.ResumeLayout(false);
			this.tabBoot.ResumeLayout(false);
			this.tabBoot.PerformLayout();
			this.tabMain.ResumeLayout(false);
			this.tabMain.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Button btnFlashMpfs;
		private System.Windows.Forms.ProgressBar barFlashMpfsStatus;
		private System.Windows.Forms.Label lblFlashMpfsStatus;
		private System.Windows.Forms.Button btnFlashMain;
		private System.Windows.Forms.ProgressBar barFlashMainStatus;
		private System.Windows.Forms.Label lblFlashMainStatus;
		private System.Windows.Forms.Button btnFlashBootup;
		private System.Windows.Forms.ProgressBar barFlashBootupStatus;
		private System.Windows.Forms.Label lblFlashBootupStatus;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabBoot;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox edtBootupFileName;
		private System.Windows.Forms.Button btnSelectBootupImage;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TabPage tabMain;
		private System.Windows.Forms.TextBox edtMainFileName;
		private System.Windows.Forms.Button btnSelectMainImage;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox edtDeviceIp;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox edtWebAdminPasswd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox edtWebAdminLogin;
		private System.Windows.Forms.Button btnPing;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button btnFlashStm;
		private System.Windows.Forms.ProgressBar barFlashStmStatus;
		private System.Windows.Forms.Label lblFlashStmStatus;
	}
}
