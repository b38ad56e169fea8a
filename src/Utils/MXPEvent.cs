using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// An analytics event FSEventManager queues by name: its properties, merged as they are added, and
/// a stopwatch started when the event is made, so the time until it is sent can be reported.
/// </summary>
public class MXPEvent
{
    public string eventName;
    public Dictionary<string, object> properties = new Dictionary<string, object>();
    public Stopwatch timer = Stopwatch.StartNew();

    public MXPEvent(string name)
    {
        eventName = name;
    }

    /// <summary>Adds the property, or replaces its value.</summary>
    public void AddProperty(string key, object value)
    {
        properties[key] = value;
    }
}
