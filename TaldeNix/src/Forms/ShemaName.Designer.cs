namespace TaldeNix.Forms
{
    partial class ShemaName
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
            this.radioButtonNew = new System.Windows.Forms.RadioButton();
            this.textBoxNewName = new System.Windows.Forms.TextBox();
            this.radioButtonOld = new System.Windows.Forms.RadioButton();
            this.comboBoxOldName = new System.Windows.Forms.ComboBox();
            this.checkBoxUniteEtagi = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // radioButtonNew
            // 
            this.radioButtonNew.AutoSize = true;
            this.radioButtonNew.Checked = true;
            this.radioButtonNew.Location = new System.Drawing.Point(12, 12);
            this.radioButtonNew.Name = "radioButtonNew";
            this.radioButtonNew.Size = new System.Drawing.Size(90, 17);
            this.radioButtonNew.TabIndex = 0;
            this.radioButtonNew.TabStop = true;
            this.radioButtonNew.Text = "Новая схема";
            // 
            // textBoxNewName
            // 
            this.textBoxNewName.Location = new System.Drawing.Point(140, 11);
            this.textBoxNewName.Name = "textBoxNewName";
            this.textBoxNewName.Size = new System.Drawing.Size(260, 20);
            this.textBoxNewName.TabIndex = 1;
            // 
            // radioButtonOld
            // 
            this.radioButtonOld.AutoSize = true;
            this.radioButtonOld.Location = new System.Drawing.Point(12, 40);
            this.radioButtonOld.Name = "radioButtonOld";
            this.radioButtonOld.Size = new System.Drawing.Size(120, 17);
            this.radioButtonOld.TabIndex = 2;
            this.radioButtonOld.Text = "Заменить схему";
            // 
            // comboBoxOldName
            // 
            this.comboBoxOldName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOldName.Location = new System.Drawing.Point(140, 39);
            this.comboBoxOldName.Name = "comboBoxOldName";
            this.comboBoxOldName.Size = new System.Drawing.Size(260, 21);
            this.comboBoxOldName.TabIndex = 3;
            // 
            // checkBoxUniteEtagi
            // 
            this.checkBoxUniteEtagi.AutoSize = true;
            this.checkBoxUniteEtagi.Location = new System.Drawing.Point(12, 70);
            this.checkBoxUniteEtagi.Name = "checkBoxUniteEtagi";
            this.checkBoxUniteEtagi.Size = new System.Drawing.Size(200, 17);
            this.checkBoxUniteEtagi.TabIndex = 4;
            this.checkBoxUniteEtagi.Text = "Объединить этажи";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(244, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(325, 100);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Отмена";
            // 
            // ShemaName
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(412, 135);
            this.Controls.Add(this.radioButtonNew);
            this.Controls.Add(this.textBoxNewName);
            this.Controls.Add(this.radioButtonOld);
            this.Controls.Add(this.comboBoxOldName);
            this.Controls.Add(this.checkBoxUniteEtagi);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShemaName";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Построение принципиальной схемы";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.RadioButton radioButtonNew;
        public System.Windows.Forms.TextBox textBoxNewName;
        public System.Windows.Forms.RadioButton radioButtonOld;
        public System.Windows.Forms.ComboBox comboBoxOldName;
        public System.Windows.Forms.CheckBox checkBoxUniteEtagi;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
