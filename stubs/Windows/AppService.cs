// Stand-in for the Windows Runtime's Windows.ApplicationModel.AppService: the connection between a
// caller and the background task that serves it, in one process. The caller's SendMessageAsync hands
// the message to the RequestReceived handler and answers with what it sent through SendResponseAsync;
// Failure when no handler is subscribed, or when it completes its deferral without an answer.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    /// <summary>
    /// Windows' enum has more statuses, such as ResourceLimitsExceeded and MessageSizeTooLarge;
    /// this stub has two.
    /// </summary>
    public enum AppServiceResponseStatus
    {
        Success,
        Failure,
    }

    public sealed class AppServiceTriggerDetails
    {
        public string Name { get; init; }

        public AppServiceConnection AppServiceConnection { get; init; }
    }

    public sealed class AppServiceConnection
    {
        public event TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> RequestReceived;

        /// <summary>
        /// This stub sends without OpenAsync, AppServiceName or PackageFamilyName; in Windows the
        /// connection must be opened with those set before it can send.
        /// </summary>
        public IAsyncOperation<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            var request = new AppServiceRequest { Message = message };
            if (RequestReceived == null)
            {
                request.Complete(AppServiceResponseStatus.Failure, new ValueSet());
            }
            else
            {
                RequestReceived(this, new AppServiceRequestReceivedEventArgs { Request = request });
            }
            return request.Response.Task.AsAsyncOperation();
        }
    }

    public sealed class AppServiceResponse
    {
        public AppServiceResponseStatus Status { get; internal init; }

        public ValueSet Message { get; internal init; }
    }

    public sealed class AppServiceRequest
    {
        internal TaskCompletionSource<AppServiceResponse> Response { get; } = new TaskCompletionSource<AppServiceResponse>();

        public ValueSet Message { get; internal init; }

        public IAsyncOperation<AppServiceResponseStatus> SendResponseAsync(ValueSet message)
        {
            var sent = Complete(AppServiceResponseStatus.Success, message);
            return Task.FromResult(sent ? AppServiceResponseStatus.Success : AppServiceResponseStatus.Failure).AsAsyncOperation();
        }

        internal bool Complete(AppServiceResponseStatus status, ValueSet message)
        {
            return Response.TrySetResult(new AppServiceResponse { Status = status, Message = message });
        }
    }

    public sealed class AppServiceRequestReceivedEventArgs
    {
        public AppServiceRequest Request { get; internal init; }

        public AppServiceDeferral GetDeferral()
        {
            return new AppServiceDeferral { Request = Request };
        }
    }

    public sealed class AppServiceDeferral
    {
        internal AppServiceRequest Request { get; init; }

        public void Complete()
        {
            Request.Complete(AppServiceResponseStatus.Failure, new ValueSet());
        }
    }
}
