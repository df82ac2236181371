// Stand-in for the test framework SmartLib.KDTFramework: keyword definitions, action calls and their results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SmartLib.KDTFramework
{
    public enum ExecutionStatus { Continue, Suspended, Completed }

    public class TestException : Exception
    {
        public TestException(string message) : base(message) { }
    }

    public interface IKeywordLibrary
    {
        string Name { get; }
        IEnumerable<CodeDefinedKeywordDefinition> Keywords { get; }
    }

    public class CodeDefinedKeywordDefinition
    {
        internal string Name;
        internal string[] ParameterNames;
        internal string[] Defaults;
        internal Func<ActionCall, TestFunctionReturnValues> Function;

        public static CodeDefinedKeywordDefinition Create(string name, string argumentSpec, Func<ActionCall, TestFunctionReturnValues> function)
        {
            string[] parameters = argumentSpec.Split(',');
            CodeDefinedKeywordDefinition definition = new CodeDefinedKeywordDefinition();
            definition.Name = name;
            definition.Function = function;
            definition.ParameterNames = new string[parameters.Length];
            definition.Defaults = new string[parameters.Length];
            for (int index = 0; index < parameters.Length; index++)
            {
                string[] parts = parameters[index].Split(new char[] { '=' }, 2);
                definition.ParameterNames[index] = parts[0].Trim();
                definition.Defaults[index] = parts.Length > 1 ? parts[1].Trim() : null;
            }
            return definition;
        }
    }

    public class TestFunctionReturnValues
    {
        internal string[] Values = new string[0];
        internal bool Suspend;
        internal object Continuation;

        public static TestFunctionReturnValues Create(string[] values)
        {
            return new TestFunctionReturnValues { Values = values };
        }

        public static TestFunctionReturnValues SignalSuspendActionProcessing()
        {
            return SignalSuspendActionProcessing(null);
        }

        public static TestFunctionReturnValues SignalSuspendActionProcessing(object continuation)
        {
            return new TestFunctionReturnValues { Suspend = true, Continuation = continuation };
        }
    }

    public class TestCase
    {
        internal List<TestAction> Actions = new List<TestAction>();

        public string Name { get; internal set; }
        public string Path { get; internal set; }
    }

    internal class TestAction
    {
        internal string Text;
        internal string Keyword;
        internal string[] Values;
    }

    public class TestCaseProcessor
    {
        public TestCase TestCase { get; internal set; }
    }

    public class ActionCall
    {
        private readonly CodeDefinedKeywordDefinition keyword;

        internal ActionCall(CodeDefinedKeywordDefinition keyword, IList<string> values, object continuationValue, TestCaseProcessor processor)
        {
            this.keyword = keyword;
            this.VariableArgs = values;
            this.ContinuationValue = continuationValue;
            this.TestCaseProcessor = processor;
        }

        public IList<string> VariableArgs { get; private set; }
        public object ContinuationValue { get; private set; }
        public TestCaseProcessor TestCaseProcessor { get; private set; }

        public string this[string name]
        {
            get
            {
                int index = Array.IndexOf(this.keyword.ParameterNames, name);
                if (index < 0)
                    return null;
                return index < this.VariableArgs.Count ? this.VariableArgs[index] : this.keyword.Defaults[index];
            }
        }

        public int ArgAsInt(string name)
        {
            int value;
            if (!int.TryParse(this[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new TestException(string.Format("Argument '{0}' is not a whole number: '{1}'", name, this[name]));
            return value;
        }

        public bool ArgAsBool(string name)
        {
            bool value;
            if (!bool.TryParse(this[name], out value))
                throw new TestException(string.Format("Argument '{0}' is not true or false: '{1}'", name, this[name]));
            return value;
        }
    }

    public static class TestHelpers
    {
        public static bool IsWildcardMatch(string value, string pattern, bool ignoreCase)
        {
            if (value == null)
                return false;
            string expression = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            RegexOptions options = RegexOptions.Singleline | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            return Regex.IsMatch(value, expression, options);
        }

        public static TimeSpan TimeSpanFromString(string text)
        {
            double seconds;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                return TimeSpan.FromSeconds(seconds);
            TimeSpan span;
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out span))
                return span;
            throw new TestException(string.Format("Not a time span: '{0}'", text));
        }
    }
}
