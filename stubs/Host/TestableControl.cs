// Stand-in for the host application's control automation: each Automation* call done on a WinForms control,
// false or null where the control is not of a kind that the call fits.
using System.Collections;
using System.Windows.Forms;
using Brimeto.SCS900.Testing.API;

namespace Host
{
    public class TestableControl : ITestElementReference, ITestableControl
    {
        private readonly Control target;

        public TestableControl(Control target)
        {
            this.target = target;
        }

        public ITestableControl Control
        {
            get { return this; }
        }

        private IList ListItems
        {
            get
            {
                if (this.target is ListBox)
                    return ((ListBox)this.target).Items;
                if (this.target is ComboBox)
                    return ((ComboBox)this.target).Items;
                return null;
            }
        }

        public bool AutomationChangeTab(ITestElementReference element)
        {
            TabPage page = this.target as TabPage;
            if (page == null)
                return false;
            ((TabControl)page.Parent).SelectedTab = page;
            return true;
        }

        public bool AutomationSelectListItem(ITestElementReference element, string itemText)
        {
            IList items = this.ListItems;
            if (items == null || !items.Contains(itemText))
                return false;
            ((ListControl)this.target).SelectedIndex = items.IndexOf(itemText);
            return true;
        }

        public int? AutomationListCount(ITestElementReference element)
        {
            IList items = this.ListItems;
            return items == null ? (int?)null : items.Count;
        }

        public bool? AutomationOptionNotInList(ITestElementReference element, string optionText)
        {
            IList items = this.ListItems;
            return items == null ? (bool?)null : !items.Contains(optionText);
        }

        public bool AutomationToggleDropDown(ITestElementReference element)
        {
            ComboBox comboBox = this.target as ComboBox;
            if (comboBox == null)
                return false;
            comboBox.DroppedDown = !comboBox.DroppedDown;
            return true;
        }

        public bool AutomationSetItemValue(ITestElementReference element, string value)
        {
            if (!(this.target is TextBoxBase || this.target is ComboBox))
                return false;
            this.target.Text = value;
            return true;
        }

        public string AutomationGetItemValue(ITestElementReference element)
        {
            return this.target is TextBoxBase || this.target is ComboBox ? this.target.Text : null;
        }

        public bool AutomationSetCheckbox(ITestElementReference element, int state)
        {
            CheckBox checkBox = this.target as CheckBox;
            if (checkBox == null)
                return false;
            checkBox.Checked = state != 0;
            return true;
        }

        public int? AutomationGetCheckbox(ITestElementReference element)
        {
            CheckBox checkBox = this.target as CheckBox;
            return checkBox == null ? (int?)null : (checkBox.Checked ? 1 : 0);
        }

        public bool AutomationSelectRadialOption(ITestElementReference element)
        {
            RadioButton radioButton = this.target as RadioButton;
            if (radioButton == null)
                return false;
            radioButton.Checked = true;
            return true;
        }

        public bool? AutomationIsRadialSelected(ITestElementReference element)
        {
            RadioButton radioButton = this.target as RadioButton;
            return radioButton == null ? (bool?)null : radioButton.Checked;
        }

        public bool AutomationSetFocus(ITestElementReference element)
        {
            if (!this.target.CanSelect)
                return false;
            this.target.Select();
            return true;
        }

        public bool AutomationClickButton(ITestElementReference element, int buttonIndex)
        {
            Button button = this.target as Button;
            if (button == null || buttonIndex != 0)
                return false;
            button.PerformClick();
            return true;
        }

        public bool AutomationGetControlProperty(ITestElementReference element, UIControlProperty property, int index, ref object value)
        {
            if (index != 0)
                return false;
            value = property == UIControlProperty.BoolPropIsVisible ? this.target.Visible : this.target.Enabled;
            return true;
        }

        public bool AutomationDoesTextExist(ITestElementReference element, string text)
        {
            return this.target.Text.Contains(text);
        }
    }
}
