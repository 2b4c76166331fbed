// Stand-in for the Infiniium framework's AgtAppUtilClass (not the real framework): the SICL connection to an
// instrument (here a stand-in instrument in memory), user messages on the console (Tell prints, Ask and
// AskForData read the answer from standard input), and the framework's small utilities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Agilent.Infiniium.AppFW.Basics;
using Agilent.Infiniium.AppFW.Remote;
using AgtAppUtilClass.Utilities;

namespace AgtAppUtilClass
{
    /// <summary>
    /// What AskForData asks: the adapter's files find it beside UserMsg.
    /// </summary>
    public class AskForDataArgs : EventArgs
    {
        public string Message { get; set; }

        public string Caption { get; set; }

        public string InitialData { get; set; }

        public bool Wrap { get; set; }

        public bool BrowseEnabled { get; set; }

        public string BrowseFileType { get; set; }
    }

    public class SiclDevice
    {
        public enum ConnectionType
        {
            Unknown,
            Gpib
        }

        public SiclDevice()
        {
            FullErrorQuery = ":SYSTEM:ERROR?";
            DetermineErrorNumerically = true;
            NoErrString = StandInInstrument.NoError;
        }

        public string Address { get; set; }

        public string DeviceName { get; set; }

        public string FormattedAddress { get; set; }

        public string FullErrorQuery { get; set; }

        public bool DetermineErrorNumerically { get; set; }

        public string NoErrString { get; set; }

        public ConnectionType ConnectionMethod { get; set; }
    }

    /// <summary>
    /// A SICL session to the instrument at the device's address. Connections to one address share one
    /// stand-in instrument; the cache of instrument errors belongs to the session.
    /// </summary>
    public class Sicl
    {
        public enum FileTransferDirection
        {
            AppToFw,
            FwToApp
        }

        public class SiclIOException : Exception
        {
            public SiclIOException(string message)
                : base(message)
            {
            }
        }

        private readonly SiclDevice mDevice;
        private readonly List<string> mErrorCache = new List<string>();
        private StandInInstrument mInstrument;

        private Sicl(SiclDevice device)
        {
            mDevice = device;
            Timeout = 10000;
        }

        public static Sicl Create(SiclDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            return new Sicl(device);
        }

        public long Timeout { get; set; }

        public string DeviceAddress
        {
            get { return string.IsNullOrEmpty(mDevice.Address) ? mDevice.FormattedAddress : mDevice.Address; }
        }

        public string DeviceName
        {
            get { return mDevice.DeviceName; }
        }

        // The session's device settings; a test may change them (e.g. the error query).
        public SiclDevice Device
        {
            get { return mDevice; }
        }

        public bool Connect()
        {
            if (string.IsNullOrEmpty(DeviceAddress))
            {
                return false;
            }

            mInstrument = StandInInstrument.At(DeviceAddress);
            return true;
        }

        public void Disconnect()
        {
            mInstrument = null;
        }

        public string Query(string query)
        {
            List<string> answers = mConnected().Process(query);
            if (answers.Count == 0 || answers.Contains(null))
            {
                throw new SiclIOException("No answer from " + mDescription() + " to '" + query + "' within " + Timeout +
                                          " ms (the instrument holds no value for it)");
            }

            return string.Join(";", answers.ToArray());
        }

        public void Output(string command)
        {
            mConnected().Process(command);
        }

        public void CheckOutput(string command)
        {
            Output(command);
            string error = NextError();
            if (error != null)
            {
                throw new SiclIOException("'" + command + "' sent to " + mDescription() + " caused the instrument error " + error);
            }
        }

        public void ReadErrorQueueIntoCache()
        {
            string error = NextError();
            while (error != null)
            {
                mErrorCache.Add(error);
                error = NextError();
            }
        }

        public void ClearCachedErrors()
        {
            ReadErrorQueueIntoCache();
            mErrorCache.Clear();
        }

        /// <summary>
        /// The oldest instrument error not yet taken (the instrument's queue is read into the cache first), or
        /// the no-error text.
        /// </summary>
        public string GetErrorFromCache()
        {
            ReadErrorQueueIntoCache();
            if (mErrorCache.Count == 0)
            {
                return string.IsNullOrEmpty(mDevice.NoErrString) ? StandInInstrument.NoError : mDevice.NoErrString;
            }

            string error = mErrorCache[0];
            mErrorCache.RemoveAt(0);
            return error;
        }

        public void TransferBinaryFile(FileTransferDirection direction, string scpi, string source, string destination, int timeoutMs)
        {
            mConnected();
            if (string.IsNullOrWhiteSpace(scpi))
            {
                throw new ArgumentException("No SCPI command given for the file transfer to " + mDescription());
            }

            if (!File.Exists(source))
            {
                throw new SiclIOException("File transfer (" + direction + ") with " + mDescription() + ": no file " + source);
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(destination));
            Directory.CreateDirectory(folder);
            File.Copy(source, destination, true);
            Console.WriteLine("[Transfer] " + DeviceName + ": " + scpi + " " + source + " -> " + destination);
        }

        // The next error in the instrument's queue, read with the device's error query; null when there is none.
        internal string NextError()
        {
            string query = string.IsNullOrEmpty(mDevice.FullErrorQuery) ? ":SYSTEM:ERROR?" : mDevice.FullErrorQuery;
            string answer = Query(query).Trim();
            bool isError;
            if (mDevice.DetermineErrorNumerically || string.IsNullOrEmpty(mDevice.NoErrString))
            {
                int number;
                string numberText = answer.Split(',')[0].Trim();
                isError = !int.TryParse(numberText, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) || number != 0;
            }
            else
            {
                isError = !string.Equals(answer, mDevice.NoErrString.Trim(), StringComparison.OrdinalIgnoreCase);
            }

            return isError ? answer : null;
        }

        internal void DiscardErrors()
        {
            while (NextError() != null)
            {
            }
        }

        private StandInInstrument mConnected()
        {
            if (mInstrument == null)
            {
                throw new SiclIOException("Not connected to " + mDescription());
            }

            return mInstrument;
        }

        private string mDescription()
        {
            return "'" + DeviceName + "' (" + DeviceAddress + ")";
        }
    }

    /// <summary>
    /// The instrument in memory behind a Sicl session. "HEADER value" stores the value (and "HEADER first rest"
    /// also stores rest under "HEADER first"), "HEADER?" and "HEADER? first" answer what was stored, an unknown
    /// query queues -113 and goes unanswered, *RST forgets the values, *CLS empties the error queue, *OPC?
    /// answers 1, SYST:ERR? takes the oldest error. Messages may hold several commands separated by ';'.
    /// </summary>
    internal class StandInInstrument
    {
        internal const string NoError = "+0,\"No error\"";
        private const string UndefinedHeader = "-113,\"Undefined header\"";
        private static readonly Dictionary<string, StandInInstrument> sInstruments = new Dictionary<string, StandInInstrument>(StringComparer.OrdinalIgnoreCase);
        private static readonly Regex sErrorQuery = new Regex(@"^SYST(EM)?:ERR(OR)?(:NEXT)?\?$", RegexOptions.IgnoreCase);
        private readonly Dictionary<string, string> mValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Queue<string> mErrors = new Queue<string>();

        internal static StandInInstrument At(string address)
        {
            lock (sInstruments)
            {
                StandInInstrument instrument;
                if (!sInstruments.TryGetValue(address, out instrument))
                {
                    instrument = new StandInInstrument();
                    sInstruments[address] = instrument;
                }

                return instrument;
            }
        }

        // The answers to the queries in the message, in order; null for a query that got no answer.
        internal List<string> Process(string message)
        {
            var answers = new List<string>();
            lock (this)
            {
                foreach (string part in mSplit(message ?? string.Empty))
                {
                    string text = part.Trim();
                    if (text.Length == 0)
                    {
                        continue;
                    }

                    int space = text.IndexOfAny(new[] { ' ', '\t' });
                    string header = (space < 0 ? text : text.Substring(0, space)).TrimStart(':').ToUpperInvariant();
                    string argument = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
                    if (header.EndsWith("?"))
                    {
                        answers.Add(mAnswer(header, argument));
                    }
                    else
                    {
                        mExecute(header, argument);
                    }
                }
            }

            return answers;
        }

        private string mAnswer(string header, string argument)
        {
            if (sErrorQuery.IsMatch(header))
            {
                return mErrors.Count == 0 ? NoError : mErrors.Dequeue();
            }

            // Answers 1 at once. Under IEEE 488.2 an instrument answers *OPC? only once all its
            // pending operations are done.
            if (header == "*OPC?")
            {
                return "1";
            }

            string key = header.TrimEnd('?') + (argument.Length == 0 ? string.Empty : " " + argument);
            string value;
            if (mValues.TryGetValue(key, out value))
            {
                return value;
            }

            mErrors.Enqueue(UndefinedHeader);
            return null;
        }

        private void mExecute(string header, string argument)
        {
            if (header == "*RST")
            {
                mValues.Clear();
                return;
            }

            if (header == "*CLS")
            {
                mErrors.Clear();
                return;
            }

            if (argument.Length == 0)
            {
                return;
            }

            mValues[header] = argument;
            int space = argument.IndexOf(' ');
            if (space > 0)
            {
                mValues[header + " " + argument.Substring(0, space)] = argument.Substring(space + 1).Trim();
            }
        }

        // Splits at each ';' outside quotes.
        private static IEnumerable<string> mSplit(string message)
        {
            var current = new StringBuilder();
            char quote = '\0';
            foreach (char c in message)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == ';')
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }

                current.Append(c);
            }

            yield return current.ToString();
        }
    }

    /// <summary>
    /// Messages to the user on the console: Tell prints "[Type] message"; Ask and AskForData print the question
    /// and read the answer from standard input.
    /// </summary>
    public static class UserMsg
    {
        public class UserResponsePair
        {
            public UserResponsePair(DialogResult dialogResult, string data)
            {
                DialogResult = dialogResult;
                Data = data;
            }

            public DialogResult DialogResult { get; private set; }

            public string Data { get; private set; }
        }

        public static bool RemoteSuppressAllMessages { get; set; }

        public static bool RemoteSuppressSimpleMessages { get; set; }

        // Set by SetUdaFlag: the messages come from a User Defined Application.
        public static bool UdaFlag { get; private set; }

        public static void SetUdaFlag()
        {
            UdaFlag = true;
        }

        public static void Tell(string message, EMsgType messageType)
        {
            Console.WriteLine("[" + ToString(messageType) + "] " + message);
        }

        public static void WriteToLog(string message)
        {
            Console.WriteLine("[Log] " + message);
        }

        public static string ToString(EMsgType messageType)
        {
            return messageType.ToString();
        }

        public static MessageBoxIcon ToIcon(EMsgType messageType)
        {
            switch (messageType)
            {
                case EMsgType.Info:
                    return MessageBoxIcon.Information;
                case EMsgType.Warning:
                    return MessageBoxIcon.Warning;
                case EMsgType.Error:
                    return MessageBoxIcon.Error;
                case EMsgType.Prompt:
                    return MessageBoxIcon.Question;
                case EMsgType.KeyLog:
                    return MessageBoxIcon.None;
                default:
                    throw new ArgumentOutOfRangeException("messageType", messageType, "Unknown message type");
            }
        }

        /// <summary>
        /// Asks; when a remote suppression flag is set, answers the default button without asking.
        /// </summary>
        public static DialogResult Ask(string message, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            if (RemoteSuppressAllMessages || RemoteSuppressSimpleMessages)
            {
                List<string> names = StringUtils.ParseMessageBoxButtonNames(buttons.ToString());
                string name = names[DefaultButtonIndex(defaultButton, names.Count)];
                Console.WriteLine("[Ask] " + caption + ": " + message + " -> " + name + " (suppressed)");
                return (DialogResult)Enum.Parse(typeof(DialogResult), name);
            }

            return mAsk(message, caption, buttons, defaultButton);
        }

        /// <summary>
        /// Asks; when a remote suppression flag is set, answers args.SuppressionResponse without asking.
        /// </summary>
        public static DialogResult Ask(MessageEventArgs args)
        {
            if (RemoteSuppressAllMessages || RemoteSuppressSimpleMessages)
            {
                Console.WriteLine("[Ask] " + args.Caption + ": " + args.Message + " -> " + args.SuppressionResponse + " (suppressed)");
                return args.SuppressionResponse;
            }

            return mAsk(args.Message, args.Caption, args.Buttons, args.DefaultButton);
        }

        /// <summary>
        /// Reads one line of data; an empty line (or the end of input, or a suppression flag) gives InitialData.
        /// </summary>
        public static string AskForData(AskForDataArgs args)
        {
            string initial = args.InitialData ?? string.Empty;
            if (RemoteSuppressAllMessages || RemoteSuppressSimpleMessages)
            {
                Console.WriteLine("[AskForData] " + args.Caption + ": " + args.Message + " -> '" + initial + "' (suppressed)");
                return initial;
            }

            Console.WriteLine("[AskForData] " + args.Caption + ": " + args.Message + (initial.Length == 0 ? string.Empty : " (empty line: " + initial + ")"));
            string line = Console.ReadLine();
            return string.IsNullOrEmpty(line) ? initial : line;
        }

        public static double AskForDouble(string message, string caption)
        {
            while (true)
            {
                string line = mReadNumberLine(message, caption, "a number");
                double value;
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }

                Console.WriteLine("[AskForData] '" + line + "' is not a number");
            }
        }

        public static long AskForLong(string message, string caption)
        {
            while (true)
            {
                string line = mReadNumberLine(message, caption, "a whole number");
                long value;
                if (long.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }

                Console.WriteLine("[AskForData] '" + line + "' is not a whole number");
            }
        }

        internal static int DefaultButtonIndex(MessageBoxDefaultButton defaultButton, int buttonCount)
        {
            int index;
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.Button2:
                    index = 1;
                    break;
                case MessageBoxDefaultButton.Button3:
                    index = 2;
                    break;
                default:
                    index = 0;
                    break;
            }

            return Math.Min(index, buttonCount - 1);
        }

        private static DialogResult mAsk(string message, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            List<string> names = StringUtils.ParseMessageBoxButtonNames(buttons.ToString());
            string defaultName = names[DefaultButtonIndex(defaultButton, names.Count)];
            Console.WriteLine("[Ask] " + caption + ": " + message);
            while (true)
            {
                Console.WriteLine("[Ask] " + string.Join("/", names.ToArray()) + "? (empty line: " + defaultName + ")");
                string line = Console.ReadLine();
                string answer = string.IsNullOrWhiteSpace(line) ? defaultName : line.Trim();
                string name = names.FirstOrDefault(n => string.Equals(n, answer, StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    return (DialogResult)Enum.Parse(typeof(DialogResult), name);
                }

                Console.WriteLine("[Ask] '" + answer + "' is not one of the buttons");
            }
        }

        // Reads the answer to a number question; "Cancel" or the end of input cancels the test.
        private static string mReadNumberLine(string message, string caption, string what)
        {
            Console.WriteLine("[AskForData] " + caption + ": " + message + " (" + what + ", or Cancel)");
            string line = Console.ReadLine();
            if (line == null || string.Equals(line.Trim(), "Cancel", StringComparison.OrdinalIgnoreCase))
            {
                throw new UserCancelledTestException();
            }

            return line.Trim();
        }
    }

    public static class Utils
    {
        // One run dialog per thread: Mono's X11 driver is not safe with two threads pumping messages at once.
        [ThreadStatic]
        private static Form sParentDialog;

        public static bool UserDefinedApp { get; set; }

        /// <summary>
        /// The framework's run dialog, the parent of the add-in's dialogs; created on first use, with its
        /// window handle, on the calling (run) thread: what BeginInvoke queues on it runs when that thread next
        /// handles its messages, as when the framework shows a dialog.
        /// </summary>
        public static Form ParentDialog
        {
            get
            {
                if (sParentDialog == null)
                {
                    var form = new Form { Text = "Infiniium framework stand-in", ShowInTaskbar = false, Bounds = Screen.PrimaryScreen.WorkingArea };
                    IntPtr handle = form.Handle;
                    sParentDialog = form;
                }

                return sParentDialog;
            }
        }

        /// <summary>
        /// The number in scientific notation with numSigFigs significant figures, e.g. 1.23E+03.
        /// </summary>
        public static string FormatSci(double num, int numSigFigs)
        {
            if (numSigFigs < 1)
            {
                throw new ArgumentOutOfRangeException("numSigFigs", numSigFigs, "At least one significant figure");
            }

            if (double.IsNaN(num) || double.IsInfinity(num))
            {
                return num.ToString(CultureInfo.InvariantCulture);
            }

            string mantissa = numSigFigs == 1 ? "0" : "0." + new string('0', numSigFigs - 1);
            return num.ToString(mantissa + "E+00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value rounded to roundToPlace decimal places (a negative place rounds to tens, hundreds...).
        /// </summary>
        public static double RoundToDouble(double value, int roundToPlace)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            if (roundToPlace >= 0 && roundToPlace <= 15)
            {
                return Math.Round(value, roundToPlace, MidpointRounding.AwayFromZero);
            }

            double factor = Math.Pow(10, roundToPlace);
            return Math.Round(value * factor, MidpointRounding.AwayFromZero) / factor;
        }
    }

    public static class StringUtils
    {
        private static readonly Regex sButtonName = new Regex("OK|[A-Z][a-z]*");

        public static string TrimStart(string text, string prefix)
        {
            if (text != null && !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal))
            {
                return text.Substring(prefix.Length);
            }

            return text;
        }

        public static string TrimEnd(string text, string suffix)
        {
            if (text != null && !string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal))
            {
                return text.Substring(0, text.Length - suffix.Length);
            }

            return text;
        }

        /// <summary>
        /// The button names in a MessageBoxButtons name: "OKCancel" gives OK and Cancel, "YesNoCancel" gives
        /// Yes, No and Cancel.
        /// </summary>
        public static List<string> ParseMessageBoxButtonNames(string messageBoxButtons)
        {
            var names = new List<string>();
            int position = 0;
            foreach (Match match in sButtonName.Matches(messageBoxButtons ?? string.Empty))
            {
                if (match.Index != position)
                {
                    break;
                }

                names.Add(match.Value);
                position += match.Length;
            }

            if (names.Count == 0 || position != (messageBoxButtons ?? string.Empty).Length)
            {
                throw new ArgumentException("'" + messageBoxButtons + "' is not a list of message box buttons such as OKCancel or YesNo");
            }

            return names;
        }
    }

    public static class FileUtils
    {
        public static List<string> ReadFileIntoList(string fullPath)
        {
            return new List<string>(File.ReadAllLines(fullPath));
        }
    }

    /// <summary>
    /// AES (CBC, PKCS7 padding) of UTF-8 text with the given key and initialisation vector.
    /// </summary>
    public class AesWrapper
    {
        private readonly byte[] mKey;
        private readonly byte[] mIv;

        public AesWrapper(byte[] key, byte[] iv)
        {
            mKey = (byte[])key.Clone();
            mIv = (byte[])iv.Clone();
        }

        public byte[] Encrypt(string plainText)
        {
            using (Aes aes = mMakeAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        public string Decrypt(byte[] cipherBytes)
        {
            using (Aes aes = mMakeAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private Aes mMakeAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = mKey;
            aes.IV = mIv;
            return aes;
        }
    }

    /// <summary>
    /// Reads a command line: the command, then its space-separated parameters. Double quotes group text with
    /// spaces into one parameter and are removed.
    /// </summary>
    public class ArslParser
    {
        public ArslParser()
        {
            Command = string.Empty;
            Parameters = new List<string>();
        }

        public string Command { get; private set; }

        public List<string> Parameters { get; private set; }

        public void Parse(string commandLine)
        {
            var words = new List<string>();
            var current = new StringBuilder();
            bool inWord = false;
            bool inQuotes = false;
            foreach (char c in commandLine ?? string.Empty)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (inWord)
                    {
                        words.Add(current.ToString());
                        current.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    current.Append(c);
                    inWord = true;
                }
            }

            if (inQuotes)
            {
                throw new ArgumentException("Unterminated double quote in the command line: " + commandLine);
            }

            if (inWord)
            {
                words.Add(current.ToString());
            }

            Command = words.Count == 0 ? string.Empty : words[0];
            Parameters = words.Skip(1).ToList();
        }
    }
}

namespace AgtAppUtilClass.Utilities
{
    public class UserCancelledTestException : Exception
    {
        public UserCancelledTestException()
            : base("The user cancelled the test.")
        {
        }
    }

    /// <summary>
    /// Reads a measurement's data from the instrument: ":MEASure:DATA? name", answered as comma-separated
    /// numbers (stored on the stand-in instrument with ":MEASure:DATA name 1,2,3").
    /// </summary>
    public class SignalReader
    {
        private readonly Sicl mIo;
        private readonly string mMeasName;

        private SignalReader(Sicl io, string measName)
        {
            mIo = io;
            mMeasName = measName;
        }

        public static SignalReader NewSignalReader(Sicl io, string measName)
        {
            if (io == null)
            {
                throw new ArgumentNullException("io");
            }

            if (string.IsNullOrWhiteSpace(measName))
            {
                throw new ArgumentException("A signal reader needs a measurement name");
            }

            return new SignalReader(io, measName.Trim());
        }

        public void ReadMeasurement(ref double[] values, ref ulong count)
        {
            string answer = mIo.Query(":MEASure:DATA? " + mMeasName).Trim();
            if (answer.Length == 0)
            {
                values = new double[0];
                count = 0;
                return;
            }

            string[] parts = answer.Split(',');
            var read = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out read[i]))
                {
                    throw new FormatException("Measurement data of " + mMeasName + " from " + mIo.DeviceName + ": '" + parts[i] + "' is not a number");
                }
            }

            values = read;
            count = (ulong)read.Length;
        }
    }
}
