/*
 * Google Analytics style logging: UI elements, events with an optional label and value, timings,
 * errors and exceptions, and custom variables set by index.
 */
using System;

namespace BelviRen.Social.Analytics
{
    public interface IGoogleAnalytics
    {
        void LogUI(string element);
        void LogEvent(string category, string name);
        void LogEvent(string category, string name, string label);
        void LogEvent(string category, string name, string label, int value);
        void LogTiming(TimeSpan time, string category, string variable, string label);
        void LogError(string message);
        void LogException(Exception ex);
        void SetVariable(int index, string value);
    }
}
