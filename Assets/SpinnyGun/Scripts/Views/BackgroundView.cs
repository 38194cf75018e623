/*
 * On Awake, extends this view's rect 250 units below and 250 above its anchors by setting the y
 * offsets, leaving x untouched.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class BackgroundView : View
{
    private void Awake()
    {
        var rectTransform = transform as RectTransform;
        var padding = rectTransform.offsetMin;
        padding.y = -250;
        rectTransform.offsetMin = padding;

        padding = rectTransform.offsetMax;
        padding.y = 250;
        rectTransform.offsetMax = padding;
    }
}
