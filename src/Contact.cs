/*
 * Grows this object's x and y scale from zero at speed units per second, then freezes it at a size
 * picked by whether its name contains "H" or "S". The z scale stays zero.
 */
using UnityEngine;

public class Contact : MonoBehaviour {

    public int id;

    public float speed = 5;

    /// <summary>
    /// Cleared once the size cap is reached, after which Update does nothing.
    /// </summary>
    bool Big = true;

    // Use this for initialization
    void Start () {
        transform.localScale = Vector2.zero;
    }
	
	// Update is called once per frame
	void Update () {
        if (!Big)
            return;

		transform.localScale += new Vector3(1, 1,0) * speed * Time.deltaTime;
        // A name containing both letters stops in this branch, and a name with neither never stops
        // growing.
        if (name.Contains("H"))
        {
            if (transform.localScale.x > 0.45f)
            {
                Big = false;
                transform.localScale = new Vector3(0.45f, 1, 0);
                return;
            }
        }
        if(name.Contains("S"))
        {
            if (transform.localScale.x > 1)
            {
                Big = false;
                transform.localScale = new Vector3(1, 0.45f, 0);
            }
        }
    }
}
