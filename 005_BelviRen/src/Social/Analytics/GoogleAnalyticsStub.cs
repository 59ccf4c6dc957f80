/*
 * Implements IGoogleAnalytics with empty methods: every logging, timing, error and variable call
 * is accepted and has no effect, so code that needs the interface can run without sending
 * anything.
 */
using System;

namespace BelviRen.Social.Analytics
{
    public class GoogleAnalyticsStub : IGoogleAnalytics
    {
        public void LogUI(string element)
        {
        }

        public void LogEvent(string category, string name)
        {
        }

        public void LogEvent(string category, string name, string label)
        {
        }

        public void LogEvent(string category, string name, string label, int value)
        {
        }

        public void LogTiming(TimeSpan time, string category, string variable, string label)
        {
        }

        public void LogError(string message)
        {
        }

        public void LogException(Exception ex)
        {
        }

        public void SetVariable(int index, string value)
        {
        }
    }
}
