/*
 * Builds a small modal two-button dialog entirely in code. The constructor creates and places an
 * OK button, a Cancel button and a label. ShowT fills in the caption, message, button texts and
 * colours, then blocks in ShowDialog. Each button handler sets DialogResult and closes the form,
 * so ShowT returns whichever choice was made. The message field carries the text to the Load
 * handler, which copies it into the label again when the form first appears.
 */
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
        /// The message; the window caption is Form.Text.
        /// </summary>
        string message;
        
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
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    set
		    {
			    // The handler is detached from the old button before the new one is stored, so
			    // reassigning the property never leaves a replaced button wired or attaches the
			    // handler twice.
			    EventHandler handler = OK_Button_Click;
			    if (_OK_Button != null)
			    {
				    _OK_Button.Click -= handler;
			    }
			    _OK_Button = value;
			    if (_OK_Button != null)
			    {
				    _OK_Button.Click += handler;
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
			    EventHandler handler = Cancel_Button_Click;
			    if (_Cancel_Button != null)
			    {
				    _Cancel_Button.Click -= handler;
			    }
			    _Cancel_Button = value;
			    if (_Cancel_Button != null)
			    {
				    _Cancel_Button.Click += handler;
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
            // Assigning through the properties rather than the fields is what hooks up the Click
            // handlers.
            OK_Button = new Button();
            Cancel_Button = new Button();
            Label1 = new Label();
            Controls.Add(OK_Button);
            Controls.Add(Cancel_Button);
            Controls.Add(Label1);
            Width = 400;
            Height = 200;
            
            // Label1 gets no location or size and stays at its defaults.
            OK_Button.Location = new Point(100, 100);
            Cancel_Button.Location = new Point(300, 100);
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void MessageBox_Load(object sender, EventArgs e)
        {
            Label1.Text = message;
        }
        

        public DialogResult ShowT(string text, string headerText = "Obderen", string okText = "OK", string cancelText = "Prekliči", Color okTextColor = default(Color), Color cancelTextColor = default(Color))
        {
            // The label inherits this white; the buttons are given explicit colours below.
            ForeColor = Color.White;
            Text = headerText;
            message = text;

            Label1.Text = text;
            // default(Color) means "not given", so an omitted colour falls back to
            // Control.DefaultForeColor instead of the form's white.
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
            OK_Button.Text = okText;
            Cancel_Button.Text = cancelText;
            // Closing with the title-bar button also ends the dialog, returning Cancel.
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
