namespace mFastRen
{
    using System.Windows.Forms;

    /// <summary>
    /// OK and Cancel set DialogResult, which ShowDialog returns; Enter and Esc press them through
    /// AcceptButton and CancelButton.
    /// </summary>
    public class frmReplace : Form
    {
        private Label label1;
        private Label label2;
        private TextBox textBoxReplaceWhat;
        private TextBox textBoxReplaceTo;
        private CheckBox checkBoxCaseSensitive;
        private Button buttonOk;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBoxReplaceWhat = new TextBox();
            this.textBoxReplaceTo = new TextBox();
            this.checkBoxCaseSensitive = new CheckBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Text = "Replace what:";
            this.textBoxReplaceWhat.Location = new System.Drawing.Point(15, 0x1c);
            this.textBoxReplaceWhat.Name = "textBoxReplaceWhat";
            this.textBoxReplaceWhat.Size = new System.Drawing.Size(0x15f, 0x15);
            this.textBoxReplaceWhat.TabIndex = 0;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 0x36);
            this.label2.Name = "label2";
            this.label2.Text = "Replace to:";
            this.textBoxReplaceTo.Location = new System.Drawing.Point(15, 0x46);
            this.textBoxReplaceTo.Name = "textBoxReplaceTo";
            this.textBoxReplaceTo.Size = new System.Drawing.Size(0x15f, 0x15);
            this.textBoxReplaceTo.TabIndex = 1;
            this.checkBoxCaseSensitive.AutoSize = true;
            this.checkBoxCaseSensitive.Location = new System.Drawing.Point(15, 0x62);
            this.checkBoxCaseSensitive.Name = "checkBoxCaseSensitive";
            this.checkBoxCaseSensitive.TabIndex = 2;
            this.checkBoxCaseSensitive.Text = "Case sensitive";
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(0xc6, 0x80);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(0x4b, 0x17);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(0x117, 0x80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(0x4b, 0x17);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            base.AcceptButton = this.buttonOk;
            base.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(0x17e, 0xa4);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.textBoxReplaceWhat);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBoxReplaceTo);
            base.Controls.Add(this.checkBoxCaseSensitive);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonCancel);
            this.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = "frmReplace";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Replace";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public frmReplace()
        {
            this.InitializeComponent();
        }

        public bool CaseSensitive
        {
            get { return this.checkBoxCaseSensitive.Checked; }
        }

        public string ReplaceWhat
        {
            get { return this.textBoxReplaceWhat.Text; }
        }

        public string ReplaceTo
        {
            get { return this.textBoxReplaceTo.Text; }
        }
    }
}
