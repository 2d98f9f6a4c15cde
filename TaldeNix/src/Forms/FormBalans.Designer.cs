namespace TaldeNix.Forms
{
    partial class FormBalans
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
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ElectroPr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PowerUst = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FazQty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cosfi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokL1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokL2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokL3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razbal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Col,
            this.Column1,
            this.ElectroPr,
            this.PowerUst,
            this.FazQty,
            this.Cosfi,
            this.TokL1,
            this.TokL2,
            this.TokL3,
            this.razbal});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.TabIndex = 0;
            // 
            // Col
            // 
            this.Col.HeaderText = "";
            this.Col.Name = "Col";
            this.Col.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Col.Width = 10;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 100;
            // 
            // ElectroPr
            // 
            this.ElectroPr.HeaderText = "Электроприемник";
            this.ElectroPr.Name = "ElectroPr";
            this.ElectroPr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ElectroPr.Width = 130;
            // 
            // PowerUst
            // 
            this.PowerUst.HeaderText = "Pрасч, кВт";
            this.PowerUst.Name = "PowerUst";
            this.PowerUst.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.PowerUst.Width = 70;
            // 
            // FazQty
            // 
            this.FazQty.HeaderText = "Кол.фаз";
            this.FazQty.Name = "FazQty";
            this.FazQty.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FazQty.Width = 55;
            // 
            // Cosfi
            // 
            this.Cosfi.HeaderText = "Cosfi";
            this.Cosfi.Name = "Cosfi";
            this.Cosfi.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Cosfi.Width = 40;
            // 
            // TokL1
            // 
            this.TokL1.HeaderText = "L1,А";
            this.TokL1.Name = "TokL1";
            this.TokL1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TokL1.Width = 60;
            // 
            // TokL2
            // 
            this.TokL2.HeaderText = "L2,А";
            this.TokL2.Name = "TokL2";
            this.TokL2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TokL2.Width = 60;
            // 
            // TokL3
            // 
            this.TokL3.HeaderText = "L3,А";
            this.TokL3.Name = "TokL3";
            this.TokL3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TokL3.Width = 60;
            // 
            // razbal
            // 
            this.razbal.HeaderText = "";
            this.razbal.Name = "razbal";
            this.razbal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.razbal.Width = 60;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(900, 40);
            this.panel1.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(732, 8);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(813, 8);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Отмена";
            // 
            // FormBalans
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(900, 500);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.Name = "FormBalans";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Баланс фаз";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ElectroPr;
        private System.Windows.Forms.DataGridViewTextBoxColumn PowerUst;
        private System.Windows.Forms.DataGridViewTextBoxColumn FazQty;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cosfi;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokL1;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokL2;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokL3;
        private System.Windows.Forms.DataGridViewTextBoxColumn razbal;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
