/*
 * Fades its object's Text from full to no alpha over two seconds of frame time, then destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeAway : MonoBehaviour
{
    const float time = 2;
    float left = time;
    public void SetText(string text)
    {
        GetComponent<Text>().text = text;
    }
    void Update()
    {
        Text text = GetComponent<Text>();
        text.color = new Color(text.color.r, text.color.g, text.color.b, (left -= Time.deltaTime) / time);
        if (left < 0) Destroy(gameObject);
    }
}
