namespace TaldeNix.Forms
{
    partial class Oborud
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
            this.dataGridSpaces = new System.Windows.Forms.DataGridView();
            this.sel = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SpaceNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SpaceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SpaceArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SpaceLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ids = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelName = new System.Windows.Forms.Label();
            this.chListName = new System.Windows.Forms.CheckedListBox();
            this.labelLevel = new System.Windows.Forms.Label();
            this.chListLevel = new System.Windows.Forms.CheckedListBox();
            this.labelArea = new System.Windows.Forms.Label();
            this.textBoxAreaFrom = new System.Windows.Forms.TextBox();
            this.textBoxAreaTo = new System.Windows.Forms.TextBox();
            this.buttonSvet = new System.Windows.Forms.Button();
            this.buttonRoz = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSpaces)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridSpaces
            // 
            this.dataGridSpaces.AllowUserToAddRows = false;
            this.dataGridSpaces.AllowUserToDeleteRows = false;
            this.dataGridSpaces.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sel,
            this.SpaceNumber,
            this.SpaceName,
            this.SpaceArea,
            this.SpaceLevel,
            this.ids});
            this.dataGridSpaces.Location = new System.Drawing.Point(12, 12);
            this.dataGridSpaces.Name = "dataGridSpaces";
            this.dataGridSpaces.RowHeadersVisible = false;
            this.dataGridSpaces.Size = new System.Drawing.Size(520, 400);
            this.dataGridSpaces.TabIndex = 0;
            // 
            // sel
            // 
            this.sel.HeaderText = "";
            this.sel.Name = "sel";
            this.sel.Width = 30;
            // 
            // SpaceNumber
            // 
            this.SpaceNumber.HeaderText = "Номер";
            this.SpaceNumber.Name = "SpaceNumber";
            this.SpaceNumber.ReadOnly = true;
            this.SpaceNumber.Width = 70;
            // 
            // SpaceName
            // 
            this.SpaceName.HeaderText = "Имя";
            this.SpaceName.Name = "SpaceName";
            this.SpaceName.ReadOnly = true;
            this.SpaceName.Width = 200;
            // 
            // SpaceArea
            // 
            this.SpaceArea.HeaderText = "Площадь, м²";
            this.SpaceArea.Name = "SpaceArea";
            this.SpaceArea.ReadOnly = true;
            this.SpaceArea.Width = 80;
            // 
            // SpaceLevel
            // 
            this.SpaceLevel.HeaderText = "Уровень";
            this.SpaceLevel.Name = "SpaceLevel";
            this.SpaceLevel.ReadOnly = true;
            this.SpaceLevel.Width = 120;
            // 
            // ids
            // 
            this.ids.HeaderText = "Id";
            this.ids.Name = "ids";
            this.ids.ReadOnly = true;
            this.ids.Visible = false;
            this.ids.Width = 60;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(545, 12);
            this.labelName.Name = "labelName";
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Имена пространств";
            // 
            // chListName
            // 
            this.chListName.CheckOnClick = true;
            this.chListName.Location = new System.Drawing.Point(545, 30);
            this.chListName.Name = "chListName";
            this.chListName.Size = new System.Drawing.Size(220, 154);
            this.chListName.TabIndex = 2;
            this.chListName.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chListName_ItemCheck);
            // 
            // labelLevel
            // 
            this.labelLevel.AutoSize = true;
            this.labelLevel.Location = new System.Drawing.Point(545, 192);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.TabIndex = 3;
            this.labelLevel.Text = "Уровни";
            // 
            // chListLevel
            // 
            this.chListLevel.CheckOnClick = true;
            this.chListLevel.Location = new System.Drawing.Point(545, 210);
            this.chListLevel.Name = "chListLevel";
            this.chListLevel.Size = new System.Drawing.Size(220, 139);
            this.chListLevel.TabIndex = 4;
            this.chListLevel.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chListLevel_ItemCheck);
            // 
            // labelArea
            // 
            this.labelArea.AutoSize = true;
            this.labelArea.Location = new System.Drawing.Point(545, 362);
            this.labelArea.Name = "labelArea";
            this.labelArea.TabIndex = 5;
            this.labelArea.Text = "Площадь от - до, м²";
            // 
            // textBoxAreaFrom
            // 
            this.textBoxAreaFrom.Location = new System.Drawing.Point(545, 380);
            this.textBoxAreaFrom.Name = "textBoxAreaFrom";
            this.textBoxAreaFrom.Size = new System.Drawing.Size(100, 20);
            this.textBoxAreaFrom.TabIndex = 6;
            this.textBoxAreaFrom.TextChanged += new System.EventHandler(this.textBoxArea_TextChanged);
            // 
            // textBoxAreaTo
            // 
            this.textBoxAreaTo.Location = new System.Drawing.Point(665, 380);
            this.textBoxAreaTo.Name = "textBoxAreaTo";
            this.textBoxAreaTo.Size = new System.Drawing.Size(100, 20);
            this.textBoxAreaTo.TabIndex = 7;
            this.textBoxAreaTo.TextChanged += new System.EventHandler(this.textBoxArea_TextChanged);
            // 
            // buttonSvet
            // 
            this.buttonSvet.Location = new System.Drawing.Point(372, 424);
            this.buttonSvet.Name = "buttonSvet";
            this.buttonSvet.Size = new System.Drawing.Size(130, 23);
            this.buttonSvet.TabIndex = 8;
            this.buttonSvet.Text = "Светильники";
            this.buttonSvet.Click += new System.EventHandler(this.buttonSvet_Click);
            // 
            // buttonRoz
            // 
            this.buttonRoz.Location = new System.Drawing.Point(508, 424);
            this.buttonRoz.Name = "buttonRoz";
            this.buttonRoz.Size = new System.Drawing.Size(130, 23);
            this.buttonRoz.TabIndex = 9;
            this.buttonRoz.Text = "Розетки";
            this.buttonRoz.Click += new System.EventHandler(this.buttonRoz_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(644, 424);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(121, 23);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Отмена";
            // 
            // Oborud
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(777, 459);
            this.Controls.Add(this.dataGridSpaces);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.chListName);
            this.Controls.Add(this.labelLevel);
            this.Controls.Add(this.chListLevel);
            this.Controls.Add(this.labelArea);
            this.Controls.Add(this.textBoxAreaFrom);
            this.Controls.Add(this.textBoxAreaTo);
            this.Controls.Add(this.buttonSvet);
            this.Controls.Add(this.buttonRoz);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Oborud";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Расстановка оборудования";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSpaces)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.DataGridView dataGridSpaces;
        private System.Windows.Forms.DataGridViewCheckBoxColumn sel;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceArea;
        private System.Windows.Forms.DataGridViewTextBoxColumn SpaceLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn ids;
        private System.Windows.Forms.Label labelName;
        public System.Windows.Forms.CheckedListBox chListName;
        private System.Windows.Forms.Label labelLevel;
        public System.Windows.Forms.CheckedListBox chListLevel;
        private System.Windows.Forms.Label labelArea;
        public System.Windows.Forms.TextBox textBoxAreaFrom;
        public System.Windows.Forms.TextBox textBoxAreaTo;
        private System.Windows.Forms.Button buttonSvet;
        private System.Windows.Forms.Button buttonRoz;
        private System.Windows.Forms.Button buttonCancel;
    }
}
