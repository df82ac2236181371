/*
 * Runs a keyword-driven test script inside the host application when a test input file exists
 * under a root folder. CreateIfEnabled checks for that file and prepares the output and
 * diagnostics folders. Initialize parses the file, builds a processor with a keyword library bound
 * to the harness and this client, and starts a 100 ms timer. Each timer tick, and each dialog,
 * menu or event-queue notification from the application, calls ProcessTests, which drives the
 * processor until it stops returning Continue. When all tests complete, the timer stops and the
 * application exits unless the KeepOpenOnCompletion option is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SmartLib.KDTFramework;
using Brimeto.Notelib;
using Brimeto.SCS900.Testing.API;

namespace Brimeto.SCS900.KDT.TestClient
{
    public class SCS900TestClient : ITestClient
    {
        public event OnClientEventHandler OnClientEvent;
        public static bool TestAllLanguages;
        public static bool TestMouseInput;

        private Timer m_processTimer = new Timer();
        private KdTestProcessor m_processor;

        private List<ITestDialog> m_dialogs = new List<ITestDialog>();
        /// <summary>
        /// Set when a menu drops down; cleared when a dialog opens, the event queue empties or a
        /// menu closes.
        /// </summary>
        private ITestMenu m_activeMenu;

        private ITestHarness m_harness;
        private ITestHarness Harness
        {
            get { return m_harness; }
            set { m_harness = value; }
        }

        string m_inputFilePath;
        internal string InputFilePath
        {
            get { return m_inputFilePath; }
            set { m_inputFilePath = value; }
        }

        string m_outputFolder;
        public string TestOutputFolder
        {
            get { return m_outputFolder; }
            internal set { m_outputFolder = value; }
        }

        string m_diagnosticFolder;
        public string DiagnosticFolder
        {
            get { return m_diagnosticFolder; }
            internal set { m_diagnosticFolder = value; }
        }

        public ITestMenu ActiveMenu
        {
            get { return m_activeMenu; }
            private set { m_activeMenu = value; }
        }

        public ITestDialog ActiveDialog 
        { 
            // Read from the harness rather than from m_dialogs, so it is only usable after
            // Initialize has assigned the harness.
            get { return m_harness.ActiveDialog; } 
        }

        public ITestMap ActiveMap
        {
            get
            {
                if (ActiveDialog == null)
                    return null;
                return ActiveDialog.ActiveMap;
            }
        }

        /// <summary>
        /// Private, so instances come only from CreateIfEnabled, which has already checked the file
        /// and created both folders.
        /// </summary>
        SCS900TestClient(string testFile, string outputFolder, string diagFolder)
        {
            InputFilePath = testFile;
            TestOutputFolder = outputFolder;
            DiagnosticFolder = diagFolder;
        }

        /// <summary>
        /// Returns null when the input file is absent, which is how testing stays switched off;
        /// otherwise it creates any missing folders before constructing the client.
        /// </summary>
        public static SCS900TestClient CreateIfEnabled(string rootPath)
        {
            string testFile = Path.Combine(rootPath, "KDTTestClient/WelbetraTestInput.txt");
            if (!File.Exists(testFile))
                return null;

            string outputFolder = Path.Combine(rootPath, "KDTTestClient/Output");
            if (!Directory.Exists(outputFolder))
                Directory.CreateDirectory(outputFolder);

            string diagFolder = Path.Combine(rootPath, "KDTTestClient/Diagnostics");
            if (!Directory.Exists(diagFolder))
                Directory.CreateDirectory(diagFolder);

            return new SCS900TestClient(testFile, outputFolder, diagFolder);
        }
        void ITestClient.Initialize(ITestHarness harness)
        {
            this.Harness = harness;

            TextFileInputParser parser = TextFileInputParser.Create(InputFilePath);
            // With an empty startup suite, neither the processor nor the timer is created, so
            // later ProcessTests calls return at the disabled-timer check and never touch the null
            // processor.
            if (parser.GetStartupSuite().HasChildren == false)
                return;

            if (Directory.Exists(TestOutputFolder) == false)
                Directory.CreateDirectory(TestOutputFolder);

            string outputReportPath = Path.Combine(TestOutputFolder, "KDTTestReport.txt");
            bool testServices = Harness.GetAppOptionFlag("TestMobileServices", false);
            m_processor = KdTestProcessor.Create(parser, outputReportPath, DiagnosticFolder, testServices);
            m_processor.AddKeywordLibrary(new KeywordLibrary(Harness, this));
            InitProcessTimer();
        }

        private void InitProcessTimer()
        {
            // The main window is brought to the foreground before the first tick can run a test.
            Brimeto.Notelib.NLWinAPI.SetForegroundWindow(Harness.AppMainForm.Handle);

            m_processTimer.Tick += new EventHandler(m_processTimer_Tick);
            m_processTimer.Interval = 100;
            m_processTimer.Enabled = true;
        }

        void StopProcessTimer()
        {
            m_processTimer.Enabled = false;

            // Stopping is shared by normal completion and both exception paths. With the option
            // set, the timer stays disabled and the application stays open.
            if (!this.Harness.GetAppOptionFlag("KeepOpenOnCompletion", false))
            {
                if (OnClientEvent != null)
                    OnClientEvent("App::Exit", null);
                Application.Exit();
            }
        }

        static bool m_processing;
        private void m_processTimer_Tick(object sender, EventArgs e)
        {
            ProcessTests();
        }

        private void ProcessTests()
        {
            // A disabled timer means testing never started or has already stopped, and this also
            // guards against a null processor.
            if (m_processTimer.Enabled == false)
                return;

            if (m_processor.CompletedAllTests)
            {
                StopProcessTimer();
                return;
            }

            // The flag is static and is set for the whole Process loop. Any app event raised while
            // a test is running therefore returns here instead of re-entering the processor.
            if (m_processing)
                return;

            m_processing = true;
            try
            {
                while (m_processor.Process() == ExecutionStatus.Continue) ;
            }
            catch (TestException x)
            {
                // The timer is disabled before the modal message box is shown, so no tick can
                // restart processing while the box is open.
                StopProcessTimer();
                MessageBox.Show("Testing is stopped because test exception occurs:\r\n" + x.Message);
            }
            catch (Exception x)
            {
                StopProcessTimer();
                MessageBox.Show("Testing is stopped because unknown exception occurs:\r\n" + x.Message);
            }
            // Reached after success and after either caught exception, so the guard is always
            // released.
            m_processing = false;
        }

        private string GetMenuView(ITestLanguage lang)
        {
            // For example, CultureName "de-DE" gives "Menu[CultureName='de-DE']".
            return "Menu[CultureName='" + lang.CultureName + "']";
        }
        void ITestClient.Dispose()
        {
            // Tolerates a client whose Initialize returned early without a processor. Nulling the
            // field makes a second call a no-op.
            if (m_processor != null)
            {
                m_processor.Dispose();
                m_processor = null;
            }
        }

        void ITestClient.OnAppEvent(string eventName, params object[] values)
        {
            switch (eventName)
            {
                // values[0] is cast to the type each event carries, and unknown event names are
                // ignored. Closing a dialog only updates the list and does not trigger processing.
                case "Dialog::Opened": OnDialogOpened((ITestDialog)values[0]); break;
                case "Dialog::Closed": OnDialogClosed((ITestDialog)values[0]); break;
                case "EventQueue::Empty": OnEventQueueEmpty((ITestDialog)values[0]); break;
                case "Menu::DropDown": OnMenuDropDown((ITestMenu)values[0]); break;
                case "Menu::Closed": OnMenuClosed((string)values[0]); break;
            }
        }

        private void OnDialogOpened(ITestDialog dialog)
        {
            ActiveMenu = null;
            m_dialogs.Add(dialog);
            ProcessTests();
        }
        private void OnDialogClosed(ITestDialog dialog)
        {
            m_dialogs.Remove(dialog);
        }

        private void OnEventQueueEmpty(ITestDialog dialog)
        {
            ActiveMenu = null;
            ProcessTests();
        }
        private void OnMenuDropDown(ITestMenu menu)
        {
            ActiveMenu = menu;
            ProcessTests();
        }

        private void OnMenuClosed(string destDialog)
        {
            ActiveMenu = null;
            ProcessTests();
        }

        /// <summary>
        /// A null or empty ID matches whichever menu is open. Otherwise the ID is wildcard-matched
        /// against the menu's AutomationID.
        /// </summary>
        internal bool IsActiveMenu(string automationID)
        {
            ITestMenu menu = ActiveMenu;
            if (menu == null)
                return false;
            if (string.IsNullOrEmpty(automationID))
                return true;
            return TestHelpers.IsWildcardMatch(menu.AutomationID, automationID, true);
        }

        /// <summary>
        /// AutomationID is tried first, then AutomationName, each trimmed, and a match on either
        /// counts. A null ID falls through to the name, and a null name means no match.
        /// </summary>
        internal bool IsActiveDialog(string automationNameOrView)
        {
            ITestDialog dialog = ActiveDialog;
            if (dialog == null)
                return false;
            if (string.IsNullOrEmpty(automationNameOrView))
                return true;

            string propValue = dialog.AutomationID;
            if (propValue != null && TestHelpers.IsWildcardMatch(propValue.Trim(), automationNameOrView, true))
                return true;

            propValue = dialog.AutomationName;
            if (propValue == null)
                return false;
            if (TestHelpers.IsWildcardMatch(propValue.Trim(), automationNameOrView, true))
                return true;

            return false;
        }
    }
}
