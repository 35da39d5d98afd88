/*
 * Bundles a trajectory's sampled points, its total distance and its shot metrics.
 */
namespace TORTELIO.Middleware.Models.TrajectoryModel;

public class TrajectoryResult
{
    public TrajectoryPoint[] Points { get; set; }

    public double TotalDistance { get; set; }

    public TrajectoryShotMetrics trajectoryShotMetrics { get; set; }
}
