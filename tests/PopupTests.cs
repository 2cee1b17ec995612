/*
 * Checks the popups and settings around the board: sound and reminder toggles, the daily spin
 * wheel, the unlock popup with the coin store, coin use, the rate questions, the status line, and
 * the reward and reminder timing kept in PlayerPrefs. Each test starts with GameRun.Start and
 * checks the returned log, the state line, PlayerPrefs or the popup handler found in the scene.
 * Spin outcomes are pinned by seeding Unity's generator with SeedFor just before the spin.
 * Director.onChangeCoin is static, so tests that replace it put it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PopupTests
{
	static readonly string[] Square = { "pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag 4 7", "drag -4 7", "drag -4 -1", "up" };

	static T Shown<T>() where T : Component
	{
		// Single throws unless exactly one object of type T exists, so this also asserts that the
		// popup shows once.
		return UnityEngine.Object.FindObjectsOfType<T>().Single();
	}

	static int SeedFor(int pick)
	{
		// Tries seeds 0, 1, 2 and so on until the first Range(0,101) draw, 0 to 100 inclusive,
		// equals pick. The caller seeds again with the result, so the game's own next draw gives
		// pick.
		for (int seed = 0; ; seed++)
		{
			UnityEngine.Random.InitState(seed);
			if (UnityEngine.Random.Range(0, 101) == pick)
			{
				return seed;
			}
		}
	}

	static string Coins(int n)
	{
		// The trailing space keeps "coins=10 " from matching inside "coins=100 ".
		return "coins=" + n + " ";
	}

	[Fact]
	public void SoundToggleTurnsSoundOffAndOn()
	{
		string printed = GameRun.Start("click btnSound");
		Assert.False(Director.Sound);
		// The stored flag is the inverse of Director.Sound: 1 while sound is off, 0 while on.
		Assert.Equal(1, PlayerPrefs.GetInt("sfx"));
		Assert.Contains("log: bgm: stop", printed);

		printed = GameRun.Run("click btnSound");
		Assert.True(Director.Sound);
		Assert.Equal(0, PlayerPrefs.GetInt("sfx"));
		Assert.Contains("log: sound: 3_click", printed);
		Assert.Contains("log: bgm: play 1_robby_bgm", printed);
	}

	[Fact]
	public void SoundToggleShowsTheSavedStateWhenTheSceneOpens()
	{
		GameRun.Start("click btnSound");
		// Reopening the first scene keeps PlayerPrefs, so the toggle starts from the saved off
		// state and one click turns sound back on.
		GameHost.Start();
		string printed = GameRun.Run("click btnSound");
		Assert.True(Director.Sound);
		Assert.Contains("log: bgm: play 1_robby_bgm", printed);
	}

	[Fact]
	public void NotiToggleClearsAndSchedulesRemindersAndPauseSchedulesOnlyWhileOn()
	{
		GameRun.Start("pause");
		// While reminders are on, pause schedules 9. Turning them off clears them, and pause then
		// adds none. Turning them on schedules 9 at once, and a further pause keeps 9 rather than
		// adding more.
		Assert.Equal(9, PriveLio.Alarm.Scheduled.Count());

		GameRun.Run("click btnNoti");
		Assert.False(Director.Noti);
		Assert.Equal(1, PlayerPrefs.GetInt("noti"));
		Assert.Empty(PriveLio.Alarm.Scheduled);
		GameRun.Run("pause");
		Assert.Empty(PriveLio.Alarm.Scheduled);

		GameRun.Run("click btnNoti");
		Assert.True(Director.Noti);
		Assert.Equal(9, PriveLio.Alarm.Scheduled.Count());
		GameRun.Run("pause");
		Assert.Equal(9, PriveLio.Alarm.Scheduled.Count());
	}

	[Fact]
	public void DailySpinCreditsTheRewardThenTheAdSpinsAgainThenSpinCloses()
	{
		GameRun.Start("popup DailySpinPopup");
		DailySpinPopupHandler spin = Shown<DailySpinPopupHandler>();
		// The seven wheel labels, slot 0 first. Once the popup is open, the daily reward is no
		// longer due.
		Assert.Equal(new[] { "30", "10", "50", "5", "300", "10", "5" }, spin.textCoins.Select(t => t.text));
		Assert.False(Director.IsDailyRewardCondition());

		// A pick of 50 lies in the 9 to 68 band, which pays 10; afterwards the ad button,
		// buttons[0], is offered.
		UnityEngine.Random.InitState(SeedFor(50));
		string printed = GameRun.Run("click btnSpin", "wait 8");
		Assert.Contains(Coins(10), GameRun.State(printed));
		Assert.True(spin.buttons[0].activeSelf);

		// An ad closed before its end gives no spin and offers the ad again.
		PriveLio.Context.AdManager.closeEarly = true;
		printed = GameRun.Run("click btnAd", "wait 8");
		Assert.Contains(Coins(10), GameRun.State(printed));
		Assert.True(spin.buttons[0].activeSelf && spin.btnCloseObj.activeSelf);
		PriveLio.Context.AdManager.closeEarly = false;

		// A watched ad spins again with the same pick, 10 more coins for 20 in all, and the spin
		// button turns into Close.
		UnityEngine.Random.InitState(SeedFor(50));
		printed = GameRun.Run("click btnAd", "wait 8");
		Assert.Contains(Coins(20), GameRun.State(printed));
		Assert.Equal("Close", spin.txtSpin.text);

		printed = GameRun.Run("click btnSpin");
		Assert.Contains("closed: DailySpinPopup -", printed);
		Assert.EndsWith("popup=-", GameRun.State(printed));
	}

	[Fact]
	public void BackKeyClosesTheSpinPopupExceptWhileItSpins()
	{
		// Escape is ignored while the wheel turns; after it stops, the same key closes the popup.
		string printed = GameRun.Start("popup DailySpinPopup", "click btnSpin", "key escape");
		Assert.DoesNotContain("closed:", printed);
		Assert.EndsWith("popup=DailySpinPopup", GameRun.State(printed));

		printed = GameRun.Run("wait 8", "key escape");
		Assert.Contains("closed: DailySpinPopup -", printed);
	}

	// Each reward is credited in full, five coins a flight, before the ad is offered.
	[Theory]
	[InlineData(8, 5)]
	[InlineData(9, 10)]
	[InlineData(68, 10)]
	[InlineData(69, 30)]
	[InlineData(89, 30)]
	[InlineData(90, 50)]
	[InlineData(96, 50)]
	[InlineData(97, 300)]
	public void SpinPaysTheWeightedRewardInFull(int pick, int reward)
	{
		// credits records each count passed to onChangeCoin; creditAfterOffer turns true if any
		// credit arrives while the ad button already shows.
		List<int> credits = new List<int>();
		bool creditAfterOffer = false;
		Action<int> saved = Director.onChangeCoin;
		try
		{
			GameRun.Start("popup DailySpinPopup");
			DailySpinPopupHandler spin = Shown<DailySpinPopupHandler>();
			Director.onChangeCoin = c =>
			{
				credits.Add(c);
				creditAfterOffer |= spin.buttons[0].activeSelf;
			};
			UnityEngine.Random.InitState(SeedFor(pick));
			string printed = GameRun.Run("click btnSpin", "wait 10");

			Assert.Contains(Coins(reward), GameRun.State(printed));
			// For reward 30 the credits are 5, 10, 15, 20, 25, 30: one per five-coin flight.
			Assert.Equal(Enumerable.Range(1, reward / 5).Select(i => i * 5), credits);
			Assert.False(creditAfterOffer);
			Assert.True(spin.buttons[0].activeSelf);

			// The wheel stops between two and three full turns, and the rest past 720 is a whole
			// number of 360/7 slots. For example, slot 2 sits at 720 + 102.86. That slot's label
			// is the reward and its coin dummy is hidden.
			float turn = spin.wheelTr.localEulerAngles.z;
			Assert.InRange(turn, 720f, 1080f);
			int slot = (int)Math.Round((turn - 720f) / (360f / 7f));
			Assert.Equal(slot * 360f / 7f, turn - 720f, 0.01f);
			Assert.Equal(reward.ToString(), spin.textCoins[slot].text);
			Assert.False(spin.coinDummies[slot].enabled);
		}
		finally
		{
			Director.onChangeCoin = saved;
		}
	}

	[Fact]
	public void UnlockShowsThePriceOpensTheStoreWhenShortAndBuysWithEnough()
	{
		GameRun.Start("popup UnlockPopup 1");
		UnlockPopupHandler unlock = Shown<UnlockPopupHandler>();
		// Unlock popup 1 asks 100 coins.
		Assert.Equal("100", unlock.txtPrice.text);
		Assert.Equal("Normal Locked", unlock.txtTitle.text);

		// 40 coins is short, so the store opens over the popup and the count is unchanged.
		string printed = GameRun.Run("coins 40", "click btnUnlock");
		Assert.EndsWith(Coins(40) + "popup=StorePopup", GameRun.State(printed));
		Assert.True(StorePopupHandler.iShow);

		// Closing the store and topping up to 110 lets the unlock go through: 110 - 100 = 50. It
		// closes with True; closing it unpaid reports False.
		printed = GameRun.Run("click btnClose", "coins 110", "click btnUnlock");
		Assert.False(StorePopupHandler.iShow);
		Assert.Contains("closed: UnlockPopup True", printed);
		Assert.Contains("log: analytics: PURCHASE normal", printed);
		Assert.EndsWith(Coins(50) + "popup=-", GameRun.State(printed));

		printed = GameRun.Run("popup UnlockPopup 1", "click btnClose");
		Assert.Contains("closed: UnlockPopup False", printed);
		Assert.EndsWith(Coins(50) + "popup=-", GameRun.State(printed));
	}

	[Theory]
	[InlineData(99, "coins=99 popup=StorePopup")]
	[InlineData(100, "coins=0 popup=-")]
	public void UnlockNeedsExactlyThePrice(int coins, string after)
	{
		// 99 is one short and opens the store; 100 exactly pays and leaves 0.
		string printed = GameRun.Start("coins " + coins, "popup UnlockPopup 1", "click btnUnlock");
		Assert.EndsWith(after, GameRun.State(printed));
	}

	[Fact]
	public void BoardTakesNoStrokesWhileTheStoreShows()
	{
		GameRun.Start("coins 10", "popup UnlockPopup 1", "click btnUnlock");
		// With the store open over the unlock popup, a full square stroke draws nothing; after
		// both are closed, the same stroke clears the level.
		string printed = GameRun.Run(Square);
		Assert.Contains("drawn=0/4", GameRun.State(printed));

		printed = GameRun.Run(new[] { "click btnClose", "click btnClose" }.Concat(Square).ToArray());
		Assert.Contains("drawn=4/4 clear=yes", GameRun.State(printed));
	}

	[Fact]
	public void CoinsChangeTheCountTellListenersAndLogRunningOut()
	{
		List<int> told = new List<int>();
		Action<int> saved = Director.onChangeCoin;
		try
		{
			// told receives every new count: 100 when set, then 50, then 20. RUNOUTCOIN is logged
			// for the second use only, which drops the count from 50 to 20.
			Director.onChangeCoin = told.Add;
			string printed = GameRun.Start("coins 100");
			Assert.Contains(Coins(100), GameRun.State(printed));

			Assert.DoesNotContain("RUNOUTCOIN", GameRun.Printed(() => Director.Instance.UseCoin(50)));
			Assert.Contains("log: analytics: RUNOUTCOIN", GameRun.Printed(() => Director.Instance.UseCoin(30)));
			Assert.Equal(20, Director.CoinCount);
			Assert.Equal(new[] { 100, 50, 20 }, told);
		}
		finally
		{
			Director.onChangeCoin = saved;
		}
	}

	[Fact]
	public void RateAsksOnceAndYesYesOpensTheStore()
	{
		GameRun.Start("rate");
		RatePopupHandler rate = Shown<RatePopupHandler>();
		// Yes then yes opens the store page and ends the flow; a later rate request ends at once,
		// with no popup.
		Assert.Equal("Are you having fun?", rate.txtQuestion.text);

		string printed = GameRun.Run("click btnYes");
		Assert.Equal("Would you rate us?", rate.txtQuestion.text);
		Assert.DoesNotContain("rate done", printed);

		printed = GameRun.Run("click btnYes");
		Assert.Contains("log: store: the store page opens", printed);
		Assert.Contains("rate done", printed);
		Assert.EndsWith("popup=-", GameRun.State(printed));

		printed = GameRun.Run("rate");
		Assert.Contains("rate done", printed);
		Assert.EndsWith("popup=-", GameRun.State(printed));
	}

	[Theory]
	[InlineData("btnYes", "btnNo", "Would you rate us?", false)]
	[InlineData("btnNo", "btnYes", "Would you send us your feedback?", true)]
	[InlineData("btnNo", "btnNo", "Would you send us your feedback?", false)]
	public void EveryRatePathEndsOnceInDone(string first, string second, string question, bool feedback)
	{
		GameRun.Start("rate", "click " + first);
		Assert.Equal(question, Shown<RatePopupHandler>().txtQuestion.text);

		string printed = GameRun.Run("click " + second);
		// Each path prints exactly one rate done and never opens the store; only no followed by
		// yes opens the feedback mail.
		Assert.Single(printed.Split('\n'), l => l.Trim() == "rate done");
		Assert.DoesNotContain("store:", printed);
		Assert.Equal(feedback, printed.Contains("log: share: the feedback mail opens"));
		Assert.EndsWith("popup=-", GameRun.State(printed));
	}

	[Fact]
	public void StatusPrintsTheChecksSettingsAndReminders()
	{
		string printed = GameRun.Start("popup DailySpinPopup", "key escape", "click btnSound", "pause", "status");
		// The status line after the spin popup is opened and closed, sound is turned off and the
		// game is paused, followed by the 9 reminder lines.
		Assert.Contains("status: daily=False reward=True lastOpened=(0.0, 1.0) video=True sound=False noti=True", printed);
		Assert.Equal(9, printed.Split('\n').Count(l => l.StartsWith("alarm: Daily_")));
	}

	[Fact]
	public void DailySpinIsDueOnlyOnAnotherDay()
	{
		GameRun.Start();
		// The last receive date is kept as MM/dd: today's date means not due, yesterday's means
		// due.
		PlayerPrefs.SetString("prevRecieveDate", DateTime.Now.ToString("MM/dd"));
		Assert.False(Director.IsDailyRewardCondition());
		PlayerPrefs.SetString("prevRecieveDate", DateTime.Now.AddDays(-1).ToString("MM/dd"));
		Assert.True(Director.IsDailyRewardCondition());
	}

	[Fact]
	public void FirstRewardCheckRecordsItsStart()
	{
		GameRun.Start();
		Assert.True(BlockAlarm.IsValidDailyReward());
		// With no REWARD_START saved, the first check stores the current time and counts as due.
		TimeSpan since = DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("REWARD_START"));
		Assert.InRange(since.TotalSeconds, 0, 60);
	}

	[Theory]
	[InlineData(-7 * 24 * 60 + 1, -24 * 60 + 1, false)]
	[InlineData(-7 * 24 * 60 + 1, -24 * 60 - 1, true)]
	[InlineData(-7 * 24 * 60 - 1, -24 * 60 - 1, false)]
	public void RewardIsDue24HoursAfterTheLastWithinTheFirstWeek(int startMinutes, int lastMinutes, bool due)
	{
		GameRun.Start();
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddMinutes(startMinutes).ToString());
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddMinutes(lastMinutes).ToString());
		Assert.Equal(due, BlockAlarm.IsValidDailyReward());
	}

	[Fact]
	public void RemindersFallAtElevenFromTheInstallDay()
	{
		GameRun.Start();
		DateTime installDay = DateTime.Today.AddDays(-3);
		// The install is at 23:30 three days ago, yet the 9 reminders fall at 11:00 on the install
		// day plus 0 to 7 and 14 days; each entry is cut before its quoted text for comparison.
		PlayerPrefs.SetString("PriveLio.InstallTime", installDay.AddHours(23.5).ToString("o", CultureInfo.InvariantCulture));
		GameRun.Run("pause");

		int[] days = { 0, 1, 2, 3, 4, 5, 6, 7, 14 };
		Assert.Equal(days.Select(d => "Daily_" + d + " " + installDay.AddDays(d).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " 11:00"),
			PriveLio.Alarm.Scheduled.Select(a => a.Substring(0, a.IndexOf(" \""))));
	}
}
