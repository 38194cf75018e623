/*
 * Inspector-filled data grouping shop item views under one purchase type, with a special flag and
 * their parent transform.
 */
using System.Collections.Generic;
using UnityEngine;
using IapType = TORDATRA.TelbetorStarterKit.InApp.IapType;

public class ShopItemsContainer : MonoBehaviour
{
    [SerializeField]
    public IapType iapType;
    [SerializeField]
    public bool isSpecial;
    [SerializeField]
    public List<SGShopItemView> items;
    [SerializeField]
    public Transform containerItems;
}
