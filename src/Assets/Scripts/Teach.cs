/*
 * Runs a two-step tutorial: only ballA is enabled until it reaches cell (0,3), then only ballB
 * until it reaches cell (3,0), after which both are enabled and the overlay removes itself.
 */
using UnityEngine;

public class Teach : MonoBehaviour
{
    public GameObject teachA, teachB;
    public Ball ballA, ballB;
    int step;
    void Start()
    {
        teachA.SetActive(true);
        ballB.enabled = false;
        // Storing "th" right away keeps MainGame from showing the tutorial again.
        PlayerPrefs.SetInt("th", 1);
        PlayerPrefs.Save();
    }
    void Update()
    {
        if (step == 0)
        {
            if(Mathf.Abs(ballA.xy[0] - 0.5f) < 0.2f && Mathf.Abs(ballA.xy[1] - 3.5f) < 0.2f)
            {
                teachA.SetActive(false);
                teachB.SetActive(true);
                ballB.enabled = true;
                ballA.enabled = false;
                step++;
            }
        }
        else if(step == 1)
        {
            if(Mathf.Abs(ballB.xy[0] - 3.5f) < 0.2f && Mathf.Abs(ballB.xy[1] - 0.5f) < 0.2f)
            {
                ballA.enabled = true;
                Destroy(gameObject);
            }
        }
    }
}
