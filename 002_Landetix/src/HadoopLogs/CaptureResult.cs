/*
 * Outcome of a capture: success or failure.
 */
namespace Landetix.HadoopLogs
{
    internal enum CaptureResult
    {
        Success,
        Fail,
    }
}
