namespace Pannello
{
    partial class Viewer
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewer));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbLinea2 = new System.Windows.Forms.RadioButton();
            this.rbLinea1 = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbScheda = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.rbOff = new System.Windows.Forms.RadioButton();
            this.rbOn = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.cbSerialPort = new System.Windows.Forms.ComboBox();
            this.txtMonitor = new System.Windows.Forms.Label();
            this.cmdTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuCaptionDevice = new System.Windows.Forms.ToolStripTextBox();
            this.ledOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ledOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.outputOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.changeAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.picRun = new System.Windows.Forms.PictureBox();
            this.CmdReset = new System.Windows.Forms.Button();
            this.comboCmd = new System.Windows.Forms.ComboBox();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.contextMenuDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picRun)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbLinea2);
            this.groupBox2.Controls.Add(this.rbLinea1);
            this.groupBox2.Location = new System.Drawing.Point(5, 511);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(137, 49);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Loop";
            // 
            // rbLinea2
            // 
            this.rbLinea2.AutoSize = true;
            this.rbLinea2.Location = new System.Drawing.Point(73, 20);
            this.rbLinea2.Name = "rbLinea2";
            this.rbLinea2.Size = new System.Drawing.Size(60, 17);
            this.rbLinea2.TabIndex = 1;
            this.rbLinea2.TabStop = true;
            this.rbLinea2.Text = "Linea 2";
            this.rbLinea2.UseVisualStyleBackColor = true;
            // 
            // rbLinea1
            // 
            this.rbLinea1.AutoSize = true;
            this.rbLinea1.Location = new System.Drawing.Point(7, 20);
            this.rbLinea1.Name = "rbLinea1";
            this.rbLinea1.Size = new System.Drawing.Size(60, 17);
            this.rbLinea1.TabIndex = 0;
            this.rbLinea1.TabStop = true;
            this.rbLinea1.Text = "Linea 1";
            this.rbLinea1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.cbScheda);
            this.groupBox3.Location = new System.Drawing.Point(148, 511);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(137, 49);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Scheda";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Nome ";
            // 
            // cbScheda
            // 
            this.cbScheda.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbScheda.FormattingEnabled = true;
            this.cbScheda.Items.AddRange(new object[] {
            "mba",
            "mbb",
            "mbc",
            "mbd",
            "mbe",
            "mbf",
            "mbg",
            "mbh",
            "mbi",
            "mbl",
            "mbm",
            "mbn"});
            this.cbScheda.Location = new System.Drawing.Point(61, 18);
            this.cbScheda.Name = "cbScheda";
            this.cbScheda.Size = new System.Drawing.Size(67, 21);
            this.cbScheda.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.rbOff);
            this.groupBox4.Controls.Add(this.rbOn);
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.cbSerialPort);
            this.groupBox4.Location = new System.Drawing.Point(291, 511);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(255, 49);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Porta Seriale";
            // 
            // rbOff
            // 
            this.rbOff.AutoSize = true;
            this.rbOff.Location = new System.Drawing.Point(189, 22);
            this.rbOff.Name = "rbOff";
            this.rbOff.Size = new System.Drawing.Size(59, 17);
            this.rbOff.TabIndex = 4;
            this.rbOff.TabStop = true;
            this.rbOff.Text = "Spento";
            this.rbOff.UseVisualStyleBackColor = true;
            this.rbOff.CheckedChanged += new System.EventHandler(this.rbOnOff_CheckedChanged);
            // 
            // rbOn
            // 
            this.rbOn.AutoSize = true;
            this.rbOn.Location = new System.Drawing.Point(117, 22);
            this.rbOn.Name = "rbOn";
            this.rbOn.Size = new System.Drawing.Size(66, 17);
            this.rbOn.TabIndex = 3;
            this.rbOn.TabStop = true;
            this.rbOn.Text = "Accesso";
            this.rbOn.UseVisualStyleBackColor = true;
            this.rbOn.CheckedChanged += new System.EventHandler(this.rbOnOff_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Porta";
            // 
            // cbSerialPort
            // 
            this.cbSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSerialPort.FormattingEnabled = true;
            this.cbSerialPort.Location = new System.Drawing.Point(44, 16);
            this.cbSerialPort.Name = "cbSerialPort";
            this.cbSerialPort.Size = new System.Drawing.Size(67, 21);
            this.cbSerialPort.TabIndex = 0;
            this.cbSerialPort.SelectedIndexChanged += new System.EventHandler(this.cbSerialPort_SelectedIndexChanged);
            // 
            // txtMonitor
            // 
            this.txtMonitor.AutoSize = true;
            this.txtMonitor.Location = new System.Drawing.Point(676, 539);
            this.txtMonitor.Name = "txtMonitor";
            this.txtMonitor.Size = new System.Drawing.Size(16, 13);
            this.txtMonitor.TabIndex = 4;
            this.txtMonitor.Text = "...";
            // 
            // contextMenuDevice
            // 
            this.contextMenuDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuCaptionDevice,
            this.ledOnToolStripMenuItem,
            this.ledOffToolStripMenuItem,
            this.toolStripSeparator1,
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItem4,
            this.toolStripMenuItem3,
            this.outputOffToolStripMenuItem,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem5,
            this.toolStripSeparator2,
            this.changeAddressToolStripMenuItem});
            this.contextMenuDevice.Name = "contextMenuDevice";
            this.contextMenuDevice.Size = new System.Drawing.Size(163, 283);
            this.contextMenuDevice.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuDevice_Opening);
            // 
            // MenuCaptionDevice
            // 
            this.MenuCaptionDevice.Name = "MenuCaptionDevice";
            this.MenuCaptionDevice.ReadOnly = true;
            this.MenuCaptionDevice.Size = new System.Drawing.Size(100, 23);
            this.MenuCaptionDevice.Text = "Dispositivo 000";
            // 
            // ledOnToolStripMenuItem
            // 
            this.ledOnToolStripMenuItem.Name = "ledOnToolStripMenuItem";
            this.ledOnToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.ledOnToolStripMenuItem.Text = "Led On";
            this.ledOnToolStripMenuItem.Click += new System.EventHandler(this.ledOnToolStripMenuItem_Click);
            // 
            // ledOffToolStripMenuItem
            // 
            this.ledOffToolStripMenuItem.Name = "ledOffToolStripMenuItem";
            this.ledOffToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.ledOffToolStripMenuItem.Text = "Led Off";
            this.ledOffToolStripMenuItem.Click += new System.EventHandler(this.ledOffToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(159, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem1.Text = "Uscita 1 On";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem2.Text = "Uscita 2 On";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem4.Text = "Uscita 3 On";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem3.Text = "Uscita 4 On";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // outputOffToolStripMenuItem
            // 
            this.outputOffToolStripMenuItem.Name = "outputOffToolStripMenuItem";
            this.outputOffToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.outputOffToolStripMenuItem.Text = "Uscita 1 Off";
            this.outputOffToolStripMenuItem.Click += new System.EventHandler(this.outputOffToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem6.Text = "Uscita 2 Off";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem7.Text = "Uscita 3 Off";
            this.toolStripMenuItem7.Click += new System.EventHandler(this.toolStripMenuItem7_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(162, 22);
            this.toolStripMenuItem5.Text = "Uscita 4 Off";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(159, 6);
            // 
            // changeAddressToolStripMenuItem
            // 
            this.changeAddressToolStripMenuItem.Name = "changeAddressToolStripMenuItem";
            this.changeAddressToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.changeAddressToolStripMenuItem.Text = "Cambia indirizzo";
            this.changeAddressToolStripMenuItem.Click += new System.EventHandler(this.changeAddressToolStripMenuItem_Click);
            // 
            // picRun
            // 
            this.picRun.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picRun.Location = new System.Drawing.Point(644, 529);
            this.picRun.Name = "picRun";
            this.picRun.Size = new System.Drawing.Size(26, 23);
            this.picRun.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picRun.TabIndex = 5;
            this.picRun.TabStop = false;
            // 
            // CmdReset
            // 
            this.CmdReset.Location = new System.Drawing.Point(552, 511);
            this.CmdReset.Name = "CmdReset";
            this.CmdReset.Size = new System.Drawing.Size(66, 23);
            this.CmdReset.TabIndex = 6;
            this.CmdReset.Text = "Send cmd";
            this.CmdReset.UseVisualStyleBackColor = true;
            this.CmdReset.Click += new System.EventHandler(this.CmdReset_Click);
            // 
            // comboCmd
            // 
            this.comboCmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCmd.FormattingEnabled = true;
            this.comboCmd.Items.AddRange(new object[] {
            "Reset",
            "Default"});
            this.comboCmd.Location = new System.Drawing.Point(553, 539);
            this.comboCmd.Name = "comboCmd";
            this.comboCmd.Size = new System.Drawing.Size(65, 21);
            this.comboCmd.TabIndex = 7;
            // 
            // Viewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(864, 572);
            this.Controls.Add(this.comboCmd);
            this.Controls.Add(this.CmdReset);
            this.Controls.Add(this.picRun);
            this.Controls.Add(this.txtMonitor);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Viewer";
            this.Text = "Pannello loop 441";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.contextMenuDevice.ResumeLayout(false);
            this.contextMenuDevice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picRun)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbLinea2;
        private System.Windows.Forms.RadioButton rbLinea1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox cbScheda;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbSerialPort;
        private System.Windows.Forms.RadioButton rbOff;
        private System.Windows.Forms.RadioButton rbOn;
        private System.Windows.Forms.Label txtMonitor;
        private System.Windows.Forms.ToolTip cmdTooltip;
        private System.Windows.Forms.ContextMenuStrip contextMenuDevice;
        private System.Windows.Forms.ToolStripMenuItem ledOnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ledOffToolStripMenuItem;
        private System.Windows.Forms.PictureBox picRun;
        private System.Windows.Forms.ToolStripMenuItem changeAddressToolStripMenuItem;
        private System.Windows.Forms.Button CmdReset;
        private System.Windows.Forms.ToolStripMenuItem outputOffToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripTextBox MenuCaptionDevice;
        private System.Windows.Forms.ComboBox comboCmd;
    }
}
