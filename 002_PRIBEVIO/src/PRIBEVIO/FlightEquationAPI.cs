using System.Collections.Concurrent;
using BallModels;

namespace PRIBEVIO
{
    public class FlightEquationAPI
    {
        /// <summary>
        /// Initializes with App key.
        /// </summary>
        /// <param name="appKey">
        /// The license key
        /// </param>
        public static void Initialize(string appKey)
        {
            // The key is passed through unchanged.
            FlightEquation.InitializeDevice(appKey, false);
        }
    }
}
