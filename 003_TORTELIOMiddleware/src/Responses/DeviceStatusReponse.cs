/*
 * Pairs a device's status data with its hit zone data.
 */
namespace TORTELIO.Middleware.Responses;

public class DeviceStatusReponse
{
    public PRIBEVIO.StatusData Status { get; set; }
    public PRIBEVIO.HitZoneData HitZone { get; set; }
}
