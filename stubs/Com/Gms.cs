// Stand-in for the Google Play services Android wrapper (Com.Google.Android.Gms...): the types that src/Com names and nothing defines.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<T> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
