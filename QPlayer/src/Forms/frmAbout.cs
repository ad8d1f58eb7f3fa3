using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// The program's name, version and date.
    /// </summary>
    public class frmAbout : Form
    {
        private Label labelProgram;
        private Button buttonOk;

        public frmAbout()
        {
            InitializeComponent();
            // The date is the executable's last write time, formatted day.month.year without
            // leading zeros.
            labelProgram.Text = Assembly.GetExecutingAssembly().GetName().Name + " - v" + Application.ProductVersion + " - " +
                                File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy");
        }

        private void InitializeComponent()
        {
            this.labelProgram = new Label();
            this.buttonOk = new Button();
            this.SuspendLayout();
            this.labelProgram.Location = new Point(12, 20);
            this.labelProgram.Name = "labelProgram";
            this.labelProgram.Size = new Size(296, 20);
            this.labelProgram.TextAlign = ContentAlignment.MiddleCenter;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(122, 56);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new Size(320, 91);
            this.Controls.Add(this.labelProgram);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About QPlayer";
            this.ResumeLayout(false);
        }
    }
}
