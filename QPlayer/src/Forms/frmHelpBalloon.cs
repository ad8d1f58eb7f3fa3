using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// A balloon tip above the bottom right corner of the screen, in place of the tray icon's; it can be clicked.
    /// </summary>
    public class frmHelpBalloon : Form
    {
        private Label labelTitle;
        private Label labelText;
        private Timer timerHide;

        public event EventHandler BalloonTipClicked;

        private delegate void ShowBalloonTipDelegate(int timeout, string title, string text, int margin);

        public frmHelpBalloon()
        {
            InitializeComponent();
            // The handle is created now so that InvokeRequired and BeginInvoke work from other
            // threads before the first Show.
            CreateHandle();
        }

        /// <summary>
        /// The balloon appears without taking focus from the window the user is in.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Shows the balloon for timeout milliseconds, margin pixels from the corner of the working area.
        /// </summary>
        public void ShowBalloonTip(int timeout, string title, string text, int margin)
        {
            if (InvokeRequired)
            {
                // Re-posted to the balloon's thread. The tip appears later, after this call has
                // returned.
                BeginInvoke(new ShowBalloonTipDelegate(ShowBalloonTip), new object[] { timeout, title, text, margin });
                return;
            }
            labelTitle.Text = title;
            labelText.Text = text;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // With the 280x64 borderless window, a 1920x1040 working area and margin 55, the
            // balloon sits at (1585, 921).
            Location = new Point(area.Right - Width - margin, area.Bottom - Height - margin);
            Show();
            // The timer is restarted, so a new tip gets its full timeout even when a previous one
            // is still showing.
            timerHide.Stop();
            // Timer.Interval rejects values below 1, so timeout must be positive.
            timerHide.Interval = timeout;
            timerHide.Start();
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelText = new Label();
            this.timerHide = new Timer();
            this.SuspendLayout();
            this.labelTitle.Dock = DockStyle.Top;
            this.labelTitle.Font = new Font("Verdana", 8.25F, FontStyle.Bold);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(280, 20);
            this.labelTitle.Click += new EventHandler(this.balloon_Click);
            this.labelText.Dock = DockStyle.Fill;
            this.labelText.Font = new Font("Verdana", 8.25F);
            this.labelText.Name = "labelText";
            this.labelText.Click += new EventHandler(this.balloon_Click);
            this.timerHide.Tick += new EventHandler(this.timerHide_Tick);
            this.BackColor = SystemColors.Info;
            this.ClientSize = new Size(280, 64);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.labelTitle);
            this.Cursor = Cursors.Hand;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmHelpBalloon";
            this.Padding = new Padding(8);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.Click += new EventHandler(this.balloon_Click);
            this.ResumeLayout(false);
        }

        private void balloon_Click(object sender, EventArgs e)
        {
            // Hides first and then raises the event. A handler that exits the program finds the
            // balloon already gone.
            timerHide.Stop();
            Hide();
            if (BalloonTipClicked != null)
                BalloonTipClicked(this, EventArgs.Empty);
        }

        private void timerHide_Tick(object sender, EventArgs e)
        {
            timerHide.Stop();
            Hide();
        }
    }
}
