/*
 * Hands out reusable List<Component> instances from one shared pool; every list is emptied when
 * released, so Get returns a list with no leftover entries.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public static class ComponentListPool
    {
        static readonly ObjectPool<List<Component>> s_ComponentListPool = new ObjectPool<List<Component>>(null, l => l.Clear());

        public static List<Component> Get()
        {
            return s_ComponentListPool.Get();
        }

        public static void Release(List<Component> toRelease)
        {
            s_ComponentListPool.Release(toRelease);
        }
    }
}
