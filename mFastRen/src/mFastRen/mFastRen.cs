/*
 * A Windows Forms window that previews and performs batch renames of every file under a chosen
 * folder and its subfolders. A folder comes from the command line, the Browse dialog or the
 * directory box, and DoCleanOperationsForFolder then fills the read-only "before" box with each
 * file's path relative to that folder. It fills the "after" box with that path run through every
 * queued operation in list order by ToolsBL.DoTaskOperation. The two boxes pair up line by line,
 * the after box can also be edited by hand, and Apply renames each line whose text differs before
 * rereading the folder. ReadingDirectory keeps the after box's TextChanged from rechecking for
 * changes while both boxes are being rebuilt.
 */
namespace mFastRen
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class frmMain : Form
    {
        private IContainer components;
        private TextBox textBoxDirectory;
        private FolderBrowserDialog folderBrowserDialog1;
        private Button buttonBrowseFolder;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button buttonApply;
        private RichTextBox richTextBoxFileListBefore;
        private RichTextBox richTextBoxFileListAfter;
        private ListBox listBoxTodoOperations;
        private ListBox listBoxAvailableOperations;
        private Label label4;
        private Label label5;
        private Button buttonAutomatic;
        /// <summary>
        /// True only inside DoCleanOperationsForFolder; each line appended to the after box raises
        /// TextChanged, and the flag stops IsChanges from running on a half-built list, so the
        /// method sets the Apply state once itself at the end.
        /// </summary>
        private bool ReadingDirectory;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The directory box starts in the same pale colours that textBoxDirectory_Leave restores
        /// and textBoxDirectory_Enter replaces with white. The before box is read-only, while the
        /// after box stays editable and its TextChanged drives the Apply button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.textBoxDirectory = new TextBox();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.buttonBrowseFolder = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.buttonApply = new Button();
            this.richTextBoxFileListBefore = new RichTextBox();
            this.richTextBoxFileListAfter = new RichTextBox();
            this.listBoxTodoOperations = new ListBox();
            this.listBoxAvailableOperations = new ListBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.buttonAutomatic = new Button();
            base.SuspendLayout();
            this.textBoxDirectory.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxDirectory.BackColor = System.Drawing.Color.FromArgb(0xf7, 0xfb, 0xfe);
            this.textBoxDirectory.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.textBoxDirectory.Location = new System.Drawing.Point(15, 0x1c);
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.Size = new System.Drawing.Size(0x301, 0x15);
            this.textBoxDirectory.TabIndex = 9;
            this.textBoxDirectory.Leave += new EventHandler(this.textBoxDirectory_Leave);
            this.textBoxDirectory.KeyUp += new KeyEventHandler(this.textBoxDirectory_KeyUp);
            this.textBoxDirectory.MouseDown += new MouseEventHandler(this.textBoxDirectory_MouseDown);
            this.textBoxDirectory.Enter += new EventHandler(this.textBoxDirectory_Enter);
            this.buttonBrowseFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBrowseFolder.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonBrowseFolder.Location = new System.Drawing.Point(790, 0x1b);
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.Size = new System.Drawing.Size(0x47, 0x16);
            this.buttonBrowseFolder.TabIndex = 3;
            this.buttonBrowseFolder.Text = "Browse";
            this.buttonBrowseFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseFolder.Click += new EventHandler(this.buttonBrowseFolder_Click);
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x6f, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Current directory:";
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(12, 0x36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0x4e, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Files before:";
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(12, 0x134);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0x44, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Files after:";
            this.buttonApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonApply.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.buttonApply.Location = new System.Drawing.Point(15, 0x237);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(0x3a9, 0x21);
            this.buttonApply.TabIndex = 7;
            this.buttonApply.Text = "Apply changes";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            this.richTextBoxFileListBefore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.richTextBoxFileListBefore.Cursor = Cursors.IBeam;
            this.richTextBoxFileListBefore.DetectUrls = false;
            this.richTextBoxFileListBefore.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.richTextBoxFileListBefore.ForeColor = System.Drawing.SystemColors.GrayText;
            this.richTextBoxFileListBefore.Location = new System.Drawing.Point(15, 0x44);
            this.richTextBoxFileListBefore.Name = "richTextBoxFileListBefore";
            this.richTextBoxFileListBefore.ReadOnly = true;
            this.richTextBoxFileListBefore.Size = new System.Drawing.Size(0x1ce, 0xee);
            this.richTextBoxFileListBefore.TabIndex = 8;
            this.richTextBoxFileListBefore.Text = "";
            this.richTextBoxFileListBefore.WordWrap = false;
            this.richTextBoxFileListAfter.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            this.richTextBoxFileListAfter.DetectUrls = false;
            this.richTextBoxFileListAfter.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.richTextBoxFileListAfter.Location = new System.Drawing.Point(15, 0x144);
            this.richTextBoxFileListAfter.Name = "richTextBoxFileListAfter";
            this.richTextBoxFileListAfter.Size = new System.Drawing.Size(0x1ce, 0xee);
            this.richTextBoxFileListAfter.TabIndex = 2;
            this.richTextBoxFileListAfter.Text = "";
            this.richTextBoxFileListAfter.WordWrap = false;
            this.richTextBoxFileListAfter.TextChanged += new EventHandler(this.richTextBoxFileListAfter_TextChanged);
            this.listBoxTodoOperations.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.listBoxTodoOperations.FormattingEnabled = true;
            this.listBoxTodoOperations.HorizontalScrollbar = true;
            this.listBoxTodoOperations.Location = new System.Drawing.Point(0x1e3, 0x44);
            this.listBoxTodoOperations.Name = "listBoxTodoOperations";
            this.listBoxTodoOperations.Size = new System.Drawing.Size(0x1d5, 0xee);
            this.listBoxTodoOperations.TabIndex = 10;
            this.listBoxTodoOperations.DoubleClick += new EventHandler(this.listBoxTodoOperations_DoubleClick);
            this.listBoxAvailableOperations.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right);
            this.listBoxAvailableOperations.FormattingEnabled = true;
            this.listBoxAvailableOperations.Location = new System.Drawing.Point(0x1e3, 0x144);
            this.listBoxAvailableOperations.Name = "listBoxAvailableOperations";
            this.listBoxAvailableOperations.Size = new System.Drawing.Size(0x1d5, 0xee);
            this.listBoxAvailableOperations.TabIndex = 11;
            this.listBoxAvailableOperations.DoubleClick += new EventHandler(this.listBoxAvailableOperations_DoubleClick);
            this.label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(480, 0x36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0x6b, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Operations to do:";
            this.label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(480, 0x134);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(0x80, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Available operations:";
            this.buttonAutomatic.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonAutomatic.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAutomatic.Location = new System.Drawing.Point(0x363, 0x1b);
            this.buttonAutomatic.Name = "buttonAutomatic";
            this.buttonAutomatic.Size = new System.Drawing.Size(0x55, 0x16);
            this.buttonAutomatic.TabIndex = 14;
            this.buttonAutomatic.Text = "Automatic";
            this.buttonAutomatic.UseVisualStyleBackColor = true;
            this.buttonAutomatic.Click += new EventHandler(this.buttonAutomatic_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0x3cc, 610);
            base.Controls.Add(this.buttonAutomatic);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.listBoxAvailableOperations);
            base.Controls.Add(this.listBoxTodoOperations);
            base.Controls.Add(this.richTextBoxFileListAfter);
            base.Controls.Add(this.richTextBoxFileListBefore);
            base.Controls.Add(this.buttonApply);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.buttonBrowseFolder);
            base.Controls.Add(this.textBoxDirectory);
            this.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            this.Name = "frmMain";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "mFastRen";
            base.Load += new EventHandler(this.frmMain_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public frmMain(string[] args)
        {
            this.InitializeComponent();
            // An empty result means no usable folder was given, so the form opens with empty
            // lists.
            string folder = this.GetDirectoryFromCommandLineArguments(args);
            if (folder != string.Empty)
            {
                this.DoCleanOperationsForFolder(folder);
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // RichTextBox text separates lines with '\n', so index i in both arrays refers to the
            // same file as listed by DoCleanOperationsForFolder.
            string[] filesBefore = this.richTextBoxFileListBefore.Text.Split('\n');
            string[] filesAfter = this.richTextBoxFileListAfter.Text.Split('\n');
            // Only the shorter line count is paired; if a hand edit leaves 3 lines before and 2
            // after, only the first 2 are compared and the third file is left alone.
            int count = (filesBefore.Length <= filesAfter.Length) ? filesBefore.Length : filesAfter.Length;
            int index = 0;
            while (index < count)
            {
                if (filesBefore[index] != filesAfter[index])
                {
                    try
                    {
                        // currentFolder already ends with a separator, so the joined string holds
                        // a doubled backslash before the relative name. A move onto an existing
                        // name throws IOException, which is reported for that file only while the
                        // loop goes on.
                        System.IO.File.Move(this.currentFolder + @"\" + filesBefore[index], this.currentFolder + @"\" + filesAfter[index]);
                    }
                    catch (System.IO.IOException exception)
                    {
                        MessageBox.Show($"Cannot rename '{filesBefore[index]}' -> '{filesAfter[index]}'. Exception:\r\n{exception.ToString()}", "mFastRen");
                    }
                }
                index++;
            }
            // Rereading shows the names as they are now on disk and rebuilds the after box from
            // the queue.
            this.DoCleanOperationsForFolder(this.currentFolder);
        }

        private void buttonAutomatic_Click(object sender, EventArgs e)
        {
            this.listBoxTodoOperations.Items.Clear();
            // The after box still holds the result of the previous queue here, because it is only
            // rebuilt at the end of this method.
            string[] words = this.richTextBoxFileListAfter.Text.Split('\n');
            foreach (string commonWord in ToolsBL.FindMostCommonWords(words))
            {
                // Each word from ToolsBL.FindMostCommonWords becomes a Replace with an empty
                // replacement; these go first so the fixed steps below see names with those words
                // already replaced.
                ListBoxOperationRow row = new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.Replace);
                row.StringValue1 = commonWord;
                row.StringValue2 = string.Empty;
                this.listBoxTodoOperations.Items.Add(row);
            }
            this.listBoxTodoOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.FixMp3Naming));
            this.listBoxTodoOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.RemoveDoubleSpaces));
            this.listBoxTodoOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.ReplaceUnderscoresWithSpaces));
            this.listBoxTodoOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.RemoveSpecialChars));
            this.listBoxTodoOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.ProperCase));
            this.DoCleanOperationsForFolder(this.currentFolder);
        }

        private void buttonBrowseFolder_Click(object sender, EventArgs e)
        {
            if (this.currentFolder != string.Empty)
            {
                // Starts the dialog in the folder already loaded; it only reloads on OK.
                this.folderBrowserDialog1.SelectedPath = this.currentFolder;
            }
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.DoCleanOperationsForFolder(this.folderBrowserDialog1.SelectedPath);
            }
        }

        private void DoCleanOperationsForFolder(string folder)
        {
            // A null or empty folder does nothing, so the handlers can pass currentFolder before
            // any folder has been chosen.
            if (!string.IsNullOrEmpty(folder))
            {
                try
                {
                    this.ReadingDirectory = true;
                    // The trailing separator makes Substring(folder.Length) yield a relative path
                    // with no leading separator, e.g. "C:\Music" becomes "C:\Music\" and
                    // "C:\Music\a\b.mp3" becomes "a\b.mp3".
                    if (!folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    {
                        folder = folder + System.IO.Path.DirectorySeparatorChar;
                    }
                    // Storing the normalised path in both places lets textBoxDirectory_Leave
                    // compare them and skip reloading an unchanged folder.
                    this.currentFolder = this.textBoxDirectory.Text = folder;
                    this.richTextBoxFileListBefore.Text = string.Empty;
                    this.richTextBoxFileListAfter.Text = string.Empty;
                    // Subfolders are included, so names carry their folder part and the operations
                    // run over that part too.
                    foreach (string file in System.IO.Directory.GetFiles(folder, "*.*", System.IO.SearchOption.AllDirectories))
                    {
                        string fileName = System.IO.Path.GetFileName(file);
                        // These two names are skipped in any letter case, so they never appear in
                        // either box and Apply never renames them.
                        if ((fileName.ToLower() != "thumbs.db") && (fileName.ToLower() != "album_thumb.jpg"))
                        {
                            fileName = file.Substring(folder.Length);
                            // The '\n' goes only between entries, so neither box gets a trailing
                            // empty line and both keep the same line count.
                            this.richTextBoxFileListBefore.Text += (this.richTextBoxFileListBefore.Text != string.Empty) ? ("\n" + fileName) : fileName;
                            string newName = fileName;
                            for (int i = 0; i < this.listBoxTodoOperations.Items.Count; i++)
                            {
                                ListBoxOperationRow taskOperation = (ListBoxOperationRow) this.listBoxTodoOperations.Items[i];
                                // Each operation gets the previous one's output, so the order of
                                // the queue changes the result.
                                newName = ToolsBL.DoTaskOperation(taskOperation, newName);
                            }
                            this.richTextBoxFileListAfter.Text += (this.richTextBoxFileListAfter.Text != string.Empty) ? ("\n" + newName) : newName;
                        }
                    }
                    // Set here because TextChanged skipped the check while ReadingDirectory was
                    // true.
                    this.buttonApply.Enabled = this.IsChanges();
                }
                catch (UnauthorizedAccessException exception)
                {
                    // Only UnauthorizedAccessException is caught here; other exceptions from
                    // reading the folder go to the caller, and the finally still clears the flag.
                    MessageBox.Show("Cannot read directory '" + folder + $"'. Exception:\r\n{exception.ToString()}", "mFastRen");
                }
                finally
                {
                    this.ReadingDirectory = false;
                }
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // The title joins the assembly name, the product version and the executable's
            // last-write date in day.month.year form.
            base.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " - v" + Application.ProductVersion + " - " + System.IO.File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy");
            this.listBoxAvailableOperations.Items.Clear();
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.Replace));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.ReplaceUnderscoresWithSpaces));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.Trim));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.LowerCase));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.UpperCase));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.ProperCase));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.FixMp3Naming));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.RemoveDoubleSpaces));
            this.listBoxAvailableOperations.Items.Add(new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.RemoveSpecialChars));
        }

        /// <summary>
        /// Only the first argument is used. A folder is taken as is; otherwise its parent folder is
        /// used if it exists, so "C:\Music\song.mp3" opens "C:\Music". Anything else, including a
        /// path that makes the path methods throw, shows a message and returns an empty string.
        /// </summary>
        private string GetDirectoryFromCommandLineArguments(string[] args)
        {
            if (args.Length > 0)
            {
                try
                {
                    if (System.IO.Directory.Exists(args[0]))
                    {
                        return args[0];
                    }
                    if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(args[0])))
                    {
                        return System.IO.Path.GetDirectoryName(args[0]);
                    }
                    MessageBox.Show("Invalid directory '" + args[0] + "'", "mFastRen");
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Invalid directory '" + args[0] + $"'. Exception:\r\n{exception.ToString()}", "mFastRen");
                }
            }
            return string.Empty;
        }

        private bool IsChanges()
        {
            // Same pairing rule as buttonApply_Click, so Apply is enabled exactly when it would
            // attempt a rename; two empty boxes each split to one empty string and count as
            // unchanged.
            string[] filesBefore = this.richTextBoxFileListBefore.Text.Split('\n');
            string[] filesAfter = this.richTextBoxFileListAfter.Text.Split('\n');
            int count = (filesBefore.Length <= filesAfter.Length) ? filesBefore.Length : filesAfter.Length;
            for (int i = 0; i < count; i++)
            {
                if (filesBefore[i] != filesAfter[i])
                {
                    return true;
                }
            }
            return false;
        }

        private void listBoxAvailableOperations_DoubleClick(object sender, EventArgs e)
        {
            if (this.listBoxAvailableOperations.SelectedIndex != -1)
            {
                ListBoxOperationRow row = (ListBoxOperationRow) this.listBoxAvailableOperations.Items[this.listBoxAvailableOperations.SelectedIndex];
                // A fresh row is queued so the available list's entry is never changed and each
                // queued operation is independent.
                ListBoxOperationRow item = new ListBoxOperationRow(row.Type);
                item.StringValue1 = row.StringValue1;
                item.StringValue2 = row.StringValue2;
                if ((item.Type == ListBoxOperationRow.OperationItemType.Replace) || (item.Type == ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive))
                {
                    frmReplace replace = new frmReplace();
                    if (replace.ShowDialog() == DialogResult.OK)
                    {
                        item.Type = replace.CaseSensitive ? ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive : ListBoxOperationRow.OperationItemType.Replace;
                        item.StringValue1 = replace.ReplaceWhat;
                        item.StringValue2 = replace.ReplaceTo;
                    }
                    else
                    {
                        // Cancelling the replace dialog adds nothing to the queue.
                        return;
                    }
                }
                this.listBoxTodoOperations.Items.Add(item);
                // Rebuilding from the queue discards any hand edits made in the after box.
                this.DoCleanOperationsForFolder(this.currentFolder);
            }
        }

        private void listBoxTodoOperations_DoubleClick(object sender, EventArgs e)
        {
            if (this.listBoxTodoOperations.SelectedIndex != -1)
            {
                // The remaining operations are reapplied from scratch on the next line.
                this.listBoxTodoOperations.Items.RemoveAt(this.listBoxTodoOperations.SelectedIndex);
                this.DoCleanOperationsForFolder(this.currentFolder);
            }
        }

        private void richTextBoxFileListAfter_TextChanged(object sender, EventArgs e)
        {
            // Only hand edits reach the check; rebuilds set the Apply state themselves.
            if (!this.ReadingDirectory)
            {
                this.buttonApply.Enabled = this.IsChanges();
            }
        }

        private void textBoxDirectory_Enter(object sender, EventArgs e)
        {
            TextBox box = (TextBox) sender;
            box.BackColor = System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            box.ForeColor = System.Drawing.Color.Black;
        }

        private void textBoxDirectory_KeyUp(object sender, KeyEventArgs e)
        {
            // Moving focus away fires textBoxDirectory_Leave, which loads the typed folder.
            if (e.KeyCode == Keys.Return)
            {
                this.richTextBoxFileListAfter.Focus();
            }
        }

        private void textBoxDirectory_Leave(object sender, EventArgs e)
        {
            TextBox box = (TextBox) sender;
            box.BackColor = System.Drawing.Color.FromArgb(0xf7, 0xfb, 0xfe);
            box.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlDarkDark);
            box.SelectionStart = 0;
            box.SelectionLength = 0;
            // Re-armed so the next click into the box selects all of its text again.
            this.isFirstTimeMouseClick = true;
            // The comparison ignores case, but typing the same folder without the trailing
            // separator still counts as different and reloads it in normalised form; a folder that
            // does not exist shows a message and restores the previous text.
            if (this.currentFolder.ToLower() != box.Text.ToLower())
            {
                if (System.IO.Directory.Exists(box.Text))
                    this.DoCleanOperationsForFolder(box.Text);
                else
                {
                    MessageBox.Show("Invalid directory '" + box.Text + "'.");
                    box.Text = this.currentFolder;
                }
            }
        }

        private void textBoxDirectory_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the first click after the box gets focus selects everything; later clicks place
            // the caret normally.
            if (this.isFirstTimeMouseClick)
            {
                TextBox box = (TextBox) sender;
                box.SelectionStart = 0;
                box.SelectionLength = box.Text.Length;
                this.isFirstTimeMouseClick = false;
            }
        }

        #region Variables
        /// <summary>
        /// Empty until a folder loads; after that it always ends with a directory separator.
        /// </summary>
        private string currentFolder = string.Empty;
        private bool isFirstTimeMouseClick = true;
        #endregion
    }
}
