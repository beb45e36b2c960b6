/*
 * Oscillates the attached Image's color between one and two every frame, following a sine of time
 * whose -1..1 range is remapped to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlickerColor : MonoBehaviour
{
    public float freq = 1;
    public Color one;
    public Color two;
    public float offset;
    public Image im;
    private void Start()
    {
        im = GetComponent<Image>();
    }
    void Update()
    {
        im.color = Color.Lerp(one, two, (Mathf.Sin(Time.time*freq + offset)+1)*0.5f);
    }
}
