/*
 * Holds the wind and air conditions for a flight: wind speed in metres per second, wind direction
 * in degrees, temperature in Fahrenheit, pressure in psi and humidity in percent. The constructor
 * defaults give 80 F, 14.696 psi and 70 percent with no wind. The trajectory solver reads
 * temperature, pressure and humidity from this object to compute air density and viscosity.
 */
using System;
using System.Collections.Concurrent;

namespace PRIBEVIO
{
    public class FlightEnvironment
    {

        //
        // All the environmental properties about the simulation
        //
        private double _windSpeedMPS;
        private double _windDir;
        private double _temperatureF;
        private double _pressurePSI;
        private double _humidityPCNT;


        public double WindSpeedMetersPerSec_ { get { return _windSpeedMPS; } set { _windSpeedMPS = value; } }
        public double WindDirDeg_ { get { return _windDir; }set { _windDir = value; } }
        public double AirTempF_ { get { return _temperatureF; }set {_temperatureF = value; } }
        public double AirPressurePsi_ { get { return _pressurePSI; }set { _pressurePSI = value; } }
        public double HumidityPCNT_ { get { return _humidityPCNT; }set { _humidityPCNT = value; } }

        //Constructor for meter per second velocity, temperature in Fahrenheit
        public FlightEnvironment(double windSpeedMPS = 0, double windDirDeg = 0, double temperatureF = 80, double pressurePSI = 14.696, double humidityPCNT = 70.0)
        {
            //Base condition
            WindSpeedMetersPerSec_ = windSpeedMPS;
            WindDirDeg_ = windDirDeg;
            AirTempF_ = temperatureF;
            AirPressurePsi_ = pressurePSI;
            HumidityPCNT_ = humidityPCNT;

            // a fraction is taken as a percentage
            if (HumidityPCNT_ < 1.0)
                HumidityPCNT_ *= 100.0;
        }

        public override string ToString()
        {
            // Wind speed is shown in both units, using the Convert factor, so 10 m/s prints as
            // about 22.37 mph.
            double windMph = WindSpeedMetersPerSec_ * Convert.MeterPerSecondToMilePerHour;
            return string.Format("Wind {0}(M/S) / {1}(MPH) at {2}(Deg) F:{3} PSI:{4} %{5}", WindSpeedMetersPerSec_, windMph, WindDirDeg_, AirTempF_, AirPressurePsi_, HumidityPCNT_);
        }
    }
}
