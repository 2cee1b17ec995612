/*
 * Hides its sprite about a third of a second after it starts updating and destroys its own
 * GameObject three seconds after Awake.
 */
using UnityEngine;
public class DestroyLater : MonoBehaviour
{
    public SpriteRenderer sr;

    float tick = 0;

    void Start()
    {

    }
    void Awake()
    {
     
        Invoke("DestroySelf", 3);
    }

    void DestroySelf()
    {
        
        Destroy(this.gameObject);
    }

    public void HideSprite()
    {
        sr.enabled = false;
    }

    void Update()
    {
        tick += Time.deltaTime * 3;

        if (tick > 1)
        {
            tick = 1;
            sr.enabled = false;
        }

    }
}
