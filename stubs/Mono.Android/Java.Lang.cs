// Stands in for the Android platform: the Java base object and the Java clock.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of every platform object; Dispose releases what the object holds.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
