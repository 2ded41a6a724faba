/// <summary>
/// What became of a rewarded video, as AdsManager reports it to its handler.
/// </summary>
public enum RewardedAdResult {
	Finished,
	Skipped,
	Failed
}
