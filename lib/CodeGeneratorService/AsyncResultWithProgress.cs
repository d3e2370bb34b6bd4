using System;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Asynchronous call of the code generator: reports its progress while it runs, keeps its value when it
    /// ends, signals its wait handle and then calls the caller's callback.
    /// </summary>
    /// <typeparam name="T">Type of the value the call produces.</typeparam>
    public class AsyncResultWithProgress<T> : IAsyncResult
    {
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private readonly AsyncCallback _callback;
        private readonly EventHandler<ProgressChangeEventArgs> _progressChanged;
        private volatile bool _isCompleted;
        private T _result;

        /// <summary>
        /// Creates the call.
        /// </summary>
        public AsyncResultWithProgress(AsyncCallback callback, object asyncState, EventHandler<ProgressChangeEventArgs> progressChanged = null)
        {
            _callback = callback;
            AsyncState = asyncState;
            _progressChanged = progressChanged;
        }

        /// <summary>
        /// Gets the caller's state object.
        /// </summary>
        public object AsyncState { get; private set; }

        /// <summary>
        /// Gets the handle signalled when the call has ended.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        /// <summary>
        /// Gets whether the call ended inside Begin.
        /// </summary>
        public bool CompletedSynchronously { get; private set; }

        /// <summary>
        /// Gets whether the call has ended.
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        /// <summary>
        /// Gets the value of the call, waiting for its end.
        /// </summary>
        public T Result
        {
            get
            {
                WaitForCompletion();
                return _result;
            }
        }

        /// <summary>
        /// Reports the progress of the call to the caller's handler.
        /// </summary>
        public void ReportProgress(int percentage, string libelle = null)
        {
            var handler = _progressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangeEventArgs(percentage, ProgressMode.Replace) { Libelle = libelle });
            }
        }

        /// <summary>
        /// Ends the call with its value: signals the wait handle, then calls the callback.
        /// </summary>
        public void SetCompleted(T result, bool completedSynchronously = false)
        {
            _result = result;
            CompletedSynchronously = completedSynchronously;
            _isCompleted = true;
            _waitHandle.Set();
            if (_callback != null)
            {
                _callback(this);
            }
        }

        /// <summary>
        /// Blocks until the call has ended.
        /// </summary>
        public void WaitForCompletion()
        {
            if (!_isCompleted)
            {
                _waitHandle.WaitOne();
            }
        }
    }
}
