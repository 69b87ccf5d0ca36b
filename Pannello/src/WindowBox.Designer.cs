namespace Pannello
{
    partial class WindowBox
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.txtTipo = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLinea = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTitolazione = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtZona = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.picDevice = new System.Windows.Forms.PictureBox();
            this.lblStato = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(80, 205);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Numero :";
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(68, 10);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.ReadOnly = true;
            this.txtNumero.Size = new System.Drawing.Size(50, 20);
            this.txtNumero.TabIndex = 2;
            this.txtNumero.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtTipo
            // 
            this.txtTipo.Location = new System.Drawing.Point(68, 88);
            this.txtTipo.Multiline = true;
            this.txtTipo.Name = "txtTipo";
            this.txtTipo.ReadOnly = true;
            this.txtTipo.Size = new System.Drawing.Size(146, 58);
            this.txtTipo.TabIndex = 4;
            this.txtTipo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 91);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Tipo :";
            // 
            // txtLinea
            // 
            this.txtLinea.Location = new System.Drawing.Point(68, 36);
            this.txtLinea.Name = "txtLinea";
            this.txtLinea.ReadOnly = true;
            this.txtLinea.Size = new System.Drawing.Size(50, 20);
            this.txtLinea.TabIndex = 6;
            this.txtLinea.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Linea :";
            // 
            // txtTitolazione
            // 
            this.txtTitolazione.Location = new System.Drawing.Point(69, 152);
            this.txtTitolazione.Name = "txtTitolazione";
            this.txtTitolazione.ReadOnly = true;
            this.txtTitolazione.Size = new System.Drawing.Size(145, 20);
            this.txtTitolazione.TabIndex = 8;
            this.txtTitolazione.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(-1, 155);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Titolazione :";
            // 
            // txtZona
            // 
            this.txtZona.Location = new System.Drawing.Point(68, 62);
            this.txtZona.Name = "txtZona";
            this.txtZona.ReadOnly = true;
            this.txtZona.Size = new System.Drawing.Size(50, 20);
            this.txtZona.TabIndex = 10;
            this.txtZona.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Zona :";
            // 
            // picDevice
            // 
            this.picDevice.Location = new System.Drawing.Point(125, 10);
            this.picDevice.Name = "picDevice";
            this.picDevice.Size = new System.Drawing.Size(89, 68);
            this.picDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDevice.TabIndex = 11;
            this.picDevice.TabStop = false;
            // 
            // lblStato
            // 
            this.lblStato.AutoSize = true;
            this.lblStato.ForeColor = System.Drawing.Color.Red;
            this.lblStato.Location = new System.Drawing.Point(161, 210);
            this.lblStato.Name = "lblStato";
            this.lblStato.Size = new System.Drawing.Size(61, 13);
            this.lblStato.TabIndex = 12;
            this.lblStato.Text = "..................";
            // 
            // WindowBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(228, 240);
            this.Controls.Add(this.lblStato);
            this.Controls.Add(this.picDevice);
            this.Controls.Add(this.txtZona);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtTitolazione);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtLinea);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtTipo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WindowBox";
            this.Load += new System.EventHandler(this.WindowBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picDevice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtNumero;
        private System.Windows.Forms.TextBox txtTipo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtLinea;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTitolazione;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtZona;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox picDevice;
        private System.Windows.Forms.Label lblStato;
    }
}
