namespace TaldeNix.Forms
{
    partial class FormPS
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
            this.panelGrids = new System.Windows.Forms.FlowLayoutPanel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.dataGridViewRP = new System.Windows.Forms.DataGridView();
            this.captionRP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.caption1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewKlasifN = new System.Windows.Forms.DataGridView();
            this.captionKlasifN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewShina = new System.Windows.Forms.DataGridView();
            this.captionShina = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewKolKabLin = new System.Windows.Forms.DataGridView();
            this.captionKolKabLin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewGilnost = new System.Windows.Forms.DataGridView();
            this.captionGilnost = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewMarkProv = new System.Windows.Forms.DataGridView();
            this.captionMarkProv = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCosFi = new System.Windows.Forms.DataGridView();
            this.captionCosFi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewKSpros = new System.Windows.Forms.DataGridView();
            this.captionKSpros = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCorrect = new System.Windows.Forms.DataGridView();
            this.captionCorrect = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewC_tokUtech = new System.Windows.Forms.DataGridView();
            this.captionC_tokUtech = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewRaschRes = new System.Windows.Forms.DataGridView();
            this.captionRaschRes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonRPorder = new System.Windows.Forms.Button();
            this.buttonRaschet = new System.Windows.Forms.Button();
            this.buttonBalans = new System.Windows.Forms.Button();
            this.buttonKorobki = new System.Windows.Forms.Button();
            this.buttonShema = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.panelGrids.SuspendLayout();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKlasifN)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShina)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKolKabLin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGilnost)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarkProv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCosFi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKSpros)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCorrect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewC_tokUtech)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRaschRes)).BeginInit();
            this.SuspendLayout();
            // 
            // panelGrids
            // 
            this.panelGrids.AutoScroll = true;
            this.panelGrids.Controls.Add(this.dataGridViewRP);
            this.panelGrids.Controls.Add(this.dataGridView1);
            this.panelGrids.Controls.Add(this.dataGridViewKlasifN);
            this.panelGrids.Controls.Add(this.dataGridViewShina);
            this.panelGrids.Controls.Add(this.dataGridViewKolKabLin);
            this.panelGrids.Controls.Add(this.dataGridViewGilnost);
            this.panelGrids.Controls.Add(this.dataGridViewMarkProv);
            this.panelGrids.Controls.Add(this.dataGridViewCosFi);
            this.panelGrids.Controls.Add(this.dataGridViewKSpros);
            this.panelGrids.Controls.Add(this.dataGridViewCorrect);
            this.panelGrids.Controls.Add(this.dataGridViewC_tokUtech);
            this.panelGrids.Controls.Add(this.dataGridViewRaschRes);
            this.panelGrids.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelGrids.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelGrids.Name = "panelGrids";
            this.panelGrids.TabIndex = 0;
            this.panelGrids.WrapContents = false;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonRPorder);
            this.panelButtons.Controls.Add(this.buttonRaschet);
            this.panelButtons.Controls.Add(this.buttonBalans);
            this.panelButtons.Controls.Add(this.buttonKorobki);
            this.panelButtons.Controls.Add(this.buttonShema);
            this.panelButtons.Controls.Add(this.buttonClose);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(1000, 40);
            this.panelButtons.TabIndex = 1;
            // 
            // dataGridViewRP
            // 
            this.dataGridViewRP.AllowUserToAddRows = false;
            this.dataGridViewRP.AllowUserToDeleteRows = false;
            this.dataGridViewRP.AllowUserToResizeRows = false;
            this.dataGridViewRP.ColumnHeadersVisible = false;
            this.dataGridViewRP.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionRP});
            this.dataGridViewRP.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewRP.Name = "dataGridViewRP";
            this.dataGridViewRP.ReadOnly = true;
            this.dataGridViewRP.RowHeadersVisible = false;
            this.dataGridViewRP.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewRP.TabIndex = 0;
            // 
            // captionRP
            // 
            this.captionRP.Name = "captionRP";
            this.captionRP.ReadOnly = true;
            this.captionRP.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionRP.Width = 200;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.caption1});
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // caption1
            // 
            this.caption1.Name = "caption1";
            this.caption1.ReadOnly = true;
            this.caption1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.caption1.Width = 200;
            // 
            // dataGridViewKlasifN
            // 
            this.dataGridViewKlasifN.AllowUserToAddRows = false;
            this.dataGridViewKlasifN.AllowUserToDeleteRows = false;
            this.dataGridViewKlasifN.AllowUserToResizeRows = false;
            this.dataGridViewKlasifN.ColumnHeadersVisible = false;
            this.dataGridViewKlasifN.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionKlasifN});
            this.dataGridViewKlasifN.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewKlasifN.Name = "dataGridViewKlasifN";
            this.dataGridViewKlasifN.ReadOnly = true;
            this.dataGridViewKlasifN.RowHeadersVisible = false;
            this.dataGridViewKlasifN.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewKlasifN.TabIndex = 2;
            // 
            // captionKlasifN
            // 
            this.captionKlasifN.Name = "captionKlasifN";
            this.captionKlasifN.ReadOnly = true;
            this.captionKlasifN.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionKlasifN.Width = 200;
            // 
            // dataGridViewShina
            // 
            this.dataGridViewShina.AllowUserToAddRows = false;
            this.dataGridViewShina.AllowUserToDeleteRows = false;
            this.dataGridViewShina.AllowUserToResizeRows = false;
            this.dataGridViewShina.ColumnHeadersVisible = false;
            this.dataGridViewShina.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionShina});
            this.dataGridViewShina.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewShina.Name = "dataGridViewShina";
            this.dataGridViewShina.RowHeadersVisible = false;
            this.dataGridViewShina.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewShina.TabIndex = 3;
            this.dataGridViewShina.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionShina
            // 
            this.captionShina.Name = "captionShina";
            this.captionShina.ReadOnly = true;
            this.captionShina.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionShina.Width = 200;
            // 
            // dataGridViewKolKabLin
            // 
            this.dataGridViewKolKabLin.AllowUserToAddRows = false;
            this.dataGridViewKolKabLin.AllowUserToDeleteRows = false;
            this.dataGridViewKolKabLin.AllowUserToResizeRows = false;
            this.dataGridViewKolKabLin.ColumnHeadersVisible = false;
            this.dataGridViewKolKabLin.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionKolKabLin});
            this.dataGridViewKolKabLin.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewKolKabLin.Name = "dataGridViewKolKabLin";
            this.dataGridViewKolKabLin.RowHeadersVisible = false;
            this.dataGridViewKolKabLin.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewKolKabLin.TabIndex = 4;
            this.dataGridViewKolKabLin.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionKolKabLin
            // 
            this.captionKolKabLin.Name = "captionKolKabLin";
            this.captionKolKabLin.ReadOnly = true;
            this.captionKolKabLin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionKolKabLin.Width = 200;
            // 
            // dataGridViewGilnost
            // 
            this.dataGridViewGilnost.AllowUserToAddRows = false;
            this.dataGridViewGilnost.AllowUserToDeleteRows = false;
            this.dataGridViewGilnost.AllowUserToResizeRows = false;
            this.dataGridViewGilnost.ColumnHeadersVisible = false;
            this.dataGridViewGilnost.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionGilnost});
            this.dataGridViewGilnost.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewGilnost.Name = "dataGridViewGilnost";
            this.dataGridViewGilnost.RowHeadersVisible = false;
            this.dataGridViewGilnost.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewGilnost.TabIndex = 5;
            this.dataGridViewGilnost.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionGilnost
            // 
            this.captionGilnost.Name = "captionGilnost";
            this.captionGilnost.ReadOnly = true;
            this.captionGilnost.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionGilnost.Width = 200;
            // 
            // dataGridViewMarkProv
            // 
            this.dataGridViewMarkProv.AllowUserToAddRows = false;
            this.dataGridViewMarkProv.AllowUserToDeleteRows = false;
            this.dataGridViewMarkProv.AllowUserToResizeRows = false;
            this.dataGridViewMarkProv.ColumnHeadersVisible = false;
            this.dataGridViewMarkProv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionMarkProv});
            this.dataGridViewMarkProv.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewMarkProv.Name = "dataGridViewMarkProv";
            this.dataGridViewMarkProv.RowHeadersVisible = false;
            this.dataGridViewMarkProv.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewMarkProv.TabIndex = 6;
            this.dataGridViewMarkProv.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionMarkProv
            // 
            this.captionMarkProv.Name = "captionMarkProv";
            this.captionMarkProv.ReadOnly = true;
            this.captionMarkProv.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionMarkProv.Width = 200;
            // 
            // dataGridViewCosFi
            // 
            this.dataGridViewCosFi.AllowUserToAddRows = false;
            this.dataGridViewCosFi.AllowUserToDeleteRows = false;
            this.dataGridViewCosFi.AllowUserToResizeRows = false;
            this.dataGridViewCosFi.ColumnHeadersVisible = false;
            this.dataGridViewCosFi.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionCosFi});
            this.dataGridViewCosFi.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewCosFi.Name = "dataGridViewCosFi";
            this.dataGridViewCosFi.RowHeadersVisible = false;
            this.dataGridViewCosFi.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewCosFi.TabIndex = 7;
            this.dataGridViewCosFi.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionCosFi
            // 
            this.captionCosFi.Name = "captionCosFi";
            this.captionCosFi.ReadOnly = true;
            this.captionCosFi.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionCosFi.Width = 200;
            // 
            // dataGridViewKSpros
            // 
            this.dataGridViewKSpros.AllowUserToAddRows = false;
            this.dataGridViewKSpros.AllowUserToDeleteRows = false;
            this.dataGridViewKSpros.AllowUserToResizeRows = false;
            this.dataGridViewKSpros.ColumnHeadersVisible = false;
            this.dataGridViewKSpros.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionKSpros});
            this.dataGridViewKSpros.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewKSpros.Name = "dataGridViewKSpros";
            this.dataGridViewKSpros.RowHeadersVisible = false;
            this.dataGridViewKSpros.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewKSpros.TabIndex = 8;
            this.dataGridViewKSpros.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionKSpros
            // 
            this.captionKSpros.Name = "captionKSpros";
            this.captionKSpros.ReadOnly = true;
            this.captionKSpros.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionKSpros.Width = 200;
            // 
            // dataGridViewCorrect
            // 
            this.dataGridViewCorrect.AllowUserToAddRows = false;
            this.dataGridViewCorrect.AllowUserToDeleteRows = false;
            this.dataGridViewCorrect.AllowUserToResizeRows = false;
            this.dataGridViewCorrect.ColumnHeadersVisible = false;
            this.dataGridViewCorrect.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionCorrect});
            this.dataGridViewCorrect.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewCorrect.Name = "dataGridViewCorrect";
            this.dataGridViewCorrect.RowHeadersVisible = false;
            this.dataGridViewCorrect.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewCorrect.TabIndex = 9;
            this.dataGridViewCorrect.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            // 
            // captionCorrect
            // 
            this.captionCorrect.Name = "captionCorrect";
            this.captionCorrect.ReadOnly = true;
            this.captionCorrect.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionCorrect.Width = 200;
            // 
            // dataGridViewC_tokUtech
            // 
            this.dataGridViewC_tokUtech.AllowUserToAddRows = false;
            this.dataGridViewC_tokUtech.AllowUserToDeleteRows = false;
            this.dataGridViewC_tokUtech.AllowUserToResizeRows = false;
            this.dataGridViewC_tokUtech.ColumnHeadersVisible = false;
            this.dataGridViewC_tokUtech.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionC_tokUtech});
            this.dataGridViewC_tokUtech.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewC_tokUtech.Name = "dataGridViewC_tokUtech";
            this.dataGridViewC_tokUtech.ReadOnly = true;
            this.dataGridViewC_tokUtech.RowHeadersVisible = false;
            this.dataGridViewC_tokUtech.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewC_tokUtech.TabIndex = 10;
            this.dataGridViewC_tokUtech.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewC_tokUtech_CellDoubleClick);
            // 
            // captionC_tokUtech
            // 
            this.captionC_tokUtech.Name = "captionC_tokUtech";
            this.captionC_tokUtech.ReadOnly = true;
            this.captionC_tokUtech.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionC_tokUtech.Width = 200;
            // 
            // dataGridViewRaschRes
            // 
            this.dataGridViewRaschRes.AllowUserToAddRows = false;
            this.dataGridViewRaschRes.AllowUserToDeleteRows = false;
            this.dataGridViewRaschRes.AllowUserToResizeRows = false;
            this.dataGridViewRaschRes.ColumnHeadersVisible = false;
            this.dataGridViewRaschRes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.captionRaschRes});
            this.dataGridViewRaschRes.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.dataGridViewRaschRes.Name = "dataGridViewRaschRes";
            this.dataGridViewRaschRes.ReadOnly = true;
            this.dataGridViewRaschRes.RowHeadersVisible = false;
            this.dataGridViewRaschRes.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewRaschRes.TabIndex = 11;
            // 
            // captionRaschRes
            // 
            this.captionRaschRes.Name = "captionRaschRes";
            this.captionRaschRes.ReadOnly = true;
            this.captionRaschRes.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.captionRaschRes.Width = 200;
            // 
            // buttonRPorder
            // 
            this.buttonRPorder.Location = new System.Drawing.Point(12, 8);
            this.buttonRPorder.Name = "buttonRPorder";
            this.buttonRPorder.Size = new System.Drawing.Size(160, 23);
            this.buttonRPorder.TabIndex = 0;
            this.buttonRPorder.Text = "Порядок щитов и резерв";
            this.buttonRPorder.Click += new System.EventHandler(this.buttonRPorder_Click);
            // 
            // buttonRaschet
            // 
            this.buttonRaschet.Location = new System.Drawing.Point(178, 8);
            this.buttonRaschet.Name = "buttonRaschet";
            this.buttonRaschet.Size = new System.Drawing.Size(100, 23);
            this.buttonRaschet.TabIndex = 1;
            this.buttonRaschet.Text = "Расчет";
            this.buttonRaschet.Click += new System.EventHandler(this.buttonRaschet_Click);
            // 
            // buttonBalans
            // 
            this.buttonBalans.Location = new System.Drawing.Point(284, 8);
            this.buttonBalans.Name = "buttonBalans";
            this.buttonBalans.Size = new System.Drawing.Size(100, 23);
            this.buttonBalans.TabIndex = 2;
            this.buttonBalans.Text = "Баланс фаз";
            this.buttonBalans.Click += new System.EventHandler(this.buttonBalans_Click);
            // 
            // buttonKorobki
            // 
            this.buttonKorobki.Location = new System.Drawing.Point(390, 8);
            this.buttonKorobki.Name = "buttonKorobki";
            this.buttonKorobki.Size = new System.Drawing.Size(110, 23);
            this.buttonKorobki.TabIndex = 3;
            this.buttonKorobki.Text = "Коробки линии";
            this.buttonKorobki.Click += new System.EventHandler(this.buttonKorobki_Click);
            // 
            // buttonShema
            // 
            this.buttonShema.Location = new System.Drawing.Point(506, 8);
            this.buttonShema.Name = "buttonShema";
            this.buttonShema.Size = new System.Drawing.Size(120, 23);
            this.buttonShema.TabIndex = 4;
            this.buttonShema.Text = "Построить схему";
            this.buttonShema.Click += new System.EventHandler(this.buttonShema_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(632, 8);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(80, 23);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "Закрыть";
            // 
            // FormPS
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(1000, 650);
            this.Controls.Add(this.panelGrids);
            this.Controls.Add(this.panelButtons);
            this.Name = "FormPS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Принципиальная схема";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKlasifN)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewShina)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKolKabLin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGilnost)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarkProv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCosFi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKSpros)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCorrect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewC_tokUtech)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRaschRes)).EndInit();
            this.panelGrids.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel panelGrids;
        private System.Windows.Forms.Panel panelButtons;
        public System.Windows.Forms.DataGridView dataGridViewRP;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionRP;
        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn caption1;
        public System.Windows.Forms.DataGridView dataGridViewKlasifN;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionKlasifN;
        public System.Windows.Forms.DataGridView dataGridViewShina;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionShina;
        public System.Windows.Forms.DataGridView dataGridViewKolKabLin;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionKolKabLin;
        public System.Windows.Forms.DataGridView dataGridViewGilnost;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionGilnost;
        public System.Windows.Forms.DataGridView dataGridViewMarkProv;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionMarkProv;
        public System.Windows.Forms.DataGridView dataGridViewCosFi;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionCosFi;
        public System.Windows.Forms.DataGridView dataGridViewKSpros;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionKSpros;
        public System.Windows.Forms.DataGridView dataGridViewCorrect;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionCorrect;
        public System.Windows.Forms.DataGridView dataGridViewC_tokUtech;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionC_tokUtech;
        public System.Windows.Forms.DataGridView dataGridViewRaschRes;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionRaschRes;
        private System.Windows.Forms.Button buttonRPorder;
        private System.Windows.Forms.Button buttonRaschet;
        private System.Windows.Forms.Button buttonBalans;
        private System.Windows.Forms.Button buttonKorobki;
        private System.Windows.Forms.Button buttonShema;
        private System.Windows.Forms.Button buttonClose;
    }
}
