/*
 * Exercises the shop, the offer and master pack popups, the choice of build type, and the
 * analytics requests. With the store unreachable, buys and restores end in the request error
 * popup. Classes that make it available before start, or before a pause and resume, get payments
 * approved. StoreTest gives shortcuts to the progress manager, to opening the shop from the main
 * menu, and to the text of the error popup.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public abstract class StoreTest : SceneTest
{
	protected static PlayerProgressManager Progress
	{
		get { return Inst<PlayerProgressManager>(); }
	}

	protected static void OpenShop()
	{
		// The shop is reached from the packs menu, and its first visit can raise the offer popup,
		// which tests dismiss with Later.
		Do("press MainMenu ShowPacks", "press PacksMenuView ToShop");
	}

	protected static string Error
	{
		// The screen text of the request error popup, used to spot a failed store call.
		get { return "popup PopUp: " + Localization.GetText("util_requestError"); }
	}
}

public class ShopTests : StoreTest
{
	[Fact]
	public void ShopShowsPacksWithPricesAndSavingsAndTheUnreachableStoreGivesTheErrorPopup()
	{
		OpenShop();
		Do("press OfferPopup Later");
		// Four packs, each with its price and saving, and the unlimited one marked as the best
		// deal. These prices differ from the ones shown when the store answers, as in
		// PaidShopTests.
		Assert.Contains("x10 | ￥6.00 | 节省 15% | x60 | ￥30.00 | 节省 25% | x180 | ￥88.00 | 节省 50% | 无限提示 | ￥98.00 | 最划算", Screen);
		int hints = Progress.GetHintsAvalible();
		// BuyPack 11 is the x10 pack's button, and a failed buy leaves the hint count unchanged.
		Do("press ShopView BuyPack 11", "wait 0.1");
		Assert.Contains(Error, Screen);
		Assert.Equal(hints, Progress.GetHintsAvalible());
		Do("press PopUp OkPress", "press ShopView RestorePurchases");
		Assert.Contains(Error, Screen);
		Do("press PopUp OkPress", "press ShopView OpenOffer");
		Assert.Contains("popup OfferPopup: 特别优惠 | 去除广告，解锁大师关卡 | ￥18.00 | 节省 40%", Screen);
	}

	[Fact]
	public void VideoHintGivesItsHintThenLocksTheButtonWithATimerUntilTheCooldownEnds()
	{
		OpenShop();
		int hints = Progress.GetHintsAvalible();
		// The video's hint is given at once, then the button locks.
		Do("press OfferPopup Later", "press ShopView GetVideoHint", "press PopUp OkPress", "wait 0.1");
		ShopView shop = Inst<ShopView>();
		Assert.Equal(hints + 1, Progress.GetHintsAvalible());
		Assert.False(shop.videoHintBtn.interactable);
		// The timer counts down from six hours, so a tenth of a second later it reads 05:59:5 and
		// one more digit.
		Assert.Matches("^05:59:5[0-9]$", shop.videoHintTimer.text);
		// Moving the saved use time back 21600 seconds, six hours, ends the cooldown by the next
		// frame.
		PlayerPrefsUtils.SetDateTime("video_hint_used_day", DateTime.Now.AddSeconds(-21600));
		Do("wait 0.1");
		Assert.True(shop.videoHintBtn.interactable);
		Assert.Equal(Localization.GetText("common_watchVideo"), shop.videoHintTimer.text);
	}

	[Fact]
	public void OfferPopupShowsOncePerOfferAndADeclinedOfferPaymentGivesTheErrorPopup()
	{
		StoreStandIn.Available = true;
		// Pause and resume make the program connect to the now-available store again.
		Do("pause", "resume", "wait 0.1");
		OpenShop();
		Assert.Contains("popup OfferPopup: 特别优惠 | 去除广告，解锁大师关卡 | $0.99", Screen);
		Do("press OfferPopup Buy", "wait 0.1");
		Assert.Contains(Error, Screen);
		Assert.False(Progress.IsMasterPackUnlocked);
		Do("press PopUp OkPress", "press ShopView Close", "press PacksMenuView ToShop");
		// Once the offer has been shown, opening the shop again no longer raises it.
		Assert.DoesNotContain("popup OfferPopup", Screen);
	}
}

public class PaidShopTests : StoreTest
{
	protected override void BeforeStart(string folder)
	{
		// Set before the scene is built, so the first store connection succeeds and every payment
		// is approved.
		StoreStandIn.Available = true;
		StoreStandIn.ApprovePurchases = true;
	}

	[Fact]
	public void EachPaidPackGrantsItsItemsAndRestoreGivesBackTheNonConsumables()
	{
		OpenShop();
		Do("press OfferPopup Later");
		Assert.Contains("x10 | $0.99 | 节省 15%", Screen);
		int hints = Progress.GetHintsAvalible();
		Do("press ShopView BuyPack 11", "wait 0.1");
		// x10 adds 10 hints and sends a payment registration and a receipt validation request.
		Assert.Equal(hints + 10, Progress.GetHintsAvalible());
		Assert.Contains(Http.Sent, r => r.StartsWith("POST https://games.example/services/analytics/reg_pay_v4.php") && r.Contains("&item=.hints_6&sum=600&"));
		Assert.Contains(Http.Sent, r => r.StartsWith("POST https://games.example/services/util/validate_pay_v4.php"));
		Do("press ShopView BuyPack 16", "wait 0.1");
		// BuyPack 16 adds 7 more hints, 17 in all, and removes ads but leaves the master pack
		// locked. BuyPack 17 adds 12 more, 29 in all, and unlocks it. BuyPack 18 makes hints
		// unlimited, shown as ∞.
		Assert.Equal(hints + 17, Progress.GetHintsAvalible());
		Assert.True(Progress.IsRemovedAds);
		Assert.False(Progress.IsMasterPackUnlocked);
		Do("press ShopView BuyPack 17", "wait 0.1");
		Assert.Equal(hints + 29, Progress.GetHintsAvalible());
		Assert.True(Progress.IsMasterPackUnlocked);
		Do("press ShopView BuyPack 18", "wait 0.1");
		Assert.True(Progress.IsUnlimitedHints);
		Assert.Contains("view ShopView: ∞", Screen);
		Assert.DoesNotContain("popup PopUp", Screen);

		// A reinstall: the progress is gone, the store still holds the non-consumables.
		PlayerPrefs.DeleteAll();
		Assert.False(Progress.IsUnlimitedHints || Progress.IsRemovedAds || Progress.IsMasterPackUnlocked);
		int sent = Http.Sent.Count;
		Do("press ShopView RestorePurchases");
		Assert.Contains("popup PopUp: " + Localization.GetText("settings_purchasesRestored"), Screen);
		// Unlike buying, restoring sends no new requests, yet it brings back all three
		// non-consumables.
		Assert.Equal(sent, Http.Sent.Count);
		Assert.True(Progress.IsUnlimitedHints);
		Assert.True(Progress.IsRemovedAds);
		Assert.True(Progress.IsMasterPackUnlocked);
	}

	[Fact]
	public void PaidOfferUnlocksTheMasterPackRemovesAdsAndHidesTheOfferButtons()
	{
		OpenShop();
		Do("press OfferPopup Buy", "wait 0.1");
		Assert.True(Progress.IsMasterPackUnlocked);
		Assert.True(Progress.IsRemovedAds);
		// With the master pack and no-ads owned, the offer buttons in the packs list, the level
		// list and the shop are all hidden.
		Assert.False(Inst<PacksMenuView>().offerBtn.gameObject.activeSelf);
		Assert.False(Inst<LevelsMenuView>().offerBtn.gameObject.activeSelf);
		Assert.False(Inst<ShopView>().offerImage.gameObject.activeSelf);
	}

	[Fact]
	public void PaidMasterPackFromItsPopupUnlocksAndOpensThePack()
	{
		Do("press MainMenu ShowPacks");
		// Called directly to raise the master pack popup without playing through the advanced
		// pack.
		Inst<MasterPackPopup>().TryPopup();
		Do("press MasterPackPopup BuyPack1", "wait 0.1");
		Assert.True(Progress.IsMasterPackUnlocked);
		// This buy unlocks only the pack, and ads stay, unlike with the offer.
		Assert.False(Progress.IsRemovedAds);
		Assert.StartsWith("VIEW LevelsMenuView", Screen);
		// A successful buy goes straight to the master pack's level list with no popup left.
		Assert.Equal("pack3", Inst<LevelsMenuView>().currentPack.packId);
		Assert.DoesNotContain("popup", Screen);
	}
}

public class BuildConfiguratorTests : StoreTest
{
	static BuildConfigurator Build(BuildConfigurator.BuildType type, bool overridePlatform)
	{
		// Clearing the static instance after changing the settings makes Instance build a new
		// configurator for the new type.
		Inst<BuildTypeSettings>().BuildType = type;
		Inst<BuildTypeSettings>().OverridePlatfrom = overridePlatform;
		typeof(BuildConfigurator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return BuildConfigurator.Instance;
	}

	[Fact]
	public void BuildTypePicksTheStoreSettingsAndTheAppleStoreRestoresThroughItsStore()
	{
		Assert.Equal("2", BuildConfigurator.Instance.Common.PlatformId);
		// Without the platform override, the Apple build type still gets the GooglePlayConfig;
		// with it, the platform id is 1.
		Assert.IsType<GooglePlayConfig>(Build(BuildConfigurator.BuildType.AppleStore, false));
		BuildConfigurator amazon = Build(BuildConfigurator.BuildType.Amazon, false);
		Assert.Equal(BuildConfigurator.BuildType.Amazon, amazon.CurrentBuildType);
		// This build type turns synchronization off and does not transfer progress.
		Assert.True(amazon.Common.SynchronizationDisabled);
		Assert.False(amazon.Common.TransferProgress);
		BuildConfigurator apple = Build(BuildConfigurator.BuildType.AppleStore, true);
		Assert.Equal("1", apple.Common.PlatformId);
		// Under the Apple settings, the unlimited hints item has its own store id.
		Assert.Equal("com.pelretec.sjpt.hints_98_once", Inst<InAppController>().GetItemInfo(InAppController.InAppItem.HintsPackUnlimv140).StoreId());

		StoreStandIn.Available = true;
		StoreStandIn.ApprovePurchases = true;
		// Reconnects to the store under the Apple settings; there, BuyPack 14 gives unlimited
		// hints.
		Do("pause", "resume", "wait 0.1");
		OpenShop();
		Do("press OfferPopup Later", "press ShopView BuyPack 14", "wait 0.1");
		Assert.True(Progress.IsUnlimitedHints);
		PlayerPrefs.DeleteAll();
		Assert.False(Progress.IsUnlimitedHints);
		// Restore under this build type goes through the store and brings the unlimited hints
		// back.
		Do("press ShopView RestorePurchases", "wait 0.1");
		Assert.True(Progress.IsUnlimitedHints);
		Assert.Contains(Localization.GetText("settings_purchasesRestored"), Screen);
	}
}

public class AnalyticsTests : SceneTest
{
	[Fact]
	public void FirstLaunchIsRegisteredOnceAndPurchaseRequestsFailQuietlyWithNoNetwork()
	{
		BraviNor.ConsoleUtils console = Inst<BraviNor.ConsoleUtils>();
		string user = Inst<PlayerProgressManager>().UserId;
		// The query every request carries here: app 0, platform 2 and the build type, with locale
		// and version empty.
		string query = "?app=0&platform=2&locale=&ver=&build=GooglePlay&";
		Assert.Contains("GET https://games.example/services/analytics/reg_start.php" + query + "userid=" + user, Http.Sent);

		bool? valid = null;
		// Steps the coroutine by hand: the first MoveNext sends the POST with the encoded receipt
		// and the signature, then yields the web request.
		IEnumerator validate = console.ValidatePurchase("receipt", "sign", v => valid = v);
		Assert.True(validate.MoveNext());
		Assert.Equal("POST https://games.example/services/util/validate_pay_v4.php?app=0&platform=2 rec=cmVjZWlwdA%3D%3D&sign=sign", Http.Sent[Http.Sent.Count - 1]);
		AsyncOperation request = (AsyncOperation)validate.Current;
		Stopwatch clock = Stopwatch.StartNew();
		// Waits in real time, up to 15 seconds, for the request to fail with no network.
		while (!request.isDone && clock.Elapsed.TotalSeconds < 15)
		{
			Thread.Sleep(10);
		}
		Assert.True(request.isDone);
		Assert.False(validate.MoveNext());
		// A failed request ends the coroutine without calling back, so valid stays null.
		Assert.Null(valid);

		// The next launch of the same install sends no registration.
		Restart();
		// The first launch is recorded, so the restart sends no reg_start request.
		Assert.False(Inst<BraviNor.ConsoleUtils>().IsFirstLaunch);
		Assert.DoesNotContain(Http.Sent, r => r.Contains("reg_start"));
	}
}
