using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace P2ADataLinq
{
    public static class TaskExtensions
    {
        public static async void Await(this Task task, Action CompletedCallBack, Action<Exception> errorCallBack)
        {
            try
            {
                await task;
                
                CompletedCallBack?.Invoke();
            }
            catch (Exception ex)
            {
                errorCallBack?.Invoke(ex);
            }
        }

        public static async Task<string> Await(this Task task, int timeoutMS)
        {
            string s = "";
            var timeout = Task.Delay(timeoutMS);
            // WhenAny returns the first task to finish, so a matching delay means the work ran
            // longer than timeoutMS; a faulted task yields an empty string.
            if (timeout == await Task.WhenAny(Task.WhenAll(task), timeout))
            {
                var method = await task.MethodName();
                // The verbatim string keeps \n as two literal characters rather than a line break.
                s = $@"Task has timed out!\n{method}\nTimeout";
            }

            return s;
        }
        public static async void Await(this Task task, Action<Exception> errorCallBack)
        {
            try
            {
                await task;

            }
            catch (Exception ex)
            {
                errorCallBack?.Invoke(ex);
            }
        }

        /// <summary>
        /// Exceptions from the task are rethrown on the captured context by this async void method,
        /// not returned to the caller.
        /// </summary>
        public static async void Await(this Task task)
        {
            await task;
        }
        public static async Task<string> MethodName(this Task task)
        {
            // Yields an empty name if Task has no such private field, since GetField then returns null.
            var f = typeof(Task).GetField("ACTION_FIELD_NAME", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(task) as Delegate;
            if (f != null)
            {
                return f.Method.Name;
            }
            return "";
        }

        public static Task RunOnUIAsync(Func<Task> func){
            // The returned task finishes once func has been called and returned its task, not when
            // that inner task completes.
            return System.Windows.Application.Current.Dispatcher.InvokeAsync(()=>func()).Task;
        }

        public static Task<T> RunSTATask<T>(Func<T> function)
        {
            var tcs = new Task<T>(function, TaskCreationOptions.DenyChildAttach);
            // A background thread does not keep the process alive, and exceptions from function
            // end up in the returned task.
            Thread thread = new Thread(tcs.RunSynchronously) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs;
        }

        /// <summary>
        ///     Executes an action in an isolated STA thread associated with the returned task.
        ///     Useful when a control must be instantiated in an STA thread, like a WebBrowser.
        /// </summary>
        /// <param name="action">An action that represents this asynchronous operation.</param>
        /// <returns>A task that represents the completion of the STA task.</returns>
        public static Task StartSTATask(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                    // Exceptions are passed to the task, so they never end the thread unhandled.
                    tcs.SetResult(new object());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }
    }
}
