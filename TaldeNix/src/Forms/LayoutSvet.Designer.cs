namespace TaldeNix.Forms
{
    partial class LayoutSvet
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
            this.classif = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.pol_otrag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.wall_otrag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.potolok_otrag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rabplane = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.svheight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tip_svetka = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.svpotok = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.koef_zapasa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ids = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chBoxVertic = new System.Windows.Forms.CheckBox();
            this.chBoxShahm = new System.Windows.Forms.CheckBox();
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
            this.classif,
            this.pol_otrag,
            this.wall_otrag,
            this.potolok_otrag,
            this.rabplane,
            this.svheight,
            this.tip_svetka,
            this.svpotok,
            this.koef_zapasa,
            this.ids});
            this.dataGridMain.Location = new System.Drawing.Point(12, 12);
            this.dataGridMain.Name = "dataGridMain";
            this.dataGridMain.RowHeadersVisible = false;
            this.dataGridMain.Size = new System.Drawing.Size(1376, 400);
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
            // classif
            // 
            this.classif.HeaderText = "Классификация";
            this.classif.Name = "classif";
            this.classif.Width = 160;
            // 
            // pol_otrag
            // 
            this.pol_otrag.HeaderText = "Отражение пола, %";
            this.pol_otrag.Name = "pol_otrag";
            this.pol_otrag.Width = 70;
            // 
            // wall_otrag
            // 
            this.wall_otrag.HeaderText = "Отражение стен, %";
            this.wall_otrag.Name = "wall_otrag";
            this.wall_otrag.Width = 70;
            // 
            // potolok_otrag
            // 
            this.potolok_otrag.HeaderText = "Отражение потолка, %";
            this.potolok_otrag.Name = "potolok_otrag";
            this.potolok_otrag.Width = 70;
            // 
            // rabplane
            // 
            this.rabplane.HeaderText = "Рабочая плоскость, мм";
            this.rabplane.Name = "rabplane";
            this.rabplane.Width = 80;
            // 
            // svheight
            // 
            this.svheight.HeaderText = "Высота светильников, мм";
            this.svheight.Name = "svheight";
            this.svheight.Width = 80;
            // 
            // tip_svetka
            // 
            this.tip_svetka.HeaderText = "Тип светильника";
            this.tip_svetka.Name = "tip_svetka";
            this.tip_svetka.Width = 160;
            // 
            // svpotok
            // 
            this.svpotok.HeaderText = "Световой поток, лм";
            this.svpotok.Name = "svpotok";
            this.svpotok.Width = 70;
            // 
            // koef_zapasa
            // 
            this.koef_zapasa.HeaderText = "Коэффициент запаса";
            this.koef_zapasa.Name = "koef_zapasa";
            this.koef_zapasa.Width = 70;
            // 
            // ids
            // 
            this.ids.HeaderText = "Id";
            this.ids.Name = "ids";
            this.ids.ReadOnly = true;
            this.ids.Visible = false;
            this.ids.Width = 60;
            // 
            // chBoxVertic
            // 
            this.chBoxVertic.AutoSize = true;
            this.chBoxVertic.Location = new System.Drawing.Point(12, 428);
            this.chBoxVertic.Name = "chBoxVertic";
            this.chBoxVertic.TabIndex = 1;
            this.chBoxVertic.Text = "Вертикальными рядами";
            // 
            // chBoxShahm
            // 
            this.chBoxShahm.AutoSize = true;
            this.chBoxShahm.Location = new System.Drawing.Point(212, 428);
            this.chBoxShahm.Name = "chBoxShahm";
            this.chBoxShahm.TabIndex = 2;
            this.chBoxShahm.Text = "В шахматном порядке";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(1226, 424);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "Расставить";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(1307, 424);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Отмена";
            // 
            // LayoutSvet
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(1400, 459);
            this.Controls.Add(this.dataGridMain);
            this.Controls.Add(this.chBoxVertic);
            this.Controls.Add(this.chBoxShahm);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutSvet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Расстановка светильников";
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
        private System.Windows.Forms.DataGridViewComboBoxColumn classif;
        private System.Windows.Forms.DataGridViewTextBoxColumn pol_otrag;
        private System.Windows.Forms.DataGridViewTextBoxColumn wall_otrag;
        private System.Windows.Forms.DataGridViewTextBoxColumn potolok_otrag;
        private System.Windows.Forms.DataGridViewTextBoxColumn rabplane;
        private System.Windows.Forms.DataGridViewTextBoxColumn svheight;
        private System.Windows.Forms.DataGridViewComboBoxColumn tip_svetka;
        private System.Windows.Forms.DataGridViewTextBoxColumn svpotok;
        private System.Windows.Forms.DataGridViewTextBoxColumn koef_zapasa;
        private System.Windows.Forms.DataGridViewTextBoxColumn ids;
        public System.Windows.Forms.CheckBox chBoxVertic;
        public System.Windows.Forms.CheckBox chBoxShahm;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
