/*
 * Hands out pooled items through the kit's PoolManager and records items returned by
 * DestroyBullet, so Get calls ReUse only on an item that was freed before.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Pools items per prefab through the kit's PoolManager (pool name = prefab name).
/// </summary>
public class PoolingManager<T> where T : PoolableItem {

    public static PoolingManager<T> Instance { get; } = new PoolingManager<T>();

    HashSet<T> _freedItems = new HashSet<T>();

    public T Get(T prefab, Vector3 position, Quaternion rotation) {
        // Called on every Get, with the prefab name as the pool key.
        PoolManager.instance.CreatePool(prefab.name, prefab, 0);
        T item = PoolManager.instance.GetInstance<T>(prefab.name);
        item.transform.position = position;
        item.transform.rotation = rotation;
        // Remove is true only for freed items, so fresh instances skip ReUse.
        if (_freedItems.Remove(item)) {
            item.ReUse();
        }
        return item;
    }

    public void DestroyBullet(T item) {
        _freedItems.Add(item);
        PoolManager.instance.FreeInstance(item, item.name);
    }
}
