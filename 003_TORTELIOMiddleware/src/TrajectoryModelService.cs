/*
 * Runs one trajectory simulation through a native ShotSimTORTELIO library and turns its output
 * into managed objects. Run initializes the library and calls the simulation with twelve input
 * values. It maps the returned metrics struct into TrajectoryShotMetrics, then copies the time, x,
 * y and z emxArray pointers of the single trajectory table entry into double arrays through
 * GetRealArrayData and SafeCopyArray. Those arrays become TrajectoryPoint objects in a
 * TrajectoryResult. Only after that does SafeCleanup destroy the native arrays and terminate the
 * library, guarded by the static _libraryTerminated flag that all calls share.
 */
using TORTELIO.Middleware.Models;
using TORTELIO.Middleware.Models.TrajectoryModel;
using static TORTELIO.Middleware.Models.TrajectoryModelStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace TORTELIO.Middleware
{
    public class TrajectoryModelService
    {
        /// <summary>
        /// Test method that runs a sample simulation
        /// </summary>
        public static void RunSample()
        {
            // Fixed inputs passed straight to Run, so the printed output depends only on what the
            // native library computes for them.
            TrajectoryModelParameters sampleParams = new TrajectoryModelParameters
            {
                Speed = 170.0,
                PitchRate = 2500.0,
                Elevation = 11.0,
                Azimuth = 0.0,
                YawRate = 0.0,
                RollRate = 0.0,
                Temperature = 75.0,
                Pressure = 30.0,
                RelativeHumidity = 50.0,
                Altitude = 0.0,
                Latitude = 33.0,
                Longitude = 117.0
            };

            var result = Run(sampleParams);

            // Debug output
            Console.WriteLine($"After Run(): model is {(result == null ? "null" : "not null")}");

            // The failure paths in Run return a TrajectoryResult built with no properties set,
            // which lands in the else branch whenever its Points are null.
            if (result != null && result.Points != null)
            {
                Console.WriteLine($"Model.Points is {(result.Points == null ? "null" : "not null")}");
                Console.WriteLine($"Model.Points.Length = {result.Points.Length}");
                Console.WriteLine($"Total distance: {result.TotalDistance:F2}");
            }
            else
            {
                Console.WriteLine("Model or Model.Points is null");
            }
        }

        /// <summary>
        /// Primary method to run a trajectory simulation through the EMX library
        /// </summary>
        public static TrajectoryResult Run(TrajectoryModelParameters parameters)
        {
            Console.WriteLine("Initializing ShotSimTORTELIO library...");
            // Called at the start of every Run; it must come before emxInitStruct_struct1_T and
            // ShotSimTORTELIO, which both work through the library.
            ShotSimTORTELIO_initialize();

            Console.WriteLine("Starting ShotSim simulation...");
            Console.WriteLine($"Parameters: Speed={parameters.Speed}, PitchRate={parameters.PitchRate}, " +
                           $"Elevation={parameters.Elevation}, Azimuth={parameters.Azimuth}");

             // Create variables that match the C function signature
            Struct0_T output = default; // Struct for shot metrics
            // Tells the native call the table is 1 by 1, matching the one-element array allocated
            // on the next line.
            int[] trajTable_size = new int[2] { 1, 1 }; // Size parameter (2D array)
            Struct1_T[] trajTable_data = new Struct1_T[1]; // Trajectory table

            try
            {
                // Initialize the output structure
                Console.WriteLine("Initializing struct...");
                // Called on the single table entry before the simulation runs, so the library sets
                // up that entry's array fields rather than getting a zeroed struct.
                emxInitStruct_struct1_T(ref trajTable_data[0]);

                // Call the ShotSimTORTELIO function with proper parameters
                Console.WriteLine("Calling ShotSimTORTELIO...");
                // The twelve doubles go in the same order as TrajectoryModelParameters lists them.
                // The metrics come back through output, and the trajectory arrays come back as
                // pointers inside trajTable_data[0].
                ShotSimTORTELIO(
                    parameters.Speed, parameters.PitchRate, parameters.Elevation, parameters.Azimuth,
                    parameters.YawRate, parameters.RollRate, parameters.Temperature, parameters.Pressure,
                    parameters.RelativeHumidity, parameters.Altitude, parameters.Latitude, parameters.Longitude,
                    ref output, trajTable_data, trajTable_size
                );

                Console.WriteLine("Simulation completed successfully!");
                // Copies each native field into its managed property; some are renamed, such as
                // peaky to PeakHeight, nbounces to Bounces and grndid to GroundId. The early
                // returns further down drop these metrics, but the final result keeps them.
                TrajectoryShotMetrics trajectoryShotMetrics = new TrajectoryShotMetrics
                {
                        Speed = output.speed,
                        Angle = output.angle,
                        Spin = output.spin,
                        Total = output.total,
                        Carry = output.carry,
                        PeakHeight = output.peaky,
                        CarryAngle = output.anglecarry,
                        DevCarry = output.devcarry,
                        DevTotal = output.devtotal,
                        ICarryOut = output.icarryout,
                        ITotalOut = output.itotalout,
                        ShotId = output.shotid,
                        SpeedCarry = output.speedcarry,
                        SpinCarry = output.spincarry,
                        TimeCarry = output.timecarry,
                        Bounces = output.nbounces,
                        FirstBounce = output.firstbounce,
                        TotalBounce = output.totalbounce,
                        SpeedRoll = output.speedroll,
                        SpinRoll = output.spinroll,
                        NoSlipRoll = output.nosliproll,
                        Slip = output.slip,
                        TotalRoll = output.totalroll,
                        PeakX = output.peakx,
                        PeakAngle = output.peakangle,
                        NPeakAngle = output.npeakangle,
                        TotalBNR = output.totalbnr,
                        Window85Height = output.window85Ht,
                        Window85LR = output.window85LR,
                        Window85Target = output.window85Target,
                        Ratio85 = output.ratio85,
                        LandAngleZ = output.landAngleZ,
                        LandAngleX = output.landAngleX,
                        AeroId = output.aeroid,
                        GroundId = output.grndid,
                        IX = output.ix,
                        TotalUSGA = output.totalUSGA
                };

                // Check if data was correctly returned
                int numPts = trajTable_data[0].nPts;
                // nPts is only used as the expected length and the display bound; the arrays
                // actually built take their length from each emxArray's own size.
                Console.WriteLine($"Number of trajectory points: {numPts}");
                Console.WriteLine($"trajTable_data length: {trajTable_data.Length}");
                Console.WriteLine($"trajTable_size: [{string.Join(", ", trajTable_size)}]");

                // Print important pointers
                if (trajTable_data.Length > 0)
                {
                    Console.WriteLine($"nPts: {trajTable_data[0].nPts}");
                    Console.WriteLine($"t pointer: {trajTable_data[0].t}");
                    Console.WriteLine($"x pointer: {trajTable_data[0].x}");
                    Console.WriteLine($"y pointer: {trajTable_data[0].y}");
                    Console.WriteLine($"z pointer: {trajTable_data[0].z}");
                }
                else
                {
                    Console.WriteLine("trajTable_data is empty.");
                    return new TrajectoryResult();
                }

                // Extract data from the structure pointers using SafeCopyArray approach
                Dictionary<string, IntPtr> dataPointers = new Dictionary<string, IntPtr>
                {
                    { "time", trajTable_data[0].t },
                    { "x", trajTable_data[0].x },
                    { "y", trajTable_data[0].y },
                    { "z", trajTable_data[0].z }
                };

                // Extract the data from each pointer with a safety copy
                Dictionary<string, double[]> extractedData = new Dictionary<string, double[]>();
                // Each of the four pointers yields either a copied array or null. A null entry is
                // not fatal here; the check after the loop decides whether to go on.
                foreach (var ptr in dataPointers)
                {
                    if (ptr.Value != IntPtr.Zero)
                    {
                        // numPts is passed as the expected length, so a mismatch only produces a
                        // warning and the array keeps the size the emxArray reports.
                        double[] rawData = GetRealArrayData(ptr.Value, numPts);
                        // Create a safe copy before the memory might be freed
                        if (rawData != null)
                        {
                            extractedData[ptr.Key] = SafeCopyArray(rawData);
                        }
                        else
                        {
                            Console.WriteLine($"Warning: Failed to extract {ptr.Key} data");
                            extractedData[ptr.Key] = null;
                        }
                    }
                    else
                    {
                        Console.WriteLine($"Warning: {ptr.Key} pointer is null");
                        extractedData[ptr.Key] = null;
                    }
                }

                // Print the first few points for verification
                int pointsToShow = Math.Min(numPts, 10);
                Console.WriteLine("\nFirst few trajectory points:");
                Console.WriteLine("Time\tX\tY\tZ");

                // Only proceed with point creation if we have valid data
                if (extractedData.Values.All(v => v != null) && extractedData["time"].Length > 0)
                {
                    // Rows are bounded by nPts, not by the copied lengths. If nPts exceeds an
                    // array's length, the index throws and the outer catch returns an empty result
                    // after cleanup.
                    for (int i = 0; i < pointsToShow; i++)
                    {
                        Console.WriteLine($"{extractedData["time"][i]:F3}\t{extractedData["x"][i]:F3}\t" +
                                         $"{extractedData["y"][i]:F3}\t{extractedData["z"][i]:F3}");
                    }
                }
                else
                {
                    Console.WriteLine("Unable to display trajectory points - one or more data arrays is null or empty");
                    // Native arrays are released before this early return because no points will
                    // be built from them.
                    SafeCleanup(ref trajTable_data);
                    return new TrajectoryResult();
                }


                // Create trajectory points from the copied data (no direct memory access)
                TrajectoryResult trajectoryModel;
                // Failures while building points stay inside this block: the model falls back to
                // an empty point array, and the method still goes on to cleanup.
                try
                {
                    Console.WriteLine($"Creating TrajectoryResult with {extractedData["time"].Length} points using copied data");

                    var pointsList = new List<TrajectoryPoint>();
                    // The loop length comes from the time array. An x, y or z array shorter than
                    // it throws here and triggers the fallback below.
                    for (int i = 0; i < extractedData["time"].Length; i++)
                    {
                        pointsList.Add(new TrajectoryPoint
                        {
                            Time = extractedData["time"][i],
                            X = extractedData["x"][i],
                            Y = extractedData["y"][i],
                            Z = extractedData["z"][i]
                        });
                    }


                    // TotalDistance is the largest x, not the last one. For x values 0, 50, 120
                    // and 118 it is 120.
                    trajectoryModel = new TrajectoryResult
                    {
                        Points = pointsList.ToArray(),
                        TotalDistance = extractedData["x"].Max(),
                        trajectoryShotMetrics = trajectoryShotMetrics
                    };

                    Console.WriteLine($"Successfully created TrajectoryResult with {trajectoryModel.Points.Length} points");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error creating TrajectoryResult: {ex.Message}");
                    // Fall back to a model with empty points
                    trajectoryModel = new TrajectoryResult { Points = new TrajectoryPoint[0], TotalDistance = 0 };
                }

                // Log summary info
                Console.WriteLine($"Model values: {trajectoryModel.Points.Count()}");
                Console.WriteLine("Process completed successfully!");

                // Builds fresh TrajectoryPoint objects with the same four values. Metrics come
                // from the local variable, so even the empty-points fallback keeps them.
                TrajectoryResult result = new TrajectoryResult { 
                    Points = trajectoryModel.Points.Select(p => new TrajectoryPoint
                    {
                        Time = p.Time,
                        X = p.X,
                        Y = p.Y,
                        Z = p.Z,
                    }).ToArray()
                    , 
                    TotalDistance = trajectoryModel.TotalDistance , 
                    trajectoryShotMetrics = trajectoryShotMetrics
                };

                // Clean up unmanaged resources AFTER creating the model
                Console.WriteLine("\nCleaning up unmanaged resources...");
                // Runs only after every value needed for the result has been copied into managed
                // arrays, so destroying the native arrays leaves the result intact.
                SafeCleanup(ref trajTable_data);

                Console.WriteLine($"Final result contains {result.Points.Length} points");
                return result;
            }
            catch (Exception ex)
            {
                // Catches failures from the native call, the struct reads and the display loop.
                // Cleanup is tried with its own errors swallowed, and a default result is
                // returned.
                Console.WriteLine($"Error: {ex.Message}");
                Console.WriteLine($"Stack trace: {ex.StackTrace}");

                try
                {
                    // Clean up unmanaged resources
                    SafeCleanup(ref trajTable_data);
                }
                catch { }

                // Return a default model
                return new TrajectoryResult();
            }
        }

        /// <summary>
        /// Extracts double array data from a pointer to an emxArray
        /// </summary>
        public static double[] GetRealArrayData(IntPtr emxArrayPtr, int expectedLength)
        {
            // A zero pointer returns null, which Run records as a missing array.
            if (emxArrayPtr == IntPtr.Zero)
            {
                Console.WriteLine("Error: Received null pointer in GetRealArrayData");
                return null;
            }

            // Any exception while reading the struct or copying memory is logged and turned into a
            // null return.
            try
            {
                // Read the structure
                var emxArray = Marshal.PtrToStructure<EmxArray_real_T>(emxArrayPtr);

                // Safety check for valid data pointers
                if (emxArray.size == IntPtr.Zero || emxArray.data == IntPtr.Zero)
                {
                    Console.WriteLine($"Error: EmxArray has null data ({emxArray.data}) or size ({emxArray.size}) pointer");
                    return null;
                }

                 // Read the size array
                Console.WriteLine($"numDimensions: {emxArray.numDimensions}");
                 // The emxArray keeps its dimension lengths in a separate int buffer, so
                 // numDimensions ints are copied out from that size pointer.
                 int[] actualSize = new int[emxArray.numDimensions];
                 Marshal.Copy(emxArray.size, actualSize, 0, emxArray.numDimensions);
                 Console.WriteLine($"EmxArray size: [{string.Join(", ", actualSize)}]");

                // Calculate the total number of elements
                int rows = actualSize.Aggregate(1, (a, b) => a * b);

                // rows is the product of all dimensions, so a size of [1, 250] gives 250. With
                // zero dimensions the seed leaves it at 1, and any zero dimension makes it 0.
                Console.WriteLine($"Total elements: {rows}");

                // Check if the length matches expected (if specified)
                if (rows != expectedLength && expectedLength > 0)
                {
                    Console.WriteLine($"Warning: Expected {expectedLength} elements but found {rows}");
                }

                // A zero or negative product returns null instead of copying, which Run treats as
                // a failed extraction.
                if (rows <= 0)
                {
                    Console.WriteLine("Error: Invalid number of elements calculated");
                    return null;
                }

                // Copy the data - ensure we read within bounds of the array
                double[] data = new double[rows];
                // Copies exactly rows doubles starting at the data pointer, so the count comes
                // from the reported size and not from expectedLength.
                Marshal.Copy(emxArray.data, data, 0, rows);
                Console.WriteLine($"Successfully copied {rows} elements");

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception in GetRealArrayData: {ex.Message}");
                Console.WriteLine($"Stack trace: {ex.StackTrace}");
                return null;
            }
        }

        // Helper method to create a safe copy of an array (defensive against empty/null)
        private static double[] SafeCopyArray(double[] sourceArray)
        {
            if (sourceArray == null)
                return null;

            // Copies element by element, so an empty source gives an empty copy and null passes
            // through unchanged.
            double[] copy = new double[sourceArray.Length];
            for (int i = 0; i < sourceArray.Length; i++)
            {
                copy[i] = sourceArray[i];
            }
            return copy;
        }

        /// <summary>
        /// Safely cleans up resources with additional validation checks
        /// </summary>
        private static void SafeCleanup(ref Struct1_T[] trajData)
        {
            // Clean up resources
            if (trajData != null && trajData.Length > 0)
            {
                // Clean up all pointers in the structure
                var ptrDict = new Dictionary<string, IntPtr>
                {
                    { "t", trajData[0].t }, { "x", trajData[0].x }, { "y", trajData[0].y }, { "z", trajData[0].z },
                    { "xd", trajData[0].xd }, { "yd", trajData[0].yd }, { "zd", trajData[0].zd },
                    { "xdd", trajData[0].xdd }, { "ydd", trajData[0].ydd }, { "zdd", trajData[0].zdd },
                    { "tx", trajData[0].tx }, { "ty", trajData[0].ty }, { "tz", trajData[0].tz },
                    { "txd", trajData[0].txd }, { "tyd", trajData[0].tyd }, { "tzd", trajData[0].tzd },
                    { "txdd", trajData[0].txdd }, { "tydd", trajData[0].tydd }, { "tzdd", trajData[0].tzdd },
                    { "spd", trajData[0].spd }, { "spdRel", trajData[0].spdRel }, { "spn", trajData[0].spn },
                    { "cl", trajData[0].cl }, { "cd", trajData[0].cd }, { "cm", trajData[0].cm },
                    { "srp", trajData[0].srp }, { "re", trajData[0].re }, { "elev", trajData[0].elev }
                };

                // Covers all 28 array pointers of the table entry, not only the four Run reads.
                // Zero pointers are skipped, and one failed destroy is logged without stopping the
                // rest.
                foreach (var kvp in ptrDict)
                {
                    if (kvp.Value != IntPtr.Zero)
                    {
                        try
                        {
                            emxDestroyArray_real_T(kvp.Value);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Warning: Error cleaning up {kvp.Key} pointer: {ex.Message}");
                        }
                    }
                }
            }

            // Terminate library to release resources
            if (!_libraryTerminated)
            {
                // The flag is set only after terminate returns normally. If terminate throws, the
                // flag stays false and the next SafeCleanup tries again.
                try
                {
                    Console.WriteLine("Terminating ShotSimTORTELIO library...");
                    ShotSimTORTELIO_terminate();
                    Console.WriteLine("ShotSimTORTELIO library terminated successfully.");
                    _libraryTerminated = true; // Flag to avoid multiple terminations
                }
                catch
                {
                    // Ignore termination errors
                }
            }
        }
        /// <summary>
        /// Set only inside SafeCleanup and never cleared, so ShotSimTORTELIO_terminate runs at most
        /// once per process, whatever later Run calls do.
        /// </summary>
        private static bool _libraryTerminated = false;
    }
}
