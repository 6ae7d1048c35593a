// Stand-in for the analytics service: each event goes to the trace and nothing is sent.
using System.Diagnostics;

namespace SelleVan.Common
{
    public class GAnalyticsHelper
    {
        public static GAnalyticsHelper Instance { get; } = new GAnalyticsHelper();

        /// <summary>
        /// Whether the user agreed to usage data being collected; off by default.
        /// </summary>
        public bool CanCollectData => AppSolution.Configuration.UserData.CanCollectData;

        public void StartGATrack(string applicationName, string version)
        {
            Trace.TraceInformation("Analytics start: {0} {1}", applicationName, version);
        }

        public void StopGATrack()
        {
            Trace.TraceInformation("Analytics stop");
        }

        public void TrackEvent(string category, string action, string label, string screen)
        {
            Trace.TraceInformation("Analytics event: {0} / {1} / {2} / {3}", category, action, label, screen);
        }

        public void TrackCustomData(string data)
        {
            Trace.TraceInformation("Analytics data: {0}", data);
        }
    }
}
