namespace Welvitor.PdfCommon.Net.Interfaces
{
    /// <summary>
    /// Describes method for logging.
    /// </summary>
    public interface ILogging
    {
        /// <summary>
        /// Creates and initializes log file in some directory.
        /// </summary>
        /// <param name="pathToLogFile">Directory to save the log.</param>
        string EnableNativeLogging(string pathToLogFile);
    }
}
