using System.Collections.Generic;

/// <summary>
/// Parameters added with AddNewEvent go out with the next SendEvent.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

    public void AddNewEvent(string parameter, object value)
    {
        m_Parameters[parameter] = value;
    }

    public void SendEvent(string eventName)
    {
        DebugUtil.Log("Analytics: " + eventName + " " + string.Join(" ", m_Parameters));
        m_Parameters.Clear();
    }
}
