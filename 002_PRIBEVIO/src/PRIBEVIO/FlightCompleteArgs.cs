using System;

namespace PRIBEVIO
{
    /// <summary>
    /// This class contains basic summary data about the ball flight data that was 
    /// captured by the ball launch
    /// </summary>
    public class FlightCompleteArgs : EventArgs
    {
        private bool _hasSpin;

        /// <summary>
        /// Constructor for the class
        /// </summary>
        /// <param name="hasSpin">Indicates whether the launch condition included spin information</param>
        public FlightCompleteArgs(bool hasSpin)
        {
            // Set only here, so the value is fixed once the event args are built.
            HasSpin = hasSpin;
        }

        /// <summary>
        /// Indicates whether the launch condition included spin information
        /// </summary>
        public bool HasSpin
        {
            get { return _hasSpin; }
            private set { _hasSpin = value; }
        }
    }
}
