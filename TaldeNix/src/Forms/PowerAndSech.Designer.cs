namespace TaldeNix.Forms
{
    partial class PowerAndSech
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
            this.chbPower = new System.Windows.Forms.CheckBox();
            this.chbSech = new System.Windows.Forms.CheckBox();
            this.rbWithOutU = new System.Windows.Forms.RadioButton();
            this.rbWithU = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMagistr = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chbPower
            // 
            this.chbPower.AutoSize = true;
            this.chbPower.Checked = true;
            this.chbPower.Location = new System.Drawing.Point(12, 12);
            this.chbPower.Name = "chbPower";
            this.chbPower.Size = new System.Drawing.Size(120, 17);
            this.chbPower.TabIndex = 0;
            this.chbPower.Text = "Расчет мощности";
            // 
            // chbSech
            // 
            this.chbSech.AutoSize = true;
            this.chbSech.Checked = true;
            this.chbSech.Location = new System.Drawing.Point(12, 35);
            this.chbSech.Name = "chbSech";
            this.chbSech.Size = new System.Drawing.Size(120, 17);
            this.chbSech.TabIndex = 1;
            this.chbSech.Text = "Подбор сечений";
            // 
            // rbWithOutU
            // 
            this.rbWithOutU.AutoSize = true;
            this.rbWithOutU.Location = new System.Drawing.Point(32, 58);
            this.rbWithOutU.Name = "rbWithOutU";
            this.rbWithOutU.Size = new System.Drawing.Size(200, 17);
            this.rbWithOutU.TabIndex = 2;
            this.rbWithOutU.Text = "без учета падения напряжения";
            // 
            // rbWithU
            // 
            this.rbWithU.AutoSize = true;
            this.rbWithU.Checked = true;
            this.rbWithU.Location = new System.Drawing.Point(32, 81);
            this.rbWithU.Name = "rbWithU";
            this.rbWithU.Size = new System.Drawing.Size(200, 17);
            this.rbWithU.TabIndex = 3;
            this.rbWithU.TabStop = true;
            this.rbWithU.Text = "с учетом падения напряжения";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Допустимое падение напряжения на магистрали, %";
            // 
            // textBoxMagistr
            // 
            this.textBoxMagistr.Location = new System.Drawing.Point(300, 107);
            this.textBoxMagistr.Name = "textBoxMagistr";
            this.textBoxMagistr.Size = new System.Drawing.Size(50, 20);
            this.textBoxMagistr.TabIndex = 5;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(194, 140);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "Расчет";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(275, 140);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Отмена";
            // 
            // PowerAndSech
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(362, 175);
            this.Controls.Add(this.chbPower);
            this.Controls.Add(this.chbSech);
            this.Controls.Add(this.rbWithOutU);
            this.Controls.Add(this.rbWithU);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxMagistr);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PowerAndSech";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Расчет мощности и сечений";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.CheckBox chbPower;
        public System.Windows.Forms.CheckBox chbSech;
        public System.Windows.Forms.RadioButton rbWithOutU;
        private System.Windows.Forms.RadioButton rbWithU;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox textBoxMagistr;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
