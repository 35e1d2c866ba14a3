/*
 * Scales this object's sprite so it fills the main orthographic camera's view, and recomputes
 * whenever the camera's orthographic size changes.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BackroundResizer : MonoBehaviour {

    SpriteRenderer  sr;
    float           width;
    float           height;
    float           previousCamOrthographicSize;

	void Start () {
        sr     = GetComponent<SpriteRenderer>();
        width  = sr.sprite.bounds.size.x;
        height = sr.sprite.bounds.size.y;

        ResizeSpriteToScreen();
    }

    void Update()
    {
        if (sr != null && previousCamOrthographicSize != Camera.main.orthographicSize)
        {
            ResizeSpriteToScreen();
        }
    }

    void ResizeSpriteToScreen()
    {
        if (sr == null) return;

        previousCamOrthographicSize = Camera.main.orthographicSize;

        // Example: size 5 on a 1920x1080 screen gives a view 10 units high and about 17.8 units
        // wide, so a 20x10 sprite is scaled to about 0.89 by 1.
        float worldScreenHeight = Camera.main.orthographicSize * 2;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        transform.localScale = new Vector3( worldScreenWidth / width, worldScreenHeight / height, transform.localScale.z);
    }
}
