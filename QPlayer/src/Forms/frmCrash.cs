using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// Shows the exception that stops the program and lets the user send it with a description.
    /// </summary>
    public class frmCrash : Form
    {
        private Label labelMessage;
        private TextBox textBoxException;
        private Label labelDescription;
        private TextBox textBoxDescription;
        private Button buttonSend;
        private Button buttonClose;

        public frmCrash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the caller before showing; it is also the text sent with the report.
        /// </summary>
        public string ExceptionText
        {
            get { return textBoxException.Text; }
            set { textBoxException.Text = value; }
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.textBoxException = new TextBox();
            this.labelDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.buttonSend = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Text = "QPlayer has run into a problem and must close.";
            this.textBoxException.Location = new Point(15, 29);
            this.textBoxException.Multiline = true;
            this.textBoxException.Name = "textBoxException";
            this.textBoxException.ReadOnly = true;
            this.textBoxException.ScrollBars = ScrollBars.Both;
            this.textBoxException.Size = new Size(450, 150);
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new Point(12, 189);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Text = "What were you doing? (sent with the error report)";
            this.textBoxDescription.Location = new Point(15, 209);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new Size(450, 60);
            this.textBoxDescription.TabIndex = 0;
            this.buttonSend.Location = new Point(244, 281);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new Size(140, 23);
            this.buttonSend.TabIndex = 1;
            this.buttonSend.Text = "Send error report";
            this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(390, 281);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(477, 316);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.textBoxException);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCrash";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "QPlayer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            // Sends the user's description and the exception under "qplayer", then closes with OK.
            // Close returns Cancel instead.
            AppdateBL.SendErrorReport("qplayer", textBoxDescription.Text, ExceptionText);
            DialogResult = DialogResult.OK;
        }
    }
}
