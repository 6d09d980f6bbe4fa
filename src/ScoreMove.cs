/*
 * Floats a score label upward, its speed growing by 3 every frame, until it has risen dis units
 * above where it started, then destroys it once 0.1 seconds have passed.
 */
using UnityEngine;

public class ScoreMove : MonoBehaviour
{
    float y;
    public float Speed = 10;
    public float dis = 100;
    bool Ok;

    float rmtme;

    // Use this for initialization
    void Start()
    {
        // The start height is read once, so the rise is measured from where the label was placed.
        y = GetComponent<RectTransform>().anchoredPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Ok)
        {
            Speed += 3;
            GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 1) * Speed * Time.deltaTime;
            if (GetComponent<RectTransform>().anchoredPosition.y - y > dis)
            {
                Ok = true;
            }
        }
        else
        {
            rmtme += Time.deltaTime;
            if (rmtme > 0.1f)
            {
                DestroyImmediate(gameObject);
            }
        }

    }
}
