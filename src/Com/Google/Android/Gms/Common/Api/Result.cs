/*
 * Declares the contract for an API call result that reports its Status.
 */
namespace Com.Google.Android.Gms.Common.Api {
    public interface Result {
        Status getStatus();
    }
}
