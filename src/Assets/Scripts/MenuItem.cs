/*
 * Locks or unlocks one chapter of 15 levels, colours each level entry by its saved result and
 * returns the chapter's star count.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItem : MonoBehaviour
{
    public static int[] mins = new int[75];
    public int id;
    public int unlock_star;
    public GameObject lockPanel;
    public Image[] entries;
    public int GetStar(int pre_star)
    {
        int star = 0;
        if (pre_star >= unlock_star)
        {
            Destroy(lockPanel);
            for (int i = 0; i < 15; i++)
                if (PlayerPrefs.HasKey(string.Format("b{0}", id * 15 + i)))
                {
                    star++;
                    // A stored value at or under the level minimum shows white and one above it
                    // shows grey; an unsaved level shows dark and earns no star.
                    if (PlayerPrefs.GetInt(string.Format("b{0}", id * 15 + i)) <= mins[id * 15 + i])
                        entries[i].color = Color.white;
                    else
                        entries[i].color = new Color(0.75f, 0.75f, 0.75f);
                }
                else entries[i].color = new Color(0.2f, 0.2f, 0.2f);
        }
        else lockPanel.SetActive(true);
        return star;
    }
}
