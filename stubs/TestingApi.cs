// Stand-in for the host application's test API (Brimeto.SCS900.Testing.API): declarations only,
// the members that the test client calls; the host stand-in in stubs/Host implements them.
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Testing.API
{
    public delegate void OnClientEventHandler(string eventName, object value);

    public enum MouseTapType { Left, Right }

    public enum UIControlProperty { BoolPropIsVisible, BoolPropIsEnabled }

    public interface ITestClient
    {
        event OnClientEventHandler OnClientEvent;
        void Initialize(ITestHarness harness);
        void Dispose();
        void OnAppEvent(string eventName, params object[] values);
    }

    public interface ITestHarness
    {
        ITestDialog ActiveDialog { get; }
        Form AppMainForm { get; }
        double MissingValueConstant { get; }
        bool GetAppOptionFlag(string name, bool defaultValue);
        void SetAppOptionFlag(string name, bool value);
        void PressAsciiKeys(string keys);
        bool TakeScreenshot(ref NLSmartBitmap bitmap);
        bool SetLocation(double x, double y, double z);
    }

    public interface ITestDialog
    {
        string AutomationID { get; }
        string AutomationName { get; }
        ITestMap ActiveMap { get; }
        ITestMenuItem[] MenuItems { get; }
        bool MoveScrollBar(int position);
        bool PageUpScrollBar();
        bool PageDownScrollBar();
    }

    public interface ITestableElement
    {
        IEnumerable<ITestElementReference> FindMatchingControls(string pattern);
    }

    public interface ITestTranslatableForm
    {
        bool DoesTextExist(string text, bool matchWholeText, bool ignoreCase);
    }

    public interface ITestElementReference
    {
        ITestableControl Control { get; }
    }

    public interface ITestableControl
    {
        bool AutomationChangeTab(ITestElementReference element);
        bool AutomationSelectListItem(ITestElementReference element, string itemText);
        bool AutomationToggleDropDown(ITestElementReference element);
        bool AutomationSetItemValue(ITestElementReference element, string value);
        bool AutomationSetCheckbox(ITestElementReference element, int state);
        bool AutomationSelectRadialOption(ITestElementReference element);
        bool AutomationSetFocus(ITestElementReference element);
        bool AutomationClickButton(ITestElementReference element, int buttonIndex);
        bool AutomationDoesTextExist(ITestElementReference element, string text);
        bool? AutomationOptionNotInList(ITestElementReference element, string optionText);
        bool AutomationGetControlProperty(ITestElementReference element, UIControlProperty property, int index, ref object value);
        int? AutomationListCount(ITestElementReference element);
        int? AutomationGetCheckbox(ITestElementReference element);
        bool? AutomationIsRadialSelected(ITestElementReference element);
        string AutomationGetItemValue(ITestElementReference element);
    }

    public interface ITestMenu
    {
        string AutomationID { get; }
        ITestMenuItem[] MenuItems { get; }
        bool Press(string name);
    }

    public interface ITestMenuItem
    {
        string ID { get; }
        bool Enabled { get; }
    }

    public interface ITestMap
    {
        void Tap(MouseTapType type, double x, double y, double z);
    }

    public interface ITestLanguage
    {
        string CultureName { get; }
    }
}
