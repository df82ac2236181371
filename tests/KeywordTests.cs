/*
 * Each test drives one group of keywords against the shared host form, and most also use a freshly
 * opened TestDialog. A test checks either the control the keyword changed or the values it
 * returned. Two-digit arguments such as "00" pick a control, and the other string arguments are
 * values or name patterns. The final tests use Thread.Sleep to check how long retries and delayed
 * finishes take.
 */
using System.Threading;
using System.Windows.Forms;
using Host;
using SmartLib.KDTFramework;
using Xunit;

namespace KDTTestClient.Tests
{
    public class KeywordTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture host;

        public KeywordTests(HostFixture host)
        {
            this.host = host;
            // xUnit builds a new instance for each test, so this closes any dialog a previous test
            // left open on the shared form.
            host.CloseDialogs();
        }

        [Fact]
        public void MenuKeywordsCountAndPressTheDroppedDownItems()
        {
            // With no menu dropped down there is nothing to press, so the keyword fails instead of
            // waiting.
            Assert.Throws<TestException>(() => this.host.Call("PressMenuItem", "open*"));
            this.host.Form.FileMenu.ShowDropDown();
            // "03" is the number of items in the dropped-down File menu.
            Assert.Null(this.host.Call("VerifyMenuItemCount", "03"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyMenuItemCount", "02"));
            // Pressing the open item suspends while the TestDialog it opens becomes the active
            // dialog.
            this.host.AssertSuspends("PressMenuItem", "open*");
            Assert.IsType<TestDialog>(this.host.Harness.ActiveDialog);
        }

        [Fact]
        public void ButtonKeywordsClickTheFirstButton()
        {
            this.host.OpenDialog();
            this.host.AssertSuspends("ClickButton", "00");
            Assert.Empty(this.host.Harness.Dialogs);
            this.host.OpenDialog();
            this.host.AssertSuspends("ClickButtonOnce", "00");
            Assert.Empty(this.host.Harness.Dialogs);
            // After the dialog has closed, ClickButtonOnce has no button to click and fails.
            Assert.Throws<TestException>(() => this.host.Call("ClickButtonOnce", "00"));
            this.host.OpenDialog();
            this.host.AssertSuspends("ClickDefaultButton");
            Assert.Empty(this.host.Harness.Dialogs);
        }

        [Fact]
        public void ListKeywordsSelectCountAndLookUpItems()
        {
            TestDialog dialog = this.host.OpenDialog();
            // The trailing space is trimmed, and the value is chosen in whichever list holds it:
            // Beta in Items, then Green in Choice.
            Assert.Null(this.host.Call("SelectListItem", "Beta "));
            Assert.Equal("Beta", dialog.Items.SelectedItem);
            Assert.Null(this.host.Call("SelectListItem", "Green"));
            Assert.Equal("Green", dialog.Choice.SelectedItem);
            Assert.Null(this.host.Call("VerifyListCount", "03"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyListCount", "04"));
            // While a dialog is open, this returns one value. With no dialog it suspends, as shown
            // below.
            Assert.Single(this.host.Call("IsOptionNotInList", "Delta").Values);
            this.host.CloseDialogs();
            this.host.AssertSuspends("IsOptionNotInList", "Delta");
        }

        [Fact]
        public void ValueKeywordsSetAndGetTheFirstTextBox()
        {
            TestDialog dialog = this.host.OpenDialog();
            // The surrounding spaces are trimmed before the text is stored.
            Assert.Null(this.host.Call("SetItemValue", " hello "));
            Assert.Equal("hello", dialog.NameBox.Text);
            Assert.Equal(new[] { "hello" }, this.host.Call("GetItemValue", "").Values);
        }

        [Fact]
        public void CheckboxAndRadioKeywordsReadAndSelect()
        {
            TestDialog dialog = this.host.OpenDialog();
            // The checkbox state comes back as "0" or "1".
            Assert.Equal(new[] { "0" }, this.host.Call("GetCheckbox", "").Values);
            dialog.Check.Checked = true;
            Assert.Equal(new[] { "1" }, this.host.Call("GetCheckbox", "").Values);
            // An empty argument selects the first radio button, which clears the other one.
            Assert.Null(this.host.Call("SelectRadioOption", ""));
            Assert.True(dialog.OptionA.Checked);
            Assert.False(dialog.OptionB.Checked);
            Assert.Single(this.host.Call("IsRadioOptionSelected", "").Values);
        }

        [Fact]
        public void TabDropDownAndFocusKeywordsActOnTheirControls()
        {
            TestDialog dialog = this.host.OpenDialog();
            // Starting from the second tab shows that ChangeTab with no argument goes back to
            // index 0.
            dialog.Tabs.SelectedIndex = 1;
            Assert.Null(this.host.Call("ChangeTab", ""));
            Assert.Equal(0, dialog.Tabs.SelectedIndex);
            Assert.Null(this.host.Call("ToggleDropDown", ""));
            Assert.True(dialog.Choice.DroppedDown);
            Assert.Null(this.host.Call("ToggleDropDown", ""));
            Assert.False(dialog.Choice.DroppedDown);
            // Focus starts on the Ok button, so the later check proves SetFocus moved it to the
            // name box.
            dialog.ActiveControl = dialog.Ok;
            this.host.AssertSuspends("SetFocus", "");
            Assert.Same(dialog.NameBox, dialog.ActiveControl);
        }

        [Fact]
        public void VisibilityAndEnabledKeywordsReadTheFirstControl()
        {
            TestDialog dialog = this.host.OpenDialog();
            // "00" is the dialog's name box, as the changes to NameBox below show.
            Assert.Null(this.host.Call("VerifyVisible", "00"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyNotVisible", "00"));
            Assert.Null(this.host.Call("VerifyEnabled", "00"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyDisabled", "00"));
            dialog.NameBox.Enabled = false;
            dialog.NameBox.Visible = false;
            Assert.Null(this.host.Call("VerifyDisabled", "00"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyEnabled", "00"));
            Assert.Null(this.host.Call("VerifyNotVisible", "00"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyVisible", "00"));
            // A disabled menu item named "01" is added to the dropped-down File menu to show that
            // control lookup also searches menu items.
            ToolStripMenuItem item = new ToolStripMenuItem("01") { Name = "01", Enabled = false };
            this.host.Form.FileMenu.DropDownItems.Add(item);
            this.host.Form.FileMenu.ShowDropDown();
            TestFunctionReturnValues result = this.host.Call("VerifyDisabled", "01");
            this.host.Form.FileMenu.HideDropDown();
            this.host.Form.FileMenu.DropDownItems.Remove(item);
            // The result is checked only after the item is removed, so a failure cannot leave the
            // extra item in the shared menu.
            Assert.Null(result);
        }

        [Fact]
        public void TextAbsentKeywordsFailWhenAControlShowsTheText()
        {
            TestDialog dialog = this.host.OpenDialog();
            Assert.Null(this.host.Call("VerifyDialogTextAbsent", "true"));
            Assert.Null(this.host.Call("VerifyControlTextAbsent", "true"));
            // A partial match is enough to fail: "it is true" contains the searched text.
            dialog.NameBox.Text = "it is true";
            Assert.Throws<TestException>(() => this.host.Call("VerifyDialogTextAbsent", "true"));
            Assert.Throws<TestException>(() => this.host.Call("VerifyControlTextAbsent", "true"));
        }

        [Fact]
        public void ScrollKeywordsMoveThePanel()
        {
            TestDialog dialog = this.host.OpenDialog();
            this.host.AssertSuspends("MoveScrollBar", "30");
            // WinForms reports AutoScrollPosition as a negative offset, so scrolling to 30 shows
            // up as -30.
            Assert.Equal(-30, dialog.ScrollPanel.AutoScrollPosition.Y);
            this.host.AssertSuspends("PageDown");
            // A page is the panel's client height. For example, with a height of 100 the position
            // moves from -30 to -130.
            Assert.Equal(-30 - dialog.ScrollPanel.ClientSize.Height, dialog.ScrollPanel.AutoScrollPosition.Y);
            this.host.AssertSuspends("PageUp");
            // Two PageUps from 30 plus one page bring the panel back to the top at 0.
            this.host.AssertSuspends("PageUp");
            Assert.Equal(0, dialog.ScrollPanel.AutoScrollPosition.Y);
        }

        [Fact]
        public void MapKeywordsTapTheMapAndSetTheLocation()
        {
            this.host.AssertSuspends("TapMap", "");
            // No location is set at this point, so the tap reports NaN for all three coordinates.
            Assert.Equal("Left tap at NaN, NaN, NaN", this.host.Form.Status.Text);
            Assert.Throws<System.ArgumentOutOfRangeException>(() => this.host.Call("TapMap", "1"));
            this.host.AssertSuspends("SetLocation", "2");
            // A single value is copied to all three coordinates.
            Assert.Equal(new[] { 2.0, 2.0, 2.0 }, this.host.Harness.Location);
            Assert.Throws<TestException>(() => this.host.Call("SetLocation", ""));
        }

        [Fact]
        public void AppOptionKeywordsSetAndReadTheHostFlags()
        {
            Assert.Null(this.host.Call("SetAppOption", "true"));
            // The argument is used as the flag's name, and the flag is set to true.
            Assert.True(this.host.Harness.GetAppOptionFlag("true", false));
            Assert.Throws<TestException>(() => this.host.Call("SetAppOption", "yes"));
            // The spaces around the name are trimmed before the flag is read.
            Assert.Single(this.host.Call("GetAppOption", " true ").Values);
        }

        [Fact]
        public void PresetKeysTypeIntoTheFocusedControl()
        {
            this.host.Form.Input.Text = "typed";
            this.host.AssertSuspends("PressFirstPresetKeys");
            this.host.AssertSuspends("PressSecondPresetKeys");
            // Neither preset keystroke changes the text already in the Input box.
            Assert.Equal("typed", this.host.Form.Input.Text);
        }

        [Fact]
        public void AKeywordThatFindsNothingRetriesUntilItsRetriesAreSpent()
        {
            // With no dialog open, MoveScrollBar finds no control and returns a continuation
            // instead of failing at once.
            TestFunctionReturnValues result = this.host.Call("MoveScrollBar", "05");
            Assert.NotNull(result.Continuation);
            // An immediate resume returns the same continuation object, so the retry state is kept
            // between resumes.
            Assert.Equal(result.Continuation, this.host.Resume("MoveScrollBar", result.Continuation, "05").Continuation);
            int resumes = 0;
            Assert.Throws<TestException>(() =>
            {
                while (resumes < 20)
                {
                    Thread.Sleep(520);
                    resumes++;
                    result = this.host.Resume("MoveScrollBar", result.Continuation, "05");
                }
            });
            // The retries run out on the tenth resume, after about 10 × 520 ms = 5.2 s of sleeps,
            // well before the loop limit of 20.
            Assert.Equal(10, resumes);
        }

        [Fact]
        public void FinishAfterCompletesTheActionOnceItsDelayIsOver()
        {
            TestFunctionReturnValues result = this.host.Call("SetLocation", "1");
            // Right after the first call, the delay is not over yet, so a resume still suspends.
            Assert.True(HostFixture.Suspends(this.host.Resume("SetLocation", result.Continuation, "1")));
            Thread.Sleep(520);
            // After 520 ms the same continuation finishes with a null result.
            Assert.Null(this.host.Resume("SetLocation", result.Continuation, "1"));
        }

        [Fact]
        public void ACountAfterTheControlNamePassesOverThatManyMatches()
        {
            TestDialog dialog = this.host.OpenDialog();
            dialog.NameBox.Text = "name";
            dialog.Choice.Text = "Red";
            // A trailing count skips that many matches: 1 skips the name box and returns Choice's
            // "Red", while 0 or a non-digit such as q returns the first match.
            Assert.Equal(new[] { "Red" }, this.host.Call("GetItemValue", "xx1").Values);
            Assert.Equal(new[] { "name" }, this.host.Call("GetItemValue", "xx0").Values);
            Assert.Equal(new[] { "name" }, this.host.Call("GetItemValue", "xxq").Values);
        }
    }
}
