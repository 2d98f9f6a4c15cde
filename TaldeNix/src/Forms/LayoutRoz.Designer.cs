namespace TaldeNix.Forms
{
    partial class LayoutRoz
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
            this.dataGridMain = new System.Windows.Forms.DataGridView();
            this.SpaceNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SpaceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SpaceArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.level = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.shift = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.interval = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tip_roz = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ids = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMain)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridMain
            // 
            this.dataGridMain.AllowUserToAddRows = false;
            this.dataGridMain.AllowUserToDeleteRows = false;
            this.dataGridMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SpaceNumber,
            this.SpaceName,
            this.SpaceArea,
            this.level,
            this.shift,
            this.interval,
            this.tip_roz,
            this.ids});
            this.dataGridMain.Location = new System.Drawing.Point(12, 12);
            this.dataGridMain.Name = "dataGridMain";
            this.dataGridMain.RowHeadersVisible = false;
            this.dataGridMain.Size = new System.Drawing.Size(796, 400);
            this.dataGridMain.TabIndex = 0;
            this.dataGridMain.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridMain_CellValueChanged);
            // 
            // SpaceNumber
            // 
            this.SpaceNumber.HeaderText = "Номер";
            this.SpaceNumber.Name = "SpaceNumber";
            this.SpaceNumber.ReadOnly = true;
            this.SpaceNumber.Width = 60;
            // 
            // SpaceName
            // 
            this.SpaceName.HeaderText = "Имя";
            this.SpaceName.Name = "SpaceName";
            this.SpaceName.ReadOnly = true;
            this.SpaceName.Width = 150;
            // 
            // SpaceArea
            // 
            this.SpaceArea.HeaderText = "Площадь, м²";
            this.SpaceArea.Name = "SpaceArea";
            this.SpaceArea.ReadOnly = true;
            this.SpaceArea.Width = 70;
            // 
            // level
            // 
            this.level.HeaderText = "Уровень";
            this.level.Name = "level";
            this.level.ReadOnly = true;
            this.level.Width = 100;
            // 
            // shift
            // 
            this.shift.HeaderText = "Высота установки, мм";
            this.shift.Name = "shift";
            this.shift.Width = 90;
            // 
            // interval
            // 
            this.interval.HeaderText = "Интервал, мм";
            this.interval.Name = "interval";
            this.interval.Width = 90;
            // 
            // tip_roz
            // 
            this.tip_roz.HeaderText = "Тип розетки";
            this.tip_roz.Name = "tip_roz";
            this.tip_roz.Width = 200;
            // 
            // ids
            // 
            this.ids.HeaderText = "Id";
            this.ids.Name = "ids";
            this.ids.ReadOnly = true;
            this.ids.Visible = false;
            this.ids.Width = 60;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(646, 424);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "Расставить";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(727, 424);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Отмена";
            // 
            // LayoutRoz
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(820, 459);
            this.Controls.Add(this.dataGridMain);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutRoz";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Расстановка розеток";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.DataGridView dataGridMain;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceArea;
        private System.Windows.Forms.DataGridViewTextBoxColumn level;
        private System.Windows.Forms.DataGridViewTextBoxColumn shift;
        private System.Windows.Forms.DataGridViewTextBoxColumn interval;
        private System.Windows.Forms.DataGridViewComboBoxColumn tip_roz;
        private System.Windows.Forms.DataGridViewTextBoxColumn ids;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
