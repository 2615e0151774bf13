// Stand-in for the Java base types of Mono.Android: every Android class derives from Object; IllegalStateException.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class IllegalStateException : Exception { }
}
