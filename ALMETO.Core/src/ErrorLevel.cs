/*
 * Severity given to each ValidationError.
 */
namespace ALMETO.Core
{
    public enum ErrorLevel
    {
        Failure,
        Warning,
        Unknown
    }
}
