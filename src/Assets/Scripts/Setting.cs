/*
 * Toggles the saved language flag and makes every MultiLanguage under the parent re-run Start to
 * refresh its text.
 */
using UnityEngine;

public class Setting : MonoBehaviour
{
    public void SetLanguage()
    {
        MultiLanguage.language = !MultiLanguage.language;
        PlayerPrefs.SetInt("cn", MultiLanguage.language ? 1 : 0);
        PlayerPrefs.Save();
        foreach (MultiLanguage each in transform.parent.GetComponentsInChildren<MultiLanguage>()) each.Start();
    }
    public void Quit()
    {
        Destroy(gameObject);
    }
}
