/*
 * Tests the mFastRen renaming form and the logic behind it. Most tests open frmMain on a temporary
 * folder inside Ui.Run, drive private handlers by name, and compare the before and after lists;
 * these list each file's path relative to the opened folder. Operations queued in the to-do list
 * rewrite the after list, and apply renames the files whose line differs, then reloads. The last
 * tests call ToolsBL and CheckForUpdate directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using mFastRen;
using Xunit;

namespace Tests
{
    public class mFastRenTests
    {
        /// <summary>
        /// Splits the box text into lines, drops carriage returns and empty lines, and turns
        /// backslashes into slashes, so paths compare the same whatever separator is used.
        /// </summary>
        private static string[] Lines(frmMain form, string box)
        {
            return Ui.Get<RichTextBox>(form, box).Text.Split('\n')
                .Select(l => l.TrimEnd('\r').Replace('\\', '/')).Where(l => l != "").ToArray();
        }

        private static string MusicFolder()
        {
            // Two mp3 files, one of them in sub, next to Thumbs.db and a jpg, which the lists are
            // expected to leave out.
            string folder = Ui.TempFolder();
            Ui.WriteFile(folder, "01_first_song.mp3");
            Ui.WriteFile(folder, "Thumbs.db");
            Ui.WriteFile(folder, "sub/02 - Second Song.mp3");
            Ui.WriteFile(folder, "sub/album_thumb.jpg");
            return folder;
        }

        private static frmMain Open(params string[] args)
        {
            // Show plus one DoEvents lets the form's load handling run, so the lists are filled
            // when Open returns.
            var form = new frmMain(args);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static void DoubleClickAvailable(frmMain form, ListBoxOperationRow.OperationItemType type)
        {
            ListBox available = Ui.Get<ListBox>(form, "listBoxAvailableOperations");
            // Finds the row of the given type among the available operations and raises the
            // private double-click handler with the list as sender, as a user would. A type not in
            // the list leaves nothing selected.
            available.SelectedIndex = available.Items.Cast<ListBoxOperationRow>().ToList().FindIndex(r => r.Type == type);
            Ui.Call(form, "listBoxAvailableOperations_DoubleClick", available, EventArgs.Empty);
        }

        [Fact]
        public void StartWithAFolderListsItsFilesWithoutThumbnails()
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // The before list is sorted here because its file order is not asserted. With no
                // operations queued, the after list equals it and apply stays off. Nine operations
                // are on offer.
                Assert.Equal(new[] { "01_first_song.mp3", "sub/02 - Second Song.mp3" }, Lines(form, "richTextBoxFileListBefore").OrderBy(l => l));
                Assert.Equal(Lines(form, "richTextBoxFileListBefore"), Lines(form, "richTextBoxFileListAfter"));
                Assert.False(Ui.Get<Button>(form, "buttonApply").Enabled);
                Assert.Equal(9, Ui.Get<ListBox>(form, "listBoxAvailableOperations").Items.Count);
                form.Close();
            });
        }

        [Fact]
        public void AFileArgumentOpensItsFolderAndABadOneIsRefused()
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                // A file argument opens the folder that contains it; here that folder holds just
                // this mp3 beside a jpg.
                frmMain form = Open(Path.Combine(folder, "sub", "02 - Second Song.mp3"));
                Assert.Equal(new[] { "02 - Second Song.mp3" }, Lines(form, "richTextBoxFileListBefore"));
                form.Close();

                // A path inside a folder that does not exist gets an "Invalid directory" message
                // and leaves the lists empty.
                var messages = Ui.AnswerDialogs(DialogResult.OK);
                form = Open(Path.Combine(folder, "missing", "nothing.mp3"));
                Assert.Contains(messages, m => m.StartsWith("Invalid directory"));
                Assert.Empty(Lines(form, "richTextBoxFileListBefore"));
                form.Close();
            });
        }

        [Fact]
        public void ATypedOrBrowsedFolderReloadsTheListsAndAMissingOneIsRefused()
        {
            string first = MusicFolder();
            string second = Ui.TempFolder();
            Ui.WriteFile(second, "other.mp3");
            Ui.Run(() =>
            {
                frmMain form = Open(second);
                // The fill callback sets the form's own dialog selection before OK is given, so
                // browsing loads the first folder's two mp3 files.
                Ui.AnswerDialogs(DialogResult.OK, dialog => Ui.Get<FolderBrowserDialog>(form, "folderBrowserDialog1").SelectedPath = first);
                Ui.Call(form, "buttonBrowseFolder_Click", null, EventArgs.Empty);
                Assert.Equal(2, Lines(form, "richTextBoxFileListBefore").Length);

                TextBox directory = Ui.Get<TextBox>(form, "textBoxDirectory");
                directory.Text = second;
                // A typed folder is loaded when the box loses focus, so the Leave handler is
                // called directly.
                Ui.Call(form, "textBoxDirectory_Leave", directory, EventArgs.Empty);
                Assert.Equal(new[] { "other.mp3" }, Lines(form, "richTextBoxFileListBefore"));

                var messages = Ui.AnswerDialogs(DialogResult.OK);
                string current = directory.Text;
                // A missing folder is refused: the box text goes back to the last good folder and
                // the list keeps its files.
                directory.Text = Path.Combine(second, "missing");
                Ui.Call(form, "textBoxDirectory_Leave", directory, EventArgs.Empty);
                Assert.Contains(messages, m => m.StartsWith("Invalid directory"));
                Assert.Equal(current, directory.Text);
                Assert.Equal(new[] { "other.mp3" }, Lines(form, "richTextBoxFileListBefore"));
                form.Close();
            });
        }

        [Fact]
        public void AddingAnOperationPreviewsItsEffectAndRemovingItUndoesIt()
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // A queued operation is previewed at once; UpperCase also changes the extension.
                // Any queued operation enables apply.
                DoubleClickAvailable(form, ListBoxOperationRow.OperationItemType.UpperCase);
                ListBox todo = Ui.Get<ListBox>(form, "listBoxTodoOperations");
                Assert.Single(todo.Items);
                Assert.Contains("01_FIRST_SONG.MP3", Lines(form, "richTextBoxFileListAfter"));
                Assert.True(Ui.Get<Button>(form, "buttonApply").Enabled);

                todo.SelectedIndex = 0;
                // Double-clicking a to-do row removes it. With no rows left, the preview matches
                // the before list again.
                Ui.Call(form, "listBoxTodoOperations_DoubleClick", todo, EventArgs.Empty);
                Assert.Empty(todo.Items);
                Assert.Equal(Lines(form, "richTextBoxFileListBefore"), Lines(form, "richTextBoxFileListAfter"));
                Assert.False(Ui.Get<Button>(form, "buttonApply").Enabled);
                form.Close();
            });
        }

        [Theory]
        [InlineData(false, "01_first_tune.mp3")]
        [InlineData(true, "01_first_song.mp3")]
        public void ReplaceAsksWhatToReplaceAndHowCaseIsTreated(bool caseSensitive, string expected)
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // The fill callback types into frmReplace before OK. Ignoring case, "SONG" matches
                // "song" and gives "01_first_tune.mp3"; with case sensitivity on, it matches
                // nothing and the name stays. The checkbox also decides the row type.
                var dialogs = Ui.AnswerDialogs(DialogResult.OK, dialog =>
                {
                    Ui.Get<TextBox>(dialog, "textBoxReplaceWhat").Text = "SONG";
                    Ui.Get<TextBox>(dialog, "textBoxReplaceTo").Text = "tune";
                    Ui.Get<CheckBox>(dialog, "checkBoxCaseSensitive").Checked = caseSensitive;
                });
                DoubleClickAvailable(form, ListBoxOperationRow.OperationItemType.Replace);
                Assert.Equal(new[] { "frmReplace" }, dialogs);
                var row = (ListBoxOperationRow)Ui.Get<ListBox>(form, "listBoxTodoOperations").Items[0];
                Assert.Equal(caseSensitive ? ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive : ListBoxOperationRow.OperationItemType.Replace, row.Type);
                Assert.Contains(expected, Lines(form, "richTextBoxFileListAfter"));
                form.Close();
            });
        }

        [Fact]
        public void CancelledReplaceAddsNothing()
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // Cancelling frmReplace must queue no row.
                Ui.AnswerDialogs(DialogResult.Cancel);
                DoubleClickAvailable(form, ListBoxOperationRow.OperationItemType.Replace);
                Assert.Empty(Ui.Get<ListBox>(form, "listBoxTodoOperations").Items);
                form.Close();
            });
        }

        [Fact]
        public void AutomaticTurnsCommonWordsIntoReplacesBeforeTheFixedSet()
        {
            string folder = Ui.TempFolder();
            Ui.WriteFile(folder, "01 - Band Name - Alpha.mp3");
            Ui.WriteFile(folder, "02 - Band Name - Beta.mp3");
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // Automatic first queues a Replace for the text both names share, " Band Name - ",
                // then the five fixed operations in this order. The preview shows the shared text
                // gone and the extension capitalised by ProperCase.
                Ui.Call(form, "buttonAutomatic_Click", null, EventArgs.Empty);
                var rows = Ui.Get<ListBox>(form, "listBoxTodoOperations").Items.Cast<ListBoxOperationRow>().ToArray();
                Assert.Equal(ListBoxOperationRow.OperationItemType.Replace, rows[0].Type);
                Assert.Equal(" Band Name - ", rows[0].StringValue1);
                Assert.Equal(new[]
                {
                    ListBoxOperationRow.OperationItemType.FixMp3Naming, ListBoxOperationRow.OperationItemType.RemoveDoubleSpaces,
                    ListBoxOperationRow.OperationItemType.ReplaceUnderscoresWithSpaces, ListBoxOperationRow.OperationItemType.RemoveSpecialChars,
                    ListBoxOperationRow.OperationItemType.ProperCase
                }, rows.Skip(1).Select(r => r.Type).ToArray());
                Assert.Contains("01 - Alpha.Mp3", Lines(form, "richTextBoxFileListAfter"));
                form.Close();
            });
        }

        [Fact]
        public void EditingTheAfterListByHandEnablesApplyOnlyWhenANameDiffers()
        {
            string folder = MusicFolder();
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                RichTextBox after = Ui.Get<RichTextBox>(form, "richTextBoxFileListAfter");
                Button apply = Ui.Get<Button>(form, "buttonApply");
                // Apply follows the after text itself: any line that differs from the before list
                // enables it, and restoring the text disables it.
                string original = after.Text;
                after.Text = original.Replace("01_first_song", "01 First");
                Assert.True(apply.Enabled);
                after.Text = original;
                Assert.False(apply.Enabled);
                form.Close();
            });
        }

        [Fact]
        public void ApplyRenamesTheFilesAndReportsTheOnesThatFail()
        {
            string folder = MusicFolder();
            Ui.WriteFile(folder, "sub/taken.mp3");
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                RichTextBox after = Ui.Get<RichTextBox>(form, "richTextBoxFileListAfter");
                // Renaming sub/02 to taken.mp3 collides with an existing file and must fail with a
                // "Cannot rename" message, while the first rename still goes through. The before
                // list is then reloaded with the new name.
                after.Text = after.Text.Replace("01_first_song", "01 First Song").Replace("02 - Second Song", "taken");
                var messages = Ui.AnswerDialogs(DialogResult.OK);
                Ui.Call(form, "buttonApply_Click", null, EventArgs.Empty);
                Assert.Contains(messages, m => m.StartsWith("Cannot rename"));
                Assert.True(File.Exists(Path.Combine(folder, "01 First Song.mp3")));
                Assert.True(File.Exists(Path.Combine(folder, "sub", "02 - Second Song.mp3")));
                Assert.Contains("01 First Song.mp3", Lines(form, "richTextBoxFileListBefore"));
                form.Close();
            });
        }

        [Fact]
        public void FixMp3NamingWorksOnTheNamesOwnStartAndApplyRenamesInSubFolders()
        {
            string folder = Ui.TempFolder();
            Ui.WriteFile(folder, "(05)-Top.mp3");
            Ui.WriteFile(folder, "sub/(03)-Sub.mp3");
            Ui.Run(() =>
            {
                frmMain form = Open(folder);
                // The top file becomes "05 - Top.mp3", while in the sub folder the number stays in
                // brackets and only the dash gets spaces. Apply renames both, the second one
                // within sub.
                DoubleClickAvailable(form, ListBoxOperationRow.OperationItemType.FixMp3Naming);
                Assert.Contains("05 - Top.mp3", Lines(form, "richTextBoxFileListAfter"));
                Ui.Call(form, "buttonApply_Click", null, EventArgs.Empty);
                Assert.True(File.Exists(Path.Combine(folder, "05 - Top.mp3")));
                Assert.True(File.Exists(Path.Combine(folder, "sub", "(03) - Sub.mp3")));
                form.Close();
            });
        }

        [Fact]
        public void UpdateCheckComparesTheServedVersionWithTheProgramsVersion()
        {
            const string url = "http://updates.example/mfastren/update.txt";
            int major = int.Parse(Application.ProductVersion.Split('.')[0]);
            using (new UpdateServer((major + 1) + ".0"))
                Assert.True(CheckForUpdate.IsNewVersionAvailable(url));
            using (new UpdateServer("1.0.0.1"))
                Assert.True(CheckForUpdate.IsNewVersionAvailable(url));
            foreach (string version in new[] { Application.ProductVersion, (major - 1) + ".9", major.ToString(), (major + 1) + ".0beta" })
            {
                using (new UpdateServer(version))
                    Assert.False(CheckForUpdate.IsNewVersionAvailable(url));
            }
            System.Net.WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + UpdateServer.FreePort());
            Assert.False(CheckForUpdate.IsNewVersionAvailable(url));
            System.Net.WebRequest.DefaultWebProxy = null;
        }

        /// <summary>
        /// Some examples: ProperCase leaves a letter after an apostrophe in lower case, "O'neil";
        /// FixMp3Naming turns "(01)-", "1. " and "01 -- " into "01 - " and splits "12ab" into "12 -
        /// ab"; RemoveSpecialChars drops # % = ! ^ ~ £ and turns ´ into an apostrophe.
        /// </summary>
        [Theory]
        [InlineData(ListBoxOperationRow.OperationItemType.ReplaceUnderscoresWithSpaces, "a_b_c.mp3", "a b c.mp3")]
        [InlineData(ListBoxOperationRow.OperationItemType.Trim, "  a b  ", "a b")]
        [InlineData(ListBoxOperationRow.OperationItemType.LowerCase, "ABC.MP3", "abc.mp3")]
        [InlineData(ListBoxOperationRow.OperationItemType.UpperCase, "abc.mp3", "ABC.MP3")]
        [InlineData(ListBoxOperationRow.OperationItemType.ProperCase, "TEST data o'neil", "Test Data O'neil")]
        [InlineData(ListBoxOperationRow.OperationItemType.FixMp3Naming, "(01)-Track.mp3", "01 - Track.mp3")]
        [InlineData(ListBoxOperationRow.OperationItemType.FixMp3Naming, "1. Track.mp3", "01 - Track.mp3")]
        [InlineData(ListBoxOperationRow.OperationItemType.FixMp3Naming, "01 -- Track - Live.mp3", "01 - Track - Live.mp3")]
        [InlineData(ListBoxOperationRow.OperationItemType.FixMp3Naming, "12ab", "12 - ab")]
        [InlineData(ListBoxOperationRow.OperationItemType.RemoveDoubleSpaces, "a    b", "a b")]
        [InlineData(ListBoxOperationRow.OperationItemType.RemoveSpecialChars, "a#b%c=d!e^f~g´h£", "abcdefg'h")]
        public void EachOperationRewritesANameByItsRule(ListBoxOperationRow.OperationItemType type, string name, string expected)
        {
            Assert.Equal(expected, ToolsBL.DoTaskOperation(new ListBoxOperationRow(type), name));
        }

        [Fact]
        public void ReplaceIgnoresCaseUnlessCaseSensitiveAndSkipsAnEmptyPattern()
        {
            // Replace changes every match regardless of case, turning "ab-AB-aB" into "X-X-X",
            // while ReplaceCaseSensitive changes only the exact "ab". An empty pattern returns the
            // name unchanged for both types.
            var replace = new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.Replace) { StringValue1 = "ab", StringValue2 = "X" };
            Assert.Equal("X-X-X", ToolsBL.DoTaskOperation(replace, "ab-AB-aB"));
            replace.Type = ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive;
            Assert.Equal("X-AB-aB", ToolsBL.DoTaskOperation(replace, "ab-AB-aB"));
            var empty = new ListBoxOperationRow(ListBoxOperationRow.OperationItemType.Replace) { StringValue1 = "", StringValue2 = "X" };
            Assert.Equal("ab", ToolsBL.DoTaskOperation(empty, "ab"));
            empty.Type = ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive;
            Assert.Equal("ab", ToolsBL.DoTaskOperation(empty, "ab"));
        }

        [Fact]
        public void CommonWordsNeedTwoLongEnoughNamesAndIgnoreTheSongNumber()
        {
            // A single name gives no common text, and neither do names as short as "ab.mp3". The
            // "12" shared by "12a" and "12b" is a song number, so it does not count. Two names
            // past their "01 - " and "02 - " numbers share " Same Name", which excludes the
            // extension and keeps its leading space.
            Assert.Empty(ToolsBL.FindMostCommonWords(new[] { "01 - Only One.mp3" }));
            Assert.Empty(ToolsBL.FindMostCommonWords(new[] { "ab.mp3", "ab.mp3" }));
            Assert.Empty(ToolsBL.FindMostCommonWords(new[] { "12a.mp3", "12b.mp3" }));
            Assert.Equal(new[] { " Same Name" }, ToolsBL.FindMostCommonWords(new[] { "01 - Same Name.mp3", "02 - Same Name.mp3" }));
        }
    }
}
