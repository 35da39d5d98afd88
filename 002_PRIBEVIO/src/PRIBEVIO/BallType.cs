namespace PRIBEVIO
{
    /// <summary>
    /// Selects the ball parameters and the flight model: the range ball flies through
    /// TrajectorySimulator, the others through WindSpinModel.
    /// </summary>
    public enum BallType
    {
        ConsumerGradeGolfball,
        RangeShortFlightGolfball,
        SoccerBall3,
        SoccerBall4,
        SoccerBall5
    }
}
