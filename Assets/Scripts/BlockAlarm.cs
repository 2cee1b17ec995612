/*
 * Decides whether a daily reward is available from two timestamps kept in PlayerPrefs, and
 * schedules local notifications counted from the install day. RegisterAlarm clears every alarm
 * through Alarm before registering the schedule again, so the whole set is rebuilt on each call.
 */
using System;
using System.Text;
using UnityEngine;
using PriveLio;

public static class BlockAlarm
{
	private const int DAILY_ALARM_HOUR = 18; // 18:00
    
	public static bool IsValidDailyReward()
	{
        string rewardStart = PlayerPrefs.GetString("REWARD_START", "NONE");
        string rewardTime = PlayerPrefs.GetString("REWARD_TIME", "NONE");
        // On the very first check no start time exists yet, so the current time is stored as the
        // start and the reward is granted.
        if ( rewardStart.Equals("NONE") )
        {
            PlayerPrefs.SetString("REWARD_START", System.DateTime.Now.ToString());
            PlayerPrefs.Save();
            return true;
        }
        if ( rewardTime.Equals("NONE") )
        {
            return true;
        }

        // Timestamps are written with DateTime.ToString() and read back with DateTime.Parse, so
        // both use the current culture's format.
        TimeSpan sinceStart = DateTime.Now - System.DateTime.Parse(rewardStart);
        // Rewards are only offered in the first seven days after the start, and TimeSpan.Days
        // truncates: a reward taken 30 hours ago gives Days 1 and returns true, while one taken 20
        // hours ago gives 0 and returns false.
        if ( sinceStart.Days < 7 )
        {
            TimeSpan sinceReward = DateTime.Now - System.DateTime.Parse(rewardTime);
            if (sinceReward.Days > 0)
            {
                return true;
            }
        }
        return false;
	}

    public static void RegisterAlarm()
    {
        AllUnRegister();
        RegisterDailyAlarm();
    }

    // 데일리 알람 걸기.
	public static void RegisterDailyAlarm()
	{
		string strInstallDay = Profile.InstallTime.ToString("yyyy/MM/dd 00:00:00");
		
        string strTitle = "One Line - Curve Drawing";

        string[] localTexts = { "One Line Curve! Be the master with us!",
                                "Time to Challenge.",
                                "Need more fun? PLAY NOW!",
                                "Bored? Play away your boredom now!",
                                "One Line Curve! Be the master with us!",
                                "Time to Challenge.",
                                "Need more fun? PLAY NOW!" };

        // Entry i fires at 11:00 on install day plus i days, so Daily_2 is two days after install
        // at 11:00.
        for (int i = 0; i < localTexts.Length; i++)
        {
            System.DateTime targetTime = System.DateTime.Parse(strInstallDay).AddDays(i).AddHours(11.0);
            string strMessage = localTexts[i];
            Alarm.Register(string.Format("Daily_{0}", i), strTitle, strMessage, targetTime, false);
        }

		// Daily_7 and Daily_14 extend the schedule past the first week with their own messages.
		System.DateTime oneWeekTime = System.DateTime.Parse(strInstallDay).AddDays(7).AddHours(11.0);
        string strOneWeekMessage = "Your One Line levels are waiting for you. Come back and play now!";
        Alarm.Register(string.Format("Daily_{0}", 7), strTitle, strOneWeekMessage, oneWeekTime, false);

        System.DateTime twoWeekTime = System.DateTime.Parse(strInstallDay).AddDays(14).AddHours(11.0);
        string twoWeekMessage = "One Line is ready to activate your brain.";
        Alarm.Register(string.Format("Daily_{0}", 14), strTitle, twoWeekMessage, twoWeekTime, false);
	}

    private static DateTime GetFireTickAfterDays(int days)
    {
        DateTime notified = DateTime.Now;
        notified = notified.AddDays(days);
        // Keeps the date reached after adding days but fixes the time at DAILY_ALARM_HOUR:00, so
        // days 1 at 23:50 gives tomorrow at 18:00.
        return new DateTime(notified.Year, notified.Month, notified.Day, DAILY_ALARM_HOUR, 0, 0);
    }

    public static void AllUnRegister() 
    {
        Alarm.AllUnregister();
    }
}
