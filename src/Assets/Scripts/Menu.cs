/*
 * Scrolls a wide panel of 1080-unit pages: dragging moves it freely, releasing snaps it to the
 * nearest page, and buttons aim it at a neighbouring, saved or first page. Update eases toward the
 * target while dir is nonzero, and a nonzero dir also makes the buttons ignore presses mid-scroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Menu : MonoBehaviour, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Page positions run from start down to -start in steps of 1080, giving seven pages, and bound
    /// lets a drag go half a page past either end.
    /// </summary>
    const int start= 3240, bound = 3780;
    public RectTransform longPanel;
    public MenuItem[] items;
    public GameObject backButton, leftButton, rightButton;
    public GameObject starDisplay;
    public GameObject settings;
    public Text starText;
    float target;
    int dir;
    public void Start()
    {
        int total = 0;
        foreach (MenuItem each in items)
            total += each.GetStar(total);
        starText.text = string.Format("{0}* ", total);
    }
    public void OnDrag(PointerEventData e)
    {
        longPanel.localPosition = new Vector3(Mathf.Clamp(longPanel.localPosition.x + e.delta.x * 1.5f, -bound, bound), longPanel.localPosition.y, longPanel.localPosition.z);
    }
    public void OnEndDrag(PointerEventData e)
    {
        target = 65535f;
        float xx = longPanel.localPosition.x;
        // Picks the nearest page position; the huge initial target makes sure the first page
        // compares closer.
        for (float i = -start; i < start + 1; i += 1080)
            if (Mathf.Abs(xx - i) < Mathf.Abs(xx - target)) target = i;
        dir = target > xx ? 1 : -1;
    }
    /// <summary>
    /// Position 3240 is index 0, 2160 is index 1 and -3240 is index 6; IndexToPos is the inverse.
    /// </summary>
    int PosToIndex(float pos) { return (int)(bound - pos) / 1080; }
    float IndexToPos(int index) { return start - index * 1080; }
    void Update()
    {
        if(dir != 0)
        {
            float delta = target - longPanel.localPosition.x;
            if (delta * dir < 1)
            {
                dir = 0;
                longPanel.position += delta * dir * Vector3.right;
                // Any page but the first saves its index as the chapter Play returns to.
                if (start - target > 1078)
                {
                    PlayerPrefs.SetInt("ch", PosToIndex(target));
                    PlayerPrefs.Save();
                }

                backButton.SetActive(target < start - 2);
                starDisplay.SetActive(target < start - 2);
                leftButton.SetActive(target < start - 2);
                rightButton.SetActive(target < start - 2 && target > -(start - 2));
            }
            else
            {
                // Each frame moves 2·sqrt of the remaining distance, e.g. about 66 when 1080 away,
                // slowing near the target.
                longPanel.position += 2 * Mathf.Sqrt(dir * delta) * dir * Vector3.right;
            }
        }
    }
    public void Setting()
    {
        Instantiate(settings).transform.SetParent(transform, false);
    }
    public void Left()
    {
        if (dir == 0)
        {
            // A lower index sits at a larger position, so going left moves the panel right.
            target = IndexToPos(PosToIndex(longPanel.localPosition.x) - 1);
            dir = 1;
        }
    }
    public void Right()
    {
        if (dir == 0)
        {
            target = IndexToPos(PosToIndex(longPanel.localPosition.x) + 1);
            dir = -1;
        }
    }
    public void Play()
    {
        if (dir == 0)
        {
            target = IndexToPos(PlayerPrefs.GetInt("ch", 1));
            dir = -1;
        }
    }
    public void Back()
    {
        if (dir == 0)
        {
            target = start;
            dir = 1;
        }
    }
    public void Quit()
    {
        Application.Quit();
    }
}
