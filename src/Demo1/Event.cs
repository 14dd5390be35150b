using UnityEngine.Events;

namespace ZZTool
{
    /// <summary>
    /// 两个参数的事件
    /// </summary>
    [System.Serializable]
    public class Event<T0, T1> : UnityEvent<T0, T1>
    {
    }
}
