using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Runs work on the main thread, holds the application-wide operation lock and reports the failed
    /// results of asynchronous code generator calls.
    /// </summary>
    public static class AsyncHelper
    {
        #region Fields

        private static readonly ILogger Logger = LoggerManager.Get("AsyncHelper");

        private static SynchronizationContext _mainThreadContext = SynchronizationContext.Current;
        private static int _mainThreadId = Thread.CurrentThread.ManagedThreadId;

        #endregion

        #region Methods

        /// <summary>
        /// Makes the calling thread the main thread: later calls from other threads run their actions
        /// through its synchronization context.
        /// </summary>
        public static void SetMainThread()
        {
            _mainThreadContext = SynchronizationContext.Current;
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Runs an action on the main thread. Called on the main thread, or when the main thread has no
        /// synchronization context, the action runs at once on the calling thread.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="isAsynchronous">True to queue the action and return at once; false to wait until it ran.</param>
        /// <param name="minimalTimeBeforeRedraw">Milliseconds the calling thread then waits, when it is not the main
        /// thread, so that the main thread can redraw before the caller goes on.</param>
        public static void ExecuteActionInMainThread(Action action, bool isAsynchronous = false, int minimalTimeBeforeRedraw = 0)
        {
            if (action == null)
            {
                return;
            }
            if (_mainThreadContext == null || Thread.CurrentThread.ManagedThreadId == _mainThreadId)
            {
                action();
                return;
            }
            if (isAsynchronous)
            {
                _mainThreadContext.Post(state => action(), null);
            }
            else
            {
                _mainThreadContext.Send(state => action(), null);
            }
            if (minimalTimeBeforeRedraw > 0)
            {
                Thread.Sleep(minimalTimeBeforeRedraw);
            }
        }

        /// <summary>
        /// Lets the main thread's dispatcher run the work queued before this call.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Marks an operation as in progress: the application refuses other operations until
        /// <see cref="UnlockOperation"/>.
        /// </summary>
        public static void LockOperation()
        {
            SetOperationInProgress(true);
        }

        /// <summary>
        /// Ends the operation marked by <see cref="LockOperation"/>.
        /// </summary>
        public static void UnlockOperation()
        {
            SetOperationInProgress(false);
        }

        /// <summary>
        /// Logs a failed result of the code generator and, when asked, shows its errors to the user.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="notifyUser">True to show the errors of a failed result to the user.</param>
        public static void TestActionResult(ActionResult result, bool notifyUser = true)
        {
            if (result == null || result.Success)
            {
                return;
            }
            var messages = result.ExecutionErrors.Select(e => e.Message)
                .Concat(result.ExecutionMessages.Select(m => m.ToString()))
                .Where(m => !string.IsNullOrEmpty(m))
                .ToList();
            var text = string.Join(Environment.NewLine, messages);
            Logger.LogError("Code generator action failed: " + text);
            if (notifyUser && messages.Count > 0)
            {
                NotifyError(text);
            }
        }

        /// <summary>
        /// Checks the result of a finished code generator task: a faulted task is logged and shown to
        /// the user, a failed result is handled as by <see cref="TestActionResult"/>.
        /// </summary>
        /// <param name="task">The finished task.</param>
        public static void TestTaskActionResult(Task<ActionResult> task)
        {
            if (task == null)
            {
                return;
            }
            if (task.IsFaulted || task.IsCanceled)
            {
                var exception = task.Exception?.GetBaseException();
                var text = exception != null ? exception.Message : "The operation was cancelled.";
                Logger.LogError("Code generator task failed: " + text, exception);
                NotifyError(text);
                return;
            }
            TestActionResult(task.Result);
        }

        private static void SetOperationInProgress(bool value)
        {
            var context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            if (context?.ApplicationContext != null)
            {
                context.ApplicationContext.OperationInProgress = value;
            }
        }

        private static void NotifyError(string text)
        {
            var notifyUser = ServiceLocator.Current.GetInstance<INotifyUser>();
            notifyUser?.Display(text, InformationLevel.Error);
        }

        #endregion
    }
}
