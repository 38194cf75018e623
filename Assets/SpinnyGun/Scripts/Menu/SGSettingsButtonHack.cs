/*
 * Shows this object only while the parent PageView focuses the page whose id is "HomePage", and
 * hides it on every other page.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;

public class SGSettingsButtonHack : MonoBehaviour
{
    void Awake () {
        GetComponentInParent<PageView>().onPageFocused += PageView_onPageFocused;
    }

    void PageView_onPageFocused (Page page)
    {
        gameObject.SetActive(page.id.Equals("HomePage"));
    }
}
