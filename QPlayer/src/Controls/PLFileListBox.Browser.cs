/*
 * Owner-drawn painting and event handling for a playlist control with a playlist list box, a
 * "memory" list box and a folder tree. The playlist painter picks a plain, movie or TV layout from
 * the browse method of the item's root folder, caching it across calls, and draws album header,
 * cover and title. The memory painter draws a numbered two-line row with a thumbnail. Tree
 * handlers preview images, play or launch files, drag paths out and switch tabs with arrow keys.
 * Memory list handlers load and save M3U files, run and abort keyword searches, and clear or
 * reorder items, while the keyword box swaps a placeholder with the saved keyword.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WelsaRio;
using IO = System.IO;

namespace WelsaRio
{
	public partial class PLFileListBox : UserControl
	{
		#region Playlist DrawItem and Measureitem

		/// <summary>
		/// Paints one playlist row. Only the first file of an album (FirstAlbumFile) gets the album
		/// title, cover and separator line, so the later tracks of that album appear as plain title
		/// lines beneath it.
		/// </summary>
		private void listBoxPlaylist_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e == null || e.Index == -1 || listBoxPlaylist.Items.Count <= e.Index) return;
            
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			if (!selected) e.DrawBackground();

			PlaylistFile pf = (PlaylistFile)listBoxPlaylist.Items[e.Index];
			if (pf == null) return;

			// lastRootFolder and lastBrowseMethod persist between calls, so the tab lookup runs
			// only when the root folder differs from the previously drawn item's; a folder with no
			// tab or playlist data falls back to the plain ListBox layout.
			if (lastRootFolder != pf.RootFolder)
			{
				TabButton tb = GetTabButtonByFolder(pf.RootFolder);
				lastBrowseMethod = tb == null || tb.playlistData == null ? QPlayer.PlaylistData.BROWSEMETHOD.ListBox : tb.playlistData.BrowseMethod;
				lastRootFolder = string.IsNullOrEmpty(pf.RootFolder) ? string.Empty : pf.RootFolder;
			}

			bool ismovie = lastBrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie;
			bool istv = lastBrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV;
			// TV rows use TVImageSize for the cover; movie rows use a wider MovieImageSizeW
			// column, which also offsets the text to its right.
			int itemHeight = istv ? TVImageSize : ImageSize;
			int moviewidth = ismovie ? MovieImageSizeW : itemHeight;

			// Selected rows draw their song title with the selected brush on top of a band filled
			// with the normal fore brush, so the title line appears in inverted colours.
			Brush forebrush = selected ? playlistSelectedForeColorBrush : playlistForeColorBrush;
			var r = e.Bounds;
			Rectangle bounds;

			// DrawItemstate selected..
			if (selected)
			{
				// On an album's first row the whole row is filled with the selected brush, then
				// only the bottom text band (one font height) is refilled with the fore brush,
				// leaving the header area in the selected colour.
				if (pf.FirstAlbumFile)
				{
					if (istv)
					{
						int ypos = e.Bounds.Bottom - listBoxPlaylist.Font.Height + 5 - 5;
						e.Graphics.FillRectangle(playlistSelectedForeColorBrush, e.Bounds);
						r = e.Bounds;
						e.Graphics.FillRectangle(playlistForeColorBrush, new Rectangle(r.Left, ypos, e.Bounds.Width, listBoxPlaylist.Font.Height));
					}
					else
						if (ismovie)
						{
							int ypos = e.Bounds.Bottom - listBoxPlaylist.Font.Height;
							e.Graphics.FillRectangle(playlistSelectedForeColorBrush, e.Bounds);
							r = e.Bounds;
							// In movie layout the band starts right of the cover column
							// (moviewidth + 5) so the cover area keeps the selected colour.
							e.Graphics.FillRectangle(playlistForeColorBrush, new Rectangle(r.Left + moviewidth + 5, ypos, e.Bounds.Width - moviewidth - 5, e.Bounds.Bottom - ypos));
						}
						else
						{
							int ypos = e.Bounds.Bottom - listBoxPlaylist.Font.Height;
							e.Graphics.FillRectangle(playlistSelectedForeColorBrush, e.Bounds);
							r = e.Bounds;
							e.Graphics.FillRectangle(playlistForeColorBrush, new Rectangle(r.Left, ypos, e.Bounds.Width, e.Bounds.Bottom - ypos));
						}
				}
				else
				{
					if (ismovie)
					{
						e.Graphics.FillRectangle(forebrush, e.Bounds);
						// Later rows of a movie album are filled entirely except the cover column,
						// matching the first row's band width.
						r = e.Bounds; e.Graphics.FillRectangle(playlistForeColorBrush, new Rectangle(r.Left + moviewidth + 5, e.Bounds.Top, e.Bounds.Width - moviewidth - 5, e.Bounds.Height));
					}
					else
					{
						e.Graphics.FillRectangle(playlistForeColorBrush, e.Bounds);
					}
				}
			}

			if (istv)
			{
				if (pf.FirstAlbumFile)
				{
					// The album title uses a bold font one point larger than the list font; it is
					// disposed right after drawing because a new one is created on each paint.
					var albumfont = new Font(listBoxPlaylist.Font.FontFamily, listBoxPlaylist.Font.SizeInPoints + 1, FontStyle.Bold);
					r = e.Bounds;
					// Centres the title on the cover height, e.g. itemHeight 64 and a 10pt album
					// font give Top + 4 + (32 - 5) = Top + 31; itemHeight / 2 is integer division.
					float albumypos = r.Top + 4 + (itemHeight / 2 - albumfont.SizeInPoints / 2f);
					e.Graphics.DrawString(pf.AlbumTitle, albumfont, playlistForeColorBrush, new PointF(e.Bounds.Left + moviewidth + 10, albumypos));
					albumfont.Dispose();
				}

				var sf = new StringFormat();
				// NoWrap with EllipsisCharacter keeps the file name on one line and cuts it with
				// "..." inside a rectangle 20 px narrower than the row.
				sf.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
				sf.Trimming = StringTrimming.EllipsisCharacter;

				var r2 = e.Bounds;
				float ypos2 = r2.Bottom - listBoxPlaylist.Font.Height;
				var r3 = e.Bounds;
				var layoutrect = new RectangleF(r3.Left + 5, ypos2, e.Bounds.Width - 20, listBoxPlaylist.Font.Height);
				string songtitle = pf.SongTitle + IO.Path.GetExtension(pf.Path);
				e.Graphics.DrawString(songtitle, listBoxPlaylist.Font, forebrush, layoutrect, sf);
				sf.Dispose();
			}
			else
			{
				if (pf.FirstAlbumFile)
				{
					// Plain rows centre the album title on the image height; movie rows put it at
					// the top so the info text can follow below.
					float yPos = !ismovie ? r.Top + 4 + (itemHeight / 2 - listBoxPlaylist.Font.SizeInPoints / 2f) : e.Bounds.Top + 4;
					var albumfont = new Font(listBoxPlaylist.Font.FontFamily, listBoxPlaylist.Font.SizeInPoints + 1, FontStyle.Bold);
					e.Graphics.DrawString(pf.AlbumTitle, albumfont, playlistForeColorBrush, new PointF(e.Bounds.Left + moviewidth + 10, yPos));
					albumfont.Dispose();
					if (ismovie)
					{
						yPos += listBoxPlaylist.Font.SizeInPoints + 10;
						var infofont = new Font(listBoxPlaylist.Font.FontFamily, listBoxPlaylist.Font.SizeInPoints - 2, FontStyle.Italic);
						var sf = new StringFormat();
						sf.FormatFlags = StringFormatFlags.NoClip;
						sf.Trimming = StringTrimming.EllipsisWord;
						var height = istv ? 40 : 110;
						var layoutrectangle = new RectangleF(e.Bounds.Left + moviewidth + 10, yPos, e.Bounds.Width - moviewidth - 5 - 30, height);
						// When a movie file has no Info text, its creation time and file size are
						// shown instead, word-trimmed into a fixed-height box right of the cover.
						e.Graphics.DrawString(string.IsNullOrEmpty(pf.Info) ? "Created: " + pf.CreationTime + "\r\nSize: " + pf.FileSize : pf.Info, infofont, playlistForeColorBrush, layoutrectangle, sf);
						infofont.Dispose();
						sf.Dispose();
					}
				}
				// Movie titles start right of the cover column and carry a "» " prefix and the
				// file extension; plain rows show only SongTitle from the left edge.
				float xPos = !ismovie ? e.Bounds.Left + 5 : e.Bounds.Left + 5 + moviewidth + 5;
				e.Graphics.DrawString(ismovie ? "» " + pf.SongTitle + IO.Path.GetExtension(pf.Path) : pf.SongTitle, listBoxPlaylist.Font, forebrush, new PointF(xPos, e.Bounds.Bottom - listBoxPlaylist.Font.Height - 1));
			}

			// Cover and separator are drawn only on an album's first row; every cover rectangle
			// starts ImageMargin in from the row's top-left.
			if (pf.FirstAlbumFile)
			{
				if (ismovie) bounds = new Rectangle(e.Bounds.Left + ImageMargin, e.Bounds.Y + ImageMargin, MovieImageSizeW, MovieImageSizeH);
				else
					if (istv) bounds = new Rectangle(e.Bounds.Left + ImageMargin, e.Bounds.Y + ImageMargin, itemHeight, itemHeight);
					else bounds = new Rectangle(e.Bounds.Left + ImageMargin, e.Bounds.Y + ImageMargin, itemHeight, itemHeight);

				if (pf.AlbumThumbImage != null) e.Graphics.DrawImage(pf.AlbumThumbImage, bounds);
				else
				{
					// With no thumbnail, the cover area is filled with PlaylistImageBackColor and
					// labelled "No cover" using the sfImageFont layout.
					using (var imageBackBrush = new SolidBrush(PlaylistImageBackColor)) e.Graphics.FillRectangle(imageBackBrush, bounds);
					var fFont = new Font(listBoxMemory.Font.FontFamily, 8);
					e.Graphics.DrawString("No cover", fFont, playlistForeColorBrush, bounds, sfImageFont);
					fFont.Dispose();
				}
		    
				e.Graphics.DrawRectangle(playlistImageBorderLinePen, bounds);
				// The separator sits one pixel below the row top and is skipped for index 0, so it
				// divides albums but never tops the list.
				if (e.Index > 0) e.Graphics.DrawLine(playlistSeparatorLinePen, 3, e.Bounds.Top + 1, e.Bounds.Right - 3, e.Bounds.Top + 1);
			}
		}

		/// <summary>
		/// The height that takes effect is two memory-list font lines plus 2 px, room for the album
		/// line and the song line; e.g. font height 13 gives 28.
		/// </summary>
		private void listBoxMemory_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = listBoxPlaylist.Font.Height + listBoxPlaylist.Font.Height + 4;
			e.ItemHeight = listBoxMemory.Font.Height * 2 + 2;
		}

		/// <summary>
		/// Paints one memory list row: a zero-padded position number, then a square thumbnail, then
		/// album title on the top line and song title on the bottom line.
		/// </summary>
		private void listBoxMemory_DrawItem(object sender, DrawItemEventArgs e)
		{
            if (e == null || e.Index == -1 || listBoxMemory.Items.Count <= e.Index) return;
			try
			{
				bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
				if (!selected) e.DrawBackground();
				else e.Graphics.FillRectangle(playlistSecondaryForeColorBrush, e.Bounds);

				PlaylistFile pf = GetPlaylistFile(listBoxMemory, e.Index);
				Brush forebrush = selected ? playlistSelectedForeColorBrush : playlistSecondaryForeColorBrush;

				// Padding sets a minimum of four digits: index 6 gives "0007.", index 12344 gives
				// "12345.", and the measured width plus 10 px becomes the start of the thumbnail.
				string leftString = (e.Index + 1).ToString().PadLeft(4, '0') + ".";
				int xFirstTextPos = (int)(e.Graphics.MeasureString(leftString, listBoxMemory.Font).Width + 10);

				e.Graphics.DrawString(leftString, listBoxMemory.Font, forebrush, new PointF(e.Bounds.Left + 4, e.Bounds.Top));
				// Text starts after the number and a thumbnail whose side equals roughly the row
				// height, so the layout scales with the font-driven row height.
				e.Graphics.DrawString(pf.AlbumTitle, listBoxMemory.Font, forebrush, new PointF(e.Bounds.Left + 4 + (e.Bounds.Height - 2) + xFirstTextPos, e.Bounds.Top));
				e.Graphics.DrawString(pf.SongTitle, listBoxMemory.Font, forebrush, new PointF(e.Bounds.Left + 4 + (e.Bounds.Height - 2) + xFirstTextPos, e.Bounds.Bottom - listBoxMemory.Font.Height - 2));

				var bounds = new Rectangle(e.Bounds.Left + 2 + xFirstTextPos, e.Bounds.Y + 2, e.Bounds.Height - 5, e.Bounds.Height - 5);
				if (pf.AlbumThumbImage != null) e.Graphics.DrawImage(pf.AlbumThumbImage, bounds);
				else
				{
					using (var imageBackBrush = new SolidBrush(PlaylistImageBackColor)) e.Graphics.FillRectangle(imageBackBrush, bounds);
					var fFont = new Font(listBoxMemory.Font.FontFamily, 6);
					e.Graphics.DrawString("No cover", fFont, playlistSecondaryForeColorBrush, bounds, sfImageFont);
					fFont.Dispose();
				}

				e.Graphics.DrawRectangle(playlistImageBorderLinePen, bounds);
				e.Graphics.DrawLine(playlistSeparatorLinePen, 0, e.Bounds.Bottom - 1, e.Bounds.Right, e.Bounds.Bottom - 1);

			}
			catch (NullReferenceException ex)
			{
				Logging.Log(ex.ToString());
			}
		}

		#endregion

		private void labelOpenMemoryList_Click(object sender, EventArgs e)
		{
			splitContainer1.Panel1Collapsed = !splitContainer1.Panel1Collapsed;
		}

		private void richTextBoxInfo_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(e.LinkText);
		}

		#region qTreeView Events

		/// <summary>
		/// Directories are ignored; playable files go to the built-in player, and any other file is
		/// started as an external process with no arguments.
		/// </summary>
		private void qTreeView1_DoubleClick(object sender, EventArgs e)
		{
			if (qTreeView1.SelectedNode == null) return;
			qTreeView.FolderItem sel = (qTreeView.FolderItem)qTreeView1.SelectedNode.Tag;
			if (sel.IsDirectory) return;
			if (Common.IsPlayableFiletype(sel.Path)) player1.BAPlay(sel.Path);
			else Common.ExecuteProcess(sel.Path, string.Empty, System.Diagnostics.ProcessWindowStyle.Normal);
		}

		private void qTreeView1_DragOver(object sender, DragEventArgs e)
		{
			ClipboardHelper.SetDragOverDragEventArgs(e);
		}

		/// <summary>
		/// Left and Right move to the adjacent tab; the key is marked handled and suppressed even
		/// when no tab change happens, so the tree does not also act on it. Every control in Tabs
		/// must be a TabButton or the casts throw.
		/// </summary>
		private void qTreeView1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Left)
			{
				if (Tabs.Controls.Count > 0 && Tabs.Controls.Contains(SelectedTab))
				{
					int index = Tabs.Controls.IndexOf(SelectedTab);
					if (index > 0)
					{
						var previousTab = (TabButton)Tabs.Controls[index - 1];
						LoadPlaylistByTabButton(previousTab, false, false);
					}
				}
				e.SuppressKeyPress = e.Handled = true;
			}
			else if (e.KeyCode == Keys.Right)
			{
				if (Tabs.Controls.Count > 0 && Tabs.Controls.Contains(SelectedTab))
				{
					int index = Tabs.Controls.IndexOf(SelectedTab);
					if (index > -1 && index < Tabs.Controls.Count - 1)
					{
						var nextTab = (TabButton)Tabs.Controls[index + 1];
						LoadPlaylistByTabButton(nextTab, false, false);
					}
				}
				e.SuppressKeyPress = e.Handled = true;
			}
			else if (e.KeyCode == Keys.Return)
			{
				this.PlaySelected();
				e.SuppressKeyPress = e.Handled = true;
			}
		}

		/// <summary>
		/// Takes focus on hover so keys and wheel reach the tree, but not while the user is typing
		/// in either search box.
		/// </summary>
		private void qTreeView1_MouseEnter(object sender, EventArgs e)
		{
			if (!textBoxMemoryListKeyword.Focused && !textBoxSearch.Focused)
				qTreeView1.Focus();
		}

		/// <summary>
		/// Updates the image preview for any node with a path, and passes file (not directory)
		/// selections to the player's info display.
		/// </summary>
		private void qTreeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node == null || e.Node.Tag == null) return;
			qTreeView.FolderItem p = (qTreeView.FolderItem)e.Node.Tag;
			if (p != null && !string.IsNullOrEmpty(p.Path))
			{
				LoadFilePreviewInfo(p.Path, p.IsDirectory);
				if (!p.IsDirectory && player1 != null)
					player1.SetSelectedFileInfo(p.Path, null);
			}
		}

		/// <summary>
		/// Starts a shell drag of the selected path as a FileDrop, adding a four-byte "Preferred
		/// DropEffect" stream; since copy is false, the second byte array is always the one
		/// written.
		/// </summary>
		private void qTreeView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			var sel = qTreeView1.GetSelectedFolderItem();
			if (sel == null) return;

			DataObject o = new DataObject(DataFormats.FileDrop, new string[] { sel.Path });
			IO.MemoryStream dropEffect = new IO.MemoryStream(4);
			bool copy = false;
			byte[] moveeffect = copy ? new byte[] { 2, 0, 0, 0 } : new byte[] { 5, 0, 0, 0 };

			dropEffect.Write(moveeffect, 0, moveeffect.Length);
			o.SetData("Preferred DropEffect", dropEffect);
			DoDragDrop(o, DragDropEffects.All);
		}

		#endregion

		private void LoadFilePreviewInfo(PlaylistFile pf)
		{
			LoadFilePreviewInfo(pf.Path, false);
		}

		/// <summary>
		/// Image files open the preview panel with a zoomed thumbnail sized to the panel; anything
		/// else collapses the panel.
		/// </summary>
		private void LoadFilePreviewInfo(string path, bool isDirectory)
		{
			if (!isDirectory && Common.IsImageFiletype(path))
			{
					Image previewImage = splitContainer2.Panel2.BackgroundImage;
					// The old preview is detached before being disposed so the panel never holds a
					// disposed image.
					splitContainer2.Panel2.BackgroundImage = null;
					if (previewImage != null) previewImage.Dispose();
					splitContainer2.Panel2Collapsed = false;
					splitContainer2.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
					splitContainer2.Panel2.BackgroundImage = DrawingBL.GetThumbnailImage(path, splitContainer2.Panel2.Width, splitContainer2.Panel2.ClientRectangle.Height, true);
			}
			else
			{
				if (!splitContainer2.Panel2Collapsed) splitContainer2.Panel2Collapsed = true;
			}
		}

		/// <summary>
		/// Aborts a running search before clearing so it cannot keep adding to the list; the
		/// DoEvents calls let queued UI messages run before Items.Clear.
		/// </summary>
		private void playListButtonMemoryListClear_Click(object sender, EventArgs e)
		{
			if (searchThread != null)
			{
				searchThread.Abort();
				searchThread = null;
			}

			Application.DoEvents();
			Application.DoEvents();

			listBoxMemory.Items.Clear();
			ListBoxItemsChanged();
		}

		private void playListButtonMemoryListClose_Click(object sender, EventArgs e)
		{
			memoryListVisible = false;
			splitContainer1.Panel1Collapsed = true;
			listBoxPlaylist.Focus();
		}

		private void playListButtonFontSizeMinus_Click(object sender, EventArgs e)
		{
			ChangeFontSize(FontSizeStyle.Small);
		}

		private void playListButtonFontSizeNormal_Click(object sender, EventArgs e)
		{
			ChangeFontSize(FontSizeStyle.Normal);
		}

		private void playListButtonFontSizePlus_Click(object sender, EventArgs e)
		{
			ChangeFontSize(FontSizeStyle.Large);
		}

		/// <summary>
		/// Replaces the memory list only when the M3U yields at least one entry; an empty read
		/// leaves the list untouched and shows a message.
		/// </summary>
		private void playListButtonMemoryListLoad_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "M3U playlists|*.m3u";
			openFileDialog1.DefaultExt = ".m3u";
			openFileDialog1.FileName = "";

			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string[] items = Common.ReadPlaylistFilesFromM3U(openFileDialog1.FileName);
				if (items.Length > 0)
				{
					this.listBoxMemory.Items.Clear();
					SendFilesToMemoryList(items);
				}
				else MessageBox.Show("M3U playlist may be invalid or unsupported.", "QPlayer");
			}
		}

		/// <summary>
		/// Writes the memory list as a UTF-8 M3U. Paths under the playlist's folder are written
		/// relative: saving to C:\Music\list.m3u writes C:\Music\a\b.mp3 as a\b.mp3, compared
		/// case-insensitively; other paths stay absolute.
		/// </summary>
		private void playListButtonMemoryListSave_Click(object sender, EventArgs e)
		{
			if (listBoxMemory.Items.Count < 1) return;
			saveFileDialog1.Filter = "M3U playlists|*.m3u";
			saveFileDialog1.DefaultExt = ".m3u";
			saveFileDialog1.FileName = "";

			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string relativefolder = Path.GetDirectoryName(saveFileDialog1.FileName);
				// GetDirectoryName of a file at a drive root already ends with a separator, so one
				// is added only when missing.
				if (!relativefolder.EndsWith(Path.DirectorySeparatorChar.ToString())) relativefolder += Path.DirectorySeparatorChar;
				using (StreamWriter sw = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8))
				{
					foreach (PlaylistFile pf in listBoxMemory.Items)
						if (pf.Path.ToLowerInvariant().StartsWith(relativefolder.ToLowerInvariant()) && pf.Path.Length > relativefolder.Length)
							sw.WriteLine(pf.Path.Substring(relativefolder.Length));
						else
							sw.WriteLine(pf.Path);
				}
			}
		}

		/// <summary>
		/// Keeps the save button enabled only while the memory list has items; call after every
		/// change to the list.
		/// </summary>
		private void ListBoxItemsChanged()
		{
			playListButtonMemoryListSave.Enabled = listBoxMemory.Items.Count > 0;
		}

		private void textBoxMemoryListKeyword_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (string.IsNullOrEmpty(textBoxMemoryListKeyword.Text)) return;
				// Shift alone (an exact modifier match) with Enter asks the search to clear the
				// list first; the box is emptied before the search starts.
				bool clearlist = e.Modifiers == Keys.Shift;

				string keyword = textBoxMemoryListKeyword.Text;
				textBoxMemoryListKeyword.Text = "";

				StartSearchFromPlaylists(keyword, clearlist);
			}
			else if (e.KeyCode == Keys.Escape)
				listBoxPlaylist.Focus();
		}

		/// <summary>
		/// After the box loses focus its text is the placeholder, so the keyword saved on Leave is
		/// used instead; Shift state is read from the keyboard because a click carries no
		/// modifiers.
		/// </summary>
		private void playListButtonSearch_Click(object sender, EventArgs e)
		{
			string keyword = textBoxMemoryListKeyword.Text;
			if(keyword.Equals("[Enter keyword...]")) keyword = LastMemoryListSearchKeyword;
			if (string.IsNullOrEmpty(keyword) || keyword.Equals("[Enter keyword...]")) return;

			bool clearlist = Win32.IsKeydown(Win32.VirtualKey.VK_LSHIFT) || Win32.IsKeydown(Win32.VirtualKey.VK_RSHIFT);
			textBoxMemoryListKeyword.Text = "";
			StartSearchFromPlaylists(keyword, clearlist);
		}

		private void playListButtonAbortSearch_Click(object sender, EventArgs e)
		{
			AbortSearch();
		}

		#region Shortcut Keys

		/// <summary>
		/// While the keyword box has focus the copy, cut, paste and remove menu items are disabled
		/// so their shortcuts do not act on the playlist.
		/// </summary>
		private void textBoxMemoryListKeyword_Enter(object sender, EventArgs e)
		{
			ChangeShortCutKeysEnableState(false);
			textBoxMemoryListKeyword.BackColor = Color.FromArgb(255, 255, 255);
			textBoxMemoryListKeyword.ForeColor = Color.Black;
			textBoxMemoryListKeyword.Text = "";
			LastMemoryListSearchKeyword = "";
		}

		/// <summary>
		/// Saves the typed text to LastMemoryListSearchKeyword before showing the placeholder;
		/// playListButtonSearch_Click relies on this order.
		/// </summary>
		private void textBoxMemoryListKeyword_Leave(object sender, EventArgs e)
		{
			ChangeShortCutKeysEnableState(true);
			textBoxMemoryListKeyword.BackColor = Color.FromArgb(227, 221, 224);
			textBoxMemoryListKeyword.ForeColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
			LastMemoryListSearchKeyword = textBoxMemoryListKeyword.Text;
			textBoxMemoryListKeyword.Text = "[Enter keyword...]";
		}

		private void ChangeShortCutKeysEnableState(bool enabled)
		{
			menuItemFileCopy.Enabled = enabled;
			menuItemFileCut.Enabled = enabled;
			menuItemFilePaste.Enabled = enabled;
			menuItemRemoveFileFromPlaylist.Enabled = enabled;
		}

		#endregion

		/// <summary>
		/// Clicking into one list clears the other's selection, so at most one of the two lists has
		/// selected items after a click.
		/// </summary>
		private void listBoxPlaylist_MouseClick(object sender, MouseEventArgs e)
		{
			if (listBoxPlaylist.Items.Count > 0)
				if (GetFirstSelectedIndex(listBoxPlaylist) > -1)
					listBoxMemory.ClearSelected();
		}

		private void listBoxMemory_MouseClick(object sender, MouseEventArgs e)
		{
			if (listBoxMemory.Items.Count > 0)
				if (GetFirstSelectedIndex(listBoxMemory) > -1)
					listBoxPlaylist.ClearSelected();
		}

		/// <summary>
		/// Selected items are gathered in reverse, then each is moved to index 0, which keeps their
		/// order: selecting A (index 1) and B (index 3) gives [B, A], and moving B then A leaves A,
		/// B at the top.
		/// </summary>
		private void menuItemMoveSelectedFilesToTop_Click(object sender, EventArgs e)
		{
			if (listBoxMemory.Items.Count > 0)
			{
				List<object> items = new List<object>();
				foreach (var o in listBoxMemory.SelectedItems) items.Insert(0, o);
				foreach (var o in items)
				{
					listBoxMemory.Items.Remove(o);
					listBoxMemory.Items.Insert(0, o);
				}
				items.Clear();
			}
		}

		/// <summary>
		/// Brings back a hidden player when the mouse comes within 30 px of the control's bottom
		/// edge.
		/// </summary>
		private void PLFileListBox_MouseMove(object sender, MouseEventArgs e)
		{
			if (!player1.Visible)
			{
				if (e.Location.Y > this.Height - 30)
				{
					player1.ShowPlayer();
				}
			}
		}

		/// <summary>
		/// The two buttons swap visibility so exactly one shows, and each click saves the
		/// RemovePlayedFilesFromMemoryList setting immediately.
		/// </summary>
		private void playListButtonMemorylistDoNotRemovePlayed_Click(object sender, EventArgs e)
		{
			playListButtonMemorylistDoNotRemovePlayed.Visible = false;
			playListButtonMemorylistRemovePlayed.Visible = true;
			WelsaRio.Properties.Settings.Default.RemovePlayedFilesFromMemoryList = true;
			WelsaRio.Properties.Settings.Default.Save();
		}

		private void playListButtonMemorylistRemovePlayed_Click(object sender, EventArgs e)
		{
			playListButtonMemorylistRemovePlayed.Visible = false;
			playListButtonMemorylistDoNotRemovePlayed.Visible = true;
			WelsaRio.Properties.Settings.Default.RemovePlayedFilesFromMemoryList = false;
			WelsaRio.Properties.Settings.Default.Save();
		}

		private void playListButtonShowHideMemoryList_Click(object sender, EventArgs e)
		{
			memoryListVisible = !memoryListVisible;
			ToggleMemoryListVisibility(memoryListVisible);
		}

		private delegate void AddPlaylistFileToMemoryListDelegate(PlaylistFile playlistFile);
		internal delegate void ApplicationTitleHandler(string title);
		internal delegate void CheckForUpdatesHandler();

		/// <summary>
		/// Size choices passed to ChangeFontSize by the three font-size buttons.
		/// </summary>
		private enum FontSizeStyle
		{
			Small,
			Normal,
			Large
		}

		internal delegate void SelectedTabChangedHandler(TabButton tb);
		private delegate void SetControlVisibilityDelegate(Control c, bool visibled);
		private delegate void SetPlaylistDataSourceDelegate(List<PlaylistFile> dataSource, string keyword, bool tryKeepPosition);
		internal delegate void SettingsChangedHandler();
		private delegate void ShowRefreshImageDelegate(TabButton tb, bool value);
		internal delegate void TabColorsChangedHandler(Color bgColor, Color foreColor, Color secondaryBgColor, Color secondaryForeColor, Color separatorLineColor, Color selectedBorderColor, Color unselectedBorderColor);
		internal delegate void ToggleFullscreenModeHandler();
		internal delegate void TransparencyChangedHandler(double transparency);
    }
}
