/*
 * Provides a library of UI-automation keywords, each a handler that reads arguments from an
 * ActionCall and acts on the active dialog, menu or map through the test harness and test client.
 * A handler returns null on success, a one-element string array as a result, or a suspend signal.
 * Handlers that may need to wait share a continuation scheme: TryResume, TryResumeOnce and
 * TryResumeContinuation read the ContinuationState stored on the call, while RetryLater and
 * FinishAfter build a new one through Suspend. The handler is then re-entered after a delay,
 * either to try again or to end. Control lookups go through FindInControls, which splits a name
 * into a match pattern and skip text and returns the first non-default result of a per-element
 * lambda. Screenshot numbering keeps its folder, test name and index across calls.
 */
using SmartLib.KDTFramework;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.KDT.TestClient;
using Brimeto.SCS900.Testing.API;
/// <summary>
/// Handlers are private and reached only through the delegates built in Keywords; several of them
/// check TestClient.ActiveDialog but search TestHarness.ActiveDialog, so both must be set up for
/// the same running application.
/// </summary>
internal class KeywordLibrary : IKeywordLibrary
{
    /// <summary>
    /// Serves three roles: the pause between retries, the settle pause after a successful action,
    /// and the divisor that turns a timeout into a retry count.
    /// </summary>
    private const int DelayMilliseconds = 500;
    /// <summary>
    /// Retry budget for a first call through TryResume; with 10, a failing action runs 11 times
    /// with ten 500 ms pauses between them, about five seconds of waiting.
    /// </summary>
    private const int DefaultRetries = 10;
    /// <summary>
    /// Next number to try for a screenshot file; it restarts at 1 when the folder or test name
    /// changes, and otherwise stays one past the last number tried.
    /// </summary>
    private int screenshotIndex = 1;
    /// <summary>
    /// Passed by ref to the harness on every screenshot, so the harness can fill or replace the
    /// same slot each time.
    /// </summary>
    private NLSmartBitmap screenshot;
    /// <summary>
    /// Remembered with screenshotTestName so that TakeScreenshot can tell when to restart
    /// numbering.
    /// </summary>
    private string screenshotFolder;
    private string screenshotTestName;
    private ITestHarness testHarness;
    private SCS900TestClient testClient;
    public string Name {
        get { return XorCipher.XorCharacters("", 59558); }
    }
    /// <summary>
    /// A new array is built on every read; each entry pairs two strings with a handler delegate,
    /// and some entries pass an empty second string.
    /// </summary>
    public IEnumerable<CodeDefinedKeywordDefinition> Keywords {
        get {
            return new CodeDefinedKeywordDefinition[] {
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 61574), XorCipher.XorCharacters("", 63644), PressKeys),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59777), XorCipher.XorCharacters("", 60546), PressMenuItem),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 57736), XorCipher.XorCharacters("", 63466), WaitForMap),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62341), XorCipher.XorCharacters("", 63466), WaitForMenu),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 57706), XorCipher.XorCharacters("", 63466), WaitForDialog),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63113), XorCipher.XorCharacters("", 62683), SelectListItem),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62170), XorCipher.XorCharacters("", 62683), VerifyListCount),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59726), XorCipher.XorCharacters("", 62683), VerifyMenuItemCount),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62145), XorCipher.XorCharacters("", 62683), IsOptionNotInList),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63701), "", PressFirstPresetKeys),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62347), "", ClickDefaultButton),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 58749), "", PressSecondPresetKeys),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63558), XorCipher.XorCharacters("", 61520), TapMap),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59679), XorCipher.XorCharacters("", 62683), SetItemValue),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 58464), XorCipher.XorCharacters("", 60546), GetItemValue),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 58731), XorCipher.XorCharacters("", 58729), ClickButton),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 60020), XorCipher.XorCharacters("", 58729), ClickButtonOnce),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63652), XorCipher.XorCharacters("", 62971), VerifyVisible),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62655), XorCipher.XorCharacters("", 62971), VerifyNotVisible),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 61041), XorCipher.XorCharacters("", 62971), VerifyEnabled),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59184), XorCipher.XorCharacters("", 62971), VerifyDisabled),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 60052), XorCipher.XorCharacters("", 59482), SetLocation),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59124), XorCipher.XorCharacters("", 60546), ToggleDropDown),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59261), XorCipher.XorCharacters("", 60546), ChangeTab),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 62686), XorCipher.XorCharacters("", 62683), SetCheckbox),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 57680), XorCipher.XorCharacters("", 60546), GetCheckbox),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 57805), XorCipher.XorCharacters("", 60546), SelectRadioOption),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59058), XorCipher.XorCharacters("", 60546), IsRadioOptionSelected),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59130), "", TakeScreenshot),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 61882), string.Format(XorCipher.XorCharacters("", 61439), 5), WaitForDialogText),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 57494), XorCipher.XorCharacters("", 59943), VerifyDialogTextAbsent),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59942), XorCipher.XorCharacters("", 60546), SetFocus),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 59706), string.Format(XorCipher.XorCharacters("", 57389), 5), WaitForControlText),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 60347), XorCipher.XorCharacters("", 63601), VerifyControlTextAbsent),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63508), XorCipher.XorCharacters("", 61369), MoveScrollBar),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 61073), "", PageUp),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 60613), "", PageDown),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 58841), XorCipher.XorCharacters("", 60897), GetAppOption),
                CodeDefinedKeywordDefinition.Create(XorCipher.XorCharacters("", 63655), XorCipher.XorCharacters("", 57942), SetAppOption)
            };
        }
    }
    /// <summary>
    /// Assigned only in the constructor; no other member of this class changes it.
    /// </summary>
    public ITestHarness TestHarness {
        get { return testHarness; }
        private set { testHarness = value; }
    }
    public SCS900TestClient TestClient {
        get { return testClient; }
        private set { testClient = value; }
    }
    /// <summary>
    /// Stores both dependencies without checking them; each handler dereferences them the first
    /// time it runs.
    /// </summary>
    public KeywordLibrary(ITestHarness harness, SCS900TestClient client)
    {
        this.TestHarness = harness;
        this.TestClient = client;
    }
    private TestFunctionReturnValues PressKeys(ActionCall call)
    {
        // Sends each variable argument, in order, as its own PressAsciiKeys call; there is no
        // resume logic, so it completes in one pass with no settle delay.
        for (int index = 0; index < call.VariableArgs.Count; index++) {
            this.TestHarness.PressAsciiKeys(call.VariableArgs[index]);
        }
        return null;
    }
    private TestFunctionReturnValues PressMenuItem(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        // On re-entry after a suspend, this either keeps waiting or ends the keyword; otherwise
        // retries holds the attempts left, which is 10 on a first call. The same guard opens most
        // handlers below.
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        ITestMenu menu = this.TestClient.ActiveMenu;
        // A missing menu fails at once; only a failed press is retried.
        if (menu == null) {
            throw new TestException(XorCipher.XorCharacters("", 57420));
        }
        string itemName = call[XorCipher.XorCharacters("", 60546)];
        bool pressed = menu.Press(itemName);
        if (!pressed) {
            // Suspends for 500 ms and stores the remaining count, so the next entry runs with one
            // fewer retry; with no retries left the failure becomes an exception.
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 59520), itemName));
        }
        // Success still suspends for the settle delay; when re-entered after it expires, TryResume
        // sees no remaining calls and returns a null result, which ends the keyword.
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues WaitForMenu(ActionCall call)
    {
        bool isActive = this.TestClient.IsActiveMenu(call[XorCipher.XorCharacters("", 60546)]);
        if (isActive == false) {
            // Suspends without any continuation state, so on re-entry this method runs its check
            // again from scratch and this class sets no limit on how often that happens.
            return TestFunctionReturnValues.SignalSuspendActionProcessing();
        }
        return null;
    }
    private TestFunctionReturnValues WaitForDialog(ActionCall call)
    {
        bool isActive = this.TestClient.IsActiveDialog(call[XorCipher.XorCharacters("", 60546)]);
        if (isActive == false) {
            return TestFunctionReturnValues.SignalSuspendActionProcessing();
        }
        return null;
    }
    /// <summary>
    /// Runs action on each matching control of the dialog until one returns a value other than
    /// default(T), and returns that value; default(T) means not found. For bool that is false, for
    /// nullable types and string it is null.
    /// </summary>
    private T FindInControls<T>(ITestDialog dialog, string controlName, Func<ITestElementReference, T> action)
    {
        string pattern = controlName;
        string skipText = null;
        if (!string.IsNullOrEmpty(controlName)) {
            // Text after the separator becomes the skip text, taken from two characters past where
            // the separator starts; without a separator the whole name is the pattern and no skip
            // text is used.
            int separatorIndex = controlName.IndexOf(XorCipher.XorCharacters("", 60210));
            if (separatorIndex >= 0) {
                pattern = controlName.Substring(0, separatorIndex);
                skipText = controlName.Substring(separatorIndex + 2);
            }
        }
        // Only a null name reaches here as null; an empty name stays empty and is passed as the
        // pattern.
        if (pattern == null) {
            pattern = string.Empty;
        }
        SkipCounter skipCounter = new SkipCounter(skipText);
        foreach (ITestElementReference element in ((ITestableElement)dialog).FindMatchingControls(pattern)) {
            // Only elements for which the counter built from the skip text reports true are handed
            // to the action; the others are passed over.
            if (skipCounter.DecrementCounter()) {
                T result = action(element);
                // With bool, an element returning false does not stop the search, so later matches
                // are tried; with bool? a false result is a real answer and is returned at once.
                if (!EqualityComparer<T>.Default.Equals(result, default(T))) {
                    return result;
                }
            }
        }
        return default(T);
    }
    private TestFunctionReturnValues ChangeTab(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // Treats a false result the same as no matching control, so a tab that refuses to change
        // is retried like a missing one.
        if (this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationChangeTab(element); }) == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62767), controlName));
        }
        return null;
    }
    private TestFunctionReturnValues WaitForMap(ActionCall call)
    {
        // Both conditions must hold: the named dialog must be active and a map must be present;
        // either missing suspends for another poll.
        bool isActive = this.TestClient.IsActiveDialog(call[XorCipher.XorCharacters("", 60546)]);
        if (isActive == false) {
            return TestFunctionReturnValues.SignalSuspendActionProcessing();
        }
        ITestMap map = this.TestClient.ActiveMap;
        if (map == null) {
            return TestFunctionReturnValues.SignalSuspendActionProcessing();
        }
        return null;
    }
    private TestFunctionReturnValues SelectListItem(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // Whitespace around the item text is removed before it is handed to each control.
        string itemText = call[XorCipher.XorCharacters("", 61369)].Trim();
        if (this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationSelectListItem(element, itemText); }) == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 58684), itemText));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyListCount(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        int expectedCount = call.ArgAsInt(XorCipher.XorCharacters("", 61369));
        // Uses int? so that a count of zero still counts as found, because only null is the
        // default.
        int? actualCount = this.FindInControls<int?>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationListCount(element); });
        if (!actualCount.HasValue) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 59142), controlName));
        }
        // A wrong count fails at once; retries cover only a list that cannot be found.
        if (expectedCount != actualCount.Value) {
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62824), controlName, expectedCount, actualCount.Value));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyMenuItemCount(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string menuName = call[XorCipher.XorCharacters("", 60546)];
        int expectedCount = call.ArgAsInt(XorCipher.XorCharacters("", 61369));
        int? actualCount = null;
        // The count is taken from the client's active menu with LINQ Count; the menu name argument
        // is used only in the messages.
        if (this.TestClient.ActiveMenu != null && this.TestClient.ActiveMenu.MenuItems != null) {
            actualCount = this.TestClient.ActiveMenu.MenuItems.Count();
        }
        if (!actualCount.HasValue) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61921), menuName));
        }
        if (expectedCount != actualCount.Value) {
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61976), menuName, expectedCount, actualCount.Value));
        }
        return null;
    }
    private TestFunctionReturnValues IsOptionNotInList(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        string optionText = call[XorCipher.XorCharacters("", 61369)].Trim();
        // Uses bool? so that false, meaning the option is present, also ends the search; only null
        // lets the search move on.
        bool? notInList = this.FindInControls<bool?>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => {
            return element.Control.AutomationOptionNotInList(element, optionText);
        });
        if (notInList.HasValue == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62111), controlName));
        }
        string[] results = new string[1];
        // Returns one of two fixed strings, chosen by the flag.
        results[0] = (notInList.Value) ? XorCipher.XorCharacters("", 59737) : XorCipher.XorCharacters("", 60040);
        return TestFunctionReturnValues.Create(results);
    }
    private TestFunctionReturnValues ToggleDropDown(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        bool toggled = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationToggleDropDown(element); });
        if (toggled == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 63449), controlName));
        }
        return null;
    }
    private TestFunctionReturnValues SetItemValue(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        string itemValue = call[XorCipher.XorCharacters("", 61369)].Trim();
        // A control that rejects the value is treated like a missing control and retried.
        if (this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationSetItemValue(element, itemValue); }) == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62745), controlName, itemValue));
        }
        return null;
    }
    private TestFunctionReturnValues GetItemValue(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // Null means not found; an empty string is a real value and ends the search.
        string value = this.FindInControls<string>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationGetItemValue(element); });
        if (value == null) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 63156), controlName));
        }
        string[] results = new string[1];
        results[0] = value;
        return TestFunctionReturnValues.Create(results);
    }
    private TestFunctionReturnValues SetCheckbox(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        string stateText = call[XorCipher.XorCharacters("", 61369)].Trim();
        // Lowered with the current culture before the dictionary lookup, whose default comparer is
        // case-sensitive.
        string stateKey = stateText.ToLower();
        // Fills a dictionary held on SymbolTable the first time any SetCheckbox call runs; later
        // calls reuse it.
        if (null == SymbolTable.SymbolIds) {
            SymbolTable.SymbolIds = new Dictionary<string, int>(6) {
                {
                    XorCipher.XorCharacters("", 63263),
                    0
                },
                {
                    XorCipher.XorCharacters("", 58277),
                    1
                },
                {
                    XorCipher.XorCharacters("", 58448),
                    2
                },
                {
                    XorCipher.XorCharacters("", 61173),
                    3
                },
                {
                    XorCipher.XorCharacters("", 60586),
                    4
                },
                {
                    XorCipher.XorCharacters("", 61448),
                    5
                }
            };
        }
        int stateId;
        // Unrecognised state text throws before any control is searched, and is never retried.
        if (SymbolTable.SymbolIds.TryGetValue(stateKey, out stateId) == false) {
            throw new TestException(XorCipher.XorCharacters("", 58077));
        }
        int checkedState;
        // Ids 0 to 2 map to a checked state of 1 and ids 3 to 5 to 0; text whose lowered form is
        // the key stored with 4 gives checkedState 0.
        switch (stateId) {
        case 0:
        case 1:
        case 2:
            checkedState = 1;
            break;
        case 3:
        case 4:
        case 5:
            checkedState = 0;
            break;
        default:
            throw new TestException(XorCipher.XorCharacters("", 58077));
        }
        // A control that does not accept the state is retried like a missing control.
        if (this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationSetCheckbox(element, checkedState); }) == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 60899), controlName, stateText));
        }
        return null;
    }
    private TestFunctionReturnValues GetCheckbox(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // Uses int? so that a state of 0 is still a found value.
        int? state = this.FindInControls<int?>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationGetCheckbox(element); });
        if (state.HasValue == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 59540), controlName));
        }
        string[] results = new string[1];
        // The state is returned as its number in text form.
        results[0] = state.Value.ToString();
        return TestFunctionReturnValues.Create(results);
    }
    private TestFunctionReturnValues SelectRadioOption(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // The lambda passes no option value, so which option gets selected depends only on the
        // control matched by the name pattern.
        bool selected = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationSelectRadialOption(element); });
        if (selected == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62009), controlName));
        }
        return null;
    }
    private TestFunctionReturnValues IsRadioOptionSelected(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        bool? isSelected = this.FindInControls<bool?>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationIsRadialSelected(element); });
        if (isSelected.HasValue == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 63426), controlName));
        }
        string[] results = new string[1];
        results[0] = (isSelected.Value) ? XorCipher.XorCharacters("", 59737) : XorCipher.XorCharacters("", 60040);
        return TestFunctionReturnValues.Create(results);
    }
    private TestFunctionReturnValues SetFocus(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        // Success waits the settle delay before the keyword ends, the same as after a click.
        bool focused = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationSetFocus(element); });
        if (focused == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 60976), controlName));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues ClickDefaultButton(ActionCall call)
    {
        TestFunctionReturnValues pending;
        // TryResumeOnce gives no retries, so the only suspend this handler makes is the settle
        // delay after success.
        if (this.TryResumeOnce(call, out pending)) {
            return pending;
        }
        ITestDialog dialog = this.TestHarness.ActiveDialog;
        // Uses a fixed pattern and button index 0; any failure throws at once.
        if (this.FindInControls<bool>(dialog, XorCipher.XorCharacters("", 57437), (ITestElementReference element) => { return element.Control.AutomationClickButton(element, 0); }) == false) {
            throw new TestException(XorCipher.XorCharacters("", 61498));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues ClickButtonOnce(ActionCall call)
    {
        TestFunctionReturnValues pending;
        if (this.TryResumeOnce(call, out pending)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        bool clicked = false;
        // The button index is read as an integer argument and passed to each matching control.
        int buttonIndex = call.ArgAsInt(XorCipher.XorCharacters("", 61931));
        // Checks the client's dialog first but searches the harness's dialog; with no client
        // dialog the click counts as failed without any search.
        if (this.TestClient.ActiveDialog == null) {
            clicked = false;
        } else {
            clicked = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationClickButton(element, buttonIndex); });
        }
        if (!clicked) {
            // No retry here: a failed click throws at once, unlike ClickButton.
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61113), controlName, buttonIndex));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues PressFirstPresetKeys(ActionCall call)
    {
        TestFunctionReturnValues pending;
        if (this.TryResumeOnce(call, out pending)) {
            return pending;
        }
        // Sends a fixed key sequence once, then waits the settle delay.
        this.TestHarness.PressAsciiKeys(XorCipher.XorCharacters("", 61930));
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues PressSecondPresetKeys(ActionCall call)
    {
        TestFunctionReturnValues pending;
        if (this.TryResumeOnce(call, out pending)) {
            return pending;
        }
        // Same flow as PressFirstPresetKeys with a different fixed sequence.
        this.TestHarness.PressAsciiKeys(XorCipher.XorCharacters("", 59864));
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues TapMap(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        ITestMap map = this.TestClient.ActiveMap;
        // Only a missing map is retried; bad tap-type text or bad coordinates throw on the attempt
        // where they are read.
        if (map == null) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(XorCipher.XorCharacters("", 59421));
        }
        string xText = call[XorCipher.XorCharacters("", 63576)];
        string yText = call[XorCipher.XorCharacters("", 58654)];
        string zText = call[XorCipher.XorCharacters("", 61381)];
        string tapTypeText = call[XorCipher.XorCharacters("", 60655)];
        MouseTapType tapType = MouseTapType.Left;
        // An empty tap type, or one equal to the first fixed string ignoring case, keeps Left; one
        // equal to the second gives Right; anything else throws ArgumentOutOfRangeException.
        if (!string.IsNullOrEmpty(tapTypeText) && string.Compare(tapTypeText, XorCipher.XorCharacters("", 62795), true) != 0) {
            if (string.Compare(tapTypeText, XorCipher.XorCharacters("", 61668), true) == 0) {
                tapType = MouseTapType.Right;
            } else {
                throw new ArgumentOutOfRangeException(string.Format(XorCipher.XorCharacters("", 63259), tapTypeText));
            }
        }
        // An empty coordinate becomes the harness's MissingValueConstant; non-numeric text makes
        // double.Parse throw FormatException.
        double x = ((string.IsNullOrEmpty(xText)) ? this.TestHarness.MissingValueConstant : double.Parse(xText));
        double y = ((string.IsNullOrEmpty(yText)) ? this.TestHarness.MissingValueConstant : double.Parse(yText));
        double z = ((string.IsNullOrEmpty(zText)) ? this.TestHarness.MissingValueConstant : double.Parse(zText));
        map.Tap(tapType, x, y, z);
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues SetLocation(ActionCall call)
    {
        TestFunctionReturnValues pending;
        if (this.TryResumeOnce(call, out pending)) {
            return pending;
        }
        string xText = call[XorCipher.XorCharacters("", 63576)];
        string yText = call[XorCipher.XorCharacters("", 58654)];
        string zText = call[XorCipher.XorCharacters("", 61381)];
        // X and Y are required here, unlike TapMap; only Z may be left empty.
        if (string.IsNullOrEmpty(xText) || string.IsNullOrEmpty(yText)) {
            throw new TestException(XorCipher.XorCharacters("", 57770));
        }
        double x = double.Parse(xText);
        double y = double.Parse(yText);
        double z = ((string.IsNullOrEmpty(zText)) ? this.TestHarness.MissingValueConstant : double.Parse(zText));
        // A false result from the harness fails at once, without retry.
        if (this.TestHarness.SetLocation(x, y, z) == false) {
            throw new TestException(XorCipher.XorCharacters("", 60515));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues ClickButton(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        bool clicked = false;
        int buttonIndex = call.ArgAsInt(XorCipher.XorCharacters("", 61931));
        if (this.TestClient.ActiveDialog == null) {
            clicked = false;
        } else {
            clicked = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationClickButton(element, buttonIndex); });
        }
        if (!clicked) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 60762), controlName, buttonIndex));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues VerifyVisible(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        bool propertyValue;
        // Reads the visibility property of the matched control; if no control matches, it falls
        // back to the active menu.
        bool found = this.TryGetControlProperty(UIControlProperty.BoolPropIsVisible, call, out propertyValue);
        if (!found) {
            ITestMenu menu = this.TestClient.ActiveMenu;
            if (menu != null) {
                // Menu items are matched by ID against the same argument TryGetControlProperty
                // uses as the control name; a matching item counts as visible.
                string itemId = call[XorCipher.XorCharacters("", 59185)];
                ITestMenuItem[] items = menu.MenuItems;
                for (int index = 0; index < items.Length; index++) {
                    if (items[index].ID == itemId) {
                        found = true;
                        propertyValue = true;
                        break;
                    }
                }
            }
        }
        // Retries only while nothing is found; a control that is found but invisible fails at
        // once.
        if (!found && retries > 0) {
            return this.RetryLater(retries);
        }
        if (!found || !propertyValue) {
            throw new TestException(XorCipher.XorCharacters("", 59046));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyNotVisible(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        bool propertyValue;
        bool found = this.TryGetControlProperty(UIControlProperty.BoolPropIsVisible, call, out propertyValue);
        // Retries while the control is not found, but after the last retry a missing control
        // passes, the same as one that is found and invisible.
        if (!found && retries > 0) {
            return this.RetryLater(retries);
        }
        if (found && propertyValue) {
            throw new TestException(XorCipher.XorCharacters("", 57999));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyEnabled(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        bool isEnabled;
        // Not found after all retries and found but disabled raise different exceptions.
        bool found = this.TryGetControlProperty(UIControlProperty.BoolPropIsEnabled, call, out isEnabled);
        if (!found) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(XorCipher.XorCharacters("", 57712));
        }
        if (!isEnabled) {
            throw new TestException(XorCipher.XorCharacters("", 57695));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyDisabled(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        bool isEnabled;
        // Looks in three places in turn: controls in the dialog, items of the active menu, then
        // menu items of the active dialog; the first match gives the enabled state.
        bool found = this.TryGetControlProperty(UIControlProperty.BoolPropIsEnabled, call, out isEnabled);
        if (!found) {
            ITestMenu menu = this.TestClient.ActiveMenu;
            if (menu != null) {
                string itemId = call[XorCipher.XorCharacters("", 59185)];
                ITestMenuItem[] items = menu.MenuItems;
                for (int index = 0; index < items.Length; index++) {
                    ITestMenuItem item = items[index];
                    if (item.ID == itemId) {
                        found = true;
                        isEnabled = item.Enabled;
                        break;
                    }
                }
            }
        }
        if (!found && this.TestClient.ActiveDialog != null && this.TestClient.ActiveDialog.MenuItems != null) {
            string itemId = call[XorCipher.XorCharacters("", 59185)];
            ITestMenuItem[] items = this.TestClient.ActiveDialog.MenuItems;
            for (int index = 0; index < items.Length; index++) {
                ITestMenuItem item = items[index];
                if (item.ID == itemId) {
                    found = true;
                    isEnabled = item.Enabled;
                    break;
                }
            }
        }
        if (!found) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(XorCipher.XorCharacters("", 57712));
        }
        // Only a found, enabled item fails; the check against found above has already handled the
        // not-found case.
        if (isEnabled) {
            throw new TestException(XorCipher.XorCharacters("", 61848));
        }
        return null;
    }
    /// <summary>
    /// Finds the first control whose AutomationGetControlProperty returns true and unboxes the
    /// value it wrote; returns false, with value false, when there is no dialog or no match.
    /// </summary>
    private bool TryGetControlProperty(UIControlProperty property, ActionCall call, out bool value)
    {
        string controlName = call[XorCipher.XorCharacters("", 59185)];
        // The same integer argument that the click handlers use as a button index is passed here
        // as the property index.
        int propertyIndex = call.ArgAsInt(XorCipher.XorCharacters("", 61931));
        if (this.TestClient.ActiveDialog == null) {
            value = false;
            return false;
        }
        object propertyValue = false;
        ITestDialog dialog = this.TestHarness.ActiveDialog;
        // propertyValue is captured by the lambda and passed by ref, so each control asked can
        // overwrite it; the value kept is the one written by the control that returned true.
        bool found = this.FindInControls<bool>(dialog, controlName, (ITestElementReference element) => { return element.Control.AutomationGetControlProperty(element, property, propertyIndex, ref propertyValue); });
        if (!found) {
            value = false;
            return false;
        }
        // Unboxing requires the control to have stored a bool; any other type throws
        // InvalidCastException.
        value = (bool)propertyValue;
        return true;
    }
    private TestFunctionReturnValues TakeScreenshot(ActionCall call)
    {
        // Fails before any file work when the harness cannot capture an image.
        bool taken = this.TestHarness.TakeScreenshot(ref this.screenshot);
        if (taken == false) {
            throw new TestException(XorCipher.XorCharacters("", 60139));
        }
        TestCase testCase = call.TestCaseProcessor.TestCase;
        // The folder comes from the test case path with one substring replaced, then cut to its
        // directory part, and is created if it does not exist.
        string folder = testCase.Path.Replace(XorCipher.XorCharacters("", 61869), XorCipher.XorCharacters("", 63099));
        folder = Path.GetDirectoryName(folder);
        if (Directory.Exists(folder) == false) {
            Directory.CreateDirectory(folder);
        }
        // Numbering restarts at 1 when either the folder or the test name differs from the last
        // screenshot, and otherwise continues across calls.
        if (this.screenshotFolder != folder) {
            this.screenshotFolder = folder;
            this.screenshotTestName = testCase.Name;
            this.screenshotIndex = 1;
        } else if (this.screenshotTestName != testCase.Name) {
            this.screenshotTestName = testCase.Name;
            this.screenshotIndex = 1;
        }
        string fileName;
        // Tries numbers until a name is free; if the files built from 1 and 2 exist, the image is
        // saved under the name built from 3 and the index is left at 4. The index is written into
        // the name twice, with two format strings.
        do {
            fileName = Path.Combine(folder, this.screenshotIndex.ToString(XorCipher.XorCharacters("", 61627)) + XorCipher.XorCharacters("", 60413) + call.TestCaseProcessor.TestCase.Name + XorCipher.XorCharacters("", 60413) + this.screenshotIndex.ToString(XorCipher.XorCharacters("", 60237)) + XorCipher.XorCharacters("", 63086));
            this.screenshotIndex++;
        } while (File.Exists(fileName));
        // Always saved as PNG, whatever the file name ends with.
        this.screenshot.InternalImage.Save(fileName, ImageFormat.Png);
        return null;
    }
    private TestFunctionReturnValues WaitForDialogText(ActionCall call)
    {
        // The timeout argument sets the retry count: five seconds gives 5000 / 500 = 10 retries,
        // and anything under 500 ms gives 0, which means a single attempt.
        TimeSpan timeout = TestHelpers.TimeSpanFromString(call[XorCipher.XorCharacters("", 62364)]);
        int maxRetries = (int)(timeout.TotalMilliseconds / DelayMilliseconds);
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResumeContinuation(call, maxRetries, out pending, out retries)) {
            return pending;
        }
        string text = call[XorCipher.XorCharacters("", 58013)];
        bool firstFlag = call.ArgAsBool(XorCipher.XorCharacters("", 58101));
        bool secondFlag = call.ArgAsBool(XorCipher.XorCharacters("", 59001));
        // A missing dialog counts as missing text, so it is retried until the time allowed runs
        // out.
        if (this.TestClient.ActiveDialog == null || !((ITestTranslatableForm)this.TestClient.ActiveDialog).DoesTextExist(text, firstFlag, secondFlag)) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61908), text));
        }
        return null;
    }
    private TestFunctionReturnValues VerifyDialogTextAbsent(ActionCall call)
    {
        string text = call[XorCipher.XorCharacters("", 58013)];
        bool firstFlag = call.ArgAsBool(XorCipher.XorCharacters("", 58101));
        bool secondFlag = call.ArgAsBool(XorCipher.XorCharacters("", 59001));
        // A single check with no waiting; the text must already be absent when this runs.
        if (((ITestTranslatableForm)this.TestClient.ActiveDialog).DoesTextExist(text, firstFlag, secondFlag)) {
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62731), text));
        }
        return null;
    }
    private TestFunctionReturnValues WaitForControlText(ActionCall call)
    {
        TimeSpan timeout = TestHelpers.TimeSpanFromString(call[XorCipher.XorCharacters("", 62364)]);
        int maxRetries = (int)(timeout.TotalMilliseconds / DelayMilliseconds);
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResumeContinuation(call, maxRetries, out pending, out retries)) {
            return pending;
        }
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        string text = call[XorCipher.XorCharacters("", 58013)];
        call.ArgAsBool(XorCipher.XorCharacters("", 58101));
        call.ArgAsBool(XorCipher.XorCharacters("", 59001));
        // Searches the text inside the named control instead of the whole dialog; success waits
        // the settle delay before ending.
        if (this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationDoesTextExist(element, text); }) == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61908), text));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues VerifyControlTextAbsent(ActionCall call)
    {
        string controlName = call[XorCipher.XorCharacters("", 60546)];
        string text = call[XorCipher.XorCharacters("", 58013)];
        call.ArgAsBool(XorCipher.XorCharacters("", 58101));
        call.ArgAsBool(XorCipher.XorCharacters("", 59001));
        // A single check with no retry; any matching control that reports the text fails the
        // keyword.
        bool exists = this.FindInControls<bool>(this.TestHarness.ActiveDialog, controlName, (ITestElementReference element) => { return element.Control.AutomationDoesTextExist(element, text); });
        if (exists) {
            throw new TestException(string.Format(XorCipher.XorCharacters("", 62731), text));
        }
        return null;
    }
    private TestFunctionReturnValues GetAppOption(ActionCall call)
    {
        string optionName = call[XorCipher.XorCharacters("", 60897)].Trim();
        string[] results = new string[1];
        // Returns one of the same two fixed strings the other query handlers use, chosen by the
        // harness's flag for the trimmed option name.
        results[0] = (this.TestHarness.GetAppOptionFlag(optionName, false)) ? XorCipher.XorCharacters("", 59737) : XorCipher.XorCharacters("", 60040);
        return TestFunctionReturnValues.Create(results);
    }
    private TestFunctionReturnValues SetAppOption(ActionCall call)
    {
        string optionName = call[XorCipher.XorCharacters("", 60897)];
        bool optionValue = call.ArgAsBool(XorCipher.XorCharacters("", 57767));
        // Writes the flag through the harness and completes at once, with no delay.
        this.TestHarness.SetAppOptionFlag(optionName, optionValue);
        return null;
    }
    /// <summary>
    /// Resumes with a budget of 0, so the caller gets one attempt and only FinishAfter delays
    /// apply.
    /// </summary>
    private bool TryResumeOnce(ActionCall call, out TestFunctionReturnValues result)
    {
        int retries;
        return this.TryResumeContinuation(call, 0, out result, out retries);
    }
    /// <summary>
    /// Resumes with the standard budget of 10 retries for a first call.
    /// </summary>
    private bool TryResume(ActionCall call, out TestFunctionReturnValues result, out int retries)
    {
        return this.TryResumeContinuation(call, DefaultRetries, out result, out retries);
    }
    /// <summary>
    /// Returns true when the caller must return result at once, either to keep waiting or to end;
    /// returns false when the handler should run its action, with retries set to the attempts that
    /// remain after this one.
    /// </summary>
    private bool TryResumeContinuation(ActionCall call, int defaultRetries, out TestFunctionReturnValues result, out int retries)
    {
        // A call that has never been suspended carries no value, so HasValue is false and the
        // first-call branch runs.
        ContinuationState? continuation = (ContinuationState?)call.ContinuationValue;
        if (continuation.HasValue) {
            // The delay has not expired yet, so this re-suspends with the same state and stays in
            // the waiting phase.
            if (Environment.TickCount < continuation.Value.ExpiryTickCount) {
                result = TestFunctionReturnValues.SignalSuspendActionProcessing(continuation);
                retries = 0;
                return true;
            }
            result = null;
            // After a retry delay the handler runs again with one fewer retry: a state holding 3
            // gives retries 2; a state holding 1 gives 0, and that attempt throws if it fails.
            if (continuation.Value.RemainingCalls > 0) {
                retries = continuation.Value.RemainingCalls - 1;
                return false;
            }
            // An expired state with no calls left comes from FinishAfter, so the keyword ends here
            // with a null result.
            retries = 0;
            return true;
        }
        // A first call gets the full budget chosen by the caller.
        retries = defaultRetries;
        result = null;
        return false;
    }
    private TestFunctionReturnValues FinishAfter(int delay)
    {
        // A zero call count makes the next expired resume end the keyword instead of running it
        // again.
        return this.Suspend(delay, 0);
    }
    private TestFunctionReturnValues RetryLater(int retries)
    {
        // The stored count is the number of retries left; TryResumeContinuation lowers it by one
        // on each re-entry.
        return this.Suspend(DelayMilliseconds, retries);
    }
    private TestFunctionReturnValues Suspend(int delay, int retries)
    {
        ContinuationState state = default(ContinuationState);
        // Environment.TickCount is in milliseconds, so the state expires delay milliseconds after
        // this call.
        state.ExpiryTickCount = Environment.TickCount + delay;
        state.RemainingCalls = retries;
        return TestFunctionReturnValues.SignalSuspendActionProcessing(state);
    }
    private TestFunctionReturnValues MoveScrollBar(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        int position = call.ArgAsInt(XorCipher.XorCharacters("", 61369));
        // Moves the scroll bar of the harness's active dialog to the integer position argument; a
        // false result is retried like the other actions.
        bool moved = this.TestHarness.ActiveDialog.MoveScrollBar(position);
        if (moved == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 57388), position));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues PageUp(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        // Same retry and settle flow as MoveScrollBar, paging up.
        bool moved = this.TestHarness.ActiveDialog.PageUpScrollBar();
        if (moved == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 58342)));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    private TestFunctionReturnValues PageDown(ActionCall call)
    {
        TestFunctionReturnValues pending;
        int retries;
        if (this.TryResume(call, out pending, out retries)) {
            return pending;
        }
        // Same retry and settle flow as MoveScrollBar, paging down.
        bool moved = this.TestHarness.ActiveDialog.PageDownScrollBar();
        if (moved == false) {
            if (retries > 0) {
                return this.RetryLater(retries);
            }
            throw new TestException(string.Format(XorCipher.XorCharacters("", 61853)));
        }
        return this.FinishAfter(DelayMilliseconds);
    }
    /// <summary>
    /// Stored on the ActionCall between entries; together the two fields tell the resume logic
    /// whether to keep waiting, retry or end.
    /// </summary>
    private struct ContinuationState
    {
        /// <summary>
        /// Tick count after which the waiting phase ends, in the same units as
        /// Environment.TickCount.
        /// </summary>
        public int ExpiryTickCount;
        /// <summary>
        /// Retries left when the delay expires; 0 means end the keyword instead of running the
        /// action again.
        /// </summary>
        public int RemainingCalls;
    }
}
