/*
 * Indexes the scene's shop items by shopId and keeps subscription items in step with the store. On
 * awake it builds the index and the subscription list, checks every subscription once, then
 * listens to IapManager for loaded products, purchases and restores; each of these events rechecks
 * subscriptions. Resuming the app rechecks subscriptions and reloads products. Granting a purchase
 * is left to the callback in ShopItem.Buy, not to OnPurchased.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    using InApp;

    public class ShopManager : SingletonMB<ShopManager>
    {
        [SerializeField] private ShopItem[] _items;
        private Dictionary<string, ShopItem> _itemMap = new Dictionary<string, ShopItem>();
        private List<ShopItem> _subscriptionItems = new List<ShopItem>();

        protected override void OnAwake()
        {
            foreach (var item in _items)
            {
                // Dictionary.Add throws on a repeated shopId, so each item needs its own.
                _itemMap.Add(item.shopId, item);
                if (item.GetItemType() == ShopItemType.Subscription)
                {
                    _subscriptionItems.Add(item);
                }
            }

            CheckSubscriptions();

            IapManager.instance.onRestored += OnRestored;
            IapManager.instance.onPurchased += OnPurchased;
            IapManager.instance.onProductsLoaded += OnProductsLoaded;
        }
        private void OnProductsLoaded()
        {
            CheckSubscriptions();
        }
        private void OnPurchased(bool result, string id, string error)
        {
            // A failed purchase changes nothing; for a successful one, only subscription status is
            // refreshed here.
            if (!result)
            {
                return;
            }

            CheckSubscription(id);
        }
        private void OnRestored(string id)
        {
            // Restore ids are matched against iapId, not shopId; ids with no matching item are
            // ignored.
            var item = System.Array.Find(_items, i => i.iapId.Equals(id));
            if (item == null)
            {
                return;
            }

            item.Restore();
            CheckSubscription(id);
        }
        private void CheckSubscriptions()
        {
            foreach (var item in _subscriptionItems)
            {
                item.OnCheckSubscription(IapManager.instance.IsSubscriptionValid(item.iapId));
            }
        }
        /// <summary>
        /// Ids of non-subscription items match nothing and change nothing; only the first
        /// subscription with that iapId is updated.
        /// </summary>
        private void CheckSubscription(string id)
        {
            for (int i = 0; i < _subscriptionItems.Count; i++)
            {
                if (_subscriptionItems[i].iapId.Equals(id))
                {
                    _subscriptionItems[i].OnCheckSubscription(IapManager.instance.IsSubscriptionValid(id));

                    return;
                }
            }
        }
        public ShopItem GetItem(string id)
        {
            // Throws KeyNotFoundException for an unknown shopId.
            return _itemMap[id];
        }
        public T GetItem<T>(string id) where T : ShopItem
        {
            // Returns null when the item exists but is not a T.
            return _itemMap[id] as T;
        }

        private void OnApplicationPause(bool pause)
        {
            // Unity passes true when the app is paused and false when it resumes; only the resume
            // does any work.
            if (pause)
            {
                return;
            }

            // Update subscription status after pausing the app by checking validity again
            CheckSubscriptions();

            // Get iap items for later use
            IapManager.instance.LoadProducts();
        }

        public ShopItem Debug_GetSubscriptionItem()
        {
            return null;
        }
    }
}
