using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// Asks for one line of text.
    /// </summary>
    public class frmInputBox : Form
    {
        /// <summary>
        /// Public so the caller can set the prompt and read the typed line after ShowDialog returns
        /// OK.
        /// </summary>
        public Label labelMessage;
        public TextBox textBoxInput;
        private Button buttonOk;
        private Button buttonCancel;

        public frmInputBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.textBoxInput = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.textBoxInput.Location = new Point(15, 32);
            this.textBoxInput.Name = "textBoxInput";
            this.textBoxInput.Size = new Size(390, 21);
            this.textBoxInput.TabIndex = 0;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(249, 64);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(330, 64);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(417, 99);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.textBoxInput);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInputBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "QPlayer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
