// Stand-in for the Infiniium framework's TestStepLib.Steps (not the real framework): the test step base class
// and its XML factory, the step container of run.xml, and the command, command-file, report, compliance and
// sleep steps the UDA steps derive from. Each step does its work on the stand-in instruments and prints its
// result.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using System.Xml.XPath;
using AgilentATE.Framework;
using AgtAppUtilClass;
using TestStepLib.Utility;

namespace TestStepLib.Steps
{
    public abstract class TestStep
    {
        private static string sUdaStepNamespace = string.Empty;

        public string StepDescriptor { get; set; }

        public abstract bool ImplementPerformStep();

        public bool PerformStep()
        {
            return ImplementPerformStep();
        }

        /// <summary>
        /// Builds the step named stepType (an xsi:type, with or without prefix) through its constructor that
        /// takes the step's XML. The type is looked for in TestStepLib.Steps and in udaStepNamespace, across
        /// the loaded assemblies.
        /// </summary>
        public static TestStep MakeStepFromXml(string stepType, IXPathNavigable xmlImplementation, string udaStepNamespace)
        {
            if (string.IsNullOrEmpty(stepType))
            {
                throw new ArgumentException("A step in the XML has no type (xsi:type)");
            }

            string name = stepType.Substring(stepType.LastIndexOf(':') + 1);
            sUdaStepNamespace = udaStepNamespace ?? string.Empty;
            Type type = mFindStepType(name, sUdaStepNamespace);
            ConstructorInfo constructor = type.GetConstructor(new[] { typeof(IXPathNavigable) });
            if (constructor == null)
            {
                throw new ArgumentException("The step type " + type.FullName + " has no constructor taking its XML (IXPathNavigable)");
            }

            try
            {
                return (TestStep)constructor.Invoke(new object[] { xmlImplementation });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // The UDA step namespace last given to MakeStepFromXml: a container builds its children with it.
        internal static string UdaStepNamespace
        {
            get { return sUdaStepNamespace; }
        }

        private static Type mFindStepType(string name, string udaStepNamespace)
        {
            var fullNames = new List<string> { typeof(TestStep).Namespace + "." + name };
            if (!string.IsNullOrEmpty(udaStepNamespace))
            {
                fullNames.Add(udaStepNamespace + "." + name);
            }

            foreach (string fullName in fullNames)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(fullName, false);
                    if (type != null && typeof(TestStep).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        return type;
                    }
                }
            }

            throw new ArgumentException("Unknown step type '" + name + "': no test step of that name in " + string.Join(" or ", fullNames.ConvertAll(n => n.Substring(0, n.Length - name.Length - 1)).ToArray()));
        }
    }

    /// <summary>
    /// A step holding the steps of its XML: each child element &lt;Step xsi:type="..."&gt; is one child step.
    /// </summary>
    public class TestStepContainer : TestStep
    {
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private readonly List<TestStep> mSteps = new List<TestStep>();
        private List<TestStep> mSubsteps = new List<TestStep>();
        private int mNext;

        public TestStepContainer(IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a TestStepContainer, encountered a null xmlImplementation.");
            }

            XmlElement element = mToElement(xmlImplementation);
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.LocalName != "Step")
                {
                    continue;
                }

                string stepType = child.GetAttribute("type", XsiNamespace);
                mSteps.Add(MakeStepFromXml(stepType, child, UdaStepNamespace));
            }
        }

        public void ResetStep()
        {
            mNext = 0;
        }

        public void ComputeSubsteps()
        {
            mSubsteps = new List<TestStep>(mSteps);
        }

        /// <summary>
        /// The next child step, or null after the last; isLastSubstep tells whether the returned one is the last.
        /// </summary>
        public TestStep GetNextSubstep(ref bool isLastSubstep)
        {
            if (mNext >= mSubsteps.Count)
            {
                isLastSubstep = true;
                return null;
            }

            TestStep step = mSubsteps[mNext];
            mNext++;
            isLastSubstep = mNext == mSubsteps.Count;
            return step;
        }

        public override bool ImplementPerformStep()
        {
            ResetStep();
            ComputeSubsteps();
            bool allPassed = true;
            bool isLast = false;
            TestStep step = GetNextSubstep(ref isLast);
            while (step != null)
            {
                allPassed &= step.PerformStep();
                step = GetNextSubstep(ref isLast);
            }

            return allPassed;
        }

        private static XmlElement mToElement(IXPathNavigable xml)
        {
            var element = xml as XmlElement;
            if (element != null)
            {
                return element;
            }

            var document = xml as XmlDocument;
            if (document != null)
            {
                return document.DocumentElement;
            }

            var copy = new XmlDocument { XmlResolver = null };
            copy.LoadXml(xml.CreateNavigator().OuterXml);
            return copy.DocumentElement;
        }
    }

    /// <summary>
    /// Sends StepDescriptor to the connection named Device.
    /// </summary>
    public class CommandStep : TestStep
    {
        public CommandStep()
        {
            ClearErrors = true;
        }

        public string Device { get; set; }

        public long Timeout { get; set; }

        public bool IgnoreError { get; set; }

        public bool ClearErrors { get; set; }

        public bool DoOpc { get; set; }

        public override bool ImplementPerformStep()
        {
            Sicl io = FW.IO.GetConnection(Device);
            long originalTimeout = io.Timeout;
            try
            {
                SendCommand(io, StepDescriptor, true);
            }
            finally
            {
                io.Timeout = originalTimeout;
            }

            return true;
        }

        /// <summary>
        /// Sends the command (a *RST through the framework's scope preset when doSpecialPresetHandling), waits
        /// for *OPC? when DoOpc, then reads the instrument's error queue and throws on an error unless IgnoreError.
        /// </summary>
        public void SendCommand(Sicl io, string command, bool doSpecialPresetHandling)
        {
            if (Timeout > 0)
            {
                io.Timeout = Timeout;
            }

            Send(io, command, ClearErrors, DoOpc, IgnoreError, doSpecialPresetHandling);
        }

        internal static void Send(Sicl io, string command, bool clearErrors, bool doOpc, bool ignoreError, bool doSpecialPresetHandling)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new ArgumentException("No command to send to " + io.DeviceName);
            }

            if (clearErrors)
            {
                io.DiscardErrors();
            }

            if (doSpecialPresetHandling && string.Equals(command.Trim(), "*RST", StringComparison.OrdinalIgnoreCase))
            {
                FW.Run.DoScopePreset(io);
            }
            else
            {
                io.Output(command);
            }

            if (doOpc)
            {
                string opc = io.Query("*OPC?").Trim();
                if (opc != "1")
                {
                    throw new Sicl.SiclIOException("*OPC? after '" + command + "' to " + io.DeviceName + " answered '" + opc + "', not 1");
                }
            }

            if (!ignoreError)
            {
                string error = io.NextError();
                if (error != null)
                {
                    throw new Sicl.SiclIOException("'" + command + "' sent to " + io.DeviceName + " caused the instrument error " + error);
                }
            }

            Console.WriteLine("[Command] " + io.DeviceName + ": " + command);
        }
    }

    /// <summary>
    /// Sends each non-empty line of the command file StepDescriptor (a full path) to the connection named Device.
    /// </summary>
    public class CmdFileStep : TestStep
    {
        public string Device { get; set; }

        public long Timeout { get; set; }

        public override bool ImplementPerformStep()
        {
            string path = StepDescriptor ?? string.Empty;
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }

            string[] lines = File.ReadAllLines(path);
            Sicl io = FW.IO.GetConnection(Device);
            long originalTimeout = io.Timeout;
            int sent = 0;
            try
            {
                if (Timeout > 0)
                {
                    io.Timeout = Timeout;
                }

                foreach (string line in lines)
                {
                    string command = line.Trim();
                    if (command.Length == 0)
                    {
                        continue;
                    }

                    CommandStep.Send(io, command, false, false, false, true);
                    sent++;
                }
            }
            finally
            {
                io.Timeout = originalTimeout;
            }

            Console.WriteLine("[CommandFile] " + io.DeviceName + ": " + sent + " command(s) from " + path);
            return true;
        }
    }

    /// <summary>
    /// Reports a text (ActualText) or a value (ActualValue, an expression) under the label ActualDescriptor.
    /// </summary>
    public class ReportMeasStep : TestStep
    {
        public string ActualDescriptor { get; set; }

        public bool FormatNumericUsingSciNotation { get; set; }

        public string PrecisionLevel { get; set; }

        public bool NeedImage { get; set; }

        public string ImageSizeParameter { get; set; }

        public string Units { get; set; }

        public string ActualText { get; set; }

        public string ActualValue { get; set; }

        public override bool ImplementPerformStep()
        {
            string shown;
            if (!string.IsNullOrEmpty(ActualValue))
            {
                double value = Evaluator.Instance.Evaluate(ActualValue);
                shown = ValueText.Format(value, FormatNumericUsingSciNotation, PrecisionLevel) + UnitsText(Units);
            }
            else
            {
                shown = ActualText ?? string.Empty;
            }

            Console.WriteLine("[Report] " + ActualDescriptor + ": " + shown);
            return true;
        }

        internal static string UnitsText(string units)
        {
            return string.IsNullOrEmpty(units) ? string.Empty : " " + units;
        }
    }

    /// <summary>
    /// Evaluates ActualValue, checks it against PassLimits and reports PASS or FAIL with the margin.
    /// </summary>
    public class ComplianceStep : TestStep
    {
        public ComplianceStep()
        {
            PassLimits = new ComplianceLimits();
        }

        public ComplianceLimits PassLimits { get; set; }

        public string ActualDescriptor { get; set; }

        public bool FormatNumericUsingSciNotation { get; set; }

        public bool NeedImage { get; set; }

        public string ImageSizeParameter { get; set; }

        public string PrecisionLevel { get; set; }

        public string Units { get; set; }

        public string ActualValue { get; set; }

        public override bool ImplementPerformStep()
        {
            Evaluator evaluator = Evaluator.Instance;
            double value = evaluator.Evaluate(ActualValue);
            ComplianceLimits limits = PassLimits ?? new ComplianceLimits();
            double margin = 0;
            bool pass = limits.Evaluate(evaluator, value, ref margin);

            string units = ReportMeasStep.UnitsText(Units);
            string line = "[Result] " + ActualDescriptor + ": " +
                          ValueText.Format(value, FormatNumericUsingSciNotation, PrecisionLevel) + units +
                          (pass ? " PASS" : " FAIL");
            if (limits.Type != ComplianceLimits.LimitsType.None)
            {
                line += " (limits " + ComplianceLimits.MakeLimitSummary(limits.Type, limits.Min, limits.Max) +
                        ", margin " + ValueText.Format(margin, FormatNumericUsingSciNotation, PrecisionLevel) + units + ")";
            }

            Console.WriteLine(line);
            return pass;
        }
    }

    /// <summary>
    /// Sleeps StepDescriptor milliseconds through the framework's run manager.
    /// </summary>
    public class SleepStep : TestStep
    {
        public override bool ImplementPerformStep()
        {
            int milliseconds;
            if (!int.TryParse((StepDescriptor ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds) || milliseconds < 0)
            {
                throw new FormatException("A sleep step needs a whole, non-negative number of milliseconds, not '" + StepDescriptor + "'");
            }

            Console.WriteLine("[Sleep] " + milliseconds + " ms");
            FW.Run.Sleep(milliseconds);
            return true;
        }
    }

    /// <summary>
    /// Pass limits. Min and Max are expressions for the evaluator. PrecisionLevel above 0 is the number of
    /// significant figures the value and the limits are rounded to before the check. The margin is the distance
    /// to the nearest limit, positive inside the limits and negative outside (for Equal: minus the distance).
    /// </summary>
    public class ComplianceLimits
    {
        public enum LimitsType
        {
            None,
            Equal,
            GreaterThan,
            GreaterThanOrEqual,
            LessThan,
            LessThanOrEqual,
            Range
        }

        public LimitsType Type { get; set; }

        public string Min { get; set; }

        public string Max { get; set; }

        public int PrecisionLevel { get; set; }

        public bool Evaluate(Evaluator eval, double value, ref double margin)
        {
            double v = mRound(value);
            double min;
            double max;
            switch (Type)
            {
                case LimitsType.None:
                    return true;
                case LimitsType.Equal:
                    min = mLimit(eval, string.IsNullOrEmpty(Min) ? Max : Min, "Min");
                    margin = -Math.Abs(v - min);
                    return v == min;
                case LimitsType.GreaterThan:
                    min = mLimit(eval, Min, "Min");
                    margin = v - min;
                    return v > min;
                case LimitsType.GreaterThanOrEqual:
                    min = mLimit(eval, Min, "Min");
                    margin = v - min;
                    return v >= min;
                case LimitsType.LessThan:
                    max = mLimit(eval, Max, "Max");
                    margin = max - v;
                    return v < max;
                case LimitsType.LessThanOrEqual:
                    max = mLimit(eval, Max, "Max");
                    margin = max - v;
                    return v <= max;
                case LimitsType.Range:
                    min = mLimit(eval, Min, "Min");
                    max = mLimit(eval, Max, "Max");
                    if (min > max)
                    {
                        throw new ArgumentException("The range limits are reversed: Min " + Min + " is above Max " + Max);
                    }

                    margin = Math.Min(v - min, max - v);
                    return v >= min && v <= max;
                default:
                    throw new ArgumentOutOfRangeException("Type", Type, "Unknown limits type");
            }
        }

        public static string MakeLimitSummary(LimitsType type, string min, string max)
        {
            switch (type)
            {
                case LimitsType.None:
                    return "none";
                case LimitsType.Equal:
                    return "= " + (string.IsNullOrEmpty(min) ? max : min);
                case LimitsType.GreaterThan:
                    return "> " + min;
                case LimitsType.GreaterThanOrEqual:
                    return ">= " + min;
                case LimitsType.LessThan:
                    return "< " + max;
                case LimitsType.LessThanOrEqual:
                    return "<= " + max;
                case LimitsType.Range:
                    return min + " to " + max;
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Unknown limits type");
            }
        }

        private double mLimit(Evaluator eval, string expression, string which)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                throw new ArgumentException("Limits of type " + Type + " need a " + which + " value");
            }

            return mRound(eval.Evaluate(expression));
        }

        private double mRound(double value)
        {
            if (PrecisionLevel <= 0 || value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            int decimals = PrecisionLevel - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
            return Utils.RoundToDouble(value, decimals);
        }
    }
}
