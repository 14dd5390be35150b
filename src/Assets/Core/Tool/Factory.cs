/*
 * Keeps hidden objects for reuse in stacks keyed by pool name, through one shared PoolManager.
 * Create pops a reusable object from the named pool, or instantiates the prefab at resourcePath
 * when the pool has none. Destory hides an object and pushes it onto its pool.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象工厂：按池名回收、复用物体
/// </summary>
public static class Factory
{
    public static PoolManager poolManager = new PoolManager();
}

public class PoolManager
{
    private Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

    /// <summary>
    /// 从池中取出物体，池中没有则实例化Resources下的预制体，放到parent下并激活
    /// </summary>
    public GameObject Create(string pool, string resourcePath, Transform parent)
    {
        GameObject go = null;
        if (pools.ContainsKey(pool))
        {
            // Pops past entries that compare equal to null, which are objects Unity destroyed
            // while they sat in the pool.
            while (go == null && pools[pool].Count > 0)
                go = pools[pool].Pop();
        }
        if (go == null)
            return Object.Instantiate(Resources.Load<GameObject>(resourcePath), parent);

        // Passing false keeps the pooled object's local position, rotation and scale under the new
        // parent. Its other state stays as it was when it was recycled.
        go.transform.SetParent(parent, false);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// 回收物体：隐藏并放回池中
    /// </summary>
    public void Destory(string pool, GameObject go)
    {
        go.SetActive(false);
        if (!pools.ContainsKey(pool))
            pools.Add(pool, new Stack<GameObject>());
        pools[pool].Push(go);
    }
}
