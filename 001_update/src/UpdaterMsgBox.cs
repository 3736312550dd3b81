using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace update
{
    public class UpdaterMsgBox : Form
    {

        /// <summary>
        /// This field hides the inherited Form.Text, so Text and this.Text inside this class mean
        /// this string, the message, not the window caption (base.Text).
        /// </summary>
        string Text;
        
	    [AccessedThroughProperty("OK_Button")]
	    private Button _OK_Button;
	    [AccessedThroughProperty("Cancel_Button")]
	    private Button _Cancel_Button;

	    [AccessedThroughProperty("Label1")]
	    private Label _Label1;

        private Button OK_Button
	    {
		    get
		    {
			    return _OK_Button;
		    }
		    // Moving the Click handler from the old button to the new one keeps exactly one
		    // subscription on whichever button is current. Removal works with a fresh delegate
		    // because delegates with the same target and method compare equal.
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    set
		    {
			    EventHandler value2 = new EventHandler(this.OK_Button_Click);
			    Button oK_Button = this._OK_Button;
			    if (oK_Button != null)
			    {
				    oK_Button.Click -= value2;
			    }
			    this._OK_Button = value;
			    oK_Button = this._OK_Button;
			    if (oK_Button != null)
			    {
				    oK_Button.Click += value2;
			    }
		    }
	    }

        private Button Cancel_Button
	    {
		    get
		    {
			    return _Cancel_Button;
		    }
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    set
		    {
                EventHandler value2 = new EventHandler(this.Cancel_Button_Click);
                Button Cancel_Button2 = this._Cancel_Button;
			    if (Cancel_Button2 != null)
			    {
				    Cancel_Button2.Click -= value2;
			    }
			    this._Cancel_Button = value;
			    Cancel_Button2 = this._Cancel_Button;
			    if (Cancel_Button2 != null)
			    {
				    Cancel_Button2.Click += value2;
			    }
		    }
        }

	    private Label Label1
	    {
		    get
		    {
			    return _Label1;
		    }
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    set
		    {
			    _Label1 = value;
		    }
	    }

        public UpdaterMsgBox()
        {
            Load += MessageBox_Load;
            Button newOKButton = new Button();
            Button newCancButton = new Button();
            Label messageLabel = new Label();


            OK_Button = newOKButton;
            Cancel_Button = newCancButton;

            Label1 = messageLabel;
            Controls.Add(OK_Button);
            Controls.Add(Cancel_Button);
            Controls.Add(Label1);
            Width = 400;
            Height = 200;
            
            OK_Button.Location = new System.Drawing.Point(100, 100);
            Cancel_Button.Location = new System.Drawing.Point(300, 100);
        }

        private void OK_Button_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Button_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void MessageBox_Load(object sender, System.EventArgs e)
        {
            // Load fires inside ShowDialog, after ShowT has stored its values.
            Label1.Text = Text;
        }
        

        /// <summary>
        /// Blocks until the dialog closes. Closing from the title bar also yields Cancel.
        /// </summary>
        public DialogResult ShowT(string Text, string HeaderText = "Obderen", string OKtext = "OK", string CancelText = "Prekliči", Color okTextColor = default(Color), Color cancelTextColor = default(Color))
        {
            // The label inherits this colour; the buttons get their own colours below.
            ForeColor = Color.White;
            base.Text = HeaderText;
            this.Text = Text;

            Label1.Text = Text;
            
            Label1.Text = Text;
            // Omitted colours arrive as Color.Empty, so ShowT("msg") gives both buttons
            // DefaultForeColor.
            if (okTextColor == default(Color))
            {
                okTextColor = DefaultForeColor;
            }
            if (cancelTextColor == default(Color))
            {
                cancelTextColor = DefaultForeColor;
            }
            OK_Button.ForeColor = okTextColor;
            Cancel_Button.ForeColor = cancelTextColor;
            OK_Button.Text = OKtext;
            Cancel_Button.Text = CancelText;
            return ShowDialog();
        }

        private void InitializeComponent()
        {
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdaterMsgBox));
		    this.SuspendLayout();
		    this.ClientSize = new System.Drawing.Size(284, 262);
		    this.Icon = (Icon)resources.GetObject("$this.Icon");
		    this.Name = "UpdaterMsgBox";
		    this.ResumeLayout(false);
        }


    }
}
