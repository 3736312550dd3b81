namespace Obderen
{
    partial class ShortcutsTop
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShortcutsTop));
            this.btnShortcut3 = new System.Windows.Forms.Button();
            this.btnShortcut2 = new System.Windows.Forms.Button();
            this.btnShortcut1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnShortcut3
            // 
            this.btnShortcut3.Image = global::Obderen.Properties.Resources.delivery64;
            this.btnShortcut3.Location = new System.Drawing.Point(330, 10);
            this.btnShortcut3.Name = "btnShortcut3";
            this.btnShortcut3.Size = new System.Drawing.Size(154, 112);
            this.btnShortcut3.TabIndex = 2;
            this.btnShortcut3.TabStop = false;
            this.btnShortcut3.Text = "Dobavitelji";
            this.btnShortcut3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnShortcut3.UseVisualStyleBackColor = true;
            this.btnShortcut3.Click += new System.EventHandler(this.btnShortcut3_Click);
            // 
            // btnShortcut2
            // 
            this.btnShortcut2.Image = global::Obderen.Properties.Resources.delovni_nalog_64;
            this.btnShortcut2.Location = new System.Drawing.Point(170, 10);
            this.btnShortcut2.Name = "btnShortcut2";
            this.btnShortcut2.Size = new System.Drawing.Size(154, 112);
            this.btnShortcut2.TabIndex = 1;
            this.btnShortcut2.TabStop = false;
            this.btnShortcut2.Text = "Načrtovani obroki";
            this.btnShortcut2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnShortcut2.UseVisualStyleBackColor = true;
            this.btnShortcut2.Click += new System.EventHandler(this.btnShortcut2_Click);
            // 
            // btnShortcut1
            // 
            this.btnShortcut1.Image = global::Obderen.Properties.Resources.quantity_2016_64;
            this.btnShortcut1.Location = new System.Drawing.Point(10, 10);
            this.btnShortcut1.Name = "btnShortcut1";
            this.btnShortcut1.Size = new System.Drawing.Size(154, 112);
            this.btnShortcut1.TabIndex = 0;
            this.btnShortcut1.TabStop = false;
            this.btnShortcut1.Text = "Izračun";
            this.btnShortcut1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnShortcut1.UseVisualStyleBackColor = true;
            this.btnShortcut1.Click += new System.EventHandler(this.btnShortcut1_Click);
            // 
            // ShortcutsTop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 132);
            this.Controls.Add(this.btnShortcut3);
            this.Controls.Add(this.btnShortcut2);
            this.Controls.Add(this.btnShortcut1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(510, 171);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(510, 171);
            this.Name = "ShortcutsTop";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bližnjice";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnShortcut1;
        private System.Windows.Forms.Button btnShortcut2;
        private System.Windows.Forms.Button btnShortcut3;
    }
}
