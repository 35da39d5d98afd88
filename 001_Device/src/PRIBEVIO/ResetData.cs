namespace PRIBEVIO
{
    //
    // Reset data class
    //
    public class ResetData
    {
        /// <summary>
        /// Starts at 0 until set; any uint is accepted without validation.
        /// </summary>
        public uint Result = 0;
    }
}
