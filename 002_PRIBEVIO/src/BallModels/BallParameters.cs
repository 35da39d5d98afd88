namespace BallModels
{
    // Class to hold temp. ball parameters
    internal class BallParameters
    {
        // Default Ball Params 
        private double _diameter = 0.0;
        private double _radiusOfGyration = 0.0;
        private double _mass = 0.0;
        private double _referenceMass = 0.0;
        private double _inertiaX = 0.0;
        private double _inertiaY = 0.0;
        private double _inertiaZ = 0.0;
        private double _dragCoefficient = 0.0;
        private double _liftCoefficient = 0.0;
        private double _liftSlope = 0.0;
        private double _spinCoefficient = 0.0;
        private double _sideCoefficient = 0.0;
        private double _variance = 0.0;

        // Private ball param value and public get-method for easy access

        public double Diameter { get { return _diameter; } set { _diameter = value; } }
        public double RadiusOfGyration { get { return _radiusOfGyration; } set { _radiusOfGyration = value; } }
        public double Mass { get { return _mass; } set { _mass = value; } }
        public double ReferenceMass { get { return _referenceMass; } set { _referenceMass = value; } }
        public double InertiaX { get { return _inertiaX; } set { _inertiaX = value; } }
        public double InertiaY { get { return _inertiaY; } set { _inertiaY = value; } }
        public double InertiaZ { get { return _inertiaZ; } set { _inertiaZ = value; } }
        public double DragCoefficient { get { return _dragCoefficient; } set { _dragCoefficient = value; } }
        public double LiftCoefficient { get { return _liftCoefficient; } set { _liftCoefficient = value; } }
        public double LiftSlope { get { return _liftSlope; } set { _liftSlope = value; } }
        public double SpinCoefficient { get { return _spinCoefficient; } set { _spinCoefficient = value; } }
        public double SideCoefficient { get { return _sideCoefficient; } set { _sideCoefficient = value; } }
        public double Variance { get { return _variance; } set { _variance = value; } }



        // Ball type presets.
        public static BallParameters ForBallType(PRIBEVIO.BallType type = PRIBEVIO.BallType.ConsumerGradeGolfball)
        {
            switch (type)
            {
                //Range Short Flight Golfball
                case PRIBEVIO.BallType.RangeShortFlightGolfball:
                    {
                        // Every call builds a new instance, so a caller can change the returned
                        // values without affecting later presets.
                        BallParameters r = new BallParameters();
                        // Same diameter and radius of gyration as the regular golf ball. Only the
                        // fitted coefficients differ.
                        r.Diameter = 0.042672;
                        r.RadiusOfGyration = 0.04592619;
                        r.Mass = 0.340693881156895;
                        r.ReferenceMass = 0.0455582210901875;
                        r.InertiaX = 0.0428486574291343;
                        r.InertiaY = 0.857927454279768;
                        r.InertiaZ = 0.0888921613101476;
                        r.DragCoefficient = 1.37107558233353;
                        r.LiftCoefficient = 1.51690594751715;
                        r.LiftSlope = 0.0410049761644441;
                        r.SpinCoefficient = 0.48913341917657;
                        r.SideCoefficient = 0.281324624723394;
                        r.Variance = 2.7312409261226;
                        return r;
                    }

                // Standard Soccer Balls
                case PRIBEVIO.BallType.SoccerBall3:
                    {
                        BallParameters s = new BallParameters();
                        s.Diameter = 0.1821;
                        s.RadiusOfGyration = 0.3;
                        s.Mass = 0.413374008750983;
                        s.ReferenceMass = 0.0919086130591666;
                        s.InertiaX = 1.35794958843853;
                        s.InertiaY = 6.23169169099087;
                        s.InertiaZ = 0.0864279392056292;
                        s.DragCoefficient = 1.34381853304264;
                        s.LiftCoefficient = 1.25932586922526;
                        s.LiftSlope = 0.0493073896575579;
                        s.SpinCoefficient = 0.383795225529718;
                        s.SideCoefficient = 0.670874243455125;
                        s.Variance = 0.584353634618872;
                        return s;
                    }

                case PRIBEVIO.BallType.SoccerBall4:
                    {
                        BallParameters se = new BallParameters();
                        se.Diameter = 0.21; //diameter
                        se.RadiusOfGyration = 0.39;
                        se.Mass = 0.364887462105645;
                        // Same reference mass as the range short flight golf ball.
                        se.ReferenceMass = 0.0455582210901875;
                        se.InertiaX = 0.0464524479767662;
                        se.InertiaY = 0.904619133400392;
                        se.InertiaZ = 0.0966072841661363;
                        se.DragCoefficient = 0.946582182959203;
                        se.LiftCoefficient = 1.09600435300415;
                        se.LiftSlope = 0.0396611358041725;
                        se.SpinCoefficient = 0.324461279077888;
                        se.SideCoefficient = 0.184931639403669;
                        se.Variance = 3.1379369574777;
                        return se;
                    }

                case PRIBEVIO.BallType.SoccerBall5:
                    {
                        BallParameters sel = new BallParameters();
                        sel.Diameter = 0.2184;
                        sel.RadiusOfGyration = 0.41;
                        sel.Mass = 0.258183561144979;
                        sel.ReferenceMass = 0.0390541028407271;
                        sel.InertiaX = 0.0376140698852788;
                        sel.InertiaY = 0.857927454279768;
                        sel.InertiaZ = 0.0456957931074908;
                        sel.DragCoefficient = 1.47736398537894;
                        sel.LiftCoefficient = 1.09554364432855;
                        sel.LiftSlope = 0.0144036469133703;
                        sel.SpinCoefficient = 0.544838992832912;
                        sel.SideCoefficient = 0.0324701921317436;
                        sel.Variance = 1.72912953384948;
                        return sel;
                    }
            }


            // Regular Golf Ball default
            BallParameters myDefaults = new BallParameters();
            // Reached for every type the switch does not return from.
            myDefaults.Diameter = 0.042672;
            myDefaults.RadiusOfGyration = 0.04592619;
            myDefaults.Mass = 0.49071;
            myDefaults.ReferenceMass = 0.1208;
            myDefaults.InertiaX = 0.03225;
            myDefaults.InertiaY = 2.5;
            myDefaults.InertiaZ = 0.1134;
            myDefaults.DragCoefficient = 0.92;
            myDefaults.LiftCoefficient = 1.02;
            myDefaults.LiftSlope = 0.073029;
            myDefaults.SpinCoefficient = 0.6312;
            myDefaults.SideCoefficient = 0.3963;
            myDefaults.Variance = 20.0;// equation variance coef percentage
            return myDefaults;
        }
    }
}
