// Stand-in for the Infiniium framework's AgilentATE.Framework (not the real framework): the static FW entry
// point (run manager, named connections, app info, configs, tests, automation, view, connection changes and the
// dynamic services) and the table a step reports. The configs that LoadDynamicConfigs reads ("name=a|b|c", the
// choices) become the app's user configs. What the framework would show or change in its window
// (hidden tests, groups, configs and tabs, ARSL commands, connection changes, presets, tables) is printed
// and recorded in FW.Actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AgtAppUtilClass;

namespace AgilentATE.Framework
{
    public static class FW
    {
        // The FSL add-in interface version this stand-in implements (up to the FSL 1.17 members: the browse
        // fields of AskForDataArgs, AddConfigs and WriteTaggedConfigsToFile).
        private const string AddInInterfaceVersion = "1.17";

        private static readonly List<string> sActions = new List<string>();

        /// <summary>
        /// What the framework was asked to do, in order (e.g. "HideTests 100,101"); tests may read and clear it.
        /// </summary>
        public static List<string> Actions
        {
            get { return sActions; }
        }

        /// <summary>
        /// Set by a test to act as a framework older than the dynamic services: each then throws NotImplementedException.
        /// </summary>
        public static bool DynamicServicesMissing { get; set; }

        /// <summary>
        /// Answers the dynamic services the stand-in can compute; throws NotImplementedException for the others.
        /// </summary>
        public static object[] ExecuteDynamicService(string name, object[] args)
        {
            switch (DynamicServicesMissing ? string.Empty : name)
            {
                case "IsScopeAppRunningLocally":
                    return new object[] { mIsLocalAddress(IO.Scope.DeviceAddress) };
                case "GetVersionInfoOfScope":
                    Sicl scope = Sicl.Create(new SiclDevice { DeviceName = "scope", Address = mArgument<string>(name, args) });
                    scope.Connect();
                    return new object[] { scope.Query("*IDN?") };
                case "SetHardwareProfile":
                    mRecord("SetHardwareProfile " + mArgument<string>(name, args));
                    return new object[0];
                case "IsSiclAddressLocal":
                    return new object[] { mIsLocalAddress(mArgument<string>(name, args)) };
                case "PrimaryInstrumentNickname":
                    return new object[] { IO.Scope.DeviceName };
                case "FullErrorQuery":
                    return new object[] { IO.Scope.Device.FullErrorQuery };
                case "UseStandardErrorQuery":
                    return new object[] { mIsStandardErrorQuery(IO.Scope.Device.FullErrorQuery) };
                case "AddInInterfaceVersion":
                    return new object[] { AddInInterfaceVersion };
                case "MakeFileTransferScpiCommand":
                    mArgument<Sicl>(name, args);
                    return new object[] { ":FILE:WRITE" };
                case "MakeFileTransferScpiQuery":
                    mArgument<Sicl>(name, args);
                    return new object[] { ":FILE:READ?" };
                case "MakeFileTransferDestinationPath":
                    Sicl io = mArgument<Sicl>(name, args);
                    string folder = Path.Combine(Path.Combine(Path.GetTempPath(), "InfiniiumFrameworkStandIn"), "transfer-" + io.DeviceName);
                    Directory.CreateDirectory(folder);
                    return new object[] { folder };
                default:
                    throw new NotImplementedException("The framework stand-in does not answer the dynamic service '" + name + "'");
            }
        }

        private static T mArgument<T>(string service, object[] args) where T : class
        {
            T value = args != null && args.Length > 0 ? args[0] as T : null;
            if (value == null)
            {
                throw new ArgumentException("The dynamic service '" + service + "' needs a " + typeof(T).Name + " argument");
            }

            return value;
        }

        private static bool mIsLocalAddress(string address)
        {
            var localNames = new[] { "localhost", "127.0.0.1", Environment.MachineName, Dns.GetHostName() };
            string[] parts = address.Split(new[] { "::" }, StringSplitOptions.None);
            return parts.Any(part => localNames.Any(local => string.Equals(part.Trim(), local, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool mIsStandardErrorQuery(string query)
        {
            string normal = (query ?? string.Empty).Trim().TrimStart(':').ToUpperInvariant();
            return normal == "SYSTEM:ERROR?" || normal == "SYST:ERR?";
        }

        private static void mRecord(string action)
        {
            sActions.Add(action);
            Console.WriteLine("[FW] " + action);
        }

        public static class Run
        {
            private const int SleepSliceMs = 50;

            public static double TestStepProgress { get; set; }

            // Set by the host (or a test) to stop the run: Sleep returns early.
            public static bool UserStopped { get; set; }

            public static void Sleep(int milliseconds)
            {
                DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
                while (!UserStopped)
                {
                    double left = (end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0)
                    {
                        return;
                    }

                    Thread.Sleep((int)Math.Min(left, SleepSliceMs));
                }
            }

            public static void DoScopePreset()
            {
                DoScopePreset(IO.Scope);
            }

            public static void DoScopePreset(Sicl io)
            {
                io.Output("*RST");
                mRecord("DoScopePreset " + io.DeviceName);
            }

            public static void ReportTable(TableData table)
            {
                mRecord("ReportTable " + table.HeaderRow.Columns.Length + " column(s), " + table.Rows.Length + " row(s)");
                Console.WriteLine("[Table] " + table.HeaderRow.Text);
                foreach (TableData.Row row in table.Rows)
                {
                    Console.WriteLine("[Table] " + row.Text);
                }
            }
        }

        /// <summary>
        /// The named connections. Each is a connected session to a stand-in instrument at a local address:
        /// "scope" at TCPIP0::localhost::inst0::INSTR, the others at inst1, inst2... in order of first use.
        /// </summary>
        public static class IO
        {
            private const string ScopeName = "scope";
            private static readonly Dictionary<string, Sicl> sConnections = new Dictionary<string, Sicl>(StringComparer.OrdinalIgnoreCase);

            public static Sicl Scope
            {
                get { return GetConnection(ScopeName); }
            }

            public static Sicl GetConnection(string name)
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("No connection name given");
                }

                lock (sConnections)
                {
                    Sicl connection;
                    if (!sConnections.TryGetValue(name, out connection))
                    {
                        int instrumentNumber = string.Equals(name, ScopeName, StringComparison.OrdinalIgnoreCase)
                            ? 0
                            : sConnections.Keys.Count(k => !string.Equals(k, ScopeName, StringComparison.OrdinalIgnoreCase)) + 1;
                        string address = "TCPIP0::localhost::inst" + instrumentNumber + "::INSTR";
                        connection = Sicl.Create(new SiclDevice { DeviceName = name, Address = address, FormattedAddress = address });
                        connection.Connect();
                        sConnections[name] = connection;
                    }

                    return connection;
                }
            }
        }

        public static class AppInfo
        {
            // Minimum scope software version by scope frame version, for the app and for the add-in.
            private static readonly Dictionary<int, Version> sScopeCompatibility = new Dictionary<int, Version>();
            private static readonly Dictionary<int, Version> sScopeCompatibilityAddIn = new Dictionary<int, Version>();

            static AppInfo()
            {
                ApplicationName = string.Empty;
                ApplicationVersion = new Version(0, 0);
                UdaAddInName = string.Empty;
                UdaAddInUserDefinedVersion = new Version(0, 0);
            }

            public static string ApplicationName { get; set; }

            public static Version ApplicationVersion { get; set; }

            public static string UdaAddInName { get; set; }

            public static Version UdaAddInUserDefinedVersion { get; set; }

            public static void ClearScopeCompatibilityInfo()
            {
                sScopeCompatibility.Clear();
            }

            public static void ClearScopeCompatibilityInfoAddIn()
            {
                sScopeCompatibilityAddIn.Clear();
            }

            public static void AddScopeCompatibilityInfo(int frameVersion, Version minimumVersion)
            {
                sScopeCompatibility[frameVersion] = minimumVersion;
            }

            public static void AddScopeCompatibilityInfoAddIn(int frameVersion, Version minimumVersion)
            {
                sScopeCompatibilityAddIn[frameVersion] = minimumVersion;
            }
        }

        /// <summary>
        /// Dynamic configs. A config file holds "[tag]" lines and "name=value" lines, the value being the config's
        /// choices separated by '|' (the first is the current value): AddConfigs registers each config as one of the
        /// app's user configs, sets its config variable and remembers the tag it was under; WriteTaggedConfigsToFile
        /// writes the current values of a tag's configs in the same form.
        /// </summary>
        public static class Configs
        {
            private static readonly Dictionary<string, List<string>> sTagged = new Dictionary<string, List<string>>(StringComparer.Ordinal);

            public static void AddConfigs(string path)
            {
                string tag = null;
                string[] lines = File.ReadAllLines(path);
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        tag = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }

                    int equals = line.IndexOf('=');
                    if (equals <= 0)
                    {
                        throw new FormatException(path + ", line " + (i + 1) + ": expected [tag] or name=value, not '" + line + "'");
                    }

                    string name = line.Substring(0, equals).Trim();
                    string[] choices = line.Substring(equals + 1).Split('|').Select(c => c.Trim()).ToArray();
                    TestStepLib.Config.GetInstance().SetVariable(name, choices[0]);
                    TestStepLib.UserConfigs.GetInstance().AddConfig(new TestStepLib.OneOfNCombo
                    {
                        VariableName = name,
                        Choices = choices.Select(c => new TestStepLib.Choice { Name = c, Value = c }).ToArray(),
                    });
                    if (tag != null)
                    {
                        List<string> names;
                        if (!sTagged.TryGetValue(tag, out names))
                        {
                            names = new List<string>();
                            sTagged[tag] = names;
                        }

                        if (!names.Contains(name))
                        {
                            names.Add(name);
                        }
                    }
                }

                mRecord("AddConfigs " + path);
            }

            public static void WriteTaggedConfigsToFile(string tag, string path)
            {
                List<string> names;
                if (!sTagged.TryGetValue(tag ?? string.Empty, out names))
                {
                    names = new List<string>();
                }

                var lines = new List<string> { "[" + tag + "]" };
                lines.AddRange(names.Select(n => n + "=" + TestStepLib.Config.GetInstance().GetVariable(n)));
                File.WriteAllLines(path, lines.ToArray());
                mRecord("WriteTaggedConfigsToFile " + tag + " " + path);
            }

            public static void Hide(string name, bool hide)
            {
                mRecord((hide ? "HideConfig " : "ShowConfig ") + name);
            }
        }

        public static class Tests
        {
            public static void HideTests(List<int> testIds)
            {
                mRecord("HideTests " + string.Join(",", testIds.Select(id => id.ToString()).ToArray()));
            }

            public static void HideTestGroup(string groupName)
            {
                mRecord("HideTestGroup " + groupName);
            }
        }

        public static class Automation
        {
            public static void ExecuteArsl(string command)
            {
                mRecord("ExecuteArsl " + command);
            }
        }

        public static class View
        {
            public static void HideTab(string tabName)
            {
                mRecord("HideTab " + tabName);
            }
        }

        public static class Connection
        {
            // The framework asks the user with a dialog, whose message loop first runs what was queued on the thread:
            // the record says whether the run dialog (Utils.ParentDialog) was hidden meanwhile.
            public static void ChangeConnection(string connectionName)
            {
                Application.DoEvents();
                bool hidden = Utils.ParentDialog.Opacity == 0d;
                mRecord("ChangeConnection " + connectionName + (hidden ? " (run dialog hidden)" : string.Empty));
            }
        }
    }

    /// <summary>
    /// A table for the report: a header row and data rows of text columns.
    /// </summary>
    public class TableData
    {
        private readonly List<Row> mRows = new List<Row>();

        public TableData()
        {
            HeaderRow = new Row();
        }

        public Row HeaderRow { get; private set; }

        public Row[] Rows
        {
            get { return mRows.ToArray(); }
        }

        public void AddRow(Row row)
        {
            mRows.Add(row);
        }

        public class Row
        {
            private readonly List<Column> mColumns = new List<Column>();

            public Column[] Columns
            {
                get { return mColumns.ToArray(); }
            }

            public void AddColumn(Column column)
            {
                mColumns.Add(column);
            }

            internal string Text
            {
                get { return string.Join(" | ", mColumns.Select(c => c.Text).ToArray()); }
            }
        }

        public class Column
        {
            public Column(string text)
            {
                Text = text;
            }

            internal string Text { get; private set; }
        }
    }
}
