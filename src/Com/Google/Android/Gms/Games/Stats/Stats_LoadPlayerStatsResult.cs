/*
 * Extends Result so that a finished player-stats load exposes its PlayerStats alongside its
 * status.
 */
namespace Com.Google.Android.Gms.Games.Stats {
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result {
		PlayerStats getPlayerStats();
	}
}
