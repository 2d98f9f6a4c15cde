namespace TaldeNix.Forms.SmallForms
{
    partial class ThreeButtons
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
            this.buttonContinue = new System.Windows.Forms.Button();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Элемент не указан. Что делать с трассой?";
            // 
            // buttonContinue
            // 
            this.buttonContinue.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.buttonContinue.Location = new System.Drawing.Point(12, 40);
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.Size = new System.Drawing.Size(100, 23);
            this.buttonContinue.TabIndex = 1;
            this.buttonContinue.Text = "Продолжить";
            // 
            // buttonEnd
            // 
            this.buttonEnd.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonEnd.Location = new System.Drawing.Point(118, 40);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(100, 23);
            this.buttonEnd.TabIndex = 2;
            this.buttonEnd.Text = "Завершить";
            // 
            // buttonDel
            // 
            this.buttonDel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDel.Location = new System.Drawing.Point(224, 40);
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.Size = new System.Drawing.Size(100, 23);
            this.buttonDel.TabIndex = 3;
            this.buttonDel.Text = "Удалить трассу";
            // 
            // ThreeButtons
            // 
            this.CancelButton = this.buttonEnd;
            this.ClientSize = new System.Drawing.Size(336, 75);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonContinue);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.buttonDel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ThreeButtons";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Трасса";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonContinue;
        private System.Windows.Forms.Button buttonEnd;
        public System.Windows.Forms.Button buttonDel;
    }
}
