/*
 * Wraps a cleanup action as an IDisposable so it can close a using block. The action runs at most
 * once, and a null action starts the lock as already disposed, so Dispose then does nothing.
 */
using System;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class DisposingLock : IDisposable
    {
        private Action code;
        public bool Disposed { get; private set; }
        
        public DisposingLock(Action disposeCode)
        {
            code = disposeCode;
            Disposed = (code == null);
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                code();
                Disposed = true;
            }
        }
    }
}
