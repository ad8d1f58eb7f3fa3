using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WelsaRio
{
  /// <summary>
  /// Lets the selected files of a list be dragged out of it (a ListBox has no drag of its own), and tells a drop
  /// that came from this list from any other.
  /// </summary>
  public class ListBoxDragAndDropFilter : IMessageFilter
  {
    private const int WM_MOUSEMOVE = 0x200;
    private const int WM_LBUTTONDOWN = 0x201;
    private const int WM_LBUTTONUP = 0x202;
    /// <summary>
    /// The data also carries this instance's id, so IsDragAndDropDataMatch is true only for drags
    /// started from this list.
    /// </summary>
    private const string DragSourceFormat = "QPlayer.ListBoxDragSource";

    private readonly ListBox listBox;
    private readonly string id = Guid.NewGuid().ToString();
    private Rectangle dragBox = Rectangle.Empty;
    private int[] draggedIndices;

    public ListBoxDragAndDropFilter(ListBox listBox)
    {
      this.listBox = listBox;
      listBox.MouseMove += listBox_MouseMove;
    }

    public bool IsDragAndDropDataMatch(IDataObject data)
    {
      return data != null && data.GetDataPresent(DragSourceFormat) && id.Equals(data.GetData(DragSourceFormat));
    }

    public bool PreFilterMessage(ref Message m)
    {
      // Always returns false, so the ListBox still receives every message, including those seen
      // here.
      if (!listBox.IsHandleCreated || m.HWnd != listBox.Handle)
        return false;
      if (m.Msg == WM_LBUTTONDOWN)
      {
        Size size = SystemInformation.DragSize;
        // The drag starts only after the pointer leaves a DragSize box centred on the press point
        // while the left button is still down.
        dragBox = new Rectangle(Control.MousePosition.X - size.Width / 2, Control.MousePosition.Y - size.Height / 2, size.Width, size.Height);
      }
      else if (m.Msg == WM_LBUTTONUP)
      {
        dragBox = Rectangle.Empty;
      }
      else if (m.Msg == WM_MOUSEMOVE && dragBox != Rectangle.Empty && !dragBox.Contains(Control.MousePosition)
        && (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left && listBox.SelectedItems.Count > 0)
      {
        dragBox = Rectangle.Empty;
        // Every selected item must be a PlaylistFile, or Cast throws.
        var data = new DataObject(DataFormats.FileDrop, listBox.SelectedItems.Cast<PlaylistFile>().Select(pf => pf.Path).ToArray());
        data.SetData(DragSourceFormat, id);
        // DoDragDrop blocks until the drop ends, so draggedIndices is non-null only during the
        // drag.
        draggedIndices = listBox.SelectedIndices.Cast<int>().ToArray();
        listBox.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
        draggedIndices = null;
      }
      return false;
    }

    /// <summary>
    /// Mono's ListBox goes on selecting under the mouse while its items are dragged: what is dragged stays selected.
    /// </summary>
    private void listBox_MouseMove(object sender, MouseEventArgs e)
    {
      if (draggedIndices != null && !listBox.SelectedIndices.Cast<int>().SequenceEqual(draggedIndices))
      {
        listBox.ClearSelected();
        foreach (int index in draggedIndices)
          listBox.SetSelected(index, true);
      }
    }
  }
}
