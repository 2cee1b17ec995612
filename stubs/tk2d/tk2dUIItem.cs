// Stand-in for the 2D Toolkit (tk2d) UI button: a plain stand-in so the game's scripts run here.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// The object of the handler this button belongs to; null means the button's own object.
	public GameObject target;

	public void Click()
	{
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage("OnClick", this, SendMessageOptions.RequireReceiver);
	}
}
