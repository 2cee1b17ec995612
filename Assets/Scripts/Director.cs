/*
 * Sets up the app at startup and holds shared services. Awake claims the static Instance if it is
 * empty, initializes the platform and Facebook, and zooms cameras on wide screens; Start shows
 * terms, starts music, opens MainScene and runs or stops ads. Its static members keep settings in
 * PlayerPrefs, wrap the coin wallet and tell onChangeCoin listeners of changes. They also decide
 * the daily reward from the date the spin popup stores, raise level-clear records and send stage
 * analytics. StartStageEvent caches the pack and level that UseCoin later logs when coins run
 * short.
 */
using System;
using UnityEngine;
using PriveLio;
using Facebook.Unity;

public class Director : MonoBehaviour
{

    public tk2dCamera[] bgCams;
    public tk2dCamera cam;
    public static string dataPostfix = string.Empty;


    public const float BGMVolume = 1f;
    public bool editorLevel = false;
    public Sprite[] nailSprites;
    public Sprite negativeSprite;

    public static int selectPackIdx = 0;

    public static System.Action<int> onChangeCoin = null;

    public static Director Instance = null;

    private static bool sendTokenToAppsFlyer = false;



    void Update()
    {
    
        
    }
    /// <summary>
    /// The ratio is width over height, so this is true for screens wider than 0.7 of their height.
    /// 768x1024 gives 0.75 and counts; 1080x1920 gives 0.56 and does not.
    /// </summary>
    public bool iPAD
    {
        get
        {
            float ratio = (float)Screen.width / Screen.height;

            if (ratio > 0.7f)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Returns (pack index, level) to resume at. It reads packs2 while
    /// PackageSceneHandler.onPlayPurchasePack is set and packs otherwise. An untouched first pack
    /// gives (0, 1), and a pack with 1 to 30 clears gives that count. A later pack at 0 or a count
    /// above 31 is skipped. A scan that finds nothing gives (last pack, 30), which for an empty
    /// array is (-1, 30).
    /// </summary>
    public static UnityEngine.Vector2 GetLastOpened
    {
        get
        {
            Data.Pack2[] packs = null;

            bool onPlayPurchasePack = PackageSceneHandler.onPlayPurchasePack;

            if (onPlayPurchasePack)
            {
                packs = DataContainer<Data.Root>.Data.packs2;
            }
            else
            {
                packs = DataContainer<Data.Root>.Data.packs;
            }

            for (int i = 0; i < packs.Length; i++)
            {
                // Any pack with fewer than 30 levels ends the scan at once with the last pack's
                // level 30.
                if (packs[i].levels.Length < 30) return new UnityEngine.Vector2(packs.Length - 1, 30);

                int currClearCount = packs[i].record.clearCount;

                if (currClearCount == 0 && i == 0)
                {
                    return new UnityEngine.Vector2(0, 1);
                }


                if (currClearCount > 0 && currClearCount <= 30)
                {
                    return new UnityEngine.Vector2(i, currClearCount);
                }

                if (currClearCount == 31)
                {
                    // 다음 레퍼런스 확인.
                    if (packs.Length <= i + 1)
                    {
                        return new UnityEngine.Vector2(packs.Length - 1, 30);
                    }

                    // With pack 0 at 31 and pack 1 at 0 this gives (1, 1). If pack 1 has progress,
                    // the scan moves on and returns it from the 1-to-30 case.
                    if (packs[i + 1].record.clearCount == 0)
                    {
                        return new UnityEngine.Vector2(i + 1, 1);
                    }
                }
            }

            return new UnityEngine.Vector2(packs.Length - 1, 30);
        }
    }

    void Awake()
    {
        // Only the first Director becomes Instance. A later one still runs the rest of Awake,
        // including the Facebook setup.
        if (Instance == null)
        {
            Instance = this;
        }

        Screen.fullScreen = false;
        PriveLio.Platform.Init();

        // Activation must follow initialization, so an SDK that is not yet initialized activates
        // from the Init callback.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }

     
        if (iPAD)
        {
            cam.CameraSettings.orthographicSize = 13;

            for (int i = 0; i < bgCams.Length; i++)
            {
                bgCams[i].ZoomFactor = 1.5f;
            }
        }

    }

 

    // Use this for initialization
    void Start()
    {
        PriveLio.Alarm.Init();

        // 언어가 한국어일 때, 이용 약관 창을 띄운다.
        if (UnityEngine.Application.systemLanguage == SystemLanguage.Korean
               && BMTerms.IsTermsAgree() == false)
        {
            BMTerms.ShowTerms();
        }

      
        this.editorLevel = false;
        
        Scene.EnableAndroidEscapeEvent = true;
        

        if (BMSoundHelper.EnableBGM)
        {
            BMSoundHelper.VolumeBGM = 1f;
            BMSoundHelper.PlayBGM("1_robby_bgm", 0);
        }
     
    

        Scene.ChangeTo("MainScene");

        // Ads run when UncleBill.IsRich is false or IsAdTest is set, and are stopped otherwise. On
        // the first run SkipInterstitial is also called after starting them.
        if (PriveLio.Store.UncleBill.IsRich == false || PriveLio.Profile.IsAdTest)
        {
            PriveLio.Context.AdManager.Run(273);

            if (PriveLio.Context.BMPlatform.isFirstRun)
            {
                PriveLio.Context.AdManager.SkipInterstitial(300f);
            }
        }
        else
        {
            PriveLio.Context.AdManager.Stop();
        }

        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// The value is stored inverted: 0 or a missing key means on, and 1 means off. A fresh install
    /// therefore starts with notifications, music and effects enabled, and every set is saved at
    /// once.
    /// </summary>
    public static bool Noti
    {
        get
        {
            return PlayerPrefs.GetInt("noti", 0) == 0;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("noti", 0);
            else
                PlayerPrefs.SetInt("noti", 1);

            PlayerPrefs.Save();
        }
    }

    public static bool Bgm
    {
        get
        {
            return PlayerPrefs.GetInt("bgm", 0) == 0;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("bgm", 0);
            else
                PlayerPrefs.SetInt("bgm", 1);

            PlayerPrefs.Save();
        }
    }

    public static bool Sound
    {
        get
        {
            return PlayerPrefs.GetInt("sfx", 0) == 0;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("sfx", 0);
            else
                PlayerPrefs.SetInt("sfx", 1);

            PlayerPrefs.Save();
        }
    }


    public static AudioSource audioSource;

    /// <summary>
    /// Plays the named clip through BMSoundHelper only while Sound is on.
    /// </summary>
    public static void LoadWavFile(string filename)
    {
        if (Sound == false) return;

        BMSoundHelper.Play(filename, false, 1f);

    }

    public static int CoinCount
    {
        get
        {
            return PriveLio.Wallet.GetItemCount("coin");
        }
    }

    /// <summary>
    /// Each coin change re-reads the wallet and passes the new total to onChangeCoin if a listener
    /// is set.
    /// </summary>
    public void GainCoin(int value)
    {
        PriveLio.Wallet.Gain("coin", value);

        if (onChangeCoin != null)
        {
            onChangeCoin(CoinCount);
        }
    }

    public void InvalidateCoins()
    {
        if (onChangeCoin != null)
        {
            onChangeCoin(CoinCount);
        }
    }

    public void UseCoin(int value)
    {
        PriveLio.Wallet.Use("coin", value);

        if (onChangeCoin != null)
        {
            onChangeCoin(CoinCount);
        }

        // Logs RUNOUTCOIN when the balance left is below what was just spent, for example spending
        // 10 and keeping 3. The key is the pack and level last given to StartStageEvent.
        if (value > 0 && CoinCount < value)
        {
            string cacheKey = string.Format("{0}_{1}", cachePackName, cacheLevelIdx);
            DWATTHelper.logEvent("RUNOUTCOIN", cacheKey);
        }
    }

    /// <summary>
    /// Shows the rating chain at most once, because the flag is saved before the first popup and
    /// dismissing it still counts. A yes to the first question leads to the rate-us popup, whose
    /// yes opens the store; a no leads to the feedback popup. Every branch ends by calling onDone
    /// once.
    /// </summary>
    public void TryRatePopup(System.Action onDone)
    {
        int isRated = PlayerPrefs.GetInt("rate", 0);

        if (isRated == 1)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
        PlayerPrefs.SetInt("rate", 1);
        PlayerPrefs.Save();

       

        Scene.ShowPopup("RatePopup", new RATE_PARAM(RATE_TYPE.HAVING_FUN), (result1) =>
        {
            var param1 = (RATE_PARAM)result1;

            if (param1.answer)
            {
                // 평점
                Scene.ShowPopup("RatePopup", new RATE_PARAM(RATE_TYPE.RATE_US), (result2) =>
                {
                    var param2 = (RATE_PARAM)result2;

                    if (param2.answer)
                    {
                        PriveLio.Platform.SetRecoverPoint("unclebill");
                        PriveLio.Store.UncleBill.OpenStore(null);
                        if (onDone != null)
                        {
                            onDone();
                        }
                    }
                    else
                    {
                        if (onDone != null)
                        {
                            onDone();
                        }
                    }
                });
            }
            else
            {
                // 피드백 유도
                Scene.ShowPopup("RatePopup",
                    new RATE_PARAM(RATE_TYPE.SEND_FEEDBACK), (result3) =>
                    {
                        var param3 = (RATE_PARAM)result3;

                        if (param3.answer)
                        {
                            BMCommon.Share.SendFeedback();

                            if (onDone != null)
                            {
                                onDone();
                            }
                        }
                        else
                        {
                            if (onDone != null)
                            {
                                onDone();
                            }
                        }
                    }
                );
            }
        });
    }

    /// <summary>
    /// Compares today's month/day with the value DailySpinPopupHandler saves when its popup opens.
    /// A missing key reads as empty and allows the reward, and any different month/day allows it
    /// too.
    /// </summary>
    public static bool IsDailyRewardCondition()
    {
        string time = DateTime.Now.ToString("MM/dd");

        string lastRecieveTime = PlayerPrefs.GetString("prevRecieveDate");


        if (lastRecieveTime == string.Empty || lastRecieveTime == null)
        {
            return true;
        }

        if (time == lastRecieveTime)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Clear counts only move up. With clearCount 5, levelIdx 7 stores 7 and saves, while levelIdx
    /// 3 leaves it alone; an equal index saves again. This overload works on PackageSceneHandler's
    /// current pack.
    /// </summary>
    public static void OnClearLevel(int levelIdx)
    {
        int clearCount = PackageSceneHandler.GetCurrentPack.record.clearCount;

        if (selectPackIdx >= DataContainer<Data.Root>.Data.packs2.Length)
        {
            Debug.LogError("on clear user exceed");
            return;
        }

        if (levelIdx >= clearCount)
        {
            PackageSceneHandler.GetCurrentPack.record.clearCount = levelIdx;
            PackageSceneHandler.GetCurrentPack.SaveContext();
        }
    }

    /// <summary>
    /// Applies the same upward-only rule to an index into packs, which is checked against the array
    /// length before any read.
    /// </summary>
    public static void OnClearLevel(int packIdx, int levelIdx)
    {
        if (packIdx >= DataContainer<Data.Root>.Data.packs.Length)
        {
            Debug.LogError("on clear user exceed");
            return;
        }

        int clearCount = DataContainer<Data.Root>.Data.packs[packIdx].record.clearCount;

        if (levelIdx >= clearCount)
        {
            DataContainer<Data.Root>.Data.packs[packIdx].record.clearCount = levelIdx;
            DataContainer<Data.Root>.Data.packs[packIdx].SaveContext();
        }
    }

    public static bool HasVideoAd
    {
        get
        {
            return PriveLio.Context.AdManager.IsPossibleToShowVideo();
        }
    }

    void OnApplicationPause(bool paused)
    {
        // Alarms are registered when the app goes to the background, not when it resumes, and only
        // while notifications are on.
        if (paused)
        {
            if (Noti)
            {
                BlockAlarm.RegisterAlarm();
            }
        }
    }

    void OnApplicationQuit()
    {
        if (Noti)
        {
            BlockAlarm.RegisterAlarm();
        }
    }

    private static string cachePackName;
    private static int cacheLevelIdx;
    public static int startCall = 0;
    /// <summary>
    /// Caches the pack name and level for UseCoin's log, and counts open stages in startCall, which
    /// EndStageEvent lowers. The category pads pack and level to two digits: packIdx 0, name Basic
    /// and level 7 give 01_Basic_07.
    /// </summary>
    public static void StartStageEvent(int packIdx, string packName, int levelIdx)
    {
        cachePackName = packName;
        cacheLevelIdx = levelIdx;
        startCall++;

        var category = string.Format("{0:D2}_{1}_{2:D2}", packIdx + 1, packName, levelIdx);
        DWATTHelper.startStageEvent(category);
    }

    /// <summary>
    /// starCount defaults to -1 and is passed through unchanged.
    /// </summary>
    public static void EndStageEvent(bool state, int starCount = -1)
    {
        startCall--;
        DWATTHelper.endStageEvent(state, starCount);
    }


    private static Facebook.Unity.InitDelegate aep;




}
