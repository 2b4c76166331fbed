// Stand-in for the Infiniium framework's TestStepLib (not the real framework): settings, config variables and
// evaluator variables kept in memory, the expression evaluator (through the MathExpr parser), the user config
// combos, the event sink an add-in derives from, and the exceptions that abort a test or a run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using MathExpr;
using TestStepLib.Objects;

namespace TestStepLib
{
    public enum ProjectAccess
    {
        ReadOnly,
        ReadWrite
    }

    /// <summary>
    /// The framework's settings: its data folders (set by the host program) and named text values.
    /// </summary>
    public class Settings
    {
        private static readonly Settings sInstance = new Settings();
        private readonly NamedValues mValues = new NamedValues("setting");

        private Settings()
        {
            string root = Path.Combine(Path.GetTempPath(), "InfiniiumFrameworkStandIn");
            ApplicationDataDir = root;
            ApplicationDataUdaDir = Path.Combine(root, "uda");
            ApplicationDataAppDir = Path.Combine(root, "app");
            ProgramFilesAppDir = Path.Combine(root, "program");
        }

        public static Settings GetInstance()
        {
            return sInstance;
        }

        public string ApplicationDataDir { get; set; }

        public string ApplicationDataUdaDir { get; set; }

        public string ApplicationDataAppDir { get; set; }

        public string ProgramFilesAppDir { get; set; }

        public bool SetSetting(string name, string value)
        {
            return mValues.Set(name, value);
        }

        public string GetSetting(string name)
        {
            return mValues.Get(name);
        }

        public bool HasSetting(string name)
        {
            return mValues.Has(name);
        }

        public void RemoveSetting(string name)
        {
            mValues.Remove(name);
        }
    }

    /// <summary>
    /// The framework's config variables (the values of the app's configuration controls).
    /// </summary>
    public class Config
    {
        private static readonly Config sInstance = new Config();
        private readonly NamedValues mValues = new NamedValues("config variable");

        private Config()
        {
        }

        public static Config GetInstance()
        {
            return sInstance;
        }

        public bool SetVariable(string name, string value)
        {
            return mValues.Set(name, value);
        }

        public string GetVariable(string name)
        {
            return mValues.Get(name);
        }

        internal bool HasVariable(string name)
        {
            return mValues.Has(name);
        }
    }

    /// <summary>
    /// Numeric variables and the evaluation of expressions over them.
    /// </summary>
    public class Evaluator
    {
        public static readonly Parser mParser = new Parser();

        private static readonly Evaluator sInstance = new Evaluator();
        private static readonly Regex sVariableClause = new Regex("%(CFG|EV|STG):([^%]*)%");
        private readonly Dictionary<string, double> mVars = new Dictionary<string, double>(StringComparer.Ordinal);

        private Evaluator()
        {
        }

        public static Evaluator Instance
        {
            get { return sInstance; }
        }

        public double Evaluate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new FormatException("Cannot evaluate an empty expression");
            }

            Node tree = mParser.Parse(text, true);
            return tree.Compute(GetVar);
        }

        public double GetVar(string name)
        {
            double value;
            if (name == null || !mVars.TryGetValue(name, out value))
            {
                throw new ArgumentException("The evaluator variable '" + name + "' is not defined");
            }

            return value;
        }

        public bool IsVarDefined(string name)
        {
            return name != null && mVars.ContainsKey(name);
        }

        public void SetVar(string name, string value)
        {
            SetVar(name, Evaluate(value));
        }

        public void SetVar(string name, double value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("An evaluator variable needs a name");
            }

            mVars[name] = value;
        }

        public void RemoveVar(string name)
        {
            if (name != null)
            {
                mVars.Remove(name);
            }
        }

        /// <summary>
        /// Replaces each %CFG:name% (config variable), %EV:name% (evaluator variable) and %STG:name% (setting)
        /// by its value; a clause whose variable does not exist is left as it is.
        /// </summary>
        public string SubstituteVars(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            return sVariableClause.Replace(input, mSubstitute);
        }

        private string mSubstitute(Match clause)
        {
            string kind = clause.Groups[1].Value;
            string name = clause.Groups[2].Value;
            if (kind == "CFG" && Config.GetInstance().HasVariable(name))
            {
                return Config.GetInstance().GetVariable(name);
            }

            if (kind == "EV" && IsVarDefined(name))
            {
                return GetVar(name).ToString("R", CultureInfo.InvariantCulture);
            }

            if (kind == "STG" && Settings.GetInstance().HasSetting(name))
            {
                return Settings.GetInstance().GetSetting(name);
            }

            return clause.Value;
        }
    }

    public class Choice
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A configuration combo box. Its value is the config variable named VariableName, or the first
    /// choice's value while that variable is not set.
    /// </summary>
    public class OneOfNCombo
    {
        public OneOfNCombo()
        {
            Choices = new Choice[0];
        }

        public string LabelString { get; set; }

        public Choice[] Choices { get; set; }

        public bool CanEdit { get; set; }

        public string VariableName { get; set; }

        public string GetComboValue()
        {
            if (!string.IsNullOrEmpty(VariableName) && Config.GetInstance().HasVariable(VariableName))
            {
                return Config.GetInstance().GetVariable(VariableName);
            }

            return Choices != null && Choices.Length > 0 ? Choices[0].Value : string.Empty;
        }
    }

    /// <summary>
    /// The app's user config combos, by variable name. FW.Configs.AddConfigs (LoadDynamicConfigs) adds them.
    /// </summary>
    public class UserConfigs
    {
        private static readonly UserConfigs sInstance = new UserConfigs();
        private readonly Dictionary<string, OneOfNCombo> mConfigs = new Dictionary<string, OneOfNCombo>(StringComparer.Ordinal);

        private UserConfigs()
        {
        }

        public static UserConfigs GetInstance()
        {
            return sInstance;
        }

        public void AddConfig(OneOfNCombo config)
        {
            if (config == null || string.IsNullOrEmpty(config.VariableName))
            {
                throw new ArgumentException("A user config needs a variable name");
            }

            mConfigs[config.VariableName] = config;
        }

        public OneOfNCombo GetConfig(string name)
        {
            OneOfNCombo config;
            if (name == null || !mConfigs.TryGetValue(name, out config))
            {
                throw new ArgumentException("There is no user config named '" + name + "'");
            }

            return config;
        }
    }

    /// <summary>
    /// The events the framework raises to an app or add-in.
    /// </summary>
    public abstract class AppEventSink
    {
        public abstract void OnNeedUserDefinedAppInfo();

        public abstract void OnAppStartup();

        public abstract void OnAppStarted();

        public abstract ProjectAccess OnLoadProject(Version appVersion);

        public abstract ProjectAccess OnLoadAddInProject(string addInName, Version addInVersion);

        public abstract void OnUserDebugModeChanged(bool isDebugMode);

        public abstract void OnControlChanging(OneOfNCombo cbo);

        public abstract void OnStartingTrial();

        public abstract void OnStartingTestGroup(string testGroupName, int testID);

        public abstract void OnUserDefinedTestGroupEnded();

        public abstract void OnRunEnded();

        public abstract void OnAppExit();
    }
}

namespace TestStepLib.Objects
{
    // AppEvents imports TestStepLib.Objects, and a namespace exists in an assembly only through a type in it:
    // this one is the named-value store behind Settings and Config.
    internal class NamedValues
    {
        private readonly string mKind;
        private readonly Dictionary<string, string> mValues = new Dictionary<string, string>(StringComparer.Ordinal);

        internal NamedValues(string kind)
        {
            mKind = kind;
        }

        internal bool Set(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            mValues[name] = value ?? string.Empty;
            return true;
        }

        internal string Get(string name)
        {
            string value;
            if (name == null || !mValues.TryGetValue(name, out value))
            {
                throw new ArgumentException("There is no " + mKind + " named '" + name + "'");
            }

            return value;
        }

        internal bool Has(string name)
        {
            return name != null && mValues.ContainsKey(name);
        }

        internal void Remove(string name)
        {
            if (name != null)
            {
                mValues.Remove(name);
            }
        }
    }
}

namespace TestStepLib.Utility
{
    // UdaAbortStep imports TestStepLib.Utility, and a namespace exists in an assembly only through a type in
    // it: this one formats the values the report and compliance steps print.
    internal static class ValueText
    {
        // precisionLevel: empty for full precision; else significant figures (scientific notation) or
        // decimal places.
        internal static string Format(double value, bool scientific, string precisionLevel)
        {
            if (string.IsNullOrWhiteSpace(precisionLevel))
            {
                return value.ToString("R", CultureInfo.InvariantCulture);
            }

            int precision;
            if (!int.TryParse(precisionLevel.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out precision))
            {
                throw new FormatException("A precision level must be a whole number, not '" + precisionLevel + "'");
            }

            if (scientific)
            {
                return AgtAppUtilClass.Utils.FormatSci(value, Math.Max(1, precision));
            }

            return AgtAppUtilClass.Utils.RoundToDouble(value, precision).ToString("R", CultureInfo.InvariantCulture);
        }
    }
}

namespace TestStepLib.Test
{
    public class AbortRunException : Exception
    {
        public AbortRunException(string message)
            : base(message)
        {
        }

        public AbortRunException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class AbortTestException : Exception
    {
        public AbortTestException(string message)
            : base(message)
        {
        }
    }
}
