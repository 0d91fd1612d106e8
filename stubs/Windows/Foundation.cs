// Stand-in for the Windows Runtime's Windows.Foundation: the async types and the typed event handler,
// and Windows.Foundation.Collections.ValueSet, the message of an app service.
using System.Collections.Generic;

namespace Windows.Foundation
{
    /// <summary>
    /// Empty, unlike the Windows Runtime's, which has Completed and GetResults.
    /// </summary>
    public interface IAsyncAction
    {
    }

    public interface IAsyncOperation<TResult>
    {
    }

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Foundation.Collections
{
    public sealed class ValueSet : Dictionary<string, object>
    {
    }
}
