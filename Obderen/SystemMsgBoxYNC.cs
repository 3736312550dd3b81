/*
 * A modal Yes/No/Cancel question dialog. The constructor stores a message key and optional detail
 * text. The Load handler uses the key to choose the title, the prompt and the icon. Each button
 * sets DialogResult and closes the form, so the caller gets the choice from ShowDialog. Escape
 * maps to Cancel through CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obderen.Business;

namespace Obderen
{
    public class SystemMsgBoxYNC : Form 
    {
        private IContainer components;
        private Button btnNo;
        private Button btnYes;
        private Label lSystemInfo;
        private Label label2;
        private Label label1;
        private PictureBox pictureBox1;
        private Button btnCancel;

        /// <summary>
        /// The Load handler uses label2F to replace label2's 12pt designer font with 10pt for the
        /// save question.
        /// </summary>
        Font label2F = new Font("Microsoft Sans Serif", 10F);
        Font label1F = new Font("Microsoft Sans Serif", 9F);
        /// <summary>
        /// Defaults to empty, so the parameterless constructor always takes the placeholder branch
        /// in Load.
        /// </summary>
        string systemInput = "";
        string detailMsg = "";
        string additionalData = "";

        public SystemMsgBoxYNC(string systemInput)
        {
            InitializeComponent();
            this.systemInput = systemInput;
        }

        public SystemMsgBoxYNC(string systemInput, string detailMsg, string additionalData = "")
        {
            InitializeComponent();
            this.systemInput = systemInput;
            this.detailMsg = detailMsg;
            this.additionalData = additionalData;
        }

        public SystemMsgBoxYNC()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Yes;
                Close();
            }
            catch(Exception ex)
            {
                // If setting the result or closing throws, the message appears in a separate
                // topmost SystemMsgBox and the exception goes no further.
                new SystemMsgBox("ERRORSAVEDATABASE", ex.Message, "") { TopMost = true }.ShowDialog();
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void btnNo_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }
        private void SystemMsgBox_Load(object sender, EventArgs e)
        {
            // The detail text goes into a label that InitializeComponent hides.
            lSystemInfo.Text = detailMsg;
            // This is an exact, case-sensitive match, and it is the only key with its own text.
            if(systemInput== "DataChangeSaveQuestion")
            {
                label1.Text = "OPOZORILO";

                label2.Font = label2F;
                label2.Text = Util.BreakText("Podatki so spremenjeni. Ali shranim?", 48);
                // Tag holds the same wrapped text as the label.
                label2.Tag = Util.BreakText("Podatki so spremenjeni. Ali shranim?", 48);

            }

            else
            {
                // Any other key shows "/" placeholders and swaps the icon.
                label1.Text = "/";
                pictureBox1.Image = Properties.Resources.unknown;
                label2.Text = "/";
                label2.Tag = "/";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Minimum and maximum size are both 520x193, so the window cannot be resized.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SystemMsgBoxYNC));
            btnNo = new Button();
            btnYes = new Button();
            lSystemInfo = new Label();
            label2 = new Label();
            label1 = new Label();
            pictureBox1 = new PictureBox();
            btnCancel = new Button();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // btnNo
            // 
            btnNo.Font = new Font("Microsoft Sans Serif", 8.25F);
            btnNo.Image = Properties.Resources.cross;
            btnNo.ImageAlign = ContentAlignment.MiddleLeft;
            btnNo.ImeMode = ImeMode.NoControl;
            btnNo.Location = new Point(150, 102);
            btnNo.Name = "btnNo";
            btnNo.Size = new Size(95, 40);
            btnNo.TabIndex = 2;
            btnNo.Text = "Ne";
            btnNo.UseVisualStyleBackColor = true;
            btnNo.Click += new EventHandler(btnNo_Click);
            // 
            // btnYes
            // 
            btnYes.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            btnYes.Image = Properties.Resources.accept;
            btnYes.ImageAlign = ContentAlignment.MiddleLeft;
            btnYes.ImeMode = ImeMode.NoControl;
            btnYes.Location = new Point(352, 97);
            btnYes.Name = "btnYes";
            btnYes.Size = new Size(140, 45);
            btnYes.TabIndex = 1;
            btnYes.Text = "Potrdi";
            btnYes.UseVisualStyleBackColor = true;
            btnYes.Click += new EventHandler(btnYes_Click);
            // 
            // lSystemInfo
            // 
            lSystemInfo.AutoSize = true;
            lSystemInfo.Font = new Font("Microsoft Sans Serif", 6F);
            lSystemInfo.ImeMode = ImeMode.NoControl;
            lSystemInfo.Location = new Point(12, 143);
            lSystemInfo.Name = "lSystemInfo";
            lSystemInfo.Size = new Size(45, 9);
            lSystemInfo.TabIndex = 30;
            lSystemInfo.Text = "System info";
            lSystemInfo.Visible = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 12F);
            label2.ImeMode = ImeMode.NoControl;
            label2.Location = new Point(176, 42);
            label2.Name = "label2";
            label2.Size = new Size(191, 20);
            label2.TabIndex = 32;
            label2.Text = "Ali želite zapreti program?";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12.75F, FontStyle.Bold);
            label1.ImeMode = ImeMode.NoControl;
            label1.Location = new Point(146, 12);
            label1.Name = "label1";
            label1.Size = new Size(117, 20);
            label1.TabIndex = 31;
            label1.Text = "VPRAŠANJE";
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Properties.Resources.question_128X;
            pictureBox1.ImeMode = ImeMode.NoControl;
            pictureBox1.Location = new Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(128, 128);
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Microsoft Sans Serif", 8.25F);
            btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
            btnCancel.ImeMode = ImeMode.NoControl;
            btnCancel.Location = new Point(251, 102);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(95, 40);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Prekliči";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // SystemMsgBoxYNC
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(504, 154);
            Controls.Add(btnCancel);
            Controls.Add(btnNo);
            Controls.Add(btnYes);
            Controls.Add(lSystemInfo);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(pictureBox1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MaximumSize = new Size(520, 193);
            MinimizeBox = false;
            MinimumSize = new Size(520, 193);
            Name = "SystemMsgBoxYNC";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Obderen";
            TopMost = true;
            Load += new EventHandler(SystemMsgBox_Load);
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
