/*
 * Test helpers that reach controller members by reflection, so non-public command methods and
 * properties can be called and read by name. They also switch on the validation service's user
 * suspension for the length of a using block and put the earlier value back on dispose.
 */
using System;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    /// <summary>
    /// Calls the controllers' command methods as the view's command bindings do, and keeps whole-program
    /// validation (wait cursor) suspended while a test edits.
    /// </summary>
    internal static class Hw
    {
        public static object Run(object target, string method, params object[] args)
        {
            // The name must resolve to exactly one instance method, public or not. Overloads are
            // not told apart, because no parameter types are given.
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the invoked method's own exception with its stack trace kept; the throw
                // below only satisfies the compiler, as Throw does not return.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static T Get<T>(object target, string property)
        {
            return (T)target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        public static IDisposable SuspendValidation()
        {
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            bool previous = validation.UserSuspendValidation;
            validation.UserSuspendValidation = true;
            return new Restore(() => validation.UserSuspendValidation = previous);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) { _action = action; }
            public void Dispose() { _action(); }
        }
    }
}
