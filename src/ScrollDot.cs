/*
 * Builds a row of page-indicator dots, one per child of the UICenterOnChild's transform. It keeps
 * the highlighted dot and currentIndex in step with whichever page the centering script reports.
 * Init must run before the button methods, which index pageList built there.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollDot : MonoBehaviour
{
    [SerializeField]
    private GameObject dotPrefab;
    [SerializeField]
    private UICenterOnChild uiCoc;
    [SerializeField]
    private float distance = 40f;
    [SerializeField]
    private string activate_name = string.Empty;
    [SerializeField]
    private string deactivate_name = string.Empty;
    private UISprite[] dots;
    private List<Transform> pageList = new List<Transform>();
    public int currentIndex = 0;
    public int maxIndex = 0;

    public void Init()
    {
        var thisObj = gameObject;
        maxIndex = uiCoc.transform.childCount;
        dots = new UISprite[maxIndex];

        GameObject dotItem = null;
        Transform page = null;

        // Offsets the row so it is centred on x = 0. Example: with five pages and distance 40,
        // fixCal is 80 and the dots sit at -80, -40, 0, 40, 80.
        float fixCal = distance * (maxIndex-1) / 2;
        for (int i = 0; i < maxIndex; i++)
        {
            page = uiCoc.transform.GetChild(i);
            dotItem = NGUITools.AddChild(thisObj, dotPrefab);
            dotItem.transform.localPosition = new Vector3(-fixCal + distance * i, 0f, 0f);
            dotItem.name = page.name;

            pageList.Add(page);
            dots[i] = dotItem.GetComponent<UISprite>();
        }

        uiCoc.onCenter += CenterCoc;
    }

    private void CenterCoc(GameObject obj)
    {
        for (int i = 0; i < dots.Length; i++)
        {
            // Pages are matched by name, so pages with equal names would all light up and
            // currentIndex would take the last match.
            if (obj.name == uiCoc.transform.GetChild(i).name)
            {
                currentIndex = i;
                dots[i].spriteName = activate_name;
            }
            else dots[i].spriteName = deactivate_name;
        }
    }

    public void btnNextPage()
    {
        // currentIndex changes only when onCenter fires, so these buttons move relative to the
        // page last reported as centred.
        if (currentIndex + 1 >= maxIndex) return;
        uiCoc.CenterOn(pageList[currentIndex + 1]);
    }

    public void btnPrevPage()
    {
        if (currentIndex <= 0) return;
        uiCoc.CenterOn(pageList[currentIndex - 1]);
    }

    public void btnMovePage(int index)
    {
        // There is no range check here, so index must lie within 0 to maxIndex-1.
        uiCoc.CenterOn(pageList[index]);
    }
}
