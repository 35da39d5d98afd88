// Stand-in for the licence service that the SDK asks (application key, device validation, shot
// upload). The real service is not available here. This stand-in ALWAYS refuses, on every call,
// in the way each caller takes as a refusal, and it sends nothing anywhere.
using System;
using System.Text;
using App.Text;

namespace PRIBEVIO
{
    internal class LicenseAPI
    {
        private const string Refused = "Licence refused: no licence service is available.";

        /// <summary>
        /// The answer never holds a licence marker, so no module is licensed.
        /// </summary>
        internal string ManagedValidateSDK(string appKey)
        {
            return Refused;
        }

        internal string ValidateSDK(string appKey)
        {
            return Refused;
        }

        /// <summary>
        /// No application key is managed offline.
        /// </summary>
        internal static bool IsOfflineAppKeyManaged(string appKey)
        {
            return false;
        }

        internal bool DeviceKeyExchange(byte[] publicKey, byte[] signature, string certificate, ref string token)
        {
            token = Refused;
            return false;
        }

        internal string PlmValidateDevice(string payload, string token)
        {
            throw new Exception(Refused);
        }

        /// <summary>
        /// The answer carries the validation failure marker that Device.Connect checks for.
        /// </summary>
        internal byte[] ValidateDevice(byte[] payload, string appKey, string name)
        {
            return Encoding.ASCII.GetBytes(StringTable.CachedString283() + Refused);
        }

        /// <summary>
        /// Shots are not uploaded.
        /// </summary>
        internal static void SendData(object shot, Device device, PRIBEVIO.Messaging.VersionData version)
        {
        }
    }
}
