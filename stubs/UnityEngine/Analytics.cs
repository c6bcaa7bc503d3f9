// Stand-in for the Unity engine (UnityEngine.Analytics): legacy Analytics.CustomEvent, which only prints the event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics event " + customEventName + " {" + data + "}");
        }
    }
}
