// Stand-in for the test framework SmartLib.KDTFramework: reads the test input file, runs its test cases
// through the keyword libraries and writes the report and the diagnostics files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SmartLib.KDTFramework
{
    public class TestSuite
    {
        internal List<TestCase> TestCases = new List<TestCase>();

        public string Name { get; internal set; }

        public bool HasChildren
        {
            get { return this.TestCases.Count > 0; }
        }
    }

    public class TextFileInputParser
    {
        private TestSuite suite;

        public static TextFileInputParser Create(string path)
        {
            TestSuite suite = new TestSuite { Name = Path.GetFileNameWithoutExtension(path) };
            TestCase testCase = null;
            string[] lines = File.ReadAllLines(path);
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    testCase = new TestCase { Name = line.Substring(1, line.Length - 2).Trim() };
                    suite.TestCases.Add(testCase);
                    continue;
                }
                if (testCase == null)
                    throw new TestException(string.Format("Line {0} has an action before the first test case: {1}", index + 1, line));
                string[] cells = line.Split('|').Select(cell => cell.Trim()).ToArray();
                testCase.Actions.Add(new TestAction { Text = line, Keyword = cells[0], Values = cells.Skip(1).ToArray() });
            }
            return new TextFileInputParser { suite = suite };
        }

        public TestSuite GetStartupSuite()
        {
            return this.suite;
        }
    }

    public class KdTestProcessor : IDisposable
    {
        private readonly Dictionary<string, CodeDefinedKeywordDefinition> keywords = new Dictionary<string, CodeDefinedKeywordDefinition>(StringComparer.OrdinalIgnoreCase);
        private List<TestCase> testCases;
        private string diagnosticFolder;
        private StreamWriter report;
        private int caseIndex, actionIndex, passed, failed;
        private object continuation;

        public bool CompletedAllTests { get; private set; }

        public static KdTestProcessor Create(TextFileInputParser parser, string reportPath, string diagnosticFolder, bool testServices)
        {
            TestSuite suite = parser.GetStartupSuite();
            foreach (TestCase testCase in suite.TestCases)
                testCase.Path = Path.Combine(Path.GetDirectoryName(reportPath), suite.Name, testCase.Name);
            KdTestProcessor processor = new KdTestProcessor { testCases = suite.TestCases, diagnosticFolder = diagnosticFolder };
            processor.report = new StreamWriter(new FileStream(reportPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
            processor.report.AutoFlush = true;
            processor.report.WriteLine("Test suite {0}, test services: {1}", suite.Name, testServices);
            return processor;
        }

        public void AddKeywordLibrary(IKeywordLibrary library)
        {
            foreach (CodeDefinedKeywordDefinition keyword in library.Keywords)
            {
                if (!this.keywords.ContainsKey(keyword.Name))
                    this.keywords.Add(keyword.Name, keyword);
            }
        }

        public ExecutionStatus Process()
        {
            if (this.caseIndex >= this.testCases.Count)
            {
                if (!this.CompletedAllTests)
                    this.report.WriteLine("{0} passed, {1} failed", this.passed, this.failed);
                this.CompletedAllTests = true;
                return ExecutionStatus.Completed;
            }
            TestCase testCase = this.testCases[this.caseIndex];
            if (this.actionIndex >= testCase.Actions.Count)
            {
                this.report.WriteLine("[{0}] passed", testCase.Name);
                this.passed++;
                this.NextTestCase();
                return ExecutionStatus.Continue;
            }
            TestAction action = testCase.Actions[this.actionIndex];
            try
            {
                CodeDefinedKeywordDefinition keyword;
                if (!this.keywords.TryGetValue(action.Keyword, out keyword))
                    throw new TestException(string.Format("Unknown keyword '{0}'", action.Keyword));
                ActionCall call = new ActionCall(keyword, action.Values, this.continuation, new TestCaseProcessor { TestCase = testCase });
                TestFunctionReturnValues result = keyword.Function(call);
                if (result != null && result.Suspend)
                {
                    this.continuation = result.Continuation;
                    return ExecutionStatus.Suspended;
                }
                this.report.WriteLine("  {0} -> {1}", action.Text, result == null ? "" : string.Join(" | ", result.Values));
                this.continuation = null;
                this.actionIndex++;
            }
            catch (TestException x)
            {
                this.report.WriteLine("  {0} -> {1}", action.Text, x.Message);
                this.report.WriteLine("[{0}] failed", testCase.Name);
                File.WriteAllText(Path.Combine(this.diagnosticFolder, testCase.Name + ".txt"), x.ToString());
                this.failed++;
                this.NextTestCase();
            }
            return ExecutionStatus.Continue;
        }

        private void NextTestCase()
        {
            this.caseIndex++;
            this.actionIndex = 0;
            this.continuation = null;
        }

        public void Dispose()
        {
            this.report.Dispose();
        }
    }
}
