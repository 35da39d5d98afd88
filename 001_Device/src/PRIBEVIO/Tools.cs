using System;
using System.Runtime.InteropServices;

namespace PRIBEVIO
{
    internal static class Tools
    {
        /// <summary>
        /// The exception type, message and stack trace, inner exceptions included.
        /// </summary>
        internal static string getExceptionInformation(Exception ex)
        {
            return ex == null ? string.Empty : ex.ToString();
        }
    }

    internal static class SystemInfo
    {
        /// <summary>
        /// One line each for the machine, the operating system and the runtime.
        /// </summary>
        internal static string GetComputerInfo()
        {
            return string.Format("Machine: {0}, {1} processors\nOS: {2} {3}\nRuntime: {4} {5}\n",
                Environment.MachineName, Environment.ProcessorCount, RuntimeInformation.OSDescription,
                RuntimeInformation.OSArchitecture, RuntimeInformation.FrameworkDescription, RuntimeInformation.ProcessArchitecture);
        }
    }
}
