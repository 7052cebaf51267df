/*
 * Stretches this object's sprite to fill the background camera's orthographic view. Awake
 * publishes the instance and Start caches the SpriteRenderer. ResizeSprite does nothing until
 * Start has run.
 */
using UnityEngine;


public class ResizeSpriteToScreen : MonoBehaviour
{
    public static ResizeSpriteToScreen instance = null;
    public Camera backgroundCamera;
    private SpriteRenderer sr;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void ResizeSprite()
    {
        if (sr == null) return;

        transform.localScale = Vector3.one;

        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;

        float worldScreenHeight = backgroundCamera.orthographicSize * 2;
        // With orthographicSize 5 on a 1920x1080 screen, the view is 10 units high and about 17.78
        // wide; a 2x1 sprite gets a scale of about (8.89, 10, 1), so the aspect ratio is not kept.
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        transform.localScale = new Vector3(worldScreenWidth / width, worldScreenHeight / height, 1);
    }
}
