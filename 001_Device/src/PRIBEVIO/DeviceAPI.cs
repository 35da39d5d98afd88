/*
 * Keeps the SDK's process-wide logging and license state in static fields and appends its log
 * lines to one text file in the configuration folder. The first DeviceAPI constructed does the
 * setup: it logs machine and assembly details, reads an XML settings file whose chosen environment
 * node sets the log flags, rolls the log file over once it reaches its size cap and deletes log
 * files in name order while the folder is over its storage cap, starts an hourly license watchdog
 * thread, and builds the device fetcher from the device sources. Initialize must then validate an
 * application key before GetDevicesBlock or GetDevicesAsync will run, and Shutdown_ stops both the
 * watchdog loop and the fetcher. Most property setters log their new value through WriteLog before
 * storing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using App.Messaging;
using App.Text;
using Discovery;
using UsbHid;

namespace PRIBEVIO
{
    public class DeviceAPI
    {
        private const string g_LogPrefix = "PRIBEVIO_SDK_MANAGED_LOG";
        private const string g_LogFilenameExtension = ".txt";
        private const string g_LogFilenameCreated = "PRIBEVIO_SDK_MANAGED_LOG_20??-??-??_??-??-??.txt";
        private const string g_LogSettings = "LogSettings.xml";
        /// <summary>
        /// Binary units: kDataMByte is 1024 × 1024 = 1,048,576, so a 1 MB file cap is 1,048,576
        /// bytes and a 100 MB storage cap is 104,857,600 bytes.
        /// </summary>
        private const int kDataByte = 1024;
        private const int kDataMByte = kDataByte * kDataByte;
        /// <summary>
        /// One hour in seconds (3,600); the watchdog sleeps one second per count, so about an hour
        /// passes between license checks.
        /// </summary>
        private const int kAPILogIdleTimeoutSec = 1 * 60 * 60;
        public const int MinMessageTimeout = 500;
        public const int MaxMessageTimeout = 60000;

        public static System.Action<string> Logger;

        /// <summary>
        /// Checked and created by logFileStatus only when it has any characters; the
        /// ConfigFileFolder setter replaces it with a StringTable value.
        /// </summary>
        private static string g_LogConfigFileFolder = StringTable.StringAt662();
        /// <summary>
        /// Folder holding the log file, the settings XML and the rolled-over log files;
        /// LogFileFullPath, GetLogFilePath and StorageMaximumExceeded read it each time they run,
        /// so changing it redirects later writes.
        /// </summary>
        private static string g_ConfigFileFolder = StringTable.StringAt663();
        /// <summary>
        /// Caps in megabytes, turned into bytes by multiplying by kDataMByte: the log file rolls
        /// over at 1,048,576 bytes and log files are deleted while their total exceeds 104,857,600
        /// bytes.
        /// </summary>
        private static uint g_LogFileSizeMaxMB = 1;
        private static uint g_LogFileStorageMaxMB = 100;
        private static bool logEvents = false;
        private static bool logMessages = false;
        /// <summary>
        /// logRequests through logTimings, like the trajectory flags, are set from the settings
        /// file as bV2, which is true only when g_LogDebug is already on, so the debug element must
        /// come before them in the environment node.
        /// </summary>
        internal static bool logRequests = false;
        internal static bool logResponses = false;
        internal static bool logErrors = false;
        internal static bool logWarnings = false;
        internal static bool logInfo = false;
        internal static bool logVerbose = true;
        internal static bool logTimings = false;
        /// <summary>
        /// Up to 20 message numbers read from the settings file; logConfiguration treats a zero in
        /// the first slot as an empty list, and the split of each settings value is limited to this
        /// length.
        /// </summary>
        internal static ushort[] messageFilter = new ushort[20];
        private static bool g_Refresh = false;
        private static bool g_LoggingEnabled = false;
        /// <summary>
        /// Outer lock held by logFileStatus across the folder checks and the rollover;
        /// g_LogFileLock is taken inside it, and WriteLog takes g_LogFileLock again on the same
        /// thread, which works because Monitor locks are reentrant.
        /// </summary>
        private static readonly object g_LogLockObject = new object();
        /// <summary>
        /// GetTimeStamp adds the date once the g_LogLine counter reaches this value; zero turns off
        /// that count-based date.
        /// </summary>
        private static uint g_LogLineDateLineMax = 50;
        /// <summary>
        /// Cleared by the first GetTimeStamp call, which forces a new line, the date and the UTC
        /// time into the first log line of the process.
        /// </summary>
        private static bool g_LogFlgDefineFirst = true;
        private static bool g_LogFlagDefineEveryMessage = false;
        /// <summary>
        /// Counts timestamps since the last dated line; WriteLog also adds one per 45 characters of
        /// each written line, so long lines bring the next dated line sooner.
        /// </summary>
        private static uint g_LogLine = 0;
        /// <summary>
        /// Last key hash computed by EncryptText, starting at 17; each call compares its new hash
        /// against it and then stores its own result here.
        /// </summary>
        private static ulong g_hformHash = 17;
        private static byte[] g_byteHashTable = Encoding.ASCII.GetBytes("KEY_TABLE_PLACEHOLDER");
        /// <summary>
        /// Length taken once during type initialization and used as the modulus for table indexes
        /// in EncryptText.
        /// </summary>
        private static int g_hformHashTableLength = g_byteHashTable.Length;
        /// <summary>
        /// Three module names indexed by the module argument of Initialize; g_hformLicense holds
        /// one flag for each index.
        /// </summary>
        private static readonly string[] g_ModuleNames = new string[] { StringTable.StringAt664(), StringTable.StringAt665(), StringTable.StringAt666() };
        /// <summary>
        /// Set on the first read of SendShots so that only that read is logged.
        /// </summary>
        private static bool g_SendShotsBool = false;
        private static string g_DotNetVersion = StringTable.CachedString4();
        private static string g_ExePath = StringTable.CachedString4();
        private static string g_ExeVersion = StringTable.CachedString4();
        private static string g_DllPath = StringTable.CachedString4();
        private static string g_DllVersion = StringTable.CachedString4();
        /// <summary>
        /// Per-module license flags parallel to g_ModuleNames; index 0 gates GetDevicesBlock,
        /// GetDevicesAsync and the watchdog's revalidation.
        /// </summary>
        private static bool[] g_hformLicense = new bool[3];
        internal static bool sdkReady = false;
        /// <summary>
        /// Volatile because the watchdog thread polls it every second while Shutdown_ sets it from
        /// another thread.
        /// </summary>
        private static volatile bool g_BounceBackShutdown = false;
        /// <summary>
        /// True while a watchdog loop is running, so a second call to watchdog returns at once
        /// instead of starting another loop.
        /// </summary>
        private static volatile bool g_hformwatchdog = false;
        /// <summary>
        /// Set by the first constructor; later instances see it and only log, so the setup, the
        /// watchdog and the fetcher are created once.
        /// </summary>
        private static bool g_LogAPIInstantiated = false;
        /// <summary>
        /// True on the instance that set up the shared state; only its finalizer shuts it down.
        /// </summary>
        private readonly bool ownsSharedState;
        /// <summary>
        /// Serializes file access: WriteLog holds it while appending, and logFileStatus holds it
        /// while measuring and renaming the log file.
        /// </summary>
        private static readonly object g_LogFileLock = new object();
        /// <summary>
        /// A count of one lets a single holder in at a time.
        /// </summary>
        internal static SemaphoreSlim requestLimiter = new SemaphoreSlim(1);
        /// <summary>
        /// Sources the device fetcher is built from; InitializeODM clears and refills it, so
        /// sources added before the first constructor are dropped.
        /// </summary>
        static List<IDevicesSource> devicesSource = new List<IDevicesSource>();
        /// <summary>
        /// Message timeout in milliseconds, 7,000 unless MessageTimeout sets another value.
        /// </summary>
        private static int g_MessageTimeout = 7000;

        /// <summary>
        /// Assigned only in InitializeODM, from the first constructor; GetDevicesBlock,
        /// GetDevicesAsync and Shutdown_ use it and need that constructor to have run.
        /// </summary>
        static DeviceFetcher deviceFetcher;

        /// <summary>
        /// Defaults that hold until logConfigurationProc reads the settings file; each flag is
        /// matched to one element name there and set true for any nonzero value.
        /// </summary>
        public static bool g_LogAPI { get; set; } = true;
        public static bool g_LogCallback { get; set; } = true;
        public static bool g_LogReceive { get; set; } = true;
        public static bool g_LogUDP { get; set; } = true;
        public static bool g_LogTCP { get; set; } = true;
        public static bool g_LogUSB { get; set; } = true;
        public static bool g_LogDLL { get; set; } = false;
        public static bool g_LogPing { get; set; } = false;
        public static bool g_LogSend { get; set; } = true;
        public static bool g_LogStatus { get; set; } = false;
        public static bool g_LogState { get; set; } = false;
        public static bool g_LogFE { get; set; } = true;
        public static bool g_LogNetwork { get; set; } = true;
        /// <summary>
        /// Internal setters: outside this assembly these three can only be changed through the
        /// settings file.
        /// </summary>
        public static bool g_LogDebug { get; internal set; } = false;
        public static bool g_LogFETrajectory { get; internal set; } = false;
        public static bool g_LogFETrajectoryCSV { get; internal set; } = false;

        internal static bool GetLogEvents()
        {
            return logEvents;
        }

        internal static void SetLogEvents(bool value)
        {
            logEvents = value;
        }

        internal static bool GetLogMessages()
        {
            return logMessages;
        }

        internal static void SetLogMessages(bool value)
        {
            logMessages = value;
        }

        public static void SetLogAlways(bool set)
        {
            WriteLog(StringTable.StringAt521(), false, false, false, StringTable.CachedString4(), false);
        }

        /// <summary>
        /// Set the configuration file folder. Log the configuration file folder changes when they occur.
        /// </summary>
        public static string ConfigFileFolder
        {
            get { return g_ConfigFileFolder; }
            internal set
            {
                // The old value is kept only for the log message. Because g_ConfigFileFolder is
                // assigned first, that message goes to the log file in the new folder, and each
                // assignment also turns g_LogNetwork on.
                string oldValue = g_ConfigFileFolder;
                g_ConfigFileFolder = value;
                g_LogConfigFileFolder = StringTable.CachedString4();
                WriteLog(StringTable.StringAt516() + oldValue + StringTable.StringAt517() + g_ConfigFileFolder, false, false, false, StringTable.CachedString4(), false);
                g_LogNetwork = true;
            }
        }

        public static string LogFileName
        {
            get { return StringTable.StringAt518(); }
        }

        /// <summary>
        /// Local getter for the log file name. 
        /// </summary>
        public static string LogFileFullPath
        {
            get
            {
                // The folder is joined with a separator where it ends without one.
                return Path.Combine(g_ConfigFileFolder, StringTable.StringAt519());
            }
        }

        /// <summary>
        /// Local getter for the log settings file name. 
        /// </summary>
        internal static string GetLogFilePath()
        {
            // The settings XML lives next to the log file, so it moves with ConfigFileFolder.
            return Path.Combine(g_ConfigFileFolder, StringTable.StringAt520());
        }

        /// <summary>
        /// Returns a text dump of the current flags: the thirteen main log flags are listed
        /// whatever their value, while the debug flags, the message filter and the trajectory flags
        /// appear only when turned on.
        /// </summary>
        private static string logConfiguration()
        {
            // Produce a log message showing the Configuration settings
            string strApiMessageConfiguration = StringTable.StringAt522();

            strApiMessageConfiguration += string.Format(StringTable.StringAt523(), g_LogAPI);
            strApiMessageConfiguration += string.Format(StringTable.StringAt524(), g_LogCallback);
            strApiMessageConfiguration += string.Format(StringTable.StringAt525(), g_LogReceive);
            strApiMessageConfiguration += string.Format(StringTable.StringAt526(), g_LogUDP);
            strApiMessageConfiguration += string.Format(StringTable.StringAt527(), g_LogTCP);
            strApiMessageConfiguration += string.Format(StringTable.StringAt528(), g_LogUSB);
            strApiMessageConfiguration += string.Format(StringTable.StringAt529(), g_LogDLL);
            strApiMessageConfiguration += string.Format(StringTable.StringAt530(), g_LogPing);
            strApiMessageConfiguration += string.Format(StringTable.StringAt531(), g_LogSend);
            strApiMessageConfiguration += string.Format(StringTable.StringAt532(), g_LogStatus);
            strApiMessageConfiguration += string.Format(StringTable.StringAt533(), g_LogState);
            strApiMessageConfiguration += string.Format(StringTable.StringAt534(), g_LogFE);
            strApiMessageConfiguration += string.Format(StringTable.StringAt535(), g_LogNetwork);

            // Show the Debug settings.
            if (GetLogEvents())
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt536(), GetLogEvents());
            }
            if (GetLogMessages())
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt537(), GetLogMessages());
            }
            if (g_LogDebug)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt538(), g_LogDebug);
            }
            if (logRequests)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt539(), logRequests);
            }
            if (logResponses)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt540(), logResponses);
            }
            if (logErrors)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt541(), logErrors);
            }
            if (logWarnings)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt542(), logWarnings);
            }
            if (logInfo)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt543(), logInfo);
            }
            if (logVerbose)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt544(), logVerbose);
            }
            if (logTimings)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt545(), logTimings);
            }

            // Now display the enhanced logging messages list, but only if at least one is turned on.
            if (messageFilter[0] != 0)
            {
                strApiMessageConfiguration += StringTable.StringAt546();
                foreach (ushort u in messageFilter)
                {
                    // Each entry is cast to the Messages enum and named through Message.ToString;
                    // a zero entry is skipped wherever it sits, so a filter of 5, 0, 9 lists the
                    // names for 5 and 9.
                    PRIBEVIO.Messaging.Messages msg = (PRIBEVIO.Messaging.Messages)u;
                    if (u != 0)
                    {
                        strApiMessageConfiguration += PRIBEVIO.Messaging.Message.ToString(msg) + StringTable.StringAt547();
                    }
                }
                strApiMessageConfiguration += StringTable.CachedString166();
            }

            // Now the trajectory logging messages if turned on.
            if (g_LogFETrajectory)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt548(), g_LogFETrajectory);
            }
            if (g_LogFETrajectoryCSV)
            {
                strApiMessageConfiguration += string.Format(StringTable.StringAt549(), g_LogFETrajectoryCSV);
            }

            return strApiMessageConfiguration;
        }

        /// <summary>
        /// Read the log settings file and apply the settings of the current environment.
        /// </summary>
        /// <returns></returns>
        private static string logConfigurationProc()
        {
            // The returned text records the settings path and the working directory, then what was
            // read; the flags themselves change as a side effect, and every path through the
            // method ends by appending the logConfiguration dump.
            string strApiMessageConfiguration = StringTable.StringAt550() + GetLogFilePath() + StringTable.CachedString166();
            strApiMessageConfiguration += StringTable.StringAt551() + Directory.GetCurrentDirectory() + StringTable.CachedString134();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as a DTD the file
                // refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(GetLogFilePath());
                string EnvString = null;
                XmlNode EnvNode = null;
                // A child of the root, named by a StringTable entry, holds the name of the
                // environment node to use; that text is used as an XPath relative to the root, so
                // text that is not a valid XPath throws and lands in the general catch.
                XmlNode EnvChild = xmlDoc.DocumentElement?.SelectSingleNode(StringTable.StringAt552());
                if (EnvChild != null)
                {
                    EnvString = EnvChild.InnerText;
                    strApiMessageConfiguration += StringTable.StringAt553() + EnvString + StringTable.CachedString134();
                    EnvNode = xmlDoc.DocumentElement?.SelectSingleNode(EnvString);
                    if (EnvNode != null)
                    {
                        strApiMessageConfiguration += StringTable.StringAt554();
                    }
                    else
                    {
                        // If we didn't find it, use the default. This gives us a fallback method if someone messes up these settings.
                        strApiMessageConfiguration += StringTable.StringAt555();
                        // Fallback environment name used when the named node does not exist; if
                        // that node is missing too, EnvNode stays null and no flag is changed.
                        EnvString = StringTable.StringAt556();
                        strApiMessageConfiguration += StringTable.StringAt553() + EnvString + StringTable.CachedString134();
                        EnvNode = xmlDoc.DocumentElement?.SelectSingleNode(EnvString);
                        if (EnvNode != null)
                        {
                            strApiMessageConfiguration += StringTable.StringAt554();
                        }
                        else
                        {
                            strApiMessageConfiguration += StringTable.StringAt557() + EnvString + StringTable.StringAt558();
                        }
                    }
                }

                // Iterate through everything available to the SDK here and set them if they are set.
                if (EnvNode != null && EnvNode.ChildNodes.Count > 0)
                {
                    if (g_LogDebug)
                    {
                        strApiMessageConfiguration += string.Format(StringTable.StringAt559(), EnvString, EnvNode.ChildNodes.Count);
                    }
                    for (int i = 0; i < EnvNode.ChildNodes.Count; i++)
                    {
                        // Children are applied in document order, so a later element can depend on
                        // one set earlier, as the bV2 flags depend on the debug element.
                        string element = EnvNode.ChildNodes[i].Name;
                        string value = EnvNode.ChildNodes[i].InnerText;
                        int v;
                        // Values may list several numbers separated by commas, spaces or tabs, and
                        // only the first decides the flag. Empty text leaves split empty so
                        // split[0] throws; for the message filter, more than 20 numbers leave the
                        // last part as the unsplit remainder, which fails to parse. Either
                        // exception ends the loop through the catch, keeping the elements already
                        // applied.
                        var split = value.Split(new char[] { ',', ' ', '\t' }, messageFilter.Length, StringSplitOptions.RemoveEmptyEntries);
                        value = split[0];
                        // Values starting with either StringTable prefix are parsed as
                        // hexadecimal, the rest as decimal; text that fails to parse throws and
                        // the outer catch stops the loop.
                        if (value.StartsWith(StringTable.StringAt560()) || value.StartsWith(StringTable.StringAt561()))
                        {
                            // If this value is in hex...
                            v = Convert.ToInt32(value, 16);
                        }
                        else
                        {
                            v = Int32.Parse(value);
                        }
                        // bV is the plain on/off value; bV2 also requires g_LogDebug, so with
                        // debug off the debug-only elements read as false and switch those flags
                        // off.
                        Boolean bV = (v != 0);
                        Boolean bV2 = (bV && g_LogDebug);
                        if (element == StringTable.StringAt562())
                        {
                            g_LogAPI = bV;
                        }
                        else if (element == StringTable.StringAt563())
                        {
                            g_LogCallback = bV;
                        }
                        else if (element == StringTable.StringAt564())
                        {
                            g_LogReceive = bV;
                        }
                        else if (element == StringTable.StringAt565())
                        {
                            g_LogUDP = bV;
                        }
                        else if (element == StringTable.StringAt566())
                        {
                            g_LogTCP = bV;
                        }
                        else if (element == StringTable.StringAt567())
                        {
                            g_LogUSB = bV;
                        }
                        else if (element == StringTable.StringAt568())
                        {
                            g_LogDLL = bV;
                        }
                        else if (element == StringTable.StringAt569())
                        {
                            g_LogPing = bV;
                        }
                        else if (element == StringTable.StringAt570())
                        {
                            g_LogSend = bV;
                        }
                        else if (element == StringTable.StringAt571())
                        {
                            g_LogStatus = bV;
                        }
                        else if (element == StringTable.StringAt572())
                        {
                            g_LogState = bV;
                        }
                        else if (element == StringTable.StringAt573())
                        {
                            g_LogFE = bV;
                        }
                        else if (element == StringTable.StringAt574())
                        {
                            g_LogNetwork = bV;
                        }
                        else if (element == StringTable.StringAt575())
                        {
                            SetLogEvents(bV);
                        }
                        else if (element == StringTable.StringAt576())
                        {
                            SetLogMessages(bV);
                        }
                        else if (element == StringTable.StringAt577())
                        {
                            // Only the exact value 777 turns debug on; any other number, 1
                            // included, turns it off.
                            g_LogDebug = (v == 777);
                        }
                        else if (element == StringTable.StringAt578())
                        {
                            logRequests = bV2;
                        }
                        else if (element == StringTable.StringAt579())
                        {
                            logResponses = bV2;
                        }
                        else if (element == StringTable.StringAt580())
                        {
                            logErrors = bV2;
                        }
                        else if (element == StringTable.StringAt581())
                        {
                            logWarnings = bV2;
                        }
                        else if (element == StringTable.StringAt582())
                        {
                            logInfo = bV2;
                        }
                        else if (element == StringTable.StringAt583())
                        {
                            logVerbose = bV2;
                        }
                        else if (element == StringTable.StringAt584())
                        {
                            logTimings = bV2;
                        }
                        else if (element == StringTable.StringAt585())
                        {
                            // When bV2 holds, all 20 slots are cleared and then filled from the
                            // split parts in order, so 16, 20 gives 16, 20 and eighteen zeros. A
                            // zero first value makes bV2 false and leaves the previous filter
                            // untouched.
                            if (bV2)
                            {
                                for (int l = 0; l < messageFilter.Length; l++)
                                {
                                    messageFilter[l] = 0;
                                    if (l < split.Length)
                                    {
                                        // The (ushort) casts keep the low 16 bits in the default
                                        // unchecked context, so 65,537 is stored as 1.
                                        ushort val;
                                        string str = split[l];
                                        if (str.StartsWith(StringTable.StringAt560()) || str.StartsWith(StringTable.StringAt561()))
                                        {
                                            val = (ushort)Convert.ToInt32(str, 16);
                                        }
                                        else
                                        {
                                            val = (ushort)Int32.Parse(str);
                                        }
                                        messageFilter[l] = val;
                                    }
                                }
                            }
                        }
                        else if (element == StringTable.StringAt586())
                        {
                            g_LogFETrajectory = bV2;
                        }
                        else if (element == StringTable.StringAt587())
                        {
                            g_LogFETrajectoryCSV = bV2;
                        }
                        else
                        {
                            // Unknown element names are reported in the returned text and
                            // otherwise ignored.
                            strApiMessageConfiguration += StringTable.StringAt588() + element + StringTable.StringAt589() + value + StringTable.StringAt590();
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing settings file is only reported; every flag keeps its current value.
                strApiMessageConfiguration += StringTable.StringAt591() + GetLogFilePath() + StringTable.StringAt592();
            }
            catch (Exception ex)
            {
                // Any other failure, such as malformed XML or a bad number, is reported with its
                // message; flags set before the failure stay set.
                strApiMessageConfiguration += StringTable.StringAt593() + ex.Message;
            }

            strApiMessageConfiguration += logConfiguration();
            return strApiMessageConfiguration;
        }

        /// <summary>
        /// Examine the specified folder - if it doesn't exist, create it.
        /// </summary>
        /// <param name="folder"> The folder to examine.</param>
        /// <returns>Returns a status message about the folder. Status could be that it already existed or perhaps it was just created.</returns>
        private static string LogCheckFolder(string folder)
        {
            string strLogCheck = StringTable.CachedString4();
            if (Directory.Exists(folder))
            {
                return StringTable.CachedString4();
            }

            strLogCheck += StringTable.StringAt594() + folder + StringTable.StringAt595();

            DirectoryInfo dir = null;
            try
            {
                // CreateDirectory also creates missing parent folders; a failure is reported in
                // the text rather than thrown, so dir stays null and no success line is added.
                dir = Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                strLogCheck += StringTable.StringAt596() + folder + StringTable.StringAt597() + ex.ToString() + StringTable.CachedString158();
            }

            if (dir != null)
            {
                strLogCheck += StringTable.StringAt596() + folder + StringTable.StringAt598();
            }
            return strLogCheck;
        }

        /// <summary>
        /// Create a log file name based on the current date and time.
        /// </summary>
        /// <returns></returns>
        private static string LogFileNameDateTimeRollover()
        {
            string FileName;
            // The name joins the configuration folder, a prefix, the current local time in a
            // StringTable format and an extension. If a file of that name already exists, the
            // StringTable fallback is returned instead, and logFileStatus takes a zero-length
            // result as no backup name.
            string s = DateTime.Now.ToString(StringTable.StringAt599());
            FileName = Path.Combine(g_ConfigFileFolder, StringTable.StringAt600() + s + StringTable.StringAt601());
            if (!File.Exists(FileName))
            {
                return FileName;
            }
            return StringTable.CachedString4();
        }

        /// <summary>
        /// Generate a text string of size units in kilobytes or Megabytes.
        /// </summary>
        /// <param name="inputBytes"></param>
        /// <returns></returns>
        private static string SizeEngUnits(uint inputBytes, bool showBytes = false)
        {
            float localBytes;
            string strTmp1 = StringTable.CachedString4();
            // Below 1,048,576 bytes the value is divided by 1,024, otherwise by 1,048,576, each
            // with its own unit text: 512,000 gives 500 and 1,572,864 gives 1.5. showBytes picks
            // between two format strings.
            if (inputBytes < kDataMByte)
            {
                localBytes = (float)inputBytes / kDataByte;
                strTmp1 = StringTable.StringAt602();
            }
            else
            {
                localBytes = (float)inputBytes / kDataMByte;
                strTmp1 = StringTable.StringAt603();
            }
            string sTmp2 = StringTable.CachedString4();
            if (showBytes)
            {
                sTmp2 = String.Format(StringTable.StringAt604(), localBytes, strTmp1);
            }
            else
            {
                sTmp2 = String.Format(StringTable.StringAt605(), localBytes, strTmp1);
            }
            return sTmp2;
        }

        /// <summary>
        /// Maintain the log file storage within the maximum capacity given.
        /// </summary>
        /// <returns></returns>
        private static string StorageMaximumExceeded()
        {
            // Sums, sorts and trims the files matching a StringTable pattern in the configuration
            // folder, returning a report that lists every file and what was deleted.
            var LogFolder = new DirectoryInfo(g_ConfigFileFolder);
            FileInfo[] Files = LogFolder.GetFiles(StringTable.StringAt606());
            var ApiMessageStorageMaximumExceededString = StringTable.CachedString4();

            uint FolderSizeBytes = 0;
            foreach (FileInfo File in Files)
            {
                FolderSizeBytes += (uint)File.Length;
            }

            // Sort by name
            var fileComparer = new FileNameComparer();
            // Deletion below runs in ascending name order, so files whose names sort first are
            // removed first.
            Array.Sort(Files, fileComparer);

            string strFileInfoDataOutputMessage = StringTable.StringAt607();

            uint localFolderSizeMaxBytes = g_LogFileStorageMaxMB * kDataMByte;
            // Percentage of the cap: 120 MB of files under a 100 MB cap gives 120.
            var folderSizeBytesPercent = FolderSizeBytes * 100.0f / localFolderSizeMaxBytes;

            var initialVolumeSizeString = SizeEngUnits(FolderSizeBytes);
            var volMaxSizeString = SizeEngUnits(localFolderSizeMaxBytes);

            ApiMessageStorageMaximumExceededString +=
                String.Format(StringTable.StringAt608(), initialVolumeSizeString, volMaxSizeString, folderSizeBytesPercent);

            var bStorageMaximumExceeded = FolderSizeBytes > localFolderSizeMaxBytes;
            if (bStorageMaximumExceeded)
            {
                ApiMessageStorageMaximumExceededString += StringTable.StringAt609();
                ApiMessageStorageMaximumExceededString += StringTable.StringAt610();
                ApiMessageStorageMaximumExceededString += StringTable.StringAt611();
                ApiMessageStorageMaximumExceededString += StringTable.StringAt612();
            }
            else
            {
                ApiMessageStorageMaximumExceededString += StringTable.StringAt610();
                ApiMessageStorageMaximumExceededString += StringTable.StringAt613();
                ApiMessageStorageMaximumExceededString += StringTable.StringAt614();
            }

            // Delete the oldest files while the folder is above its maximum.
            var bFirstDelete = true;
            // Example: with a 100 MB cap and files A of 60 MB, B of 50 MB and C of 10 MB in name
            // order, the total is 120 MB; A is deleted, leaving 60 MB, and B and C are only
            // listed.
            foreach (FileInfo File in Files)
            {
                string localFolderScanString = string.Format(strFileInfoDataOutputMessage, File.Name, SizeEngUnits((uint)File.Length, true));
                ApiMessageStorageMaximumExceededString += StringTable.StringAt588() + localFolderScanString;
                // The running total is checked for each file, so deletion stops as soon as the
                // total falls to the cap or below; every file is listed either way.
                if (FolderSizeBytes > localFolderSizeMaxBytes)
                {
                    if (bFirstDelete)
                    {
                        // The length is read before the delete, after which the file is gone.
                        var FileSizeBytes = (uint)File.Length;
                        try
                        {
                            File.Delete();
                            FolderSizeBytes -= FileSizeBytes;
                            var FolderSizeTmp = SizeEngUnits(FolderSizeBytes);
                            ApiMessageStorageMaximumExceededString += StringTable.StringAt615() + FolderSizeTmp;
                        }
                        catch (Exception ex)
                        {
                            // A failed delete still subtracts the file's size and clears
                            // bFirstDelete, so later files still over the cap are only subtracted
                            // from the total and noted, not deleted.
                            ApiMessageStorageMaximumExceededString += String.Format(StringTable.StringAt616(), ex);
                            FolderSizeBytes -= FileSizeBytes;
                            bFirstDelete = false;
                        }
                    }
                    else
                    {
                        FolderSizeBytes -= (uint)File.Length;
                        ApiMessageStorageMaximumExceededString += StringTable.StringAt617();
                    }
                }
            }
            if (bStorageMaximumExceeded)
            {
                if (!bFirstDelete)
                {
                    ApiMessageStorageMaximumExceededString += StringTable.StringAt618();
                }

                // Recomputed from the reduced total so the closing line shows the size after
                // deletion.
                folderSizeBytesPercent = FolderSizeBytes * 100.0f / localFolderSizeMaxBytes;
                ApiMessageStorageMaximumExceededString += string.Format(StringTable.StringAt619(),
                    SizeEngUnits(FolderSizeBytes), volMaxSizeString, folderSizeBytesPercent);
            }
            ApiMessageStorageMaximumExceededString += StringTable.StringAt610();
            return ApiMessageStorageMaximumExceededString;
        }

        /// <summary>
        /// Log the configuration and the log file state, rolling the log file over when it is full.
        /// </summary>
        /// <returns>True when the log file reached its maximum size.</returns>
        private static bool logFileStatus(string vLogFileFolder)
        {
            // Builds one status text: a full timestamp, then the settings read and applied by
            // logConfigurationProc before the lock is taken, then the folder and size checks.
            string strApiMessageLogFileStatus = GetTimeStamp(true, true, true) + StringTable.StringAt620();
            strApiMessageLogFileStatus += logConfigurationProc();
            strApiMessageLogFileStatus += StringTable.StringAt610();
            bool bRollover = false;

            lock (g_LogLockObject)
            {
                try
                {
                    // Check if the folders are there, attempt to create them if not.
                    if (g_LogConfigFileFolder.Length > 0)
                    {
                        strApiMessageLogFileStatus += LogCheckFolder(g_LogConfigFileFolder);
                    }
                    // The configuration folder, which holds the log file, is checked on every
                    // call; the log-config folder above only when it has characters.
                    strApiMessageLogFileStatus += LogCheckFolder(g_ConfigFileFolder);

                    if (!System.IO.File.Exists(DeviceAPI.LogFileFullPath))
                    {
                        strApiMessageLogFileStatus += StringTable.StringAt621() + DeviceAPI.LogFileFullPath + StringTable.StringAt622();
                    }
                    else
                    {
                        // Check if the file has exceeded a maximum size.
                        lock (g_LogFileLock)
                        {
                            // The size is read under g_LogFileLock so no WriteLog can append
                            // between the measurement and the rename.
                            var FileSize = (uint)new FileInfo(DeviceAPI.LogFileFullPath).Length;
                            uint FileSizeMax = g_LogFileSizeMaxMB * kDataMByte;
                            var FilePercent = (float)FileSize * 100.0f / FileSizeMax;

                            // Rollover happens at or above the cap: a file of exactly 1,048,576
                            // bytes under a 1 MB cap rolls over.
                            bRollover = (FileSize >= FileSizeMax);
                            var strSizeEngUnits = SizeEngUnits(FileSize);
                            var strSizeMaxEngUnits = SizeEngUnits(FileSizeMax);
                            strApiMessageLogFileStatus += String.Format(StringTable.StringAt623(), strSizeEngUnits, strSizeMaxEngUnits, FilePercent);

                            // Perform a log file backup if needed.
                            if (bRollover)
                            {
                                strApiMessageLogFileStatus += StringTable.StringAt624();
                                string LogFileFullPathBackup = LogFileNameDateTimeRollover();
                                if (LogFileFullPathBackup.Length == 0)
                                {
                                    strApiMessageLogFileStatus += StringTable.StringAt625();
                                }
                                else
                                {
                                    strApiMessageLogFileStatus += StringTable.StringAt610();
                                    strApiMessageLogFileStatus += StringTable.StringAt626() + LogFileFullPathBackup;
                                    // The status is written into the old file before the move, so
                                    // the archived file ends with the rollover notice; WriteLog
                                    // re-enters g_LogFileLock on this thread and closes the file
                                    // before File.Move runs.
                                    WriteLog(strApiMessageLogFileStatus + StringTable.StringAt627(), true, false, false, StringTable.CachedString4(), false);
                                    try
                                    {
                                        System.IO.File.Move(DeviceAPI.LogFileFullPath, LogFileFullPathBackup);
                                        // After a successful move, the text passed in by the
                                        // caller is put in front, so the next write, which creates
                                        // a new log file, begins with those lines again.
                                        strApiMessageLogFileStatus = vLogFileFolder + strApiMessageLogFileStatus + StringTable.StringAt628();
                                    }
                                    catch
                                    {
                                        strApiMessageLogFileStatus += StringTable.StringAt629();
                                    }
                                }
                                strApiMessageLogFileStatus += StringTable.StringAt610();
                                // Trimming runs after the move, so the archived file is counted
                                // among the stored logs when it matches the pattern.
                                strApiMessageLogFileStatus += StorageMaximumExceeded();
                                WriteLog(strApiMessageLogFileStatus, true, true, true, StringTable.CachedString4(), false);
                                // Replaced after writing so the full status is not written a
                                // second time below.
                                strApiMessageLogFileStatus = StringTable.CachedString4();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during the checks or the move is appended to the status and
                    // written below instead of being thrown.
                    strApiMessageLogFileStatus += String.Format(StringTable.StringAt630(), ex);
                }
            }

            if (strApiMessageLogFileStatus.Length > 0)
            {
                WriteLog(strApiMessageLogFileStatus, true, true, true, StringTable.CachedString4(), false);
            }
            // True when a rollover was needed, whether or not the rename succeeded.
            return bRollover;
        }

        /// <summary>
        /// Constructor with optional string for folder where the configuration file that the user can modify can be found.
        /// </summary>
        /// <param name="setConfigFileFolder"></param>
        public DeviceAPI(string setConfigFileFolder = null)
        {
            // Later instances only log a notice; they share the statics set up by the first and do
            // not own them, so their finalizers shut nothing down.
            if (g_LogAPIInstantiated)
            {
                WriteLog(StringTable.StringAt631(), true, true, true, StringTable.CachedString4(), false);
            }
            else
            {
                g_LogAPIInstantiated = true;
                ownsSharedState = true;
                if (setConfigFileFolder != null)
                {
                    // Set before logFileStatus so the folder checks, the size check and every
                    // following log line use the caller's folder.
                    ConfigFileFolder = setConfigFileFolder;
                }

                // Arguments run first: the startup line and the getLogDLL details are written, and
                // their returned texts become vLogFileFolder, which logFileStatus puts at the
                // start of a new file after a rollover. The settings file is read inside
                // logFileStatus, after getLogDLL, so g_LogDLL still holds its earlier value when
                // getLogDLL checks it.
                logFileStatus(
                    WriteLog(StringTable.StringAt632(), true, true, true, StringTable.CachedString4(), false) +
                    WriteLog(getLogDLL(), false, false, true, StringTable.CachedString4(), false));

                // The watchdog thread is a background thread with no name, and it runs until
                // shutdown is signalled or the process ends.
                Thread thread = new Thread(new ThreadStart(watchdog)) { IsBackground = true };
                // Started before InitializeODM; its first license check comes about an hour later
                // and runs only when Initialize has set license flag 0.
                thread.Start();

                InitializeODM();

                WriteLog(StringTable.StringAt633(), true, true, true, StringTable.CachedString4(), false);
            }
        }

        static void InitializeODM()
        {
            // Clearing drops any sources added through AddDeviceSource before the first
            // constructor.
            devicesSource.Clear();
            devicesSource.Add(new DefaultDevicesSource());
            devicesSource.Add(new EthernetDevicesSource());
            // Each source gets DeviceFetcher.g_appKey as it is at this moment; Initialize later
            // assigns g_appKey but does not call SetAppKey.
            devicesSource.ForEach(x => x.SetAppKey(DeviceFetcher.g_appKey));

            // The fetcher gets an array copy, so sources added or removed afterwards are not in
            // the array it received.
            deviceFetcher = new DeviceFetcher(devicesSource.ToArray());
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread. On the instance that set up the shared
        /// fetcher and watchdog, it stops them for all instances.
        /// </summary>
        ~DeviceAPI()
        {
            WriteLog(StringTable.StringAt634(), true, true, false, StringTable.CachedString4(), false);
            if (ownsSharedState)
            {
                Shutdown_();
            }
        }

        /// <summary>
        /// Number of log lines after which the date is written again.
        /// </summary>
        public static uint LogDateLineMax
        {
            get
            {
                return g_LogLineDateLineMax;
            }
            set
            {
                // Setting g_LogLine to the new maximum makes the next GetTimeStamp count past it
                // and add the date; a maximum of 1 also switches to the every-message date format.
                WriteLog(string.Format(StringTable.StringAt635(), value), false, false, false, StringTable.CachedString4(), false);
                g_LogLineDateLineMax = value;
                g_LogFlagDefineEveryMessage = (g_LogLineDateLineMax == 1);
                g_LogLine = g_LogLineDateLineMax;
            }
        }

        /// <summary>
        /// Build a timestamp for a log message.
        /// </summary>
        /// <param name="tz">Include the UTC time.</param>
        /// <param name="date">Include the date.</param>
        /// <param name="newline">Start with a new line.</param>
        /// <returns></returns>
        internal static string GetTimeStamp(bool tz = false, bool date = false, bool newline = false)
        {
            DateTime myDateTime = DateTime.Now;
            string str = string.Empty;

            // The first call in the process forces newline, date and UTC regardless of the
            // arguments.
            if (g_LogFlgDefineFirst)
            {
                newline = true;
                date = true;
                tz = true;
            }
            if (newline)
            {
                str += StringTable.StringAt636();
            }
            // Example with a maximum of 50: when the counter goes from 49 to 50 the date is added
            // and the counter restarts at 0; with a maximum of 0 only callers asking for a date
            // get one.
            g_LogLine++;
            if ((LogDateLineMax > 0) && (g_LogLine >= LogDateLineMax))
            {
                date = true;
            }
            if (date)
            {
                g_LogLine = 0;
            }
            string fmt;
            // With tz the UTC time comes first and the local time uses its own format; otherwise
            // the format depends on whether a date is shown and on g_LogFlagDefineEveryMessage.
            if (tz)
            {
                var utcTime = TimeZoneInfo.ConvertTimeToUtc(myDateTime);
                string utcTimeStr = utcTime.ToString(StringTable.StringAt637());
                str += utcTimeStr;
                fmt = StringTable.StringAt638();
            }
            else if (date)
            {
                if (g_LogFlagDefineEveryMessage)
                {
                    fmt = StringTable.StringAt639();
                }
                else
                {
                    fmt = StringTable.StringAt640();
                }
            }
            else
            {
                fmt = StringTable.StringAt641();
            }
            string localTimeStr = myDateTime.ToString(fmt);
            str += localTimeStr;
            if (g_LogFlgDefineFirst)
            {
                g_LogFlgDefineFirst = false;
                // The very first stamp also repeats the local time after a StringTable text.
                str += StringTable.StringAt642() + localTimeStr;
            }
            return str;
        }

        public static string TimeStampString(bool tz = false, bool date = false, bool newline = false)
        {
            return GetTimeStamp(tz, date, newline);
        }

        /// <summary>
        /// Timestamp a string message and log it.
        /// </summary>
        /// <param name="str">String to log / display.</param>
        public static string LogAlways(string str, bool tz = false, bool date = false, bool newline = false, string app = "+App ")
        {
            return WriteLog(str, tz, date, newline, app, false);
        }

        /// <summary>
        /// Log and LogAlways take the same path into WriteLog with the message written as given;
        /// the default app tag already ends in a space, so WriteLog adds no separator to it.
        /// </summary>
        public static string Log(string str, bool tz = false, bool date = false, bool newline = false, string app = "+App ")
        {
            return WriteLog(str, tz, date, newline, app, false);
        }

        /// <summary>
        /// Obscure a text with a key and return it as Base64.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        internal static String EncryptText(String input, String key)
        {
            // Unchecked lets the 64-bit arithmetic wrap. Starting from a fixed seed, each key
            // character c folds into l as l += 43l + (l >> 3) + 8c + (c >> 1), so the result
            // depends on every character and on their order.
            unchecked
            {
                UInt64 l = 6711390098488240128UL;
                int m = 0;
                foreach (char i in key)
                {
                    UInt64 B = l;
                    UInt64 n = (UInt64)i;
                    UInt64 p = (B * 43) + (B >> 3) + (n << 3) + (n >> 1);
                    l += p;
                }
                // When l equals the hash stored by the previous call, it is shifted by a term
                // derived from that hash; because the shifted value is then stored, two
                // consecutive calls with the same key normally use different values of l, so the
                // output depends on the order of calls.
                if (l == g_hformHash)
                {
                    l += g_hformHash * 49 + (g_hformHash >> 5);
                }
                g_hformHash = l;
                // The table index is l modulo the table length, so it lies between 0 and the
                // length minus one.
                m = (int)(l % (ulong)g_hformHashTableLength);
                Byte[] outputString = new Byte[input.Length];
                for (int j = 0; j < input.Length; j++)
                {
                    // Only the low byte of each character is kept, giving one byte per input
                    // character before Base64: a 10-character input becomes 16 Base64 characters.
                    Byte currentByteHere = (Byte)input[j];
                    Byte currentKeyHere = g_byteHashTable[m];
                    m = (int)(l % (ulong)g_hformHashTableLength);
                    Byte xorByte = (Byte)(currentByteHere ^ currentKeyHere);
                    outputString[j] = xorByte;
                }
                return Convert.ToBase64String(outputString);
            }
        }

        /// <summary>
        /// Append a timestamped string to the log file.
        /// </summary>
        /// <param name="vLogString"></param>
        /// <param name="vTz"></param>
        /// <param name="vDate"></param>
        /// <param name="vNewLine"></param>
        /// <param name="vApp"></param>
        /// <param name="vReveal"></param>
        /// <returns></returns>
        internal static string WriteLog(string vLogString, bool vTz = false, bool vDate = false, bool vNewLine = false, string vApp = "", bool vReveal = false)
        {
            // An app tag is given a trailing StringTable separator when its last character is not
            // a space; an empty tag gets nothing.
            if (vApp.Length > 0 && vApp[vApp.Length - 1] != ' ')
            {
                vApp += StringTable.CachedString119();
            }
            string timestampLocal = String.Empty;
            string strLogFileResult = string.Empty;
            try
            {
                timestampLocal = GetTimeStamp(vTz, vDate, vNewLine);
                int execThreadID = Thread.CurrentThread.ManagedThreadId;
                // Each line is the timestamp, the app tag, the formatted thread id and the
                // message, in that order.
                strLogFileResult += String.Format(StringTable.StringAt643(), execThreadID);
                lock (g_LogFileLock)
                {
                    // With vReveal the message is replaced by a StringTable prefix plus
                    // EncryptText output keyed by the last line of the timestamp, the text after
                    // its final newline, which is written on the same log line; the replaced form
                    // is also what WriteLog returns.
                    if (vReveal)
                    {
                        var strLastLine = string.Empty;
                        var posnLastLine = timestampLocal.LastIndexOf('\n');
                        if (posnLastLine != -1)
                        {
                            strLastLine = timestampLocal.Substring(posnLastLine + 1);
                        }
                        else
                        {
                            strLastLine = timestampLocal;
                        }
                        vLogString = StringTable.StringAt644() + EncryptText(vLogString, strLastLine);
                    }
                    string strLogFileResultString = timestampLocal + vApp + strLogFileResult + vLogString;
                    // Long lines advance the date counter too: a 135-character line adds 3.
                    g_LogLine += ((uint)strLogFileResultString.Length / 45);
                    // The file is opened in append mode, created when missing and closed after
                    // each line, so no handle stays open when logFileStatus renames it.
                    using (StreamWriter w = new StreamWriter(DeviceAPI.LogFileFullPath, true))
                    {
                        w.WriteLine(strLogFileResultString);
                    }
                }
            }
            catch
            {
            }
            // Any failure in timestamping or writing is discarded; the message is returned either
            // way, which lets callers reuse the written text.
            return vLogString;
        }

        public static void AddDeviceSource(IDevicesSource source)
        {
            // Changes the list only; the fetcher built by InitializeODM is not rebuilt here.
            devicesSource.Add(source);
        }

        public static void RemoveEthernetDeviceSources()
        {
            // Removes every EthernetDevicesSource, including the one InitializeODM adds.
            devicesSource.RemoveAll(x => x is EthernetDevicesSource);
        }

        public static void RemoveAllSources()
        {
            devicesSource.Clear();
        }

        /// <summary>
        /// Validate the application key for the given module.
        /// </summary>
        public static bool Initialize(string appKey, int module = 0, bool force = false)
        {
            // A null key makes appKey?.Length null, which is not 16, so null and any length other
            // than 16 both throw after logging.
            if (appKey?.Length != 16)
            {
                string errorKey = StringTable.StringAt645();
                WriteLog(errorKey, false, false, false, StringTable.CachedString4(), false);
                throw new Exception(errorKey);
            }
            // Valid modules are 0, 1 and 2, matching g_ModuleNames.
            if (module < 0 || g_ModuleNames.Length <= module)
            {
                string errorModule = string.Format(StringTable.StringAt646(), module);
                WriteLog(errorModule, false, false, false, StringTable.CachedString4(), false);
                throw new Exception(errorModule);
            }
            string moduleName = g_ModuleNames[module];
            // A cached success is returned without revalidation unless force is set; force clears
            // all three flags first, so if validation throws none stays set. For module 0 the test
            // is just flag 0.
            if (g_hformLicense[0] && g_hformLicense[module])
            {
                if (!force)
                {
                    WriteLog(string.Format(StringTable.StringAt647(), moduleName, g_hformLicense[module]), false, false, false, StringTable.CachedString4(), false);
                    return g_hformLicense[module];
                }
                g_hformLicense[0] = false;
                g_hformLicense[1] = false;
                g_hformLicense[2] = false;
                WriteLog(string.Format(StringTable.StringAt648(), module), false, false, false, StringTable.CachedString4(), false);
            }
            WriteLog(StringTable.StringAt649() + moduleName, false, false, false, StringTable.CachedString4(), false);
            LicenseAPI apiLicense = new LicenseAPI();
            // The three flags are set from substrings of the returned text, and all three are
            // overwritten on each call whichever module was asked for.
            string licenseResult = apiLicense.ManagedValidateSDK(appKey);
            g_hformLicense[0] = licenseResult.Contains(StringTable.CachedString131());
            g_hformLicense[1] = licenseResult.Contains(StringTable.CachedString141());
            g_hformLicense[2] = licenseResult.Contains(StringTable.CachedString142());
            // Without the base flag the call throws with the license text; flag 0 is already false
            // then, so device calls are blocked and the watchdog skips revalidation. On success
            // the key is stored where the watchdog reads it.
            if (g_hformLicense[0])
            {
                DeviceFetcher.g_appKey = appKey;
            }
            else
            {
                string errorLicense = StringTable.StringAt650() + licenseResult;
                WriteLog(errorLicense, false, false, false, StringTable.CachedString4(), false);
                throw new Exception(errorLicense);
            }
            WriteLog(string.Format(StringTable.StringAt651(), new object[] {
                g_ModuleNames[0], g_hformLicense[0],
                g_ModuleNames[1], g_hformLicense[1],
                g_ModuleNames[2], g_hformLicense[2],
                sdkReady }), false, false, false, StringTable.CachedString4(), false);
            // Returns the requested module's flag, which may be false even when the base license
            // succeeded.
            return g_hformLicense[module];
        }

        /// <summary>
        /// Re-validate the license every hour until shutdown.
        /// </summary>
        private static void watchdog()
        {
            // Returns at once when another loop is already running.
            if (g_hformwatchdog)
            {
                return;
            }
            g_hformwatchdog = true;
            while (!g_BounceBackShutdown)
            {
                // Sleeping one second at a time lets Shutdown_ end the loop within about a second
                // instead of after a full hour.
                for (int k = 0; k < kAPILogIdleTimeoutSec; k++)
                {
                    if (g_BounceBackShutdown)
                        break;
                    Thread.Sleep(1000);
                }
                if (g_BounceBackShutdown)
                    break;
                // Revalidation runs only while flag 0 is set, so before Initialize succeeds the
                // loop just keeps sleeping.
                if (g_hformLicense[0])
                {
                    WriteLog(StringTable.StringAt652(), false, false, false, StringTable.CachedString4(), false);
                    LicenseAPI apiLicense = new LicenseAPI();
                    // A result without the base marker clears flag 0 and calls Shutdown_, which
                    // stops the fetcher; device calls then throw until Initialize succeeds again.
                    if (!apiLicense.ValidateSDK(DeviceFetcher.g_appKey).Contains(StringTable.CachedString131()))
                    {
                        g_hformLicense[0] = false;
                        Shutdown_();
                        break;
                    }
                }
            }
            // Cleared on exit so the flag shows that no loop is running.
            g_hformwatchdog = false;
        }

        public List<Device> GetDevicesBlock(int timeoutms = 5000)
        {
            if (!g_hformLicense[0])
            {
                throw new Exception(StringTable.StringAt653());
            }
            // Blocks the calling thread on the task; a failure inside it arrives wrapped in an
            // AggregateException.
            return deviceFetcher.getDevicesBlockAsync(timeoutms).Result;
        }

        /// <summary>
        /// Asynchronous function returning the devices found within the timeout.
        /// </summary>
        /// <param name="timeoutms">Timeout value in milliseconds.</param>
        public async Task<List<Device>> GetDevicesAsync(int timeoutms = 5000)
        {
            // Inside an async method this throw is stored in the returned task and surfaces when
            // the caller awaits it, not at the call itself.
            if (!g_hformLicense[0])
            {
                throw new Exception(StringTable.StringAt653());
            }
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await deviceFetcher.getDevicesBlockAsync(timeoutms)
                                .ConfigureAwait(false);
        }

        public void Shutdown()
        {
            // The instance method logs with the date and then does the same as Shutdown_.
            WriteLog(StringTable.StringAt654(), false, true, false, StringTable.CachedString4(), false);
            Shutdown_();
        }

        public static void Shutdown_()
        {
            WriteLog(StringTable.StringAt655(), false, false, false, StringTable.CachedString4(), false);
            // Signals the watchdog before stopping the fetcher; deviceFetcher is set only by
            // InitializeODM, so this needs a constructed DeviceAPI.
            g_BounceBackShutdown = true;
            deviceFetcher.Shutdown();
        }

        public static bool LoggingEnabled
        {
            get
            {
                return true;
            }
            set
            {
                WriteLog(string.Format(StringTable.StringAt656(), value), false, false, false, StringTable.CachedString4(), false);
            }
        }

        public static bool TCPLoggingEnabled
        {
            get
            {
                return g_LogTCP;
            }
            set
            {
                // The change is logged before it is stored, so the message is written even when
                // TCP logging is being turned off.
                WriteLog(string.Format(StringTable.StringAt657(), value), false, false, false, StringTable.CachedString4(), false);
                g_LogTCP = value;
            }
        }

        public static bool SendShots
        {
            get
            {
                // Only the first read is logged; each read returns g_LoggingEnabled, which the
                // internal setter stores after logging.
                if (!g_SendShotsBool)
                {
                    g_SendShotsBool = true;
                    WriteLog(String.Format(StringTable.StringAt658(), g_LoggingEnabled), false, false, false, StringTable.CachedString4(), false);
                }
                return g_LoggingEnabled;
            }
            internal set
            {
                WriteLog(String.Format(StringTable.StringAt659(), value), false, false, false, StringTable.CachedString4(), false);
                g_LoggingEnabled = value;
            }
        }

        #region Get DotNet, Exe, and Dll information for current DeviceAPI object instantiation.

        /// <summary>
        /// Version of .NET of SDK consuming application.
        /// </summary>
        public static string DotNetVersion
        {
            get
            {
                return g_DotNetVersion;
            }

            // Like the other version properties, this is assigned only in getLogDLL and keeps its
            // StringTable default until the first constructor runs it.
            private set
            {
                g_DotNetVersion = value;
            }
        }

        /// <summary>
        /// Path to the EXE consuming the SDK.
        /// </summary>
        public static string ExePath
        {
            get
            {
                return g_ExePath;
            }

            private set
            {
                g_ExePath = value;
            }
        }

        /// <summary>
        /// Version of the EXE consuming the SDK.
        /// </summary>
        public static string ExeVersion
        {
            get
            {
                return g_ExeVersion;
            }

            private set
            {
                g_ExeVersion = value;
            }
        }

        /// <summary>
        /// The path to the SDK DLL.
        /// </summary>
        public static string DllPath
        {
            get
            {
                return g_DllPath;
            }

            private set
            {
                g_DllPath = value;
            }
        }

        /// <summary>
        /// The version of the SDK DLL.
        /// </summary>
        public static string DllVersion
        {
            get
            {
                return g_DllVersion;
            }

            private set
            {
                g_DllVersion = value;
            }
        }

        /// <summary>
        /// This method gets data on the DLL, .NET framework consuming the DLL, and the main EXE built using that.
        /// </summary>
        /// <returns></returns>
        static string getLogDLL()
        {
            string result = String.Empty;
            // Each probe below has its own try, so a failure adds a note and the next probe still
            // runs.
            result += SystemInfo.GetComputerInfo();

            AppDomain localCurrentAppDomain = null;
            try {
                localCurrentAppDomain = AppDomain.CurrentDomain;
            } catch (Exception ex) {
                result += StringTable.StringAt481() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }

            // Try to get the domain "SetupInformation"
            AppDomainSetup ads = null;
            try {
                if (localCurrentAppDomain == null) {
                    result += StringTable.StringAt482();
                } else {
                    ads = localCurrentAppDomain.SetupInformation;
                }
            }
            catch (Exception ex) {
                result += StringTable.StringAt483() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }

            // Try to get the version information from the domain.
            string frameworkClrVersion = StringTable.CachedString4();
            try
            {
                if (ads == null) {
                    result += StringTable.StringAt484();
                } else {
                    frameworkClrVersion = ads.TargetFrameworkName;
                    result += StringTable.StringAt485() + ads.ToString();
                }
            }
            catch (Exception ex) {
                result += StringTable.StringAt486() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }
            try {
                if (frameworkClrVersion == null || frameworkClrVersion.Length == 0) {
                    result += StringTable.StringAt487();
                } else {
                    // Commas and equals signs become spaces, so a value like X,Version=Y is stored
                    // as X Version Y.
                    DotNetVersion = frameworkClrVersion.Replace(',', ' ').Replace('=', ' ');
                    result += DotNetVersion + StringTable.CachedString158();
                }
            }
            catch (Exception ex) {
                result += StringTable.StringAt488() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }

            #region Entry assembly and process
            // Diagnostic information extracted from the application entry assembly
            try
            {
                // GetEntryAssembly can return null, for example when the process was started by
                // unmanaged code; that case is reported instead of used.
                Assembly exeAssembly = Assembly.GetEntryAssembly();

                if (exeAssembly != null)
                {
                    DeviceAPI.ExePath = exeAssembly.Location;
                    DeviceAPI.ExeVersion = exeAssembly.GetName().Version.ToString();
                    result += StringTable.StringAt489() + ExePath + StringTable.StringAt490() + ExeVersion + StringTable.CachedString158();
                }
                else
                {
                    result += StringTable.StringAt491();
                }
            }
            catch (Exception ex)
            {
                result += StringTable.StringAt492() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }

            try
            {
                String OSName = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
                result += StringTable.StringAt493() + OSName + StringTable.CachedString158();
            }
            catch (Exception ex)
            {
                result += StringTable.StringAt493() + Tools.getExceptionInformation(ex) + StringTable.CachedString158();
            }

            // Extracted from the process MainModule.
            try
            {
                var exeProcess = System.Diagnostics.Process.GetCurrentProcess();
                result += StringTable.StringAt494() + exeProcess.ToString() + StringTable.CachedString158();

                var exeProcessModule = exeProcess.MainModule;
                result += StringTable.StringAt495() + exeProcessModule.ToString() + StringTable.CachedString158();
                // These values replace the ones taken from the entry assembly, so when MainModule
                // is readable ExePath and ExeVersion come from the main module file and its
                // product version.
                DeviceAPI.ExePath = exeProcessModule.FileName;
                result += StringTable.StringAt496() + exeProcessModule.FileName + StringTable.CachedString158();
                DeviceAPI.ExeVersion = exeProcessModule.FileVersionInfo.ProductVersion;
                result += StringTable.StringAt489() + ExePath + StringTable.StringAt490() + ExeVersion + StringTable.CachedString158();
            }
            catch
            {
                result += StringTable.StringAt491();
            }
            #endregion

            #region SDK assembly and loaded modules
            // Extract from the currently running Assembly, the DLL assembly.
            try
            {
                System.Reflection.Assembly runningAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                if (runningAssembly != null)
                {
                    DeviceAPI.DllPath = runningAssembly.Location;
                    result += StringTable.StringAt497() + DllPath + StringTable.CachedString158();
                    result += StringTable.StringAt498() + runningAssembly.ToString() + StringTable.CachedString158();
                    result += StringTable.StringAt499() + runningAssembly.GetName().Name + StringTable.CachedString158();
                    result += StringTable.StringAt500() + runningAssembly.GetName().FullName + StringTable.CachedString158();
                    DeviceAPI.DllVersion = runningAssembly.GetName().Version.ToString();
                    result += StringTable.StringAt501() + DllPath + StringTable.StringAt490() + DllVersion + StringTable.CachedString158();
                }
                else
                {
                    result += StringTable.StringAt502();
                }
            }
            catch
            {
                result += StringTable.StringAt502();
            }

            // The module list is added only when g_LogDLL is on; on the first construction this
            // method runs before the settings file is read.
            if (g_LogDLL)
            {
                try
                {
                    result += StringTable.StringAt503();
                    System.Diagnostics.ProcessModuleCollection localModules = System.Diagnostics.Process.GetCurrentProcess().Modules;
                    foreach (System.Diagnostics.ProcessModule localProcessModuleCurrent in localModules)
                    {
                        result += String.Format(StringTable.StringAt504(), localProcessModuleCurrent.ModuleName, localProcessModuleCurrent.FileVersionInfo.ProductVersion);
                    }
                }
                catch (Exception ex2)
                {
                    result += String.Format(StringTable.StringAt505(), ex2);
                }
            }
            #endregion

            #region DeviceAPI type and its assembly
            // Extracted from the DeviceAPI Type
            try
            {
                result += StringTable.CachedString158();
                Type apiType = typeof(DeviceAPI);
                string apiTypeName = apiType.Name;
                result += StringTable.StringAt506() + apiType.ToString() + StringTable.CachedString158();
                result += StringTable.StringAt507() + apiTypeName + StringTable.CachedString158();
                result += StringTable.StringAt508() + apiType.Module.ToString() + StringTable.CachedString158();
                result += StringTable.StringAt509() + apiType.Module.Name + StringTable.CachedString158();

                Assembly apiAssembly = apiType.Assembly;
                var assemblyFullname = apiAssembly.FullName;
                result += StringTable.StringAt510() + assemblyFullname + StringTable.CachedString158();
                result += StringTable.StringAt511() + apiAssembly.ToString() + StringTable.CachedString158();
                string assemblyLocation = apiAssembly.Location;
                result += StringTable.StringAt512() + assemblyLocation + StringTable.CachedString158();
                var filevers = apiAssembly.GetCustomAttributes<AssemblyFileVersionAttribute>();
                string firstFileVersion = StringTable.CachedString4();
                string fileVersion;
                // A fresh enumerator is advanced only to report whether any file-version attribute
                // exists; firstFileVersion then takes the first one, and fileVersion reads it
                // again through a second enumerator.
                result += StringTable.StringAt513() + filevers.GetEnumerator().MoveNext().ToString() + StringTable.CachedString158();
                foreach (AssemblyFileVersionAttribute fv in filevers)
                {
                    firstFileVersion = fv.Version;
                    break;
                }
                result += StringTable.StringAt514() + firstFileVersion + StringTable.CachedString158();
                var versions = filevers.GetEnumerator();
                versions.MoveNext();
                fileVersion = versions.Current.Version;
                result += StringTable.StringAt515() + fileVersion + StringTable.CachedString158();
                result += StringTable.CachedString158();

                result += StringTable.StringAt501() + assemblyLocation + StringTable.StringAt490() + firstFileVersion + StringTable.CachedString119() + fileVersion + StringTable.CachedString158();
            }
            catch (Exception ex)
            {
                // Any failure in this block, including an assembly without a file-version
                // attribute, is reported in the text rather than thrown.
                result += string.Format(StringTable.StringAt505(), ex);
            }
            #endregion
            return result;
        }

        #endregion Get DotNet, Exe, and Dll information for current DeviceAPI object instantiation.

        public static bool RefreshOn
        {
            set
            {
                WriteLog(string.Format(StringTable.StringAt660(), value), false, false, false, StringTable.CachedString4(), false);
                g_Refresh = value;
            }
            get
            {
                return g_Refresh;
            }
        }

        public static int MessageTimeout
        {
            get
            {
                return g_MessageTimeout;
            }
            set
            {
                // Stored in milliseconds as given, after the new value is logged.
                WriteLog(string.Format(StringTable.StringAt661(), value), false, false, false, StringTable.CachedString4(), false);
                g_MessageTimeout = value;
            }
        }

        private class FileNameComparer : IComparer<FileInfo>
        {
            public int Compare(FileInfo f1, FileInfo f2)
            {
                // string.Compare with two arguments uses the current culture's rules, not ordinal
                // order, and this ascending order decides which files StorageMaximumExceeded
                // deletes first.
                return string.Compare(f1.Name, f2.Name);
            }
        }
    }
}
