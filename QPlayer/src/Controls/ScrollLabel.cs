using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// The status line of the player.
    /// </summary>
    public class ScrollLabel : Label
    {
    }
}
