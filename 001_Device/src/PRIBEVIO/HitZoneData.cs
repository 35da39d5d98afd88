using System.Collections.Generic;

namespace PRIBEVIO
{
    /// <summary>
    /// The two hitting zones of a device, each a list of corner points and a zone size. The sizes
    /// are fields so their X and Y can be set in place.
    /// </summary>
    public class HitZoneData
    {
        public struct PixelPoint
        {
            public ushort X;
            public ushort Y;
        }

        public List<PixelPoint> BallOnlyZonePoints { get; set; } = new List<PixelPoint>();
        public List<PixelPoint> BallAndClubZonePoints { get; set; } = new List<PixelPoint>();
        public PixelPoint BallOnlyZoneDimensions;
        public PixelPoint BallAndClubZoneDimensions;

        /// <summary>
        /// A copy with its own point lists.
        /// </summary>
        public HitZoneData Clone()
        {
            HitZoneData copy = (HitZoneData)MemberwiseClone();
            copy.BallOnlyZonePoints = new List<PixelPoint>(BallOnlyZonePoints);
            copy.BallAndClubZonePoints = new List<PixelPoint>(BallAndClubZonePoints);
            return copy;
        }

        public override string ToString()
        {
            return string.Format("ball only {0}x{1} [{2}] ball and club {3}x{4} [{5}]",
                BallOnlyZoneDimensions.X, BallOnlyZoneDimensions.Y, string.Join(" ", BallOnlyZonePoints.ConvertAll(p => p.X + "," + p.Y)),
                BallAndClubZoneDimensions.X, BallAndClubZoneDimensions.Y, string.Join(" ", BallAndClubZonePoints.ConvertAll(p => p.X + "," + p.Y)));
        }
    }
}
