using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Polls the connected controller for the values of a list of objects: the list is handed to the
    /// code generator (SetReadMemories), then read again and again (ReadMemories) on a background
    /// thread, each batch raised through <see cref="ScanListValuesUpdated"/>.
    /// </summary>
    public class ScanListService : IScanListService
    {
        #region Fields

        /// <summary>
        /// Time between two reads, in milliseconds.
        /// </summary>
        public const int ScanPeriod = 200;

        private readonly object _lock = new object();
        private readonly Func<IAsyncCodeGeneratorService> _codeGeneratorProvider;
        private IList<string> _scanList = new List<string>();
        private bool _scanListChanged;
        private Thread _thread;
        private ManualResetEvent _stopRequested;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanListService"/> class that reads through the
        /// registered code generator service.
        /// </summary>
        public ScanListService()
            : this(() => ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanListService"/> class.
        /// </summary>
        /// <param name="codeGeneratorProvider">Gives the code generator service that talks to the controller.</param>
        public ScanListService(Func<IAsyncCodeGeneratorService> codeGeneratorProvider)
        {
            _codeGeneratorProvider = codeGeneratorProvider;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with each new batch of values (by descriptor); handlers run on the scanning thread.
        /// </summary>
        public event EventHandler<ScanListValuesEventArgs> ScanListValuesUpdated;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the objects to read and starts scanning when it doesn't run; the next scan hands them to
        /// the controller first.
        /// </summary>
        /// <param name="scanList">The descriptors (addresses) to read.</param>
        public void SetScanList(IList<string> scanList)
        {
            lock (_lock)
            {
                _scanList = scanList == null ? new List<string>() : scanList.ToList();
                _scanListChanged = true;
            }
            Start();
        }

        /// <summary>
        /// Starts scanning on a background thread (nothing happens when it already runs).
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_thread != null)
                {
                    return;
                }
                _scanListChanged = true;
                _stopRequested = new ManualResetEvent(false);
                _thread = new Thread(Scan) { IsBackground = true, Name = "ScanList" };
                _thread.Start(_stopRequested);
            }
        }

        /// <summary>
        /// Stops scanning.
        /// </summary>
        /// <param name="mustWait">Whether to block until the scanning thread has ended.</param>
        public void Stop(bool mustWait)
        {
            Thread thread;
            lock (_lock)
            {
                thread = _thread;
                if (thread == null)
                {
                    return;
                }
                _stopRequested.Set();
                _thread = null;
            }
            if (mustWait && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        private void Scan(object state)
        {
            var stopRequested = (ManualResetEvent)state;
            do
            {
                IList<string> scanList = null;
                lock (_lock)
                {
                    if (_scanListChanged)
                    {
                        scanList = _scanList;
                        _scanListChanged = false;
                    }
                }
                var codeGenerator = _codeGeneratorProvider();
                if (codeGenerator == null)
                {
                    continue;
                }
                if (scanList != null && !Call(codeGenerator.BeginSetReadMemories(scanList, null, null, null), codeGenerator.EndSetReadMemories).Success)
                {
                    // The list is handed over again at the next scan.
                    lock (_lock)
                    {
                        _scanListChanged = _scanListChanged || ReferenceEquals(scanList, _scanList);
                    }
                    continue;
                }
                var result = Call(codeGenerator.BeginReadMemories(null, null, null), codeGenerator.EndReadMemories);
                var values = result.Result as IDictionary<string, string>;
                if (result.Success && values != null && !stopRequested.WaitOne(0))
                {
                    var handler = ScanListValuesUpdated;
                    if (handler != null)
                    {
                        handler(this, new ScanListValuesEventArgs(new Dictionary<string, string>(values)));
                    }
                }
            }
            while (!stopRequested.WaitOne(ScanPeriod));
        }

        private static ActionResult Call(IAsyncResult asyncResult, Func<IAsyncResult, ActionResult> end)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return end(asyncResult) ?? new ActionResult { Success = false };
        }

        #endregion
    }
}
