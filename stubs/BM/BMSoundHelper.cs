// Stand-in for the maker's sound helper library (the audio device): a plain stand-in so the game's scripts run here.
using UnityEngine;

public static class BMSoundHelper
{
	const string Key = "BMSoundHelper.EnableBGM";

	public static bool EnableBGM
	{
		get { return !PlayerPrefs.HasKey(Key) || PlayerPrefs.GetInt(Key) == 1; }
		set
		{
			PlayerPrefs.SetInt(Key, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static float VolumeBGM { get; set; } = 1f;

	public static void PlayBGM(string name, int channel, bool loop = true, bool fade = false)
	{
		Debug.Log("bgm: play " + name);
	}

	public static void StopBGM(int channel, bool fade, float time)
	{
		Debug.Log("bgm: stop");
	}

	public static void Play(string name, bool loop, float volume)
	{
		Debug.Log("sound: " + name);
	}
}
