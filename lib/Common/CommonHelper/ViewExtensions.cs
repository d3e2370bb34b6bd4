using System;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Calls on a controller's view that do nothing while no view is attached.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Runs an action on the view, on the main thread, when a view is attached.
        /// </summary>
        /// <typeparam name="TView">The interface of the view.</typeparam>
        /// <param name="view">The view, or null.</param>
        /// <param name="action">The action.</param>
        public static void Execute<TView>(this TView view, Action<TView> action) where TView : class
        {
            if (view == null)
            {
                return;
            }
            AsyncHelper.ExecuteActionInMainThread(() => action(view));
        }

        /// <summary>
        /// Runs an action on the view when a view is attached, on the main thread or on the calling one.
        /// </summary>
        /// <typeparam name="TView">The interface of the view.</typeparam>
        /// <param name="view">The view, or null.</param>
        /// <param name="action">The action.</param>
        /// <param name="inMainThread">True to run the action on the main thread.</param>
        public static void Execute<TView>(this TView view, Action<TView> action, bool inMainThread) where TView : class
        {
            if (view == null)
            {
                return;
            }
            if (inMainThread)
            {
                AsyncHelper.ExecuteActionInMainThread(() => action(view));
            }
            else
            {
                action(view);
            }
        }

        /// <summary>
        /// Runs a function on the view when a view is attached and returns its result.
        /// </summary>
        /// <typeparam name="TView">The interface of the view.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="view">The view, or null.</param>
        /// <param name="function">The function.</param>
        /// <param name="inMainThread">True to run the function on the main thread.</param>
        /// <returns>The result, or the default of <typeparamref name="TResult"/> when no view is attached.</returns>
        public static TResult ExecuteAndReturn<TView, TResult>(this TView view, Func<TView, TResult> function, bool inMainThread = false) where TView : class
        {
            if (view == null)
            {
                return default(TResult);
            }
            if (!inMainThread)
            {
                return function(view);
            }
            var result = default(TResult);
            AsyncHelper.ExecuteActionInMainThread(() => result = function(view));
            return result;
        }
    }
}
