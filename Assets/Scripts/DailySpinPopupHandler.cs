/*
 * Runs a daily prize wheel. Entering the popup resets the wheel, labels and buttons, and stores
 * today's month/day under the key that Director.IsDailyRewardCondition reads. A spin tap starts
 * CoSpin, which rolls a coin amount, lets GetCoinAngleRandom pick a matching slot and eases the
 * wheel there. It then throws coin objects and waits for the last one to land. Afterwards it
 * either offers the ad button, whose CoProgressAd waits for a watched video before a second spin
 * with twice set, or turns the spin button into Close by setting receive.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailySpinPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    public GameObject btnCloseObj;
    public GameObject backLigthObj;
    public GameObject onSelectObj;
    GameObject resCoinThrowObj;
    public Transform coinTo;
    public Transform coinFrom;
    public TMPro.TextMeshPro txtSpin;
    public GameObject[] buttons;
    public SpriteRenderer[] coinDummies;
    public TMPro.TextMeshPro[] textCoins;
    public Transform wheelTr;


    /// <summary>
    /// With -1 every dummy is shown. Any other index hides just that one dummy and shows the rest,
    /// so the won slot's dummy disappears when the last coin is thrown.
    /// </summary>
    void SetDummies(int hide = -1)
    {
        for (int i = 0; i < coinDummies.Length; i++)
        {
            if (hide == -1 || hide != i)
            {
                coinDummies[i].enabled = true;
            }
            else if (hide == i)
            {
                coinDummies[i].enabled = false;
            }
        }
    }
    /// <summary>
    /// Each of the seven slot angles is a multiple of 360/7 degrees. Index i here lines up with
    /// coin[i] and textCoins[i]; the values 10 and 5 each sit on two slots.
    /// </summary>
    readonly float[] angles = new float[]
    {0f,51.42857f,102.85714f,154.28572f,205.71428f,257.14285f,308.57144f};

    readonly float[] coin = new float[]
    {30,10,50,5,300,10,5};

    readonly int[] amount = new int[]
    {5,10,30,50,300};

    /// <summary>
    /// amount[i] is won when the roll is at least percentage[i-1], and amount[0] covers rolls below
    /// 9. Over the 101 rolls from 0 to 100 the chances are 9 for 5, 60 for 10, 21 for 30, 7 for 50
    /// and 4 for 300. percentage[4] is never read.
    /// </summary>
    readonly float[] percentage = new float[]
    {9f,69f,90f,97f,100f};

    int target = -1;
    int targetIdx = -1;
   
    float angle=0f;

    const float SPIN_SPEED = 600;

    bool twice = false;

    bool receive = false;
    /// <summary>
    /// Picks one random slot showing the given value and records it in targetIdx. If no slot
    /// matches, slots is empty and slots[0] throws.
    /// </summary>
    public float GetCoinAngleRandom(int _coin)
    {
        System.Collections.Generic.List<int> slots = new System.Collections.Generic.List<int>();

        for (int i = 0; i < coin.Length; i++)
        {
            if (coin[i] == _coin)
            {
                slots.Add(i);
            }
        }

        // Random.Range with ints excludes the upper bound, so idx is a valid index. For 10 the
        // slots are 1 and 5, giving 51.43 or 257.14 degrees.
        int idx = UnityEngine.Random.Range(0, slots.Count);

        targetIdx = slots[idx];

        return angles[slots[idx]];
    }

    public void ActiveButtons(bool[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            buttons[i].SetActive(data[i]);
        }
    }
    public void OnEnterPopup(object param)
    {
        btnCloseObj.SetActive(true);

        for (int i = 0; i < coin.Length; i++)
        {
            textCoins[i].text = coin[i].ToString();
        }
        twice = false;

        ActiveButtons(new bool[] { false, true});

        // Entering the popup already counts as today's spin. This month/day string makes
        // IsDailyRewardCondition return false until the date changes.
        string time = DateTime.Now.ToString("MM/dd");
        PlayerPrefs.SetString("prevRecieveDate", time);
        PlayerPrefs.Save();
       
        backLigthObj.SetActive(false);
        targetIdx = -1;
        onSelectObj.SetActive(false);
        SetDummies(-1);
        wheelTr.localEulerAngles = Vector3.zero;
        txtSpin.text = "Spin";

        receive = false;
        twice = false;

    }

    public void OnLeavePopup()
    {
       

        twice = false;
    }

    public void DoDataExchange()
    {
        
    }



    IEnumerator CoProgressAd(Action<bool> result)
    {
        // The video callback writes this string, and the loop below polls it every frame until it
        // leaves "wait". Only "+1" counts as watched.
        string resultStr = "wait";

        if (Director.HasVideoAd == false)
        {
            result(false);
            yield break;
        }

        PriveLio.Context.AdManager.ShowVideo("rewardad", (watched) =>
        {
            if (watched)
            {
                DWATTHelper.logEvent("REWARD", "clear_coin_x2");
                resultStr = "+1";
            }
            else
            {
                resultStr = "cancel";
            }
        });

        while (resultStr == "wait")
        {
         

            yield return null;
        }

        if (resultStr != "+1")
        {
            result(false);
            yield break;
        }

        // result runs before the two-second wait, so the spin starts at once while this coroutine
        // idles.
        result(true);
        yield return new WaitForSeconds(2f);
     
    }
    void OnClick(tk2dUIItem item)
    {
        string buttonName = item.gameObject.name;

        Director.LoadWavFile("3_click");


        if (buttonName == "btnAd")
        {
            // Both buttons and close are hidden during the ad so a second tap cannot start another
            // spin; a cancelled ad gives no spin and offers the ad again.
            ActiveButtons(new bool[] { false, false });
            btnCloseObj.SetActive(false);

            StartCoroutine(CoProgressAd((watched) =>
            {
                if (watched)
                {
                    // The ad spin passes twice as true, so when it ends the ad button is not
                    // offered again and the spin button becomes Close.
                    twice = true;

                    for (int i = 0; i < coin.Length; i++)
                    {
                        textCoins[i].text = (coin[i]).ToString();
                    }

                    StartCoroutine(CoSpin(twice));
                }
                else
                {
                    twice = false;
                    ActiveButtons(new bool[] { true, false });
                    btnCloseObj.SetActive(true);
                }
            }));
        }

        if (buttonName == "btnClose")
        {
            Scene.ClosePopup("DailySpinPopup", null);
        }

        if (buttonName == "btnSpin")
        {
            btnCloseObj.SetActive(false);

            if (receive)
            {
                Scene.ClosePopup("DailySpinPopup", null);
            }
            else
            {
                ActiveButtons(new bool[] { false, false });


                StartCoroutine(CoSpin(false));
            }
        }
    }

    IEnumerator CoSpin(bool twice)
    {
        // Int Range excludes the top, so pick runs from 0 to 100. The loop checks the highest band
        // first: pick 75 fails 97 and 90, passes 69 and gives 30.
        int pick = UnityEngine.Random.Range(0, 101);

        target = -1;

        for (int i = percentage.Length - 1; i >= 1 && target == -1; i--)
        {
            if (target != -1)
            {
                break;
            }

            if (pick >= percentage[i - 1])
            {
                target = amount[i];
            }

        }

        if (target == -1)
        {
            target = amount[0];
        }

        angle = GetCoinAngleRandom(target);
        btnCloseObj.SetActive(false);

       


        SetDummies(-1);
        Director.LoadWavFile("5_roll_rullete");

        float spinSpeed = SPIN_SPEED;
        // The wheel turns two full circles plus the slot angle, and angle then counts the distance
        // turned from zero. For slot angle 102.86, maxangle is 822.86.
        float maxangle = 720 + angle;

        angle = 0;



        while (angle < maxangle)
        {


            // The first 90 degrees ramp from 10% to full speed, and the last 360 slow from full
            // down to 1%. Because maxangle is at least 720, the two ranges never overlap.
            if (angle < 90)
            {
                spinSpeed = SPIN_SPEED * Mathf.Lerp(0.1f, 1f, angle / 90);


            }

            if (angle > maxangle - 360)
            {
                spinSpeed = SPIN_SPEED * Mathf.Lerp(0.01f, 1f, (maxangle - angle) / 360);
            }



            angle += Time.deltaTime * spinSpeed;


            wheelTr.localEulerAngles = new Vector3(0f, 0f, angle);


            yield return null;

        }

        // The last frame usually overshoots, so the wheel is snapped to the exact target angle.
        wheelTr.localEulerAngles = new Vector3(0f, 0f, maxangle);



        backLigthObj.SetActive(true);
        onSelectObj.SetActive(true);

        bool onCoinGain = true;

        // One coin object is thrown per 5 coins: 5 gives 1 flight and 300 gives 60, each set to
        // amount 5.
        int flightCount = target / 5;

        for (int i = 0; i < flightCount; i++)
        {
            GameObject coinObj = Instantiate(resCoinThrowObj);
            coinObj.transform.parent = this.transform;
            CoinThrowControl coinThrow = coinObj.GetComponent<CoinThrowControl>();
            coinThrow.speed = 1f;
            coinThrow.amount = 5;
            
            

            // Only the last coin hides the highlight and the won slot's dummy. Its callback clears
            // onCoinGain, which the loop below waits on.
            if (i == flightCount - 1)
            {
                onSelectObj.SetActive(false);
                SetDummies(targetIdx);
                coinThrow.Init(coinFrom.position, coinTo.position,() => 
                {
                    onCoinGain = false;
                });
            }
            else
            {
                coinThrow.Init(coinFrom.position, coinTo.position,null);
            }
            // Wins of 100 or more spawn one coin per frame, while smaller wins spawn all their
            // coins in the same frame.
            if (target >= 100)
            {
                yield return null;
            }
        }

        while (onCoinGain)
        {

            yield return null;
        }

        // The ad button is offered only after the first spin and only while a video ad can be
        // shown. Otherwise the popup ends in its Close state.
        if(Director.HasVideoAd && twice == false)
        {
            ActiveButtons(new bool[] { true, false });
        }
        else
        {
            ActiveButtons(new bool[] { false, true });

            receive = true;
            txtSpin.text = "Close";

        }
        btnCloseObj.SetActive(true);
      
        
        yield break;
    }

    void Start()
    {

    }
    void Update()
    {

    }



    void Awake()
    {

        resCoinThrowObj = Resources.Load("obj/CoinThrow") as GameObject;
    }

    void OnEscape()
    {
        // Closing here is allowed only while the close button is shown, so it does nothing during
        // a spin or an ad.
        if (btnCloseObj.activeSelf)
        {
            Director.LoadWavFile("3_click");
            Scene.ClosePopup("DailySpinPopup", null);
        }

    }
}
