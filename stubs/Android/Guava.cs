// Stands in for the Xamarin.Google.Guava.ListenableFuture binding's IListenableFuture that
// 001_AndroidxCameraCoreImpl names. Declarations only.
using Android.Runtime;

namespace Google.Common.Util.Concurrent
{
    /// <summary>Stands in for Google.Common.Util.Concurrent.IListenableFuture.</summary>
    public interface IListenableFuture : IJavaObject
    {
    }
}
