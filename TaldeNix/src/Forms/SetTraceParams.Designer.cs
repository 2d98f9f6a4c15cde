namespace TaldeNix
{
    partial class SetTraceParams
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
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxTipCab = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSech = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxGiln = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxCabQty = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Тип кабеля";
            // 
            // comboBoxTipCab
            // 
            this.comboBoxTipCab.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTipCab.Location = new System.Drawing.Point(140, 12);
            this.comboBoxTipCab.Name = "comboBoxTipCab";
            this.comboBoxTipCab.Size = new System.Drawing.Size(180, 21);
            this.comboBoxTipCab.TabIndex = 1;
            this.comboBoxTipCab.SelectedIndexChanged += new System.EventHandler(this.comboBoxTipCab_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Сечение";
            // 
            // comboBoxSech
            // 
            this.comboBoxSech.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSech.Location = new System.Drawing.Point(140, 39);
            this.comboBoxSech.Name = "comboBoxSech";
            this.comboBoxSech.Size = new System.Drawing.Size(180, 21);
            this.comboBoxSech.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Жильность";
            // 
            // comboBoxGiln
            // 
            this.comboBoxGiln.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGiln.Items.AddRange(new object[] {
            "многожильная",
            "одножильная"});
            this.comboBoxGiln.Location = new System.Drawing.Point(140, 66);
            this.comboBoxGiln.Name = "comboBoxGiln";
            this.comboBoxGiln.Size = new System.Drawing.Size(180, 21);
            this.comboBoxGiln.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Кабелей в линии";
            // 
            // textBoxCabQty
            // 
            this.textBoxCabQty.Location = new System.Drawing.Point(140, 93);
            this.textBoxCabQty.Name = "textBoxCabQty";
            this.textBoxCabQty.Size = new System.Drawing.Size(60, 20);
            this.textBoxCabQty.TabIndex = 7;
            this.textBoxCabQty.Text = "1";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(164, 126);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(245, 126);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Отмена";
            // 
            // SetTraceParams
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(332, 161);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxTipCab);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxSech);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBoxGiln);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxCabQty);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetTraceParams";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Параметры отмеченных линий";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxTipCab;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxSech;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxGiln;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxCabQty;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
