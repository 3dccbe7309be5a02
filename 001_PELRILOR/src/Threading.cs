using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using PELRILOR;

/// <summary>
/// Threading Introduction:
/// 
/// Coroutines run on the main Thread. The only time we don't run on the Main Thread is when we're in the middle of an
/// asynchronous process (such as loading a website off the web). It is important to note that use of the C# types (classes, functions, etc)
/// is allowed on threads other than the main one. We just need to make sure that we aren't using any Unity types 
/// (like UnityEngine.Object, GameObject, and our GameController). Sadly this is almost everything that we need to do.
/// 
/// 
/// An example of offloading a large process to another thread would look like:
/// 
/// IEnumerator AI() {
///    Threading.Task task = new Threading.Task(delegate {
///        Simulate heavy work here
///    });
///    System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(task.Run));
///    thread.Start();
///    while(!task.IsDone) {
///       yield return null;
///    }
///    handle completion after task is done.
/// }
/// 
/// (Intentionally limited in scope to minimize complexity of code that needs to be added)
/// </summary>
public static class
Threading
{
    /// <summary>
    /// Sets taskIsDone whether the action returns or throws, so a coroutine polling IsDone stops
    /// waiting even after a failure. The exception itself is swallowed and only a fixed message is
    /// logged.
    /// </summary>
    private class Task
    {
        private bool taskIsDone = false;
        private Action taskProcess = null;
        public Task(Action process)
        {
            this.taskIsDone = false;
            this.taskProcess = process;
        }
        public bool IsDone { get { return this.taskIsDone; } }
        public void Run()
        {
            try
            {
                this.taskProcess();
            }
            catch
            {
                UnityEngine.Debug.LogError("Exception thrown while running thread...Aborting.");
                this.taskIsDone = true;
                return;
            }
            this.taskIsDone = true;
        }
    }
    /// <summary>
    /// Simple wrapper around the people who use generics all the time and don't understand they are indirectly hurting people on IL2CPP based machines
    /// </summary>
    /// <typeparam name="S">Any class</typeparam>
    private class Task<S>
    {
        private bool taskIsDone = false;
        private Func<S> taskProcess = null;
        private S taskValue = default(S);
        public Task(Func<S> process)
        {
            this.taskIsDone = false;
            this.taskProcess = process;
        }
        public bool IsDone { get { return this.taskIsDone; } }
        public S Val { get { return this.taskValue; } }
        public void Run()
        {

            // If the function throws, the exception is logged and Val stays default(S), so the callback
            // then receives default(S).
            try
            {
                this.taskValue = this.taskProcess();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                this.taskIsDone = true;
                return;
            }

            this.taskIsDone = true;
        }
    }

    #region Sync for the ful waiting
    public static IEnumerator EnumerateFuncWithCallback<S>(Func<S> process, Action<S> callback)
    {
        Task<S> task = new Task<S>(process);
        Thread thread = new Thread(new ThreadStart(task.Run));
        thread.Start();

        // Also stops waiting once the thread has ended, even if the done flag was never seen set.
        while (!task.IsDone && thread.IsAlive)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback(task.Val);
        }
    }
    /// <summary>
    /// The process returns nothing. The callback receives the given state unchanged.
    /// </summary>
    public static IEnumerator EnumerateActionWithCallback<S>(Action process, Action<S> callback, S state)
    {
        Task task = new Task(process);

        // Waits while IsShuttingDown reports true. Shutdown is then disabled for the whole time
        // the worker runs and allowed again only once it is done.
        while (SystemUIManager.IsShuttingDown())
        {
            yield return null;
        }

        SystemUIManager.DisableShutdown();
        Thread thread = new Thread(new ThreadStart(task.Run));
        thread.Start();

        while (!task.IsDone)
        {
            yield return null;
        }
        SystemUIManager.AllowShutdown();

        // Waits again before the callback, so the callback does not run while IsShuttingDown
        // reports true.
        while (SystemUIManager.IsShuttingDown())
        {
            yield return null;
        }

        if (callback != null)
        {
            callback(state);
        }
    }

    #endregion

    #region Async for being able to process data without freezing the system to do it

    /// <summary>
    /// Unlike the callback variants, this one does no shutdown gating. The caller resumes when the
    /// coroutine ends.
    /// </summary>
    public static IEnumerator EnumerateAction(Action process)
    {
        Task task = new Task(process);
        Thread thread = new Thread(new ThreadStart(task.Run));
        thread.Start();

        while (!task.IsDone)
        {
            yield return null;
        }
    }


    public static IEnumerator EnumerateActionWithCallback(Action process, Action callback)
    {
        Task task = new Task(process);

        while (SystemUIManager.IsShuttingDown())
        {
            yield return null;
        }

        SystemUIManager.DisableShutdown();
        Thread thread = new Thread(new ThreadStart(task.Run));
        thread.Start();

        while (!task.IsDone)
        {
            yield return null;
        }
        SystemUIManager.AllowShutdown();

        while (SystemUIManager.IsShuttingDown())
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }
    #endregion
}
