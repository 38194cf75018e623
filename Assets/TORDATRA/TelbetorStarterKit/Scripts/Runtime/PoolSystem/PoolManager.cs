using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// This class manages pools of objects that saves performance by preventing allocation/destruction of multiple identical objects that appear and disappear regularly.
    /// Instead, store amount of instances ready for use and recycle them when needed.
    /// </summary>
    public class PoolManager : SingletonMB<PoolManager>
    {
        /// <summary>
        /// Keyed by pool name, with one prefab per name.
        /// </summary>
        private Dictionary<string, Pool> _pools;
        private Transform _poolContainer;
        
        protected override void OnAwake()
        {
            _pools = new Dictionary<string, Pool>();

            _poolContainer = transform;
        }

        /// <summary>
        /// This function is called to create an instantiate a pool of instances.
        /// The amount of instances will then be stored in an array of ready to use objects.
        /// </summary>

        public void CreatePool(string poolName, Object prefab, int initialInstanceCount)
        {
            // A repeated name is ignored even if the prefab or count differ, so the first prefab
            // stays.
            if (_pools.ContainsKey(poolName))
            {
                // Pool already exists
                return;
            }
            
            // ReSharper disable once CollectionNeverQueried.Local
            // (It's actually used in _pools, but the inspection is dumb hard and ReSharper don't see that.)
            Stack<Object> stack = new Stack<Object>(initialInstanceCount);

            for(int j = 0; j < initialInstanceCount; j++)
            {
                // Created under the manager rather than at the scene root.
                Object instance = Instantiate(prefab, transform);
            
                // Pre-initialization, put the instance at the right place in the hierarchy and rename it
                
                // ReSharper disable once Unity.InefficientPropertyAccess
                GameObject instanceAsGameObject = GetGameObject(instance);
                if (instanceAsGameObject != null)
                {
                    // Pooled GameObjects stay inactive until GetInstance reactivates them.
                    instanceAsGameObject.SetActive(false);
                    
                    instanceAsGameObject.transform.SetParent(_poolContainer);
                    instanceAsGameObject.name = prefab.name;
                }
                else
                {
                    // Assets that are neither a GameObject nor a Component are only renamed.
                    instance.name = prefab.name;
                }

                stack.Push(instance);
            }

            // Pool is a struct, but its stack is a shared reference, so pushes and pops through
            // _pools[name].stack change the stored pool.
            Pool newPool;
            newPool.originalPrefab = prefab;
            newPool.stack = stack;

            _pools.Add(poolName, newPool);
        }
        
        /// <summary>
        /// This function is called to destroy a specific pool of instances.
        /// Do not call this when you want to destroy an instance (turn it off and replace it inside it's pool).
        /// </summary>
        public void FreePool(string poolName)
        {
            if (_pools == null || !_pools.ContainsKey(poolName))
            {
                return;
            }

            Stack<Object> stack = _pools[poolName].stack;

            // Only instances currently in the stack are destroyed. Instances handed out and not
            // freed remain.
            while (stack.Count > 0)
            {
                Object instance = stack.Pop();
                
                GameObject instanceAsGameObject = GetGameObject(instance);
                if (instanceAsGameObject != null)
                {
                    // For a component, its whole GameObject is destroyed.
                    Destroy(instanceAsGameObject);
                }
                else
                {
                    Destroy(instance);
                }
            }

            _pools.Remove(poolName);
        }
        
        /// <summary>
        /// This function is called to clear all the pools.
        /// </summary>
        public void FreeAllPools()
        {
            if (_pools == null || _pools.Count == 0)
            {
                return;
            }

            Dictionary<string, Pool>.KeyCollection keys = _pools.Keys;
            // Keys are copied first because FreePool removes entries during the loop.
            foreach (string poolName in new List<string>(keys))
            {
                FreePool(poolName);
            }

        }

        /// <summary>
        /// This function is called to get a particular instance from a specific pool.
        /// Only use this method once and store the instance. If you use GetInstance multiple times instead of FreeInstance, 
        /// it will create new instances from the prefab and won't recycle existing ones.
        /// </summary>
        public T GetInstance<T>(string poolName) where T : Object
        {
            if (_pools == null || !_pools.ContainsKey(poolName))
            {
                Debug.LogError("There is no pool for the object " + poolName + " ! can't return any object");
                return null;
            }

            Stack<Object> stack = _pools[poolName].stack;

            // No instance remaining in stack
            if (stack.Count == 0)
            {
                // Empty stack: a new unparented instance is made. Passing it to FreeInstance later
                // adds it to the pool, so the pool grows.
                T instance = Instantiate(_pools[poolName].originalPrefab as T);
                instance.name = _pools[poolName].originalPrefab.name;

                return instance;
            }

            // LIFO, so the most recently freed instance is reused first.
            T reusedInstance = stack.Pop() as T;

            GameObject reusedInstanceAsGameObject = GetGameObject(reusedInstance);
            if (reusedInstanceAsGameObject != null)
            {
                // Reactivation here makes OnEnable run on every reuse.
                reusedInstanceAsGameObject.SetActive(true);
            }
            
            return reusedInstance;
        }
        
        /// <summary>
        /// This function is called to turn off and replace a particular instance in it's pool stack.
        /// If the instance does not belong to the pool, it will create an error and won't do anything about it.
        /// </summary>
        public void FreeInstance(Object instance, string poolName)
        {
            // Instance don't belong to pool list
            if (!_pools.ContainsKey(poolName))
            {
                Debug.LogErrorFormat("There is no pool of the name \"{0}\"! Can't free this object.", poolName);
                return;
            }

            Stack<Object> stack = _pools[poolName].stack;

            // Instance is already in pool stack
            if (stack.Contains(instance))
            {
                // Freeing the same instance twice does nothing. Contains scans the whole stack, so
                // the cost grows with pool size.
                return;
            }

            GameObject instanceAsGameObject = GetGameObject(instance);
            if (instanceAsGameObject != null)
            {
                // Deactivated, reparented and moved to the container origin so the next
                // GetInstance starts clean.
                instanceAsGameObject.SetActive(false);
                instanceAsGameObject.transform.SetParent(_poolContainer);
                instanceAsGameObject.transform.localPosition = Vector3.zero;
            }

            // Push instance
            stack.Push(instance);
        }

        /// <summary>
        /// Returns the GameObject itself, the owner of a Component, or null for any other asset.
        /// </summary>
        private GameObject GetGameObject(Object instance)
        {
            // ReSharper disable once Unity.NoNullPropagation
            return (instance as GameObject ?? (instance as Component)?.gameObject);
        }

        // Represent an object pool
        private struct Pool
        {
            public Object originalPrefab;
            public Stack<Object> stack;
        }
    }
}
