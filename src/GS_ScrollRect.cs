/*
 * Keeps the selected item of a scroll list in view during keyboard or controller navigation. Each
 * frame it reads the EventSystem's selection. When a new direct child of the content panel is
 * selected, it shifts the content so that the child's top or bottom edge lies inside the viewport.
 * It treats the child's absolute anchored y as the distance from the content's top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GS_ScrollRect : MonoBehaviour
{
    RectTransform scrollRectTransform;
    RectTransform contentPanel;
    RectTransform selectedRectTransform;
    /// <summary>
    /// Remembers the last handled selection, so the content is moved only once per selection change
    /// and can be scrolled freely afterwards.
    /// </summary>
    GameObject lastSelected;

    void Start()
    {
        scrollRectTransform = GetComponent<RectTransform>();
        contentPanel = GetComponent<ScrollRect>().content;
    }

    void Update()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected == null)
            return;

        // Only direct children of the content panel count; nested items are ignored.
        if (selected.transform.parent != contentPanel.transform)
            return;

        if (selected == lastSelected)
            return;

        selectedRectTransform = selected.GetComponent<RectTransform>();
        // Gives the distance of the child's bottom edge from the content top; for example y −300
        // with height 50 gives 350.
        float selectedBottom = Mathf.Abs(selectedRectTransform.anchoredPosition.y) + selectedRectTransform.rect.height;
        float selectedTop = contentPanel.anchoredPosition.y;
        // Content offset plus viewport height is how far down the view reaches; offset 100 with a
        // 200-high view shows 100 to 300.
        float scrollBottomEdge = contentPanel.anchoredPosition.y + scrollRectTransform.rect.height;

        if (selectedBottom > scrollBottomEdge)
        {

            // Scrolls just enough for the bottom edge to sit at the viewport bottom: 350 − 200 =
            // 150.
            float yPosition = (selectedBottom - scrollRectTransform.rect.height);

            contentPanel.anchoredPosition = new Vector2(
                                               contentPanel.anchoredPosition.x,
                                               yPosition);
        }
        else if (Mathf.Abs(selectedRectTransform.anchoredPosition.y) < selectedTop)
        {
            // The child's top lies above the view, so its top is aligned with the viewport top.
            contentPanel.anchoredPosition = new Vector2(
                                               contentPanel.anchoredPosition.x,
                                               Mathf.Abs(selectedRectTransform.anchoredPosition.y));
        }

        lastSelected = selected;
    }
}
