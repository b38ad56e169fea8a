using UnityEngine;

/// <summary>The game's logging calls, written through UnityEngine.Debug.</summary>
public static class DebugExtension
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    /// <summary>Steps of the purchase and subscription flow.</summary>
    public static void LogFlow(object message)
    {
        Debug.Log(message);
    }
}
