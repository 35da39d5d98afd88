/*
 * Supplies sets of physical constants for each ball type: a diameter, a mass, six lift
 * coefficients, four drag coefficients and a spin damping value. ForBallType builds a fresh
 * instance for the requested type and fills every property from a fixed table. The trajectory
 * solver takes such an instance through its constructor and reads Diameter when it works out the
 * cross-section area. No state is shared between instances, so a caller can adjust a returned
 * preset without affecting any other.
 */
namespace BallModels
{
    // Class to hold temp. ball parameters
    internal class BallParameters
    {
        // Default Ball Params 
        private double _diameter = 0.0;
        /// <summary>
        /// Like _diameter, each of these fields starts at zero, so an instance built with new
        /// rather than ForBallType has zero size and mass until its properties are assigned.
        /// </summary>
        private double _mass = 0.0;
        private double _liftParameter1 = 0.0;
        private double _liftParameter2 = 0.0;
        private double _liftParameter3 = 0.0;
        private double _liftParameter4 = 0.0;
        private double _liftParameter5 = 0.0;
        private double _liftParameter6 = 0.0;
        private double _dragParameter1 = 0.0;
        private double _dragParameter2 = 0.0;
        private double _dragParameter3 = 0.0;
        private double _dragParameter4 = 0.0;
        private double _spinDamp = 0.0;

        // Private ball param value and public get-method for easy access

        public double Diameter { get { return _diameter; } set { _diameter = value; } }
        public double Mass { get { return _mass; } set { _mass = value; } }
        /// <summary>
        /// The lift and drag parameters are plain stored numbers, and this class attaches no
        /// formula to them and checks no range.
        /// </summary>
        public double LiftParameter1 { get { return _liftParameter1; } set { _liftParameter1 = value; } }
        public double LiftParameter2 { get { return _liftParameter2; } set { _liftParameter2 = value; } }
        public double LiftParameter3 { get { return _liftParameter3; } set { _liftParameter3 = value; } }
        public double LiftParameter4 { get { return _liftParameter4; } set { _liftParameter4 = value; } }
        public double LiftParameter5 { get { return _liftParameter5; } set { _liftParameter5 = value; } }
        public double LiftParameter6 { get { return _liftParameter6; } set { _liftParameter6 = value; } }
        public double DragParameter1 { get { return _dragParameter1; } set { _dragParameter1 = value; } }
        public double DragParameter2 { get { return _dragParameter2; } set { _dragParameter2 = value; } }
        public double DragParameter3 { get { return _dragParameter3; } set { _dragParameter3 = value; } }
        public double DragParameter4 { get { return _dragParameter4; } set { _dragParameter4 = value; } }
        public double SpinDamp { get { return _spinDamp; } set { _spinDamp = value; } }



        // Ball type presets.
        public static BallParameters ForBallType(PRIBEVIO.BallType type = PRIBEVIO.BallType.ConsumerGradeGolfball)
        {
            // Only four types have their own case. Any other value, including the default
            // ConsumerGradeGolfball, leaves the switch without returning and gets the regular golf
            // ball set below. Each case returns from inside its own block, so no case falls
            // through to another.
            switch (type)
            {
                //Range Short Flight Golfball
                case PRIBEVIO.BallType.RangeShortFlightGolfball:
                    {
                        BallParameters r = new BallParameters();
                        // Same diameter and mass as the regular golf ball. Only the
                        // fitted coefficients differ.
                        r.Diameter = 0.042672;
                        r.Mass = 0.04592619;
                        r.LiftParameter1 = 0.340693881156895;
                        r.LiftParameter2 = 0.0455582210901875;
                        r.LiftParameter3 = 0.0428486574291343;
                        r.LiftParameter4 = 0.857927454279768;
                        r.LiftParameter5 = 0.0888921613101476;
                        r.LiftParameter6 = 1.37107558233353;
                        r.DragParameter1 = 1.51690594751715;
                        r.DragParameter2 = 0.0410049761644441;
                        r.DragParameter3 = 0.48913341917657;
                        r.DragParameter4 = 0.281324624723394;
                        r.SpinDamp = 2.7312409261226;
                        return r;
                    }

                // Standard Soccer Balls
                case PRIBEVIO.BallType.SoccerBall3:
                    {
                        // Each soccer preset carries its own diameter and mass, unlike the range
                        // ball, so the solver's cross-section area changes with the chosen size:
                        // 0.1821 gives about 0.02604.
                        BallParameters s = new BallParameters();
                        s.Diameter = 0.1821;
                        s.Mass = 0.3;
                        s.LiftParameter1 = 0.413374008750983;
                        s.LiftParameter2 = 0.0919086130591666;
                        s.LiftParameter3 = 1.35794958843853;
                        s.LiftParameter4 = 6.23169169099087;
                        s.LiftParameter5 = 0.0864279392056292;
                        s.LiftParameter6 = 1.34381853304264;
                        s.DragParameter1 = 1.25932586922526;
                        s.DragParameter2 = 0.0493073896575579;
                        s.DragParameter3 = 0.383795225529718;
                        s.DragParameter4 = 0.670874243455125;
                        s.SpinDamp = 0.584353634618872;
                        return s;
                    }

                case PRIBEVIO.BallType.SoccerBall4:
                    {
                        BallParameters se = new BallParameters();
                        se.Diameter = 0.21; //diameter
                        se.Mass = 0.39;
                        se.LiftParameter1 = 0.364887462105645;
                        // Same lift parameter 2 as the range short flight golf ball.
                        se.LiftParameter2 = 0.0455582210901875;
                        se.LiftParameter3 = 0.0464524479767662;
                        se.LiftParameter4 = 0.904619133400392;
                        se.LiftParameter5 = 0.0966072841661363;
                        se.LiftParameter6 = 0.946582182959203;
                        se.DragParameter1 = 1.09600435300415;
                        se.DragParameter2 = 0.0396611358041725;
                        se.DragParameter3 = 0.324461279077888;
                        se.DragParameter4 = 0.184931639403669;
                        se.SpinDamp = 3.1379369574777;
                        return se;
                    }

                case PRIBEVIO.BallType.SoccerBall5:
                    {
                        BallParameters sel = new BallParameters();
                        sel.Diameter = 0.2184;
                        sel.Mass = 0.41;
                        sel.LiftParameter1 = 0.258183561144979;
                        sel.LiftParameter2 = 0.0390541028407271;
                        sel.LiftParameter3 = 0.0376140698852788;
                        // This lift parameter 4 is identical to the range short flight golf
                        // ball's, while the other values in this case match no other preset.
                        sel.LiftParameter4 = 0.857927454279768;
                        sel.LiftParameter5 = 0.0456957931074908;
                        sel.LiftParameter6 = 1.47736398537894;
                        sel.DragParameter1 = 1.09554364432855;
                        sel.DragParameter2 = 0.0144036469133703;
                        sel.DragParameter3 = 0.544838992832912;
                        sel.DragParameter4 = 0.0324701921317436;
                        sel.SpinDamp = 1.72912953384948;
                        return sel;
                    }
            }


            // Regular Golf Ball default
            BallParameters myDefaults = new BallParameters();
            myDefaults.Diameter = 0.042672;
            myDefaults.Mass = 0.04592619;
            myDefaults.LiftParameter1 = 0.49071;
            myDefaults.LiftParameter2 = 0.1208;
            myDefaults.LiftParameter3 = 0.03225;
            myDefaults.LiftParameter4 = 2.5;
            myDefaults.LiftParameter5 = 0.1134;
            myDefaults.LiftParameter6 = 0.92;
            myDefaults.DragParameter1 = 1.02;
            myDefaults.DragParameter2 = 0.073029;
            myDefaults.DragParameter3 = 0.6312;
            myDefaults.DragParameter4 = 0.3963;
            // At 20.0 this is several times larger than the SpinDamp of any case above, which
            // range from about 0.58 to about 3.14.
            myDefaults.SpinDamp = 20.0;// spin decay time constant in seconds
            return myDefaults;
        }
    }
}
