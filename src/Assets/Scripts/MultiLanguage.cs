/*
 * Writes into its object's Text the Chinese or English format chosen by the static flag, with the
 * stored value in place of {0}.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiLanguage : MonoBehaviour
{
    public static bool language; // true - Chinese
    public string chinese, english; // {0} - the value
    object value;
    public void Set(object value)
    {
        this.value = value;
        Start();
    }
    public void Start()
    {
        GetComponent<Text>().text = string.Format(language ? chinese : english, value);
    }
}
