namespace FirmwareUpdate {
    partial class frmComV3 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cmbCom = new System.Windows.Forms.ComboBox();
            this.btnScan = new System.Windows.Forms.Button();
            this.cmbBPS = new System.Windows.Forms.ComboBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.txtSend = new System.Windows.Forms.TextBox();
            this.cmbPace = new System.Windows.Forms.ComboBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.txtExpect = new System.Windows.Forms.TextBox();
            this.btnSendExpect = new System.Windows.Forms.Button();
            this.btnReboot = new System.Windows.Forms.Button();
            this.btnFirmware = new System.Windows.Forms.Button();
            this.txtRx = new System.Windows.Forms.TextBox();
            this.tmrRx = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // cmbCom
            // 
            this.cmbCom.Location = new System.Drawing.Point(12, 12);
            this.cmbCom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCom.Name = "cmbCom";
            this.cmbCom.Size = new System.Drawing.Size(260, 21);
            this.cmbCom.TabIndex = 0;
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(278, 11);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(75, 23);
            this.btnScan.TabIndex = 1;
            this.btnScan.Text = "Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // cmbBPS
            // 
            this.cmbBPS.Location = new System.Drawing.Point(359, 12);
            this.cmbBPS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBPS.Name = "cmbBPS";
            this.cmbBPS.Size = new System.Drawing.Size(90, 21);
            this.cmbBPS.TabIndex = 2;
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(455, 11);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(75, 23);
            this.btnOpen.TabIndex = 3;
            this.btnOpen.Text = "Open";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(536, 11);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // txtSend
            // 
            this.txtSend.Location = new System.Drawing.Point(12, 42);
            this.txtSend.Name = "txtSend";
            this.txtSend.Size = new System.Drawing.Size(260, 20);
            this.txtSend.TabIndex = 5;
            // 
            // cmbPace
            // 
            this.cmbPace.Location = new System.Drawing.Point(278, 41);
            this.cmbPace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPace.Name = "cmbPace";
            this.cmbPace.Size = new System.Drawing.Size(90, 21);
            this.cmbPace.TabIndex = 6;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(374, 40);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 7;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // txtExpect
            // 
            this.txtExpect.Location = new System.Drawing.Point(12, 71);
            this.txtExpect.Name = "txtExpect";
            this.txtExpect.Size = new System.Drawing.Size(260, 20);
            this.txtExpect.TabIndex = 8;
            // 
            // btnSendExpect
            // 
            this.btnSendExpect.Location = new System.Drawing.Point(278, 69);
            this.btnSendExpect.Name = "btnSendExpect";
            this.btnSendExpect.Size = new System.Drawing.Size(90, 23);
            this.btnSendExpect.TabIndex = 9;
            this.btnSendExpect.Text = "Send/Expect";
            this.btnSendExpect.UseVisualStyleBackColor = true;
            this.btnSendExpect.Click += new System.EventHandler(this.btnSendExpect_Click);
            // 
            // btnReboot
            // 
            this.btnReboot.Location = new System.Drawing.Point(374, 69);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new System.Drawing.Size(75, 23);
            this.btnReboot.TabIndex = 10;
            this.btnReboot.Text = "Reboot";
            this.btnReboot.UseVisualStyleBackColor = true;
            this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
            // 
            // btnFirmware
            // 
            this.btnFirmware.Location = new System.Drawing.Point(455, 69);
            this.btnFirmware.Name = "btnFirmware";
            this.btnFirmware.Size = new System.Drawing.Size(156, 23);
            this.btnFirmware.TabIndex = 11;
            this.btnFirmware.Text = "Send firmware...";
            this.btnFirmware.UseVisualStyleBackColor = true;
            this.btnFirmware.Click += new System.EventHandler(this.btnFirmware_Click);
            // 
            // txtRx
            // 
            this.txtRx.Location = new System.Drawing.Point(12, 100);
            this.txtRx.Multiline = true;
            this.txtRx.ReadOnly = true;
            this.txtRx.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRx.Name = "txtRx";
            this.txtRx.Size = new System.Drawing.Size(599, 300);
            this.txtRx.TabIndex = 12;
            // 
            // tmrRx
            // 
            this.tmrRx.Enabled = true;
            this.tmrRx.Interval = 50;
            this.tmrRx.Tick += new System.EventHandler(this.tmrRx_Tick);
            // 
            // frmComV3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(623, 412);
            this.Controls.Add(this.cmbCom);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.cmbBPS);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtSend);
            this.Controls.Add(this.cmbPace);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.txtExpect);
            this.Controls.Add(this.btnSendExpect);
            this.Controls.Add(this.btnReboot);
            this.Controls.Add(this.btnFirmware);
            this.Controls.Add(this.txtRx);
            this.Name = "frmComV3";
            this.Text = "FirmwareUpdate";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmComV3_FormClosing);
            this.Load += new System.EventHandler(this.frmComV3_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cmbCom;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.ComboBox cmbBPS;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TextBox txtSend;
        private System.Windows.Forms.ComboBox cmbPace;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.TextBox txtExpect;
        private System.Windows.Forms.Button btnSendExpect;
        private System.Windows.Forms.Button btnReboot;
        private System.Windows.Forms.Button btnFirmware;
        private System.Windows.Forms.TextBox txtRx;
        private System.Windows.Forms.Timer tmrRx;
    }
}
