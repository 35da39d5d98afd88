/*
 * Collects unit conversion factors as constants, mostly in reciprocal pairs, plus two functions
 * that convert temperatures between Celsius and Fahrenheit.
 */
using System;

// Unit Conversion class with contstants, units normalized to mps, m, and radians
namespace PRIBEVIO
{
    public static class Convert
    {
        public const double InchToMeter = 0.0254;
        public const double MeterToInch = 39.37007874015748;
        public const double InchToMm = 25.4;
        public const double MmToInch = 0.03937007874015748;

        public const double FootToInch = 12.0;
        public const double InchToFoot = 0.08333333333333333;
        public const double FootToMeter = 0.30479999999999996;
        public const double MeterToFoot = 3.280839895013124;
        public const double FootToMm = 304.79999999999995;
        public const double MmToFoot = 0.0032808398950131237;

        public const double YardToFoot = 3.0;
        public const double FootToYard = 0.3333333333333333;
        public const double YardToMeter = 0.9143999999999999;
        public const double MeterToYard = 1.093613298337708;
        public const double YardToMm = 914.3999999999999;
        public const double MmToYard = 0.0010936132983377078;

        public const double MilePerHourToMeterPerSecond = 0.44704;
        public const double MeterPerSecondToMilePerHour = 2.2369362920544025;
        /// <summary>
        /// 1013.25 mb times this gives about 14.696 psi, the default pressure in FlightEnvironment.
        /// </summary>
        public const double PressureMbToPsi = 0.014503773800722;
        public const double PsiToPressureMb = 68.94757279999912;

        public const double DegreeToRadian = 0.017453292519943295;
        public const double RadianToDegree = 57.29577951308232;
        public const double GravityMetersPerSecond = 9.80665;

        //Celsius to Fahrenheit
        public static double DegreesCToF(double c)
        {
            // 100 C gives 212 F.
            return (9.0 / 5.0) * c + 32;
        }

        //Fahrenheit to Celsius
        public static double DegreesFToC(double f)
        {
            // 80 F gives about 26.67 C.
            return (5.0 / 9.0) * (f - 32);
        }

    }
}
