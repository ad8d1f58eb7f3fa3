/*
 * A horizontal slider control whose value is a percentage from 0 to 100, drawn as a bordered strip
 * with a PictureBox acting as the draggable button. Mouse events from both the button and the
 * control itself go to the same three handlers, which turn the pointer X into an offset from the
 * button's left edge and pass it to MoveButton. MoveButton places the button, reads the percentage
 * back from its position and raises Slide. ValueChanged is raised only on mouse release. Setting
 * Value while the mouse is held changes only the stored number, and Resize puts the button back at
 * the spot for the stored percentage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// Kaydırma çubuğu.
    /// </summary>
    public class Slider : UserControl
    {
        /// <summary>
        /// True from a mouse press until its release; the Value setter checks it so code setting
        /// Value does not pull the button away from a drag in progress.
        /// </summary>
        private bool mouseDown = false;
        /// <summary>
        /// Always held within 0..100 by SetValue.
        /// </summary>
        private double currentValue = 0;
        private PictureBox pictureButton;

        /// <summary>
        /// Kaydırma çubuğu üzerinde tıklama gerçekleştiğinde tetiklenir.
        /// </summary>
        public event SlideHandler Slide;

        /// <summary>
        /// Kaydırma çubuğundaki değer değiştirildiğinde TETİKLENİR.
        /// </summary>
        public event ValueChangedHandler ValueChanged;

        /// <summary>
        /// Kaydırma sırasında tetiklenir.
        /// </summary>
        /// <param name="value">En son değer</param>
        public delegate void SlideHandler(double value);

        /// <summary>
        /// Kaydırma çubuğundaki değer değiştirildiği sırada tetiklenir.
        /// </summary>
        /// <param name="value">En son değer</param>
        public delegate void ValueChangedHandler(double value);


        /// <summary>
        /// Nesne ilklendirilir.
        /// </summary>
        public Slider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Boyama olayı tetiklendiğinde.
        /// </summary>
        private void Slider_Paint(object sender, PaintEventArgs e)
        {
            // Width - 1 and Height - 1 keep the right and bottom border lines inside the client
            // area.
            e.Graphics.Clear(this.BackColor);
            using (Pen borderPen = new Pen(this.ForeColor))
                e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
        }

        /// <summary>
        /// Nesne boyutlandırılırken.
        /// </summary>
        private void Slider_Resize(object sender, EventArgs e)
        {
            // Recomputes the button position so the same percentage maps onto the new width.
            SetValue(currentValue, true);
        }


        /// <summary>
        /// Düğme basılı durumda mı?
        /// </summary>
        public bool IsButtonPressed
        {
            get { return mouseDown; }
        }

        /// <summary>
        /// Kaydırma çubuğundaki düğmenin görseli.
        /// </summary>
        public Image ButtonImage
        {
            get { return pictureButton.Image; }
            set { pictureButton.Image = value; }
        }

        /// <summary>
        /// Kaydırma çubuğundaki mevcut değer.
        /// </summary>
        public double Value
        {
            get { return currentValue; }
            set { SetValue(value, !mouseDown); }
        }

        /// <summary>
        /// Kaydırma çubuğundaki değeri değiştirir.
        /// </summary>
        /// <param name="value">Yeni değer</param>
        /// <param name="moveButton">Düğmeyi taşı</param>
        private void SetValue(double value, bool moveButton)
        {
            // Clamps the input, so -5 becomes 0 and 130 becomes 100.
            currentValue = value < 0 ? 0 : value > 100 ? 100 : value;

            if (moveButton)
            {
                // Left = value/100 × (Width − button width), so at 100 the button's right edge
                // meets the control's right edge; for Width 560, button 25 and value 50 this gives
                // (int)(0.5 × 535) = 267.
                pictureButton.Left = currentValue > 0 ? (int)((currentValue / 100d) * (this.Width - pictureButton.Width)) : 0;
                this.Refresh();
            }
        }

        /// <summary>
        /// Düğmeyi taşı.
        /// </summary>
        /// <param name="x">X Konumu</param>
        private void MoveButton(long x)
        {
            // The button is centred on the pointer, so its new Left is Left + x − half the button
            // width; if that would go below 0 it is pinned at the left end.
            if (pictureButton.Left + x - (pictureButton.Width / 2) < 0)
            {
                pictureButton.Left = 0;
            }
            else if (pictureButton.Left + x + (pictureButton.Width / 2) > this.Width)
            {
                // Pins the button so its right edge sits at the control's right edge.
                pictureButton.Left = this.Width - pictureButton.Width;
            }
            else
            {
                // For Left 100, button width 25 and x 30 this gives 100 + 30 − 12 = 118, since 25
                // / 2 is 12 in integer division.
                pictureButton.Left = (int)(pictureButton.Left + x - (pictureButton.Width / 2));
            }

            // The percentage is read back from the new Left and fed to SetValue with moveButton
            // true, which recomputes Left from that percentage before Slide receives the value.
            SetValue(GetValueFromButtonPosition(), true);
            if (Slide != null) Slide(currentValue);

            this.Refresh();
        }

        /// <summary>
        /// Düğmenin konumuna göre kaydırma çubuğundaki değeri döndürür.
        /// </summary>
        /// <returns>Yüzde değeri</returns>
        private double GetValueFromButtonPosition()
        {
            // Inverse of the mapping in SetValue: for Left 267, Width 560 and button 25 this gives
            // 267 / 535 × 100 ≈ 49.9.
            double value = ((double)pictureButton.Left / (double)(this.Width - pictureButton.Width)) * 100d;
            return value > 100.00d ? 100.00d : value <= 0 ? 0 : value;
        }

        /// <summary>
        /// Düğmeye tıklama.
        /// </summary>
        private void pictureButton_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDown = true;
            // When the control itself raised the event, e.X is relative to the control, so
            // subtracting the button's Left makes it relative to the button as MoveButton expects.
            int x = sender == pictureButton ? e.X : e.X - pictureButton.Left;
            MoveButton(x);
        }

        /// <summary>
        /// Düğmeye tıklayıp sürükleme.
        /// </summary>
        private void pictureButton_MouseMove(object sender, MouseEventArgs e)
        {
            // Pointer movement without a press is ignored.
            if (mouseDown)
            {
                int x = sender == pictureButton ? e.X : e.X - pictureButton.Left;
                MoveButton(x);
            }
        }

        /// <summary>
        /// Düğmeyi bırakma.
        /// </summary>
        private void pictureButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Cleared before the final move, so a Value set from a ValueChanged handler moves the
            // button again.
            mouseDown = false;
            int x = sender == pictureButton ? e.X : e.X - pictureButton.Left;
            MoveButton(x);

            // Re-reads the value from the button's final position before reporting it.
            SetValue(GetValueFromButtonPosition(), true);

            // Raised once per release, unlike Slide, which is raised on every move.
            if (ValueChanged != null)
                ValueChanged(currentValue);
        }

        #region Kod tarafından oluşturulan kod

        /// <summary>
        /// Gerekli tasarımcı değişkeni.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Kullanılan tüm kaynakları temizleyin.
        /// </summary>
        /// <param name="disposing">yönetilen kaynaklar dipose edilmeliyse doğru; aksi halde yanlış.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Bileşen Tasarımcısı üretimi kodu

        /// <summary>
        /// Tasarımcı desteği için gerekli metot - bu metodun 
        /// içeriğini kod düzenleyici ile değiştirmeyin.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureButton = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureButton)).BeginInit();
            this.SuspendLayout();
            this.pictureButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.pictureButton.BackColor = System.Drawing.SystemColors.ControlText;
            this.pictureButton.Location = new System.Drawing.Point(0, 0);
            this.pictureButton.Name = "pictureButton";
            this.pictureButton.Size = new System.Drawing.Size(25, 8);
            this.pictureButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureButton.TabIndex = 1;
            this.pictureButton.TabStop = false;
            this.pictureButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseDown);
            this.pictureButton.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseMove);
            this.pictureButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseUp);
            this.Controls.Add(this.pictureButton);
            this.DoubleBuffered = true;
            this.Name = "Slider";
            this.Size = new System.Drawing.Size(560, 8);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseMove);
            this.Resize += new System.EventHandler(this.Slider_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Slider_Paint);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureButton_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pictureButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
    }
}
