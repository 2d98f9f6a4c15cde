namespace TaldeNix
{
    partial class FormfTraces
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowsStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.checkBoxFromFloorPanels = new System.Windows.Forms.CheckBox();
            this.checkBoxFromRP = new System.Windows.Forms.CheckBox();
            this.buttonWiresAuto = new System.Windows.Forms.Button();
            this.buttonWiresUser = new System.Windows.Forms.Button();
            this.btnCabSchedExt = new System.Windows.Forms.Button();
            this.btnCabSched = new System.Windows.Forms.Button();
            this.btnCancelFilter = new System.Windows.Forms.Button();
            this.btnFilter = new System.Windows.Forms.Button();
            this.btnCheckSelected = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSetParams = new System.Windows.Forms.Button();
            this.butShowInModel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column8 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.razv_begElem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnEtag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razv_endElem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EndCateg = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EndLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TraceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razv_cabQty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razv_giln = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.linestatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razv_id1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.razv_id2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelTop = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.checkBoxFromFloorPanels);
            this.panel2.Controls.Add(this.checkBoxFromRP);
            this.panel2.Controls.Add(this.buttonWiresAuto);
            this.panel2.Controls.Add(this.buttonWiresUser);
            this.panel2.Controls.Add(this.btnCabSchedExt);
            this.panel2.Controls.Add(this.btnCabSched);
            this.panel2.Controls.Add(this.btnCancelFilter);
            this.panel2.Controls.Add(this.btnFilter);
            this.panel2.Controls.Add(this.btnCheckSelected);
            this.panel2.Controls.Add(this.btnClose);
            this.panel2.Controls.Add(this.btnSetParams);
            this.panel2.Controls.Add(this.butShowInModel);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 378);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1014, 72);
            this.panel2.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(279, 39);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(149, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "Однолинейная схема";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel4.Location = new System.Drawing.Point(203, 38);
            this.panel4.Margin = new System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(2, 24);
            this.panel4.TabIndex = 19;
            this.panel4.Visible = false;
            // 
            // checkBoxFromFloorPanels
            // 
            this.checkBoxFromFloorPanels.AutoSize = true;
            this.checkBoxFromFloorPanels.Checked = true;
            this.checkBoxFromFloorPanels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFromFloorPanels.Location = new System.Drawing.Point(123, 43);
            this.checkBoxFromFloorPanels.Name = "checkBoxFromFloorPanels";
            this.checkBoxFromFloorPanels.Size = new System.Drawing.Size(76, 17);
            this.checkBoxFromFloorPanels.TabIndex = 17;
            this.checkBoxFromFloorPanels.Text = "Уровень2";
            this.checkBoxFromFloorPanels.UseVisualStyleBackColor = true;
            this.checkBoxFromFloorPanels.CheckStateChanged += new System.EventHandler(this.checkBoxFromFloorPanels_CheckStateChanged);
            // 
            // checkBoxFromRP
            // 
            this.checkBoxFromRP.AutoSize = true;
            this.checkBoxFromRP.Checked = true;
            this.checkBoxFromRP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFromRP.Location = new System.Drawing.Point(13, 43);
            this.checkBoxFromRP.Name = "checkBoxFromRP";
            this.checkBoxFromRP.Size = new System.Drawing.Size(76, 17);
            this.checkBoxFromRP.TabIndex = 16;
            this.checkBoxFromRP.Text = "Уровень1";
            this.checkBoxFromRP.UseVisualStyleBackColor = true;
            this.checkBoxFromRP.CheckStateChanged += new System.EventHandler(this.checkBoxFromRP_CheckStateChanged);
            // 
            // buttonWiresAuto
            // 
            this.buttonWiresAuto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonWiresAuto.Location = new System.Drawing.Point(777, 8);
            this.buttonWiresAuto.Name = "buttonWiresAuto";
            this.buttonWiresAuto.Size = new System.Drawing.Size(97, 23);
            this.buttonWiresAuto.TabIndex = 15;
            this.buttonWiresAuto.Text = "Построить авто";
            this.buttonWiresAuto.UseVisualStyleBackColor = true;
            this.buttonWiresAuto.Click += new System.EventHandler(this.buttonWiresAuto_Click);
            // 
            // buttonWiresUser
            // 
            this.buttonWiresUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonWiresUser.Location = new System.Drawing.Point(880, 8);
            this.buttonWiresUser.Name = "buttonWiresUser";
            this.buttonWiresUser.Size = new System.Drawing.Size(126, 23);
            this.buttonWiresUser.TabIndex = 14;
            this.buttonWiresUser.Text = "Построить вручную";
            this.buttonWiresUser.UseVisualStyleBackColor = true;
            this.buttonWiresUser.Click += new System.EventHandler(this.buttonWiresUser_Click);
            // 
            // btnCabSchedExt
            // 
            this.btnCabSchedExt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCabSchedExt.Location = new System.Drawing.Point(754, 40);
            this.btnCabSchedExt.Name = "btnCabSchedExt";
            this.btnCabSchedExt.Size = new System.Drawing.Size(171, 23);
            this.btnCabSchedExt.TabIndex = 13;
            this.btnCabSchedExt.Text = "Кабельный журнал с лотками";
            this.btnCabSchedExt.UseVisualStyleBackColor = true;
            this.btnCabSchedExt.Click += new System.EventHandler(this.btnCabSchedExt_Click);
            // 
            // btnCabSched
            // 
            this.btnCabSched.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCabSched.Location = new System.Drawing.Point(628, 40);
            this.btnCabSched.Name = "btnCabSched";
            this.btnCabSched.Size = new System.Drawing.Size(120, 23);
            this.btnCabSched.TabIndex = 12;
            this.btnCabSched.Text = "Кабельный журнал";
            this.btnCabSched.UseVisualStyleBackColor = true;
            this.btnCabSched.Click += new System.EventHandler(this.btnCabSched_Click);
            // 
            // btnCancelFilter
            // 
            this.btnCancelFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelFilter.Location = new System.Drawing.Point(455, 40);
            this.btnCancelFilter.Name = "btnCancelFilter";
            this.btnCancelFilter.Size = new System.Drawing.Size(163, 23);
            this.btnCancelFilter.TabIndex = 10;
            this.btnCancelFilter.Text = "Отменить фильтр для трасс";
            this.btnCancelFilter.UseVisualStyleBackColor = true;
            this.btnCancelFilter.Click += new System.EventHandler(this.btnCancelFilter_Click);
            // 
            // btnFilter
            // 
            this.btnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFilter.Location = new System.Drawing.Point(455, 8);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(163, 23);
            this.btnFilter.TabIndex = 9;
            this.btnFilter.Text = "Фильтр для трасс";
            this.toolTip1.SetToolTip(this.btnFilter, "Оставить видимыми только отмеченные трассы");
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // btnCheckSelected
            // 
            this.btnCheckSelected.Location = new System.Drawing.Point(12, 8);
            this.btnCheckSelected.Name = "btnCheckSelected";
            this.btnCheckSelected.Size = new System.Drawing.Size(144, 23);
            this.btnCheckSelected.TabIndex = 8;
            this.btnCheckSelected.Text = "Отметить выбранные";
            this.btnCheckSelected.UseVisualStyleBackColor = true;
            this.btnCheckSelected.Click += new System.EventHandler(this.btnCheckSelected_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(931, 40);
            this.btnClose.Name = "btnClose";
            this.btnClose.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Закрыть";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnSetParams
            // 
            this.btnSetParams.Location = new System.Drawing.Point(162, 8);
            this.btnSetParams.Name = "btnSetParams";
            this.btnSetParams.Size = new System.Drawing.Size(206, 23);
            this.btnSetParams.TabIndex = 5;
            this.btnSetParams.Text = "Задать параметры для отмеченных";
            this.btnSetParams.UseVisualStyleBackColor = true;
            this.btnSetParams.Click += new System.EventHandler(this.btnSetParams_Click);
            // 
            // butShowInModel
            // 
            this.butShowInModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butShowInModel.Location = new System.Drawing.Point(628, 8);
            this.butShowInModel.Name = "butShowInModel";
            this.butShowInModel.Size = new System.Drawing.Size(139, 23);
            this.butShowInModel.TabIndex = 2;
            this.butShowInModel.Text = "Показать отмеченные";
            this.butShowInModel.UseVisualStyleBackColor = true;
            this.butShowInModel.Click += new System.EventHandler(this.butShowInModel_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            headerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column8,
            this.razv_begElem,
            this.ColumnC,
            this.ColumnEtag,
            this.razv_endElem,
            this.EndCateg,
            this.EndLevel,
            this.TraceName,
            this.razv_cabQty,
            this.razv_giln,
            this.Column4,
            this.Column5,
            this.linestatus,
            this.razv_id1,
            this.razv_id2});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dataGridView1.RowsDefaultCellStyle = rowsStyle;
            this.dataGridView1.Size = new System.Drawing.Size(1014, 346);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseUp);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseClick);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.dataGridView1.Sorted += new System.EventHandler(this.dataGridView1_Sorted);
            // 
            // Column8
            // 
            this.Column8.Frozen = true;
            this.Column8.HeaderText = "";
            this.Column8.MinimumWidth = 20;
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            this.Column8.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column8.Width = 20;
            // 
            // razv_begElem
            // 
            this.razv_begElem.HeaderText = "Начальный элемент";
            this.razv_begElem.Name = "razv_begElem";
            this.razv_begElem.ReadOnly = true;
            this.razv_begElem.Width = 150;
            // 
            // ColumnC
            // 
            this.ColumnC.HeaderText = "Категория начального";
            this.ColumnC.Name = "ColumnC";
            this.ColumnC.ReadOnly = true;
            this.ColumnC.Visible = false;
            this.ColumnC.Width = 150;
            // 
            // ColumnEtag
            // 
            this.ColumnEtag.HeaderText = "Уровень начального";
            this.ColumnEtag.Name = "ColumnEtag";
            this.ColumnEtag.ReadOnly = true;
            this.ColumnEtag.Visible = false;
            // 
            // razv_endElem
            // 
            this.razv_endElem.HeaderText = "Конечный элемент";
            this.razv_endElem.Name = "razv_endElem";
            this.razv_endElem.ReadOnly = true;
            this.razv_endElem.Width = 150;
            // 
            // EndCateg
            // 
            this.EndCateg.HeaderText = "Категория конечного";
            this.EndCateg.Name = "EndCateg";
            this.EndCateg.ReadOnly = true;
            this.EndCateg.Visible = false;
            // 
            // EndLevel
            // 
            this.EndLevel.HeaderText = "Уровень конечного";
            this.EndLevel.Name = "EndLevel";
            this.EndLevel.ReadOnly = true;
            this.EndLevel.Visible = false;
            // 
            // TraceName
            // 
            this.TraceName.HeaderText = "Имя линии";
            this.TraceName.Name = "TraceName";
            this.TraceName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.TraceName.Width = 150;
            // 
            // razv_cabQty
            // 
            this.razv_cabQty.HeaderText = "Колич. кабелей в линии";
            this.razv_cabQty.Name = "razv_cabQty";
            this.razv_cabQty.ReadOnly = true;
            this.razv_cabQty.Width = 80;
            // 
            // razv_giln
            // 
            this.razv_giln.HeaderText = "Тип жилы";
            this.razv_giln.Name = "razv_giln";
            this.razv_giln.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column4.HeaderText = "Тип кабеля";
            this.Column4.MinimumWidth = 80;
            this.Column4.Name = "Column4";
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // Column5
            // 
            this.Column5.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column5.HeaderText = "Тип сечения";
            this.Column5.MinimumWidth = 80;
            this.Column5.Name = "Column5";
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // linestatus
            // 
            this.linestatus.HeaderText = "Статус линии";
            this.linestatus.Name = "linestatus";
            this.linestatus.ReadOnly = true;
            // 
            // razv_id1
            // 
            this.razv_id1.HeaderText = "id1";
            this.razv_id1.Name = "razv_id1";
            this.razv_id1.ReadOnly = true;
            // 
            // razv_id2
            // 
            this.razv_id2.HeaderText = "id2";
            this.razv_id2.Name = "razv_id2";
            this.razv_id2.ReadOnly = true;
            // 
            // panelTop
            // 
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1014, 32);
            this.panelTop.TabIndex = 5;
            this.panelTop.Visible = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.pictureBox1);
            this.panel3.Controls.Add(this.dataGridView1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 32);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1014, 346);
            this.panel3.TabIndex = 6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.pictureBox1.Image = global::TaldeNix.Properties.Resources._unchecked;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(5, 21);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(13, 13);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Tag = "u";
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // FormfTraces
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1014, 450);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panel2);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1000, 39);
            this.Name = "FormfTraces";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Кабельные линии первого и второго уровня подключения";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ListOfTraces_FormClosing);
            this.Shown += new System.EventHandler(this.MainListOfTraces_Shown);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button butShowInModel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnSetParams;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnCheckSelected;
        private System.Windows.Forms.Button btnCancelFilter;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnCabSchedExt;
        private System.Windows.Forms.Button btnCabSched;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonWiresUser;
        private System.Windows.Forms.Button buttonWiresAuto;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.CheckBox checkBoxFromFloorPanels;
        private System.Windows.Forms.CheckBox checkBoxFromRP;
        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_begElem;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnC;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnEtag;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_endElem;
        private System.Windows.Forms.DataGridViewTextBoxColumn EndCateg;
        private System.Windows.Forms.DataGridViewTextBoxColumn EndLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn TraceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_cabQty;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_giln;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column4;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn linestatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_id1;
        private System.Windows.Forms.DataGridViewTextBoxColumn razv_id2;
    }
}
