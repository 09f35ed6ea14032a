// Stand-in for Xamarin.Forms (the real package is not served here): the main-thread loop, alerts handed to the host, Device and DependencyService.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly List<Alert> alerts = new List<Alert>();
        static MainLoop loop;

        internal static MainLoop Loop => loop ?? throw new InvalidOperationException("You MUST call Xamarin.Forms.Forms.Init(); prior to using it.");

        public static IReadOnlyList<Alert> PendingAlerts
        {
            get { lock (alerts) return alerts.ToArray(); }
        }

        internal static bool HasAlerts
        {
            get { lock (alerts) return alerts.Count > 0; }
        }

        public static void Init()
        {
            lock (alerts)
                alerts.Clear();
            loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
        }

        public static bool RunUntilIdle() => Loop.RunUntilIdle(15000);

        internal static void Add(Alert alert)
        {
            lock (alerts)
                alerts.Add(alert);
            loop?.Wake();
        }

        internal static void Remove(Alert alert)
        {
            lock (alerts)
                alerts.Remove(alert);
        }
    }

    public sealed class Alert
    {
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Alert(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        internal Task<bool> Task => answer.Task;

        public void Answer(bool accept)
        {
            Forms.Remove(this);
            answer.TrySetResult(accept);
        }
    }

    sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        int running;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
            Wake();
        }

        public void Wake()
        {
            lock (queue)
                Monitor.PulseAll(queue);
        }

        public bool RunUntilIdle(int timeoutMs)
        {
            SetSynchronizationContext(this);
            var end = Environment.TickCount64 + timeoutMs;
            while (true)
            {
                (SendOrPostCallback callback, object state) next;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (Volatile.Read(ref running) <= 0 || Forms.HasAlerts)
                            return true;
                        var left = end - Environment.TickCount64;
                        if (left <= 0)
                            return false;
                        Monitor.Wait(queue, (int)left);
                    }
                    next = queue.Dequeue();
                }
                next.callback(next.state);
            }
        }
    }

    public static class Device
    {
        /// <summary>
        /// Always reports Android, whatever the host is.
        /// </summary>
        public static string RuntimePlatform => "Android";

        /// <summary>
        /// Actions run only when Forms.RunUntilIdle drains the loop, where Xamarin.Forms posts them
        /// to the platform's UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Forms.Loop.Post(_ => action(), null);

        /// <summary>
        /// The target element type is ignored and fixed sizes are returned, where Xamarin.Forms
        /// asks the platform for them.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType) => size switch
        {
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Caption => 12,
            _ => 14,
        };
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                if (instances.TryGetValue(typeof(T), out var found))
                    return (T)found;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (DependencyAttribute dependency in assembly.GetCustomAttributes(typeof(DependencyAttribute), false))
                        if (typeof(T).IsAssignableFrom(dependency.Implementor))
                        {
                            if (!instances.TryGetValue(dependency.Implementor, out var instance))
                                instances[dependency.Implementor] = instance = Activator.CreateInstance(dependency.Implementor);
                            return (T)(instances[typeof(T)] = instance);
                        }
                return null;
            }
        }
    }
}
