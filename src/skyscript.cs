/*
 * Scrolls a RawImage horizontally every frame by setting its UV rect offset to elapsed time times
 * speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class skyscript : MonoBehaviour
{

    public float speed;
    private void Start()
    {

    }
    void Update()
    {
        Rect offset = new Rect(Time.time * speed, 0, 1, 1);
        gameObject.GetComponent<RawImage>().uvRect = offset;
    }
}
