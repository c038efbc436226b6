/*
 * Runs a supplied action once, on the first Dispose call, so a using block can undo a step; a null
 * action leaves the object already disposed and inert.
 */
using System;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class DisposingLock : IDisposable
    {
        public bool Disposed { get; private set; }
        private Action code;

        public DisposingLock(Action disposeCode)
        {
            this.code = disposeCode;
            this.Disposed = this.code == null;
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
