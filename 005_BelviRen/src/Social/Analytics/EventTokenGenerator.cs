/*
 * Builds random 24-character tokens from uppercase letters and digits. Every character is drawn
 * from one shared Random under a lock, so concurrent callers never use it at once.
 */
using System;
using System.Linq;

namespace BelviRen.Social.Analytics
{
    public static class EventTokenGenerator
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private const int EventTokenSize = 24;

        private static readonly Random SharedRandom = new Random();
        private static readonly object RandomLock = new object();

        public static string GenerateEventToken()
        {
            lock (RandomLock)
            {
                // Next(24) yields 0 to 23, so the halves always sum to 24; a leftSide of 10 gives
                // 10 plus 14 characters, and leftSide may be 0.
                int leftSide = SharedRandom.Next(EventTokenSize);
                int rightSide = EventTokenSize - leftSide;
                return GenerateString(leftSide) + GenerateString(rightSide);
            }
        }

        private static string GenerateString(int length)
        {
            // C# locks are reentrant, so taking this lock again inside GenerateEventToken does not
            // deadlock.
            lock (RandomLock)
            {
                var result = new string(Enumerable.Repeat(Chars, length).Select(s => s[SharedRandom.Next(s.Length)]).ToArray());
                return result;
            }
        }
    }
}
