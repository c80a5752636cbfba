/*
 * Fills the end-of-level panel: it records a new best move count in PlayerPrefs, shows the moves,
 * best and minimum, and has each button call MainGame before destroying the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    public Image star_3;
    public MultiLanguage moveText;
    public MultiLanguage bestText;
    public MultiLanguage minimumText;
    public void Set(int index, int move, int minimum)
    {
        // The key is "b" plus the level index; with no stored best the default 65535 is read, so a
        // first move count below it is saved.
        var best = PlayerPrefs.GetInt($"b{index}", 65535);
        if (move < best)
        {
            PlayerPrefs.SetInt($"b{index}", best = move);
            PlayerPrefs.Save();
        }
        moveText.Set(move);
        bestText.Set(best);
        minimumText.Set(minimum);
        if (move > minimum)
            star_3.color = Color.white;
    }
    public void Button1()
    {
        Camera.main.GetComponent<MainGame>().QuitLevel();
        Destroy(gameObject);
    }
    public void Button2()
    {
        Camera.main.GetComponent<MainGame>().Restart();
        Destroy(gameObject);
    }
    public void Button3()
    {
        Camera.main.GetComponent<MainGame>().NextLevel();
        Destroy(gameObject);
    }
}
