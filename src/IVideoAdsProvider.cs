/*
 * Video ad source: prepare ahead, then show and report two flags.
 */
using System;

public interface IVideoAdsProvider
{
	void PrepareVideoAd();
	void ShowVideoAd(Action<bool, bool> callback);
}
