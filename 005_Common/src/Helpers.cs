/*
 * Runs delegates with a time limit, and GetFlags yields the enum members set in a value. Limits
 * are in milliseconds except in ExecuteActionWithTimeLimit, which takes a TimeSpan. The
 * RunWithTimeout methods end a late run by disposing the passed object, then wait for the thread
 * without limit and swallow exceptions. WaitforExit and ExecuteActionWithTimeLimit leave late work
 * running, and TryExecuteFuncWithTimeLimit aborts its thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Common
{
    public static class Helpers
    {
        /// <summary>
        /// Tests every member of the enum type, so a member valued 0 is always yielded.
        /// </summary>
        public static IEnumerable<Enum> GetFlags(Enum input)
        {
            foreach (Enum value in Enum.GetValues(input.GetType()))
                if (input.HasFlag(value))
                    yield return value;
        }
        /// <summary>
        /// Run action may hang until process ends
        /// Work around to WaitFor
        /// </summary>
        public static bool WaitforExit(this Action act, int timeout)
        {
            var cts = new CancellationTokenSource();
            var task = Task.Factory.StartNew(act, cts.Token);

            // WaitAny gives -1 on timeout; act never sees the token, so Cancel only stops a task
            // that has not yet started.
            var result_of_wait_task = Task.WaitAny(new Task[] { task }, TimeSpan.FromMilliseconds(timeout));

            if (result_of_wait_task < 0)
            { 
                //didn't finish the task
                cts.Cancel();
                return false;
            }

            if (task.Exception != null)
            {
                cts.Cancel();
                throw task.Exception;
            }

            return true;
        }
        public static object RunWithTimeoutReturnObject<T>(Func<T, object> act, int timeout, T obj) where T : IDisposable
        {
            object result = null;

            var thread = new Thread(() =>
            {
                try 
                {
                    result = act.Invoke(obj);
                }
                catch (Exception)
                {
                }
            });
            thread.Start();

            // After disposing obj the thread is joined without limit, so the call returns once act
            // ends; if act threw, result stays null.
            if (!thread.Join(timeout))
            {
                obj.Dispose();
                thread.Join();
            }

            return result;
        }
        public static T RunWithTimeoutReturnType<T, N>(Func<T> act, int timeout, N obj) where N : IDisposable
        {
            T result = default(T);

            var thread = new Thread(() =>
            {
                try 
                {
                    result = act.Invoke();
                }
                catch (Exception)
                {
                }
            });
            thread.Start();

            // Same as RunWithTimeoutReturnObject, except obj is not passed to act and is used only
            // for the disposal.
            if (!thread.Join(timeout))
            {
                obj.Dispose();
                thread.Join();
            }

            return result;
        }

        public static void RunWithTimeoutReturnVoid<T>(Action act, int timeout, T obj) where T : IDisposable
        {
            var thread = new Thread(() =>
            {
                try
                {
                    act.Invoke();
                }
                catch (Exception)
                {
                }
            });
            thread.Start();

            if (!thread.Join(timeout))
            {
                obj.Dispose();
                thread.Join();
            }

        }
        public static bool ExecuteActionWithTimeLimit(TimeSpan timeSpan, Action codeBlock)
        {
            try
            {
                Task task = Task.Factory.StartNew(() => codeBlock());
                // A fault within the limit makes Wait throw, which gives false; on timeout the
                // action keeps running.
                task.Wait(timeSpan);
                return task.IsCompleted;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        public static T ExecuteFuncWithTimeLimit<T>(Func<T> func, int timeout)
        {
            T result;
            // A timeout yields default(T), and an exception from func is rethrown.
            TryExecuteFuncWithTimeLimit(func, timeout, out result);
            return result;
        }

        public static bool TryExecuteFuncWithTimeLimit<T>(Func<T> func, int timeout, out T result)
        {
            T localResult = default(T);
            ExceptionDispatchInfo localError = null;

            Thread t = new Thread(() =>
            {
                try
                {
                    localResult = func();
                }
                catch (Exception e)
                {
                    // Capture keeps the original stack trace for the rethrow on the calling
                    // thread.
                    localError = ExceptionDispatchInfo.Capture(e);
                }
            });
            t.Start();
            bool completed = t.Join(timeout);
            if (!completed)
            {
                // On timeout nothing is rethrown, and result still gets localResult.
                t.Abort();
            }
            else if (localError != null)
            {
                localError.Throw();
            }

            result = localResult;

            return completed;
        }
    }

}
