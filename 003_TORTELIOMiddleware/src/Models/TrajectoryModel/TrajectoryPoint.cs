/*
 * One sampled trajectory point, made of a time and X, Y, Z coordinates.
 */
namespace TORTELIO.Middleware.Models.TrajectoryModel;

public class TrajectoryPoint
{
    public double Time { get; set; }

    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }
}
