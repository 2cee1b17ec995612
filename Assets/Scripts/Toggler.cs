/*
 * A two-state switch: each click flips the state, and Apply recolours the background and slides
 * the dial to match. When the clicked item is named btnSound, it also stores the sound setting and
 * starts or stops background music. When it is named btnNoti, it stores the notification setting
 * and registers or clears alarms. Awake must cache the renderer before any Apply call.
 */
using UnityEngine;

public class Toggler : MonoBehaviour
{
	public Transform dialTr;

	private SpriteRenderer bgRenderer;
	private bool active;

	private Vector3 enablePos = new Vector3 (1.37f, -0.02f, -1f);
	private Vector3 disablePos = new Vector3 (-1.26f, -0.02f, -1f);
	private Color enableColor = new Color (231f / 255f, 201f / 255f, 82f / 255f);
	private Color disableColor = new Color (150f / 255f, 129f / 255f, 78f / 255f);

	void OnClick(tk2dUIItem item)
	{
		// Apply runs first so that active already holds the new state when the branches below read
		// it.
		Apply(!active);

		if(item.gameObject.name == "btnSound")
		{
			Director.Sound = active;
			BMSoundHelper.EnableBGM = active;
			
			if(active)
			{
				Director.LoadWavFile("3_click");
				BMSoundHelper.VolumeBGM = 1;
				BMSoundHelper.PlayBGM("1_robby_bgm", 0, true, true);
			}
			else
			{
				BMSoundHelper.StopBGM(0, true, 0.5f);
			}
		}
		if(item.gameObject.name == "btnNoti")
		{
			Director.LoadWavFile("3_click");
			Director.Noti = active;
			
			if(active)
				BlockAlarm.RegisterAlarm();
			else
				BlockAlarm.AllUnRegister();
		}
	}

	// Use this for initialization
	void Start () 
	{}
	
	// Update is called once per frame
	void Update () 
	{}

	public void Apply(bool _active)
	{
		active = _active;

		if(active)
		{
			bgRenderer.color = enableColor;
			dialTr.localPosition = enablePos;
		}
		else
		{
			bgRenderer.color = disableColor;
			dialTr.localPosition = disablePos;
		}
	}

	void Awake()
	{
		// Apply reads bgRenderer, so this must be cached before any outside Apply call.
		bgRenderer = GetComponent<SpriteRenderer>();
	}
}
