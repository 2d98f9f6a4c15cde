namespace TaldeNix.Forms
{
    partial class FormOLS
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.buttonDelTrace = new System.Windows.Forms.Button();
            this.labelRazbalans = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonRaschet = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.aaaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bbbToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.check = new System.Windows.Forms.DataGridViewImageColumn();
            this.check2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.naznachline = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.markir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.power_ust = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uuu = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fazqty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cosfi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.power_rasch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tok_rasch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.L1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.L2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.L3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.len = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.moment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.padnaprproc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipprov = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.sechprov = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.tipzu = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.nomtokavtom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.haractavtom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.polusqty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.reserv = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sposprokl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1148, 450);
            this.panel1.TabIndex = 0;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.pictureBox1);
            this.panel4.Controls.Add(this.dataGridView1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 63);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1148, 347);
            this.panel4.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.pictureBox1.Image = global::TaldeNix.Properties.Resources._unchecked;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(5, 17);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(13, 13);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Tag = "u";
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.check,
            this.check2,
            this.panel,
            this.naznachline,
            this.markir,
            this.power_ust,
            this.uuu,
            this.fazqty,
            this.cosfi,
            this.power_rasch,
            this.tok_rasch,
            this.L1,
            this.L2,
            this.L3,
            this.status,
            this.len,
            this.moment,
            this.padnaprproc,
            this.tipprov,
            this.sechprov,
            this.tipzu,
            this.nomtokavtom,
            this.haractavtom,
            this.polusqty,
            this.reserv,
            this.sposprokl,
            this.id1,
            this.id2});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(1148, 347);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            this.dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseUp);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseClick);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.dataGridView1.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridView1_SortCompare);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.buttonDelTrace);
            this.panel3.Controls.Add(this.labelRazbalans);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.buttonRaschet);
            this.panel3.Controls.Add(this.button2);
            this.panel3.Controls.Add(this.button1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 410);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1148, 40);
            this.panel3.TabIndex = 1;
            // 
            // buttonDelTrace
            // 
            this.buttonDelTrace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelTrace.Location = new System.Drawing.Point(953, 8);
            this.buttonDelTrace.Name = "buttonDelTrace";
            this.buttonDelTrace.Size = new System.Drawing.Size(112, 23);
            this.buttonDelTrace.TabIndex = 6;
            this.buttonDelTrace.Text = "Удалить трассы";
            this.buttonDelTrace.UseVisualStyleBackColor = true;
            this.buttonDelTrace.Click += new System.EventHandler(this.buttonDelTrace_Click);
            // 
            // labelRazbalans
            // 
            this.labelRazbalans.AutoSize = true;
            this.labelRazbalans.Location = new System.Drawing.Point(121, 15);
            this.labelRazbalans.Name = "labelRazbalans";
            this.labelRazbalans.Size = new System.Drawing.Size(40, 13);
            this.labelRazbalans.TabIndex = 5;
            this.labelRazbalans.Text = "???.??";
            this.labelRazbalans.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(160, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "%";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Общий перекос фаз:";
            this.label1.Visible = false;
            // 
            // buttonRaschet
            // 
            this.buttonRaschet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRaschet.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRaschet.Location = new System.Drawing.Point(721, 8);
            this.buttonRaschet.Name = "buttonRaschet";
            this.buttonRaschet.Size = new System.Drawing.Size(75, 23);
            this.buttonRaschet.TabIndex = 2;
            this.buttonRaschet.Text = "Расчет";
            this.buttonRaschet.UseVisualStyleBackColor = true;
            this.buttonRaschet.Click += new System.EventHandler(this.buttonRaschet_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(805, 8);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(139, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Однолинейные схемы";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(1074, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(62, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Закрыть";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Controls.Add(this.menuStrip1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1148, 63);
            this.panel2.TabIndex = 0;
            this.panel2.Visible = false;
            // 
            // panel5
            // 
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 24);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1148, 39);
            this.panel5.TabIndex = 1;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aaaToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1148, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // aaaToolStripMenuItem
            // 
            this.aaaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bbbToolStripMenuItem});
            this.aaaToolStripMenuItem.Name = "aaaToolStripMenuItem";
            this.aaaToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.aaaToolStripMenuItem.Text = "aaa";
            // 
            // bbbToolStripMenuItem
            // 
            this.bbbToolStripMenuItem.Name = "bbbToolStripMenuItem";
            this.bbbToolStripMenuItem.Size = new System.Drawing.Size(95, 22);
            this.bbbToolStripMenuItem.Text = "bbb";
            // 
            // check
            // 
            this.check.Frozen = true;
            this.check.HeaderText = "";
            this.check.Name = "check";
            this.check.ReadOnly = true;
            this.check.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.check.Width = 20;
            // 
            // check2
            // 
            this.check2.Frozen = true;
            this.check2.HeaderText = "";
            this.check2.Name = "check2";
            this.check2.Visible = false;
            // 
            // panel
            // 
            this.panel.Frozen = true;
            this.panel.HeaderText = "Щит";
            this.panel.Name = "panel";
            this.panel.ReadOnly = true;
            this.panel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // naznachline
            // 
            this.naznachline.Frozen = true;
            this.naznachline.HeaderText = "Назначение линии";
            this.naznachline.Name = "naznachline";
            this.naznachline.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // markir
            // 
            this.markir.HeaderText = "Маркировка цепи";
            this.markir.Name = "markir";
            this.markir.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // power_ust
            // 
            this.power_ust.HeaderText = "Установленная мощность, кВт";
            this.power_ust.Name = "power_ust";
            this.power_ust.ReadOnly = true;
            this.power_ust.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uuu
            // 
            this.uuu.HeaderText = "Напряжение";
            this.uuu.Name = "uuu";
            this.uuu.ReadOnly = true;
            this.uuu.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.uuu.Width = 80;
            // 
            // fazqty
            // 
            this.fazqty.HeaderText = "Количество фаз";
            this.fazqty.Name = "fazqty";
            this.fazqty.ReadOnly = true;
            this.fazqty.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.fazqty.Width = 80;
            // 
            // cosfi
            // 
            this.cosfi.HeaderText = "Cos fi";
            this.cosfi.Name = "cosfi";
            this.cosfi.ReadOnly = true;
            this.cosfi.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.cosfi.Width = 60;
            // 
            // power_rasch
            // 
            this.power_rasch.HeaderText = "Расчетная нагрузка, кВт";
            this.power_rasch.Name = "power_rasch";
            this.power_rasch.ReadOnly = true;
            this.power_rasch.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tok_rasch
            // 
            this.tok_rasch.HeaderText = "Расчетный ток, А";
            this.tok_rasch.Name = "tok_rasch";
            this.tok_rasch.ReadOnly = true;
            this.tok_rasch.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tok_rasch.Width = 80;
            // 
            // L1
            // 
            this.L1.HeaderText = "Ток фаза L1, А";
            this.L1.Name = "L1";
            this.L1.ReadOnly = true;
            this.L1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.L1.Width = 80;
            // 
            // L2
            // 
            this.L2.HeaderText = "Ток фаза L2, А";
            this.L2.Name = "L2";
            this.L2.ReadOnly = true;
            this.L2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.L2.Width = 80;
            // 
            // L3
            // 
            this.L3.HeaderText = "Ток фаза L3, А";
            this.L3.Name = "L3";
            this.L3.ReadOnly = true;
            this.L3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.L3.Width = 80;
            // 
            // status
            // 
            this.status.HeaderText = "Статус";
            this.status.Name = "status";
            this.status.ReadOnly = true;
            // 
            // len
            // 
            this.len.HeaderText = "Длина участка, м";
            this.len.Name = "len";
            this.len.ReadOnly = true;
            this.len.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.len.Width = 90;
            // 
            // moment
            // 
            this.moment.HeaderText = "Момент нагрузки,кВт*м";
            this.moment.Name = "moment";
            this.moment.ReadOnly = true;
            this.moment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // padnaprproc
            // 
            this.padnaprproc.HeaderText = "Потеря напряж.,%";
            this.padnaprproc.Name = "padnaprproc";
            this.padnaprproc.ReadOnly = true;
            this.padnaprproc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.padnaprproc.Width = 70;
            // 
            // tipprov
            // 
            this.tipprov.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.tipprov.HeaderText = "Марка проводника";
            this.tipprov.Name = "tipprov";
            this.tipprov.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // sechprov
            // 
            this.sechprov.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.sechprov.HeaderText = "Сечение проводника";
            this.sechprov.Name = "sechprov";
            this.sechprov.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // tipzu
            // 
            this.tipzu.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.tipzu.HeaderText = "Тип защитного устройства";
            this.tipzu.Items.AddRange(new object[] {
            " ",
            "ДИФ",
            "АВ",
            "ВН",
            "УЗО"});
            this.tipzu.Name = "tipzu";
            this.tipzu.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // nomtokavtom
            // 
            this.nomtokavtom.HeaderText = "Номинал защитного устройства";
            this.nomtokavtom.Name = "nomtokavtom";
            this.nomtokavtom.ReadOnly = true;
            this.nomtokavtom.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // haractavtom
            // 
            this.haractavtom.HeaderText = "Характеристика защитного устройства";
            this.haractavtom.Name = "haractavtom";
            this.haractavtom.ReadOnly = true;
            this.haractavtom.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // polusqty
            // 
            this.polusqty.HeaderText = "Колич. полюсов защитного устройства";
            this.polusqty.Name = "polusqty";
            this.polusqty.ReadOnly = true;
            this.polusqty.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // reserv
            // 
            this.reserv.HeaderText = "Резерв";
            this.reserv.Name = "reserv";
            this.reserv.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.reserv.Width = 80;
            // 
            // sposprokl
            // 
            this.sposprokl.HeaderText = "Способ прокладки";
            this.sposprokl.Name = "sposprokl";
            this.sposprokl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.sposprokl.Visible = false;
            // 
            // id1
            // 
            this.id1.HeaderText = "id1";
            this.id1.Name = "id1";
            this.id1.ReadOnly = true;
            this.id1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // id2
            // 
            this.id2.HeaderText = "id2";
            this.id2.Name = "id2";
            this.id2.ReadOnly = true;
            this.id2.Visible = false;
            // 
            // FormOLS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1148, 450);
            this.Controls.Add(this.panel1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormOLS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Однолинейные схемы";
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem aaaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bbbToolStripMenuItem;
        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button buttonRaschet;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelRazbalans;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonDelTrace;
        private System.Windows.Forms.DataGridViewImageColumn check;
        private System.Windows.Forms.DataGridViewTextBoxColumn check2;
        private System.Windows.Forms.DataGridViewTextBoxColumn panel;
        private System.Windows.Forms.DataGridViewTextBoxColumn naznachline;
        private System.Windows.Forms.DataGridViewTextBoxColumn markir;
        private System.Windows.Forms.DataGridViewTextBoxColumn power_ust;
        private System.Windows.Forms.DataGridViewTextBoxColumn uuu;
        private System.Windows.Forms.DataGridViewTextBoxColumn fazqty;
        private System.Windows.Forms.DataGridViewTextBoxColumn cosfi;
        private System.Windows.Forms.DataGridViewTextBoxColumn power_rasch;
        private System.Windows.Forms.DataGridViewTextBoxColumn tok_rasch;
        private System.Windows.Forms.DataGridViewTextBoxColumn L1;
        private System.Windows.Forms.DataGridViewTextBoxColumn L2;
        private System.Windows.Forms.DataGridViewTextBoxColumn L3;
        private System.Windows.Forms.DataGridViewTextBoxColumn status;
        private System.Windows.Forms.DataGridViewTextBoxColumn len;
        private System.Windows.Forms.DataGridViewTextBoxColumn moment;
        private System.Windows.Forms.DataGridViewTextBoxColumn padnaprproc;
        private System.Windows.Forms.DataGridViewComboBoxColumn tipprov;
        private System.Windows.Forms.DataGridViewComboBoxColumn sechprov;
        private System.Windows.Forms.DataGridViewComboBoxColumn tipzu;
        private System.Windows.Forms.DataGridViewTextBoxColumn nomtokavtom;
        private System.Windows.Forms.DataGridViewTextBoxColumn haractavtom;
        private System.Windows.Forms.DataGridViewTextBoxColumn polusqty;
        private System.Windows.Forms.DataGridViewTextBoxColumn reserv;
        private System.Windows.Forms.DataGridViewTextBoxColumn sposprokl;
        private System.Windows.Forms.DataGridViewTextBoxColumn id1;
        private System.Windows.Forms.DataGridViewTextBoxColumn id2;
    }
}
