// Stand-in for the Windows Runtime's Task interop: turns a Task into IAsyncAction / IAsyncOperation
// and lets a caller await those.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static IAsyncAction AsAsyncAction(this Task source)
        {
            return new TaskToAsyncActionAdapter(source);
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskToAsyncOperationAdapter<TResult>(source);
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            // Only an IAsyncAction made by AsAsyncAction can be awaited in this stub, and any
            // other throws InvalidCastException; the real extension awaits any IAsyncAction.
            return ((TaskToAsyncActionAdapter)source).Task.GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return ((TaskToAsyncOperationAdapter<TResult>)source).Task.GetAwaiter();
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal sealed class TaskToAsyncActionAdapter : IAsyncAction
    {
        internal TaskToAsyncActionAdapter(Task task)
        {
            Task = task;
        }

        internal Task Task { get; }
    }

    internal sealed class TaskToAsyncOperationAdapter<TResult> : IAsyncOperation<TResult>
    {
        internal TaskToAsyncOperationAdapter(Task<TResult> task)
        {
            Task = task;
        }

        internal Task<TResult> Task { get; }
    }
}
