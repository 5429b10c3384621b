/*
 * Severity levels; Logger.LogEvent prints the member's name in each log line.
 */
namespace Torritix.Services.PHome.Log
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        ERROR
    }
}
