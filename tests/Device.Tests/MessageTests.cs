using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using Payloads;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Xunit;
using VersionData = PRIBEVIO.Messaging.VersionData;

namespace Device.Tests
{
    /// <summary>
    /// Each family goes from the writer the device side uses, through the bytes, to the reader
    /// the SDK uses.
    /// </summary>
    [Collection("SDK")]
    public class MessageTests
    {
        /// <summary>
        /// Clone gives each reader its own array, so rewriting a message later (as the ping test
        /// does) cannot change bytes already handed to a reader.
        /// </summary>
        private static byte[] Wire(Message message)
        {
            return (byte[])message.Data().Clone();
        }

        [Fact]
        public void ShotMessagesRoundTrip()
        {
            var ball = new BallLaunch { TimeSinceContact_ms = 7, ShotNumber = 3, BallSpeedMPH = 151.5f, LaunchAngleDeg = 11.2f, AzimuthDeg = -1.5f, BackSpinRPM = 2650, SideSpinRPM = -300, LaunchFlags = 5, WorldStartXmm = 1, WorldStartYmm = 2, WorldStartZmm = 3 };
            var launch = new BallLaunchMessage();
            launch.WriteBallLaunch(ball);
            // Every family is written, turned into bytes and read back through the byte-array
            // constructor, so writer and reader must agree on the layout.
            Assert.Equivalent(ball, new BallLaunchMessage(Wire(launch)).ReadBallLaunch());

            var last = new LastBallMessage();
            last.WriteBallLaunch(ball);
            var lastRead = new LastBallMessage(Wire(last)).ReadBallLaunch();
            // The last-ball message does not carry the contact time: 7 is written and 0 comes
            // back, so only the fields it does carry are compared.
            Assert.Equal(0u, lastRead.TimeSinceContact_ms);
            Assert.Equal(ball.LaunchFlags, lastRead.LaunchFlags);
            Assert.Equal(ball.SideSpinRPM, lastRead.SideSpinRPM);

            var spin = new SpinData { TimeSinceContact_ms = 9, ShotNumber = 3, BackSpinRPM = 2700, SideSpinRPM = 120 };
            var spinMessage = new SpinDataMessage2();
            spinMessage.WriteSpinData(spin);
            Assert.Equivalent(spin, new SpinDataMessage2(Wire(spinMessage)).ReadSpinData());

            var club = new ClubData { TimeSinceContactMS = 1, ShotNumber = 3, ClubSpeedMPH = 101, ClubSpeedAtImpactMPH = 100, VerticalPathDeg = -2, HorizontalPathDeg = 1.5f, FaceAngleDeg = 0.5f, LieDeg = 1, LoftDeg = 12, HorizontalImpact_mm = 3, VerticalImpact_mm = -4, FAxisDeg = 2, EffectiveLoftDeg = 13, ClosingRateDegSec = 900 };
            var clubMessage = new ClubDataMessage2();
            clubMessage.WriteClubData(club);
            Assert.Equivalent(club, new ClubDataMessage2(Wire(clubMessage)).ReadClubData());

            var puttLaunch = new PuttBallLaunch { TimeSinceContact_ms = 2, ShotNumber = 4, BallSpeedMPH = 6, LaunchAngleDeg = 1, AzimuthDeg = 0.5f, WorldStartXmm = 7, WorldStartYmm = 8, WorldStartZmm = 9 };
            var puttLaunchMessage = new PuttBallLaunchMessage2();
            puttLaunchMessage.WritePuttBallLaunch(puttLaunch);
            Assert.Equivalent(puttLaunch, new PuttBallLaunchMessage2(Wire(puttLaunchMessage)).ReadPuttBallLaunch());

            var puttBall = new PuttBallData { TimeSinceContact_ms = 2, ShotNumber = 4, BallSpeedMPH = 6, LaunchAngleDeg = 1, LaunchSpinTotalRPM = 50, LaunchSpinAxisDeg = 2, CarryDistance_mm = 40, IdealBallSpinRPM = 60, SkidDistance_mm = 300, FullRollSpinRPM = 70, TotalEstimatedDistance_mm = 3000, AzimuthDeflectionDeg = 0.2f, DecelerationAfterRoll_mpss = 0.6f, StimpFt = 10, TimeToFullRollSec = 0.4f };
            var puttBallMessage = new PuttBallDataMessage2();
            puttBallMessage.WritePuttBallData(puttBall);
            Assert.Equivalent(puttBall, new PuttBallDataMessage2(Wire(puttBallMessage)).ReadPuttBallData());

            var swing = new PuttDownSwingData { TimeSinceContactMS = 1, ShotNumber = 4, ClubSpeedMPH = 5, VerticalPathDeg = 1, HorizontalPathDeg = 2, FaceAngleDeg = 3, LieDeg = 4, LoftDeg = 5, HorizontalImpact_mm = 6, VerticalImpact_mm = 7, ClosingRateDegSec = 8, Algorithm = (PuttDownSwingData.AlgorithmType)2 };
            var swingMessage = new PuttDownSwingMessage();
            swingMessage.WriteSwingData(swing);
            Assert.Equivalent(swing, new PuttDownSwingMessage(Wire(swingMessage)).ReadSwingData());
        }

        [Fact]
        public void DeviceStateMessagesRoundTrip()
        {
            // Two ball points make the list length part of the round trip, not only one fixed
            // entry.
            var status = new StatusData { Status = StatusData.BallStatus.LockedOnBall, Handedness = StatusData.ShotDirection.LeftHanded, BallClubMode = StatusData.ClubMode.BallAndClub, PuttingMode = StatusData.PuttMode.Enabled, SpeedTrainingMode = true, Balls = new List<HitZoneData.PixelPoint> { new HitZoneData.PixelPoint { X = 10, Y = 20 }, new HitZoneData.PixelPoint { X = 30, Y = 40 } } };
            var statusMessage = new StatusMessage();
            statusMessage.WriteStatus(status);
            Assert.Equivalent(status, new StatusMessage(Wire(statusMessage)).GetStatus());

            var zone = new HitZoneData();
            zone.BallOnlyZoneDimensions.X = 640;
            zone.BallOnlyZoneDimensions.Y = 480;
            zone.BallAndClubZoneDimensions.X = 320;
            zone.BallAndClubZoneDimensions.Y = 240;
            // Four ball-only points (X 0, 10, 20, 30) and five ball-and-club points (X 0, 7, 14,
            // 21, 28), so each list keeps its own count and they cannot be read with a shared
            // length.
            for (ushort i = 0; i < 5; i++)
            {
                if (i < 4)
                {
                    zone.BallOnlyZonePoints.Add(new HitZoneData.PixelPoint { X = (ushort)(i * 10), Y = (ushort)(i + 1) });
                }
                zone.BallAndClubZonePoints.Add(new HitZoneData.PixelPoint { X = (ushort)(i * 7), Y = (ushort)(i + 2) });
            }
            var zoneMessage = new HitZoneReader();
            zoneMessage.SetHitZone(zone);
            Assert.Equivalent(zone, new HitZoneReader(Wire(zoneMessage)).GetHitZone());

            var altimeter = new AltimeterData { AltitudeFt = 5280, PressureMbar = 840, TemperatureDegC = 21.5f, BarometerEnabled = 1, BarometerRawData = true };
            var altimeterMessage = new AltimeterMessage();
            altimeterMessage.WriteAltimeterData(altimeter);
            Assert.Equivalent(altimeter, new AltimeterMessage(Wire(altimeterMessage)).ReadAltimeterData());

            // 260 does not fit in a byte and 0x01020304 has four different bytes, so a narrow
            // field or a swapped byte order fails the comparison.
            var version = new VersionData(2, 3, 260, 5) { FirmwareSpare1 = 3, FirmwareSpare2 = 0x01020304, FirmwareSpare3 = 9 };
            var versionMessage = new VersionDataResponse();
            versionMessage.WriteVersion(version);
            Assert.Equivalent(version, new VersionDataResponse(Wire(versionMessage)).ReadVersion());

            var info = new DeviceInfo { Name = "Range 4", Serial = "SN123456", Model = "M1", Date = "2024-1-2", Hardware = "96" };
            var infoMessage = new DeviceInfoMessage();
            infoMessage.WriteDeviceInfo(info);
            var infoRead = new DeviceInfoMessage(Wire(infoMessage)).ReadDeviceInfo();
            // Strings come back with trailing NUL padding, so they are trimmed before being
            // compared with what was written.
            Assert.Equal(new[] { info.Name, info.Serial, info.Model, info.Date, info.Hardware }, new[] { infoRead.Name, infoRead.Serial, infoRead.Model, infoRead.Date, infoRead.Hardware }.Select(s => s.TrimEnd('\0')));
        }

        [Fact]
        public void TrackingStatusPairsTrialCountsWithModes()
        {
            var reply = new TrackingStatusReader();
            // A default reader supplies 19 bytes, ending after the trial mask at offset 15; the 4
            // extra bytes hold two ushort counts at 19 and 21.
            var header = reply.Data();
            var bytes = new byte[header.Length + 4];
            header.CopyTo(bytes, 0);
            // The size field at offset 2 counts only the bytes after the 6-byte header.
            Message.SetField((uint)(bytes.Length - 6), bytes, 2);
            bytes[6] = (byte)TrackingMode.Track;
            // Mask 7 sets bits 0 to 2, which the assertions read as Seek, Reacquire and Track.
            Message.SetField(7u, bytes, 7);
            // Mask 5 sets bits 0 and 2, so Seek and Track are enabled.
            Message.SetField(5u, bytes, 11);
            // The trial mask names the modes, and the counts that follow are paired with them in
            // bit order: 3 goes to Seek, 8 to Track.
            Message.SetField(5u, bytes, 15);
            Message.SetField((ushort)3, bytes, 19);
            Message.SetField((ushort)8, bytes, 21);
            var status = new TrackingStatusReader(bytes).GetTrackingStatus();
            Assert.Equal(TrackingMode.Track, status.CurrentTrackingMode);
            Assert.Equal(new[] { TrackingMode.Seek, TrackingMode.Reacquire, TrackingMode.Track }, status.SupportedTrackingModes);
            Assert.Equal(new[] { TrackingMode.Seek, TrackingMode.Track }, status.EnabledTrackingModes);
            Assert.Equivalent(new[] { new TrialStatus(TrackingMode.Seek, 3), new TrialStatus(TrackingMode.Track, 8) }, status.TrialStatuses);

            // One count short: only the first trial mode gets a count.
            Assert.Single(new TrackingStatusReader(bytes[..21]).GetTrackingStatus().TrialStatuses);
        }

        [Fact]
        public void RequestAndReplyMessagesRoundTrip()
        {
            var ping = new PingRequest2();
            var pong = new PingMessage();
            // A reply is valid only when it carries the bitwise complement of the request token.
            pong.WriteToken(~new PingRequest2(Wire(ping)).ReadPingToken());
            Assert.True(new PingMessage(Wire(pong)).IsPingValid());
            // Echoing the token unchanged is rejected.
            pong.WriteToken(new PingRequest2(Wire(ping)).ReadPingToken());
            Assert.False(new PingMessage(Wire(pong)).IsPingValid());

            var unlock = new RawResponse();
            unlock.WriteState(true, true, 12.5f);
            var unlocked = new RawResponse(Wire(unlock));
            Assert.Equal((true, true, 12.5f), (unlocked.Accepted(), unlocked.Confirmed(), unlocked.Angle()));

            // Both values are checked, so a field that always reads one fixed value fails on one
            // of them.
            foreach (bool right in new[] { true, false })
            {
                var hand = new HandednessReader();
                hand.SetHandedness(right);
                Assert.Equal(right, new HandednessReader(Wire(hand)).GetHandedness());
                var change = new HandednessChangeMessage();
                change.SetHandedness(right);
                Assert.Equal(right, new HandednessChangeMessage(Wire(change)).GetHandedness());
                var setHand = new HandednessMessage { RightHanded = right };
                Assert.Equal(right, new HandednessMessage(Wire(setHand)).RightHanded);

                var putting = new GetPuttingModeResponseMessage();
                putting.SetPuttingMode(right);
                Assert.Equal(right, new GetPuttingModeResponseMessage(Wire(putting)).GetPuttingMode());
                var setPutting = new SetPuttingModeRequest();
                setPutting.SetPuttingMode(right);
                Assert.Equal(right, new SetPuttingModeRequest(Wire(setPutting)).GetPuttingMode());

                var setClub = new SetClubModeRequest();
                setClub.SetClubMode(right);
                Assert.Equal(right, new SetClubModeRequest(Wire(setClub)).GetClubMode());
            }

            var puttingReply = new SetPuttingModeReader();
            puttingReply.SetResponseCode(7);
            Assert.Equal(7u, new SetPuttingModeReader(Wire(puttingReply)).GetResponseCode());

            // ModeAlreadySet counts as success and DeviceBusy does not.
            foreach (var (code, success) in new[] { (Response.Success, true), (Response.ModeAlreadySet, true), (Response.DeviceBusy, false) })
            {
                var clubReply = new SetClubModeReader();
                clubReply.SetResponseCode((uint)code);
                Assert.Equal(success, new SetClubModeReader(Wire(clubReply)).IsSuccess());
            }

            foreach (var mode in new[] { SleepMode.SleepModeOffAndPeripheralsPoweredOn, SleepMode.SleepModeOnAndTrackerPoweredDown })
            {
                var sleep = new SetSleepModeRequest { SleepMode = mode };
                Assert.Equal(mode, new SetSleepModeRequest(Wire(sleep)).SleepMode);
            }
        }

        [Fact]
        public void HeaderRules()
        {
            // The header is 6 bytes: a 46-byte payload gives 52 bytes, and the size field holds
            // 46.
            var message = new Message(Messages.GetStatusResponse, 46);
            Assert.Equal(52, message.Data().Length);
            Assert.Equal(Messages.GetStatusResponse, Message.TypeFromHeader(message.Data(), 0));
            Assert.Equal(46u, Message.SizeFromHeader(message.Data(), 0));
            Assert.False(message.IsEncrypted());
            message.SetEncrypted();
            // Setting the encrypted flag changes the type read from the header, and clearing it
            // gives back the plain type.
            Assert.Equal((Messages)0x9222, message.TypeFromHeader());
            Assert.True(message.IsEncrypted());
            message.ClearEncrypted();
            Assert.Equal(Messages.GetStatusResponse, message.TypeFromHeader());
            Assert.True(Message.IsEncrypted(Messages.StatusChangedMessageEnc));
            Assert.False(Message.IsEncrypted(Messages.MultiPacket));
            // A buffer too short for a header gives InvalidMessage instead of an exception.
            Assert.Equal(Messages.InvalidMessage, Message.TypeFromHeader(new byte[1], 0));
        }
    }
}
