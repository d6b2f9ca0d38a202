namespace UpdateApp
{
    partial class FrmAutoUpdate
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        //子组件申明
        //
        private void InitializeComponent()
        {
            this.Btn_Update = new System.Windows.Forms.Button();
            this.Grp_Version = new System.Windows.Forms.GroupBox();
            this.lbl_文件名称 = new System.Windows.Forms.Label();
            this.lbl_最新版本 = new System.Windows.Forms.Label();
            this.lbl_当前版本 = new System.Windows.Forms.Label();
            this.Lbl_Down = new System.Windows.Forms.Label();
            this.Pro_Bar = new System.Windows.Forms.ProgressBar();
            this.Lbl_Version1 = new System.Windows.Forms.Label();
            this.Lbl_Version2 = new System.Windows.Forms.Label();
            this.Grp_Version.SuspendLayout();
            this.SuspendLayout();
            // 
            // Btn_Update
            // 
            this.Btn_Update.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_Update.Location = new System.Drawing.Point(302, 151);
            this.Btn_Update.Name = "Btn_Update";
            this.Btn_Update.Size = new System.Drawing.Size(80, 25);
            this.Btn_Update.TabIndex = 6;
            this.Btn_Update.Text = "开始升级";
            this.Btn_Update.UseVisualStyleBackColor = true;
            this.Btn_Update.Click += new System.EventHandler(this.Btn_Update_Click);
            // 
            // Grp_Version
            // 
            this.Grp_Version.Controls.Add(this.lbl_文件名称);
            this.Grp_Version.Controls.Add(this.lbl_最新版本);
            this.Grp_Version.Controls.Add(this.lbl_当前版本);
            this.Grp_Version.Controls.Add(this.Lbl_Down);
            this.Grp_Version.Controls.Add(this.Pro_Bar);
            this.Grp_Version.Controls.Add(this.Lbl_Version1);
            this.Grp_Version.Controls.Add(this.Lbl_Version2);
            this.Grp_Version.Location = new System.Drawing.Point(3, 5);
            this.Grp_Version.Name = "Grp_Version";
            this.Grp_Version.Size = new System.Drawing.Size(388, 140);
            this.Grp_Version.TabIndex = 5;
            this.Grp_Version.TabStop = false;
            // 
            // lbl_文件名称
            // 
            this.lbl_文件名称.AutoSize = true;
            this.lbl_文件名称.Location = new System.Drawing.Point(74, 81);
            this.lbl_文件名称.Name = "lbl_文件名称";
            this.lbl_文件名称.Size = new System.Drawing.Size(59, 12);
            this.lbl_文件名称.TabIndex = 1;
            this.lbl_文件名称.Text = "         ";
            // 
            // lbl_最新版本
            // 
            this.lbl_最新版本.AutoSize = true;
            this.lbl_最新版本.Location = new System.Drawing.Point(74, 51);
            this.lbl_最新版本.Name = "lbl_最新版本";
            this.lbl_最新版本.Size = new System.Drawing.Size(59, 12);
            this.lbl_最新版本.TabIndex = 1;
            this.lbl_最新版本.Text = "         ";
            // 
            // lbl_当前版本
            // 
            this.lbl_当前版本.AutoSize = true;
            this.lbl_当前版本.Location = new System.Drawing.Point(74, 21);
            this.lbl_当前版本.Name = "lbl_当前版本";
            this.lbl_当前版本.Size = new System.Drawing.Size(59, 12);
            this.lbl_当前版本.TabIndex = 1;
            this.lbl_当前版本.Text = "         ";
            // 
            // Lbl_Down
            // 
            this.Lbl_Down.AutoSize = true;
            this.Lbl_Down.Location = new System.Drawing.Point(9, 81);
            this.Lbl_Down.Name = "Lbl_Down";
            this.Lbl_Down.Size = new System.Drawing.Size(65, 12);
            this.Lbl_Down.TabIndex = 4;
            this.Lbl_Down.Text = "下载文件：";
            // 
            // Pro_Bar
            // 
            this.Pro_Bar.Location = new System.Drawing.Point(11, 108);
            this.Pro_Bar.Name = "Pro_Bar";
            this.Pro_Bar.Size = new System.Drawing.Size(368, 20);
            this.Pro_Bar.TabIndex = 3;
            // 
            // Lbl_Version1
            // 
            this.Lbl_Version1.AutoSize = true;
            this.Lbl_Version1.Location = new System.Drawing.Point(9, 21);
            this.Lbl_Version1.Name = "Lbl_Version1";
            this.Lbl_Version1.Size = new System.Drawing.Size(65, 12);
            this.Lbl_Version1.TabIndex = 1;
            this.Lbl_Version1.Text = "当前版本：";
            // 
            // Lbl_Version2
            // 
            this.Lbl_Version2.AutoSize = true;
            this.Lbl_Version2.Location = new System.Drawing.Point(9, 51);
            this.Lbl_Version2.Name = "Lbl_Version2";
            this.Lbl_Version2.Size = new System.Drawing.Size(65, 12);
            this.Lbl_Version2.TabIndex = 2;
            this.Lbl_Version2.Text = "最新版本：";
            // 
            // FrmAutoUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 181);
            this.Controls.Add(this.Btn_Update);
            this.Controls.Add(this.Grp_Version);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FrmAutoUpdate";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "软件更新";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAutoUpdate_FormClosing);
            this.Grp_Version.ResumeLayout(false);
            this.Grp_Version.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
