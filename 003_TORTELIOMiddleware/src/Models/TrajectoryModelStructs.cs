/*
 * Declares cdecl entry points into the native ShotSimTORTELIO library and the sequential-layout
 * structs they exchange. Marshalling copies these structs by position, so field order, field types
 * and inline array sizes must match the native definitions exactly. ShotSimTORTELIO is the main
 * call: it takes twelve doubles, receives a Struct0_T by reference, and passes a Struct1_T array
 * and an int size array in both directions. The emx functions create, wrap, initialise, free and
 * destroy the native arrays and structs that those calls use.
 */
using System;
using System.Runtime.InteropServices;
namespace TORTELIO.Middleware.Models;

/// <summary>
/// Special type definitions for accessing TrajectoryModel API
/// 
/// Auto-generated only the needed functions (ShotSimTORTELIO call only) from the original header
/// </summary>
public class TrajectoryModelStructs
{
    /// <summary>
    /// Each IntPtr here carries a bare native address, and the garbage collector never tracks or
    /// frees the memory behind it.
    /// </summary>
    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxFree_struct1_T_1x1(IntPtr emxArray);

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxFree_real_T(IntPtr ptr);

    /// <summary>
    /// The double array is passed as a pointer to its first element for the length of the call, and
    /// rows and cols go as separate ints.
    /// </summary>
    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr emxCreateWrapper_real_T(double[] data, int rows, int cols);

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr emxCreate_real_T(int rows, int ndims);

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxDestroyArray_real_T(IntPtr emxArray);

    /// <summary>
    /// Struct1_T holds only doubles, ints and pointers, so ref passes the struct's own address and
    /// the native code reads and writes the caller's struct directly.
    /// </summary>
    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxInitStruct_struct1_T(ref Struct1_T pStruct);

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxFreeStruct_struct1_T([In] ref Struct1_T pStruct);

    /// <summary>
    /// Must run once before any ShotSimTORTELIO call, and ShotSimTORTELIO_terminate must run only after the
    /// last call.
    /// </summary>
    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void ShotSimTORTELIO_initialize();

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void ShotSimTORTELIO_terminate();

    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void emxDestroy_b_emxArray_struct1_T_1x1(IntPtr emxArray);

    /// <summary>
    /// Arguments are matched only by position, so swapping two doubles still compiles and runs
    /// without any error. outTable is written in place through ref, and [In][Out] lets changes to
    /// the two arrays' elements reach the caller.
    /// </summary>
    [DllImport("ShotSimTORTELIO.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void ShotSimTORTELIO(
        double spd1, double pitchRate1, double elev1, double azim1, double yawRate1,
        double rollRate1, double temp1, double pres1, double rh1, double atl1,
        double lat1, double lon1,
        ref Struct0_T outTable,
        [In][Out] Struct1_T[] trajTable_data,
        [In][Out] int[] trajTable_size
    );

    /// <summary>
    /// The explicit values keep each member's integer fixed even if the members are reordered.
    /// </summary>
    public enum C_Matlab_Internal_Coder_Tabular
    {
        Unset = 0,
        Continuous = 1,
        Step = 2,
        Event = 3
    };

    /// <summary>
    /// Wraps a single EmxArray_Char_T_1x0, so its layout is that struct's two ints and nothing
    /// more.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Cell_Wrap_3
    {
        public EmxArray_Char_T_1x0 f1;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Cell_Wrap_4
    {
        public EmxArray_real_T_1 f1;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct D_Matlab_Internal_Coder_Tabular
    {
        public double length;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct E_Matlab_Internal_Coder_Tabular
    {
        public double length;
    };

    /// <summary>
    /// SizeConst 2 stores the size array inline as two ints inside the struct rather than as a
    /// pointer, and the struct has no data field at all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EmxArray_Char_T_1x0
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public int[] size;
    };

    /// <summary>
    /// Here data and size are pointers to separately allocated memory, unlike the inline variants.
    /// I1 marshals canFreeData as one byte rather than the four-byte default for bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EmxArray_real_T
    {
        public IntPtr data;
        public IntPtr size;
        public int allocatedSize;
        public int numDimensions;
        [MarshalAs(UnmanagedType.I1)]
        public bool canFreeData;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EmxArray_real_T_1
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public double[] data;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public int[] size;
    };


    /// <summary>
    /// The inline arrays make up most of its size: 35 Cell_Wrap_3 elements of 8 bytes give 280
    /// bytes each for descrs and units, and 35 ints give 140 bytes for continuity.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct F_Matlab_Internal_Coder_Tabular
    {
        public double length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public Cell_Wrap_3[] descrs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public Cell_Wrap_3[] units;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public int[] continuity;
        [MarshalAs(UnmanagedType.I1)]
        public bool hasDescrs;
        [MarshalAs(UnmanagedType.I1)]
        public bool hasUnits;
        [MarshalAs(UnmanagedType.I1)]
        public bool hasContinuity;
        [MarshalAs(UnmanagedType.I1)]
        public bool hasCustomProps;
    };

    /// <summary>
    /// Thirty-seven doubles sit back to back in 296 bytes with no padding. Values land by position,
    /// so adding, removing or reordering a field shifts every later value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Struct0_T
    {
        public double shotid;
        public double speed;
        public double angle;
        public double spin;
        public double total;
        public double carry;
        public double peaky;
        public double anglecarry;
        public double devcarry;
        public double devtotal;
        public double icarryout;
        public double itotalout;
        public double speedcarry;
        public double spincarry;
        public double timecarry;
        public double nbounces;
        public double firstbounce;
        public double totalbounce;
        public double speedroll;
        public double spinroll;
        public double nosliproll;
        public double slip;
        public double totalroll;
        public double peakx;
        public double peakangle;
        public double npeakangle;
        public double totalbnr;
        public double window85Ht;
        public double window85LR;
        public double window85Target;
        public double ratio85;
        public double landAngleZ;
        public double landAngleX;
        public double aeroid;
        public double grndid;
        public double ix;
        public double totalUSGA;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Struct1_T
    {
        public double angIX;
        /// <summary>
        /// In a 64-bit process, 4 padding bytes follow this int, so the next pointer starts at
        /// offset 16 (8 + 4 + 4).
        /// </summary>
        public int nPts;
        /// <summary>
        /// The 28 fields from t through elev are raw addresses, and marshalling copies only the
        /// pointer values, never the data they point to.
        /// </summary>
        public IntPtr t;
        public IntPtr x;
        public IntPtr y;
        public IntPtr z;
        public IntPtr xd;
        public IntPtr yd;
        public IntPtr zd;
        public IntPtr xdd;
        public IntPtr ydd;
        public IntPtr zdd;
        public IntPtr tx;
        public IntPtr ty;
        public IntPtr tz;
        public IntPtr txd;
        public IntPtr tyd;
        public IntPtr tzd;
        public IntPtr txdd;
        public IntPtr tydd;
        public IntPtr tzdd;
        public IntPtr spd;
        public IntPtr spdRel;
        public IntPtr spn;
        public IntPtr cl;
        public IntPtr cd;
        public IntPtr cm;
        public IntPtr srp;
        public IntPtr re;
        public IntPtr elev;
    };
}
