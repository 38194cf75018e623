using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;

public class SGSettingsButtonHack : MonoBehaviour
{
    void Awake () {
        GetComponentInParent<PageView>().onPageFocused += SGSettingsButtonHack_onElementFocused;
    }

    void SGSettingsButtonHack_onElementFocused (Page page)
    {
        gameObject.SetActive(page.id.Equals("HomePage"));
    }
}
