/*
 * Coroutine helpers that run an action after a wait; the returned IEnumerator does nothing until
 * it is passed to StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 协程延时调用扩展
/// </summary>
public static class Extensions
{
    /// <summary>
    /// 等待seconds秒后执行action
    /// </summary>
    public static IEnumerator DelayInvoke(this float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// 下一帧，value为true时执行action
    /// </summary>
    public static IEnumerator DelayInvoke(this bool value, Action action)
    {
        yield return null;
        // value is a bool copied at the call, so a change made during the one-frame wait has no
        // effect.
        if (value) action();
    }
}
