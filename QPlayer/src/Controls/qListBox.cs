using System.Windows.Forms;
using System.Drawing;

namespace WelsaRio
{
  // qListBox class to avoid the flickering
  public class qListBox : System.Windows.Forms.ListBox
  {
    public qListBox() : base()
    {
      // With UserPaint and double buffering, OnPaint below draws the whole list. OwnerDrawFixed
      // makes OnDrawItem paint each item.
      SetStyle(ControlStyles.UserPaint | 
        ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
      DrawMode = DrawMode.OwnerDrawFixed;
    }

    // Mono moves the data position of a bound list to its first item when the selection is cleared, and that
    // selects the item again (.NET leaves the position alone): a cleared selection selects nothing from the data.
    private bool selectionCleared;

    protected override bool AllowSelection
    {
      get { return !selectionCleared && base.AllowSelection; }
    }

    protected override void OnSelectedIndexChanged(System.EventArgs e)
    {
      // The flag holds only while the base handler runs, so only a clearing change is blocked from
      // selecting from the data.
      selectionCleared = SelectedIndex == -1;
      try
      {
        base.OnSelectedIndexChanged(e);
      }
      finally
      {
        // This is reset in finally so that a throwing handler cannot leave selection blocked for
        // good.
        selectionCleared = false;
      }
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      Region iRegion = new Region(e.ClipRectangle);
      using (SolidBrush backBrush = new SolidBrush(this.BackColor))
        e.Graphics.FillRegion(backBrush, iRegion);

      if (this.Items.Count > 0)
      {
        for (int i = 0; i < this.Items.Count; ++i)
        {
          System.Drawing.Rectangle irect = this.GetItemRectangle(i);
          
          // Only items inside the clip are drawn. Items scrolled out or outside the invalidated
          // area are skipped.
          if (e.ClipRectangle.IntersectsWith(irect))
          {
            // With SelectionMode.None no item is ever drawn as selected.
            DrawItemState itemState = 
              (((this.SelectionMode == SelectionMode.One && this.SelectedIndex == i) ||
              (this.SelectionMode == SelectionMode.MultiSimple && this.SelectedIndices.Contains(i)) ||
              (this.SelectionMode == SelectionMode.MultiExtended && this.SelectedIndices.Contains(i))) ? DrawItemState.Selected : DrawItemState.Default);

            DrawItemEventArgs des = new DrawItemEventArgs(e.Graphics, 
              this.Font, irect, i, itemState, this.ForeColor, this.BackColor);

            this.OnDrawItem(des);
            iRegion.Complement(irect);
          }
        }
      }
      iRegion.Dispose();
    }
  }
}
