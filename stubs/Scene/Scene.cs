// Stand-in for the maker's popup and scene manager: a plain stand-in so the game's scripts run here.
using System.Collections.Generic;
using UnityEngine;

public interface IPopupWnd
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}

public interface IHandlerBase
{
	void DoDataExchange();
}

public static class Scene
{
	class OpenPopup
	{
		public string name;
		public GameObject obj;
		public System.Action<object> onClose;
	}

	// Open popups, the top-most last.
	static readonly List<OpenPopup> stack = new List<OpenPopup>();

	public static bool EnableAndroidEscapeEvent;
	public static string Current { get; private set; }

	public static string TopPopup
	{
		get { return stack.Count > 0 ? stack[stack.Count - 1].name : null; }
	}

	public static void ShowPopup(string name, object param, System.Action<object> onClose)
	{
		GameObject obj = null;
		foreach (GameObject candidate in Object.FindObjectsOfType<GameObject>(true))
		{
			if (candidate.name == name)
			{
				obj = candidate;
				break;
			}
		}
		if (obj == null)
		{
			Debug.LogError("Scene: no popup named " + name);
			return;
		}
		obj.SetActive(true);
		stack.Add(new OpenPopup { name = name, obj = obj, onClose = onClose });
		obj.GetComponent<IPopupWnd>().OnEnterPopup(param);
	}

	public static void ClosePopup(string name, object result)
	{
		int i = stack.FindLastIndex(p => p.name == name);
		if (i < 0)
		{
			Debug.LogError("Scene: popup " + name + " is not open");
			return;
		}
		OpenPopup popup = stack[i];
		stack.RemoveAt(i);
		popup.obj.GetComponent<IPopupWnd>().OnLeavePopup();
		popup.obj.SetActive(false);
		// Called last: it may show the same popup again.
		if (popup.onClose != null)
		{
			popup.onClose(result);
		}
	}

	public static void ChangeTo(string name)
	{
		Current = name;
		Debug.Log("scene: " + name);
	}

	// The host calls this when the back key is released.
	public static void OnBackKey()
	{
		if (EnableAndroidEscapeEvent && stack.Count > 0)
		{
			stack[stack.Count - 1].obj.SendMessage("OnEscape", SendMessageOptions.DontRequireReceiver);
		}
	}

	// Tests rebuild the scenes: forget the open popups and the current scene.
	public static void Reset()
	{
		stack.Clear();
		Current = null;
	}
}
