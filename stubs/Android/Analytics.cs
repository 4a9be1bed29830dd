// Stand-in for Google Play services analytics: every hit is written to the phone's log.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using StandIn;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics instance = new GoogleAnalytics();

        public static GoogleAnalytics GetInstance(Context context) => instance;

        /// <summary>
        /// Ignored in this stub, which logs each hit at once in Send; the real tracker batches hits
        /// and dispatches them on this period.
        /// </summary>
        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) { }

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker : Java.Lang.Object
    {
        readonly string trackingId;
        string screenName;

        internal Tracker(string trackingId) { this.trackingId = trackingId; }

        public void EnableAdvertisingIdCollection(bool enabled) { }

        public void EnableExceptionReporting(bool enable) { }

        public void SetScreenName(string screenName) => this.screenName = screenName;

        public void Send(IDictionary<string, string> hit)
        {
            // Here only screenview hits get the screen name, and a hit without a type key throws;
            // the real tracker attaches the set screen name to every later hit.
            if (hit["type"] == "screenview") hit["screen"] = screenName;
            Host.Log("analytics " + trackingId + ": " + string.Join(" ", hit.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public abstract class HitBuilder : Java.Lang.Object
    {
        protected readonly Dictionary<string, string> Hit = new Dictionary<string, string>();

        protected HitBuilder(string type) { Hit["type"] = type; }

        public IDictionary<string, string> Build() => new Dictionary<string, string>(Hit);
    }

    public class ScreenViewBuilder : HitBuilder
    {
        public ScreenViewBuilder() : base("screenview") { }
    }

    public class EventBuilder : HitBuilder
    {
        public EventBuilder() : base("event") { }

        public EventBuilder SetCategory(string category) { Hit["category"] = category; return this; }

        public EventBuilder SetAction(string action) { Hit["action"] = action; return this; }

        public EventBuilder SetLabel(string label) { Hit["label"] = label; return this; }

        public EventBuilder SetValue(long value) { Hit["value"] = value.ToString(); return this; }
    }

    public class ExceptionBuilder : HitBuilder
    {
        public ExceptionBuilder() : base("exception") { }

        public ExceptionBuilder SetDescription(string description) { Hit["description"] = description; return this; }

        public ExceptionBuilder SetFatal(bool fatal) { Hit["fatal"] = fatal.ToString(); return this; }
    }
}
