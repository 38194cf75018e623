/*
 * Inspector entry for a shop slot: its type, sprite override and shop item id.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[Serializable]
public class ShopItemData
{
    public ShopItemType type;
    public Sprite spriteOverride;
    public string shopItemId;
}
