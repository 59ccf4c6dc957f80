/*
 * Logs UI elements, events, timings, errors and exceptions, and sets indexed variables. LogEvent
 * has three overloads: the second adds a label and the third also adds an int value.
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
