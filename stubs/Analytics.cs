// Stand-in for the analytics service (Ixledor.Analytics): each report is written to the log.
using log4net;

namespace Ixledor.Analytics
{
    public sealed class Reporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Reporter));
        private static readonly Reporter defaultReporter = new Reporter();

        public static Reporter GetDefaultReporter()
        {
            return defaultReporter;
        }

        public void ReportDispatchEvent(string feature, string action, int? value)
        {
            log.Info("event " + feature + "/" + action + (value.HasValue ? "=" + value.Value : ""));
        }

        public void ReportDispatchPage(string path, string feature, string action)
        {
            log.Info("page " + path + " " + feature + "/" + action);
        }

        public void ReportDispatchPage(string path)
        {
            log.Info("page " + path);
        }
    }
}
