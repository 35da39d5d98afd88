/*
 * Decodes and encodes a 60-byte payload holding two hit zones, ball-only then ball-and-club. Each
 * zone is a flag byte, a point-count byte, two 16-bit words, an X/Y dimension pair and five 16-bit
 * point slots. The byte-array constructor parses straight into the cached hitZone, which
 * GetHitZone returns. SetHitZone replaces that cache and rewrites the buffer in the same layout.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;
using System.Collections.Generic;

namespace Payloads
{
    internal class HitZoneReader : Message
    {
        public const Messages MessageId = Messages.GetHitZoneResponse;

        /// <summary>
        /// Two zones of 30 bytes each: 1 + 1 + 2 + 2 + 4 bytes for the header and dimensions, plus
        /// 5 points of 4 bytes.
        /// </summary>
        public const uint PayloadLength = 60u;

        private HitZoneData hitZone;

        public HitZoneReader() : this(null)
        {
            Initialize(Messages.GetHitZoneResponse, PayloadLength);
        }

        public HitZoneReader(byte[] data) : base(data, 0)
        {
            hitZone = new HitZoneData
            {
                BallOnlyZonePoints = new List<HitZoneData.PixelPoint>(),
                BallAndClubZonePoints = new List<HitZoneData.PixelPoint>()
            };
            // Null input, as from the parameterless constructor, or anything shorter than 6 + 60
            // bytes leaves the zone with the empty lists set above and default dimensions.
            if (data == null || data.Length < 66)
            {
                return;
            }
            int offset = 6;
            // The first byte of each zone and the two 16-bit words after the count are read past
            // but not kept.
            _ = _buffer[offset];
            offset++;
            byte count = _buffer[offset];
            offset++;
            _ = ToUInt16(offset);
            offset += 2;
            _ = ToUInt16(offset);
            offset += 2;
            hitZone.BallOnlyZoneDimensions.X = ToUInt16(offset);
            offset += 2;
            hitZone.BallOnlyZoneDimensions.Y = ToUInt16(offset);
            offset += 2;
            hitZone.BallOnlyZonePoints = new List<HitZoneData.PixelPoint>();
            // All five slots are always consumed, so the second zone starts at byte 36, but only
            // the first count points are kept; with count 3, slots 4 and 5 are skipped.
            for (int i = 0; i < 5; i++)
            {
                HitZoneData.PixelPoint item = default(HitZoneData.PixelPoint);
                item.X = ToUInt16(offset);
                offset += 2;
                item.Y = ToUInt16(offset);
                offset += 2;
                if (i < count)
                {
                    hitZone.BallOnlyZonePoints.Add(item);
                }
            }
            _ = _buffer[offset];
            offset++;
            count = _buffer[offset];
            offset++;
            _ = ToUInt16(offset);
            offset += 2;
            _ = ToUInt16(offset);
            offset += 2;
            hitZone.BallAndClubZoneDimensions = default(HitZoneData.PixelPoint);
            hitZone.BallAndClubZoneDimensions.X = ToUInt16(offset);
            offset += 2;
            hitZone.BallAndClubZoneDimensions.Y = ToUInt16(offset);
            offset += 2;
            hitZone.BallAndClubZonePoints = new List<HitZoneData.PixelPoint>();
            // The second zone reads exactly count points rather than all five slots.
            for (int j = 0; j < count; j++)
            {
                HitZoneData.PixelPoint item2 = default(HitZoneData.PixelPoint);
                item2.X = ToUInt16(offset);
                offset += 2;
                item2.Y = ToUInt16(offset);
                offset += 2;
                if (j < count)
                {
                    hitZone.BallAndClubZonePoints.Add(item2);
                }
            }
        }

        public HitZoneData GetHitZone()
        {
            return hitZone;
        }

        public void SetHitZone(HitZoneData zone)
        {
            // The cache is replaced first, so GetHitZone returns the given object whatever the
            // buffer holds.
            hitZone = zone;
            int offset = 6;
            int fieldSize = 1;
            _buffer[offset] = 0;
            offset += fieldSize;
            // The count bytes are written as the constants 4 and 5, not taken from the list sizes.
            _buffer[offset] = 4;
            offset += fieldSize;
            fieldSize = 2;
            SetField(0, offset);
            offset += fieldSize;
            SetField(0, offset);
            offset += fieldSize;
            SetField(zone.BallOnlyZoneDimensions.X, offset);
            offset += fieldSize;
            SetField(zone.BallOnlyZoneDimensions.Y, offset);
            offset += fieldSize;
            for (int i = 0; i < 5; i++)
            {
                // Missing points pad the five slots with zeros; with two points, slots 3 to 5 are
                // written as (0, 0).
                SetField(i >= zone.BallOnlyZonePoints.Count ? ((ushort)0) : zone.BallOnlyZonePoints[i].X, offset);
                offset += fieldSize;
                SetField(i >= zone.BallOnlyZonePoints.Count ? ((ushort)0) : zone.BallOnlyZonePoints[i].Y, offset);
                offset += fieldSize;
            }
            fieldSize = 1;
            _buffer[offset] = 1;
            offset += fieldSize;
            _buffer[offset] = 5;
            offset += fieldSize;
            fieldSize = 2;
            SetField(0, offset);
            offset += fieldSize;
            SetField(0, offset);
            offset += fieldSize;
            SetField(zone.BallAndClubZoneDimensions.X, offset);
            offset += fieldSize;
            SetField(zone.BallAndClubZoneDimensions.Y, offset);
            offset += fieldSize;
            for (int j = 0; j < 5; j++)
            {
                SetField(j >= zone.BallAndClubZonePoints.Count ? ((ushort)0) : zone.BallAndClubZonePoints[j].X, offset);
                offset += fieldSize;
                SetField(j >= zone.BallAndClubZonePoints.Count ? ((ushort)0) : zone.BallAndClubZonePoints[j].Y, offset);
                offset += fieldSize;
            }
        }
    }
}
