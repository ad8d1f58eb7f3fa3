using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// The volume: a Slider that shows its level filled in its fore colour.
    /// </summary>
    public class VolumeSlider : Slider
    {
        public Color ButtonBackgroundColor
        {
            set
            {
                // Write-only: sets the back colour of every child control at once.
                foreach (Control button in Controls)
                    button.BackColor = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(ForeColor))
            {
                // Value is read as a percentage of the inner width. For example, Width 104 and
                // Value 50 fill 50 pixels inside a 2-pixel border.
                e.Graphics.FillRectangle(brush, 2, 2, (int)((Width - 4) * Value / 100d), Height - 4);
            }
        }
    }
}
