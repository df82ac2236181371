/*
 * Tests for the keyword test client running inside the host's main form. HostFixture builds one
 * form, harness, client and keyword library that every test in a class shares. Tests run a keyword
 * through Call or Resume, using the name of the method behind it. A null result means the keyword
 * finished, a result with Suspend set means it asked to wait, and a TestException means a check
 * failed. Tests in the assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.SCS900.KDT.TestClient;
using Brimeto.SCS900.Testing.API;
using Host;
using SmartLib.KDTFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KDTTestClient.Tests
{
    public class HostFixture : IDisposable
    {
        public readonly Harness Harness = new Harness();
        public readonly MainForm Form;
        internal readonly KeywordLibrary Library;

        public HostFixture()
        {
            // The client is attached to the harness before Initialize runs, the same order the run
            // test below uses.
            this.Form = new MainForm(this.Harness);
            this.Form.Show();
            // An input file is written even though it holds no cases, because CreateIfEnabled
            // returns null for a root that has none.
            SCS900TestClient client = SCS900TestClient.CreateIfEnabled(NewRoot("# no test cases"));
            this.Harness.Client = client;
            ((ITestClient)client).Initialize(this.Harness);
            this.Library = new KeywordLibrary(this.Harness, client);
        }

        /// <summary>
        /// Each call makes a fresh folder under the temp path, named by a new GUID, so tests never
        /// share files. A null input leaves out WelbetraTestInput.txt, and that is the case in
        /// which the client stays disabled.
        /// </summary>
        public static string NewRoot(string input)
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "KDTTestClient"));
            if (input != null)
                File.WriteAllText(Path.Combine(root, "KDTTestClient/WelbetraTestInput.txt"), input);
            return root;
        }

        public TestFunctionReturnValues Call(string method, params string[] values)
        {
            return this.Resume(method, null, values);
        }

        public TestFunctionReturnValues Resume(string method, object continuation, params string[] values)
        {
            // Keywords are found by the name of the delegate's method, not by any display name.
            // First throws InvalidOperationException if no keyword's method has that name.
            CodeDefinedKeywordDefinition keyword = this.Library.Keywords.First(definition => definition.Function.Method.Name == method);
            // A first call passes a null continuation. Resume passes back the continuation from an
            // earlier suspended result so the keyword can carry on from it.
            return keyword.Function(new ActionCall(keyword, values, continuation, null));
        }

        public TestDialog OpenDialog()
        {
            this.CloseDialogs();
            TestDialog dialog = new TestDialog(this.Harness);
            dialog.Show(this.Form);
            return dialog;
        }

        public void CloseDialogs()
        {
            // The dialogs are copied to an array first because closing one takes it out of
            // Harness.Dialogs, which the button tests check is empty afterwards.
            foreach (TestDialog dialog in this.Harness.Dialogs.ToArray())
                dialog.Close();
        }

        public static bool Suspends(TestFunctionReturnValues result)
        {
            // A null result counts as finished, not suspended.
            return result != null && result.Suspend;
        }

        public void AssertSuspends(string method, params string[] values)
        {
            Assert.True(Suspends(this.Call(method, values)));
        }

        public void Dispose()
        {
            this.CloseDialogs();
            this.Form.Dispose();
        }
    }

    public class ClientTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture host;

        public ClientTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void CreateIfEnabledNeedsTheInputFileAndMakesTheOutputFolders()
        {
            Assert.Null(SCS900TestClient.CreateIfEnabled(HostFixture.NewRoot(null)));
            string root = HostFixture.NewRoot("[Case]");
            SCS900TestClient client = SCS900TestClient.CreateIfEnabled(root);
            Assert.NotNull(client);
            // Creating the client also makes the Output and Diagnostics folders under the root.
            Assert.True(Directory.Exists(Path.Combine(root, "KDTTestClient/Output")));
            Assert.True(Directory.Exists(Path.Combine(root, "KDTTestClient/Diagnostics")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RunReportsEachTestCaseAndExitsUnlessKeptOpen(bool keepOpen)
        {
            // The first case's only step starts with a bar and types "abc". The second case names
            // a keyword that does not exist, so it must fail and leave a diagnostics file named
            // after the case.
            string root = HostFixture.NewRoot("[Typing]\n| abc\n[Failing]\nNoSuchKeyword | x\n");
            Harness harness = new Harness();
            harness.SetAppOptionFlag("KeepOpenOnCompletion", keepOpen);
            MainForm form = new MainForm(harness);
            ITestClient client = SCS900TestClient.CreateIfEnabled(root);
            List<string> events = new List<string>();
            harness.Client = client;
            client.OnClientEvent += (eventName, value) => events.Add(eventName);
            client.Initialize(harness);
            // The client advances on empty-queue events. Three are sent so both cases can run and
            // the report can be written before it is read.
            for (int index = 0; index < 3; index++)
                harness.Send("EventQueue::Empty", harness.ActiveDialog);
            client.Dispose();

            Assert.Equal("abc", form.Input.Text);
            string report = File.ReadAllText(Path.Combine(root, "KDTTestClient/Output/KDTTestReport.txt"));
            Assert.Contains("[Typing] passed", report);
            Assert.Contains("[Failing] failed", report);
            Assert.EndsWith("1 passed, 1 failed" + Environment.NewLine, report);
            Assert.Contains("NoSuchKeyword", File.ReadAllText(Path.Combine(root, "KDTTestClient/Diagnostics/Failing.txt")));
            // Only App::Exit is raised, and only when KeepOpenOnCompletion is false.
            Assert.Equal(keepOpen ? new string[0] : new[] { "App::Exit" }, events);
            form.Dispose();
        }

        [Fact]
        public void HostEventsChangeWhatTheWaitKeywordsSee()
        {
            this.host.AssertSuspends("WaitForMenu", "file*");
            this.host.Form.FileMenu.ShowDropDown();
            Assert.Null(this.host.Call("WaitForMenu", "file*"));
            this.host.AssertSuspends("WaitForMenu", "edit*");
            // Once an empty-queue event arrives, even an empty pattern stays suspended, including
            // after the menu has been shown and hidden again.
            this.host.Harness.Send("EventQueue::Empty", this.host.Harness.ActiveDialog);
            this.host.AssertSuspends("WaitForMenu", "");
            this.host.Form.FileMenu.ShowDropDown();
            this.host.Form.FileMenu.HideDropDown();
            this.host.AssertSuspends("WaitForMenu", "");

            Assert.Null(this.host.Call("WaitForMap", "main*"));
            this.host.AssertSuspends("WaitForDialog", "test*");
            this.host.OpenDialog();
            // Dialog names match with case and spaces ignored, so both spellings find the same
            // open dialog.
            Assert.Null(this.host.Call("WaitForDialog", "TEST DIALOG"));
            Assert.Null(this.host.Call("WaitForDialog", "testdialog"));
            this.host.AssertSuspends("WaitForMap", "");
            this.host.CloseDialogs();
            this.host.AssertSuspends("WaitForDialog", "test*");
        }
    }
}
