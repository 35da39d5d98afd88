/*
 * Holds a four-part firmware version (major, minor, release and build) plus three spare 32-bit
 * words, and gives it value semantics. The ordering operators compare the four parts in order from
 * major down to build. ==, !=, Equals and GetHashCode use the same four parts, so the spare words
 * never affect comparison, equality or hashing. The spare words only matter for display: ToString
 * can read flag bits from FirmwareSpare1 and, in detail mode, appends FirmwareSpare2 and
 * FirmwareSpare3 after FormatVersion turns each into a dotted byte quad.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIBEVIO.Messaging
{
    /// <summary>
    /// Class thats provides support for version number comparison
    /// </summary>
    public class VersionData
    {
        private UInt32 _Major;
        private UInt32 _Minor;
        private UInt32 _Release;
        private UInt32 _Build;
        /// <summary>
        /// The constructor does not set the spare fields, so they stay 0 until their property
        /// setters are called.
        /// </summary>
        private UInt32 _Spare1;
        private UInt32 _Spare2;
        private UInt32 _Spare3;

        /// <summary>
        /// Constructor takes the four read ten byte numbers used by all versions
        /// </summary>
        /// <param name="major">Firmware major version</param>
        /// <param name="minor">Firmware minor version</param>
        /// <param name="release">Firmware release version</param>
        /// <param name="build">Firmware build version</param>

        public VersionData(UInt32 major=0, UInt32 minor=0, UInt32 release=0, UInt32 build=0)
        {
            // With no arguments every part is 0, giving 0.0.0.0.
            FirmwareMajorNumber = major;
            FirmwareMinorNumber = minor;
            FirmwareReleaseNumber = release;
            FirmwareBuildNumber = build;
        }

        /// <summary>
        /// First part of the version number
        /// </summary>
        public UInt32 FirmwareMajorNumber
        {
            get { return this._Major; }
            set { this._Major = value; }
        }

        /// <summary>
        /// Second part of the version number
        /// </summary>
        public UInt32 FirmwareMinorNumber
        {
            get { return this._Minor; }
            set { this._Minor = value; }
        }

        /// <summary>
        /// Third part of the version number
        /// </summary>
        public UInt32 FirmwareReleaseNumber
        {
            get { return this._Release; }
            set { this._Release = value; }
        }

        /// <summary>
        /// Fouth part of the version number
        /// </summary>
        public UInt32 FirmwareBuildNumber
        {
            get { return this._Build; }
            set { this._Build = value; }
        }

        /// <summary>
        /// up to four byte characters of extra information about the firmware func/model etc
        /// </summary>
        public UInt32 FirmwareSpare1
        {
            // When ToString is called with isNewFormat true, it reads bits 0 and 1 of this value
            // as display flags and ignores the other bits.
            get { return this._Spare1; }
            set { this._Spare1 = value; }
        }
        /// <summary>
        /// up to four byte characters of extra information about the firmware control board
        /// </summary>
        public UInt32 FirmwareSpare2
        {
            // When nonzero, detailed ToString appends this value after the control board label,
            // formatted by FormatVersion.
            get { return this._Spare2; }
            set { this._Spare2 = value; }
        }

        /// <summary>
        /// up to four byte characters of extra information about the firmware display board
        /// </summary>
        public UInt32 FirmwareSpare3
        {
            // When nonzero, detailed ToString appends this value after the display board label.
            get { return this._Spare3; }
            set { this._Spare3 = value; }
        }

        /// <summary>
        /// Splits the word into its four bytes, most significant first, and joins them with dots;
        /// for example 0x0102030A gives 1.2.3.10. Each printed part is therefore 0 to 255, unlike
        /// the main version parts, which are printed as full 32-bit values.
        /// </summary>
        internal static string FormatVersion(uint value)
        {
            byte top = (byte)((value >> 24) & 0xff);
            byte mid1 = (byte)((value >> 16) & 0xff);
            byte mid2 = (byte)((value >> 8) & 0xff);
            byte bottom = (byte)((value >> 0) & 0xff);
            return string.Format("{0}.{1}.{2}.{3}", top, mid1, mid2, bottom);
        }

        /// <summary>
        /// test for v1 earlier than v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator <(VersionData v1, VersionData v2)
        {
            if (v1.FirmwareMajorNumber < v2.FirmwareMajorNumber)
            {
                return true;
            }

            if (v1.FirmwareMajorNumber > v2.FirmwareMajorNumber)
            {
                return false;
            }

            if (v1.FirmwareMinorNumber < v2.FirmwareMinorNumber)
            {
                return true;
            }

            if (v1.FirmwareMinorNumber > v2.FirmwareMinorNumber)
            {
                return false;
            }

            if (v1.FirmwareReleaseNumber < v2.FirmwareReleaseNumber)
            {
                return true;
            }

            if (v1.FirmwareReleaseNumber > v2.FirmwareReleaseNumber)
            {
                return false;
            }

            if (v1.FirmwareBuildNumber < v2.FirmwareBuildNumber)
            {
                return true;
            }

            // Reached when all four parts are equal, so equal versions are not earlier.
            return false;
        }

        /// <summary>
        /// test for v1 LATER than v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator >(VersionData v1, VersionData v2)
        {
            // Mirror of <: the first differing part decides, equal versions give false, and both
            // operands must be non-null.
            if (v1.FirmwareMajorNumber > v2.FirmwareMajorNumber)
            {
                return true;
            }

            if (v1.FirmwareMajorNumber < v2.FirmwareMajorNumber)
            {
                return false;
            }

            if (v1.FirmwareMinorNumber > v2.FirmwareMinorNumber)
            {
                return true;
            }

            if (v1.FirmwareMinorNumber < v2.FirmwareMinorNumber)
            {
                return false;
            }

            if (v1.FirmwareReleaseNumber > v2.FirmwareReleaseNumber)
            {
                return true;
            }

            if (v1.FirmwareReleaseNumber < v2.FirmwareReleaseNumber)
            {
                return false;
            }

            if (v1.FirmwareBuildNumber > v2.FirmwareBuildNumber)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// test for v1 earlier than or equal to v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator <=(VersionData v1, VersionData v2)
        {
            // Same walk as <, but the last step uses <= on build, so fully equal versions return
            // true; for non-null operands the result is the negation of >.
            if (v1.FirmwareMajorNumber < v2.FirmwareMajorNumber)
            {
                return true;
            }

            if (v1.FirmwareMajorNumber > v2.FirmwareMajorNumber)
            {
                return false;
            }

            if (v1.FirmwareMinorNumber < v2.FirmwareMinorNumber)
            {
                return true;
            }

            if (v1.FirmwareMinorNumber > v2.FirmwareMinorNumber)
            {
                return false;
            }

            if (v1.FirmwareReleaseNumber < v2.FirmwareReleaseNumber)
            {
                return true;
            }

            if (v1.FirmwareReleaseNumber > v2.FirmwareReleaseNumber)
            {
                return false;
            }

            if (v1.FirmwareBuildNumber <=  v2.FirmwareBuildNumber)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// test for v1 LATER than or equal to v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator >=(VersionData v1, VersionData v2)
        {
            if (v1.FirmwareMajorNumber > v2.FirmwareMajorNumber)
            {
                return true;
            }

            if (v1.FirmwareMajorNumber < v2.FirmwareMajorNumber)
            {
                return false;
            }

            if (v1.FirmwareMinorNumber > v2.FirmwareMinorNumber)
            {
                return true;
            }

            if (v1.FirmwareMinorNumber < v2.FirmwareMinorNumber)
            {
                return false;
            }

            if (v1.FirmwareReleaseNumber > v2.FirmwareReleaseNumber)
            {
                return true;
            }

            if (v1.FirmwareReleaseNumber < v2.FirmwareReleaseNumber)
            {
                return false;
            }

            // Using >= on build makes equal versions return true; for non-null operands the result
            // is the negation of <.
            if (v1.FirmwareBuildNumber >= v2.FirmwareBuildNumber)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// test for v1 exactly equals to v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator ==(VersionData v1, VersionData v2)
        {          
            // The object casts compare references with null; comparing the operands directly would
            // call this operator again and recurse. Two nulls are equal, and a null is unequal to
            // any instance.
            if ((object)v1 == null && (object)v2 == null)
            {
                return true;
            }
            if ((object)v1 == null)
            {
                return false;
            }
            if ((object)v2 == null)
            {
                return false;
            }

            // Only the four version parts are compared, so instances that differ only in spare
            // words are equal.
            if (v1.FirmwareMajorNumber != v2.FirmwareMajorNumber)
            {
                return false;
            }

            if (v1.FirmwareMinorNumber != v2.FirmwareMinorNumber)
            {
                return false;
            }

            if (v1.FirmwareReleaseNumber != v2.FirmwareReleaseNumber)
            {
                return false;
            }

            if (v1.FirmwareBuildNumber != v2.FirmwareBuildNumber)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// test for v1 not equal to v2 
        /// </summary>
        /// <param name="v1">Version 1</param>
        /// <param name="v2">Version 2</param>
        public static bool operator !=(VersionData v1, VersionData v2)
        {
            // Exactly one null operand means unequal; past this check, a null v1 implies both are
            // null, which counts as equal.
            if (((object)v1 == null) ^ ((object)v2 == null))
            {
                return true;
            }

            if ((object)v1 == null)
            {
                return false;
            }
 
            if ((object)v2 == null)
            {
                return false;
            }

            // Any differing version part makes them unequal, and the spare words are ignored,
            // matching ==.
            if (v1.FirmwareMajorNumber != v2.FirmwareMajorNumber)
            {
                return true;
            }

            if (v1.FirmwareMinorNumber != v2.FirmwareMinorNumber)
            {
                return true;
            }

            if (v1.FirmwareReleaseNumber != v2.FirmwareReleaseNumber)
            {
                return true;
            }

            if (v1.FirmwareBuildNumber != v2.FirmwareBuildNumber)
            {
                return true;
            }

            return false;
        }


        public override bool Equals(object obj)
        {         
            // An argument that is not a VersionData becomes null through as, and the typed
            // overload then returns false.
            return Equals(obj as VersionData);
        }

        public bool Equals(VersionData other)
        {
            // Compares the same four fields as ==, so Equals and the operator agree for non-null
            // values.
            return (object)other != null &&
                   FirmwareMajorNumber == other.FirmwareMajorNumber &&
                   FirmwareMinorNumber == other.FirmwareMinorNumber &&
                   FirmwareReleaseNumber == other.FirmwareReleaseNumber &&
                   FirmwareBuildNumber == other.FirmwareBuildNumber;
        }
        public override int GetHashCode() 
        {
            // Combines the same four parts that Equals compares, so equal versions hash equally;
            // leaving the spare words out keeps that rule. The multiplications overflow and wrap
            // in the default unchecked context.
            int hashCode = 883418244;
            hashCode = hashCode * -1521134295 + FirmwareMajorNumber.GetHashCode();
            hashCode = hashCode * -1521134295 + FirmwareMinorNumber.GetHashCode();
            hashCode = hashCode * -1521134295 + FirmwareReleaseNumber.GetHashCode();
            hashCode = hashCode * -1521134295 + FirmwareBuildNumber.GetHashCode();
            return hashCode;
        }

        public override string ToString() 
        {
            // Short form: the four dotted parts only, with no flag markers or board versions.
            return ToString(false);
        }

        public string ToString(bool detail, bool isNewFormat = false)
        {
            bool showSumcheck = false;
            bool showExtended = false;
            // The flags in FirmwareSpare1 are honoured only in the new format; otherwise both stay
            // false and the plain four-part text is produced.
            if(isNewFormat)
            {
                showSumcheck = (FirmwareSpare1 & 0x0001) != 0;
                showExtended = (FirmwareSpare1 & 0x0002) != 0;
            }
            string result = "-";
            if(showExtended)
            {
                // The extended flag adds 2000 to the major part in the text only. For example,
                // major 15, minor 4, release 1 and build 7 with FirmwareSpare1 = 3 in the new
                // format gives 2015.4.1.7 [C] (X).
                result = string.Format("{0}.{1}.{2}.{3}", FirmwareMajorNumber + 2000, FirmwareMinorNumber, FirmwareReleaseNumber, FirmwareBuildNumber);
            }
            else
            {
                result = string.Format("{0}.{1}.{2}.{3}", FirmwareMajorNumber, FirmwareMinorNumber, FirmwareReleaseNumber, FirmwareBuildNumber);
            }
            if(showSumcheck)
            {
                result += " [C]";
            }
            if(showExtended)
            {
                result += " (X)";
            }

            if(detail)
            {
                if (FirmwareSpare2 != 0)
                {
                    result += " Control board:"+ VersionData.FormatVersion(FirmwareSpare2);
                }
                if (FirmwareSpare3 != 0)
                {
                    result += " Display board:" + VersionData.FormatVersion(FirmwareSpare3);
                }
            }

            return result;
        }
    }
}
