// Stand-in for the host application's forms: the main form with its menu and map, and one dialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimeto.SCS900.Testing.API;
using SmartLib.KDTFramework;

namespace Host
{
    public class HostForm : Form, ITestDialog, ITestableElement, ITestTranslatableForm
    {
        public Panel ScrollPanel;

        public string AutomationID
        {
            get { return this.Name; }
        }

        public string AutomationName
        {
            get { return this.Text; }
        }

        public virtual ITestMap ActiveMap
        {
            get { return null; }
        }

        public virtual ITestMenuItem[] MenuItems
        {
            get { return new ITestMenuItem[0]; }
        }

        public bool MoveScrollBar(int position)
        {
            if (this.ScrollPanel == null || position < 0 || position > this.ScrollMaximum)
                return false;
            this.ScrollPanel.AutoScrollPosition = new Point(0, position);
            return true;
        }

        public bool PageUpScrollBar()
        {
            return this.MovePage(-1);
        }

        public bool PageDownScrollBar()
        {
            return this.MovePage(1);
        }

        private int ScrollMaximum
        {
            get { return this.ScrollPanel.DisplayRectangle.Height - this.ScrollPanel.ClientSize.Height; }
        }

        private bool MovePage(int direction)
        {
            if (this.ScrollPanel == null)
                return false;
            int current = -this.ScrollPanel.AutoScrollPosition.Y;
            int target = Math.Max(0, Math.Min(this.ScrollMaximum, current + direction * this.ScrollPanel.ClientSize.Height));
            return target != current && this.MoveScrollBar(target);
        }

        public IEnumerable<ITestElementReference> FindMatchingControls(string pattern)
        {
            return Descendants(this)
                .Where(control => pattern.Length == 0 || TestHelpers.IsWildcardMatch(control.Name, pattern, true) || TestHelpers.IsWildcardMatch(control.Text, pattern, true))
                .Select(control => (ITestElementReference)new TestableControl(control));
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                    yield return descendant;
            }
        }

        public bool DoesTextExist(string text, bool matchWholeText, bool ignoreCase)
        {
            return this.FindMatchingControls("").Any(element => element.Control.AutomationDoesTextExist(element, text));
        }
    }

    public class MainForm : HostForm
    {
        public readonly TextBox Input = new TextBox { Name = "Input", Dock = DockStyle.Top };
        public readonly Label Status = new Label { Name = "Status", Dock = DockStyle.Bottom };
        public readonly ToolStripMenuItem FileMenu = new ToolStripMenuItem("File") { Name = "FileMenu" };
        public readonly MapPanel Map;
        private readonly Harness harness;
        private string openedDialog;

        public MainForm(Harness harness)
        {
            this.harness = harness;
            harness.MainForm = this;
            this.Name = "MainForm";
            this.Text = "Host";
            this.Map = new MapPanel(this.Status) { Name = "Map", Dock = DockStyle.Fill };
            this.FileMenu.DropDownItems.Add(new ToolStripMenuItem("Open dialog") { Name = "OpenDialog" });
            this.FileMenu.DropDownItems.Add(new ToolStripMenuItem("Disabled") { Name = "Disabled", Enabled = false });
            this.FileMenu.DropDownItems.Add(new ToolStripMenuItem("Exit", null, (sender, e) => this.Close()) { Name = "Exit" });
            this.FileMenu.DropDownItemClicked += (sender, e) =>
            {
                if (e.ClickedItem.Name == "OpenDialog")
                    this.OpenDialog();
            };
            this.FileMenu.DropDownOpened += (sender, e) => harness.Send("Menu::DropDown", new TestMenu(this.FileMenu));
            this.FileMenu.DropDownClosed += (sender, e) =>
            {
                harness.Send("Menu::Closed", this.openedDialog);
                this.openedDialog = null;
            };
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(this.FileMenu);
            this.MainMenuStrip = menu;
            this.Controls.Add(this.Map);
            this.Controls.Add(this.Input);
            this.Controls.Add(this.Status);
            this.Controls.Add(menu);
            this.ActiveControl = this.Input;
        }

        public override ITestMap ActiveMap
        {
            get { return this.Map; }
        }

        public override ITestMenuItem[] MenuItems
        {
            get { return TestMenu.Items(this.FileMenu); }
        }

        private void OpenDialog()
        {
            TestDialog dialog = new TestDialog(this.harness);
            this.openedDialog = dialog.Name;
            dialog.Show(this);
        }
    }

    public class TestDialog : HostForm
    {
        public readonly TextBox NameBox = new TextBox { Name = "NameBox" };
        public readonly ListBox Items = new ListBox { Name = "Items", Height = 50 };
        public readonly ComboBox Choice = new ComboBox { Name = "Choice" };
        public readonly CheckBox Check = new CheckBox { Name = "Check", Text = "Check" };
        public readonly RadioButton OptionA = new RadioButton { Name = "OptionA", Text = "A" };
        public readonly RadioButton OptionB = new RadioButton { Name = "OptionB", Text = "B", Checked = true };
        public readonly TabControl Tabs = new TabControl { Name = "Tabs", Height = 50 };
        public readonly Button Ok = new Button { Name = "OK", Text = "OK" };
        public readonly Button Cancel = new Button { Name = "Cancel", Text = "Cancel" };
        private readonly Harness harness;

        public TestDialog(Harness harness)
        {
            this.harness = harness;
            this.Name = "TestDialog";
            this.Text = "Test dialog";
            this.Items.Items.AddRange(new object[] { "Alpha", "Beta", "Gamma" });
            this.Choice.Items.AddRange(new object[] { "Red", "Green" });
            this.Tabs.TabPages.Add(new TabPage("One") { Name = "PageOne" });
            this.Tabs.TabPages.Add(new TabPage("Two") { Name = "PageTwo" });
            this.ScrollPanel = new Panel { Name = "ScrollArea", AutoScroll = true, Height = 50 };
            this.ScrollPanel.Controls.Add(new Label { Name = "Long", Text = "Scrolled text", Height = 500 });
            this.Ok.Click += (sender, e) => this.Close();
            this.Cancel.Click += (sender, e) => this.Close();
            this.AcceptButton = this.Ok;
            this.CancelButton = this.Cancel;
            int top = 8;
            foreach (Control control in new Control[] { this.NameBox, this.Items, this.Choice, this.Check, this.OptionA, this.OptionB, this.Tabs, this.ScrollPanel, this.Ok, this.Cancel })
            {
                control.Location = new Point(8, top);
                top += control.Height + 4;
                this.Controls.Add(control);
            }
            this.ClientSize = new Size(240, top);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.harness.Dialogs.Add(this);
            this.harness.Send("Dialog::Opened", this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            this.harness.Dialogs.Remove(this);
            this.harness.Send("Dialog::Closed", this);
        }
    }

    public class MapPanel : Panel, ITestMap
    {
        private readonly Label status;

        public MapPanel(Label status)
        {
            this.status = status;
        }

        public void Tap(MouseTapType type, double x, double y, double z)
        {
            this.status.Text = string.Format("{0} tap at {1}, {2}, {3}", type, x, y, z);
        }
    }

    public class TestMenu : ITestMenu
    {
        private readonly ToolStripMenuItem menu;

        public TestMenu(ToolStripMenuItem menu)
        {
            this.menu = menu;
        }

        public string AutomationID
        {
            get { return this.menu.Name; }
        }

        public ITestMenuItem[] MenuItems
        {
            get { return Items(this.menu); }
        }

        public bool Press(string name)
        {
            foreach (ToolStripItem item in this.menu.DropDownItems)
            {
                if (item.Enabled && (TestHelpers.IsWildcardMatch(item.Name, name, true) || TestHelpers.IsWildcardMatch(item.Text, name, true)))
                {
                    item.PerformClick();
                    return true;
                }
            }
            return false;
        }

        internal static ITestMenuItem[] Items(ToolStripMenuItem menu)
        {
            return menu.DropDownItems.Cast<ToolStripItem>().Select(item => (ITestMenuItem)new TestMenuItem { ID = item.Name, Enabled = item.Enabled }).ToArray();
        }
    }

    public class TestMenuItem : ITestMenuItem
    {
        public string ID { get; set; }
        public bool Enabled { get; set; }
    }
}
