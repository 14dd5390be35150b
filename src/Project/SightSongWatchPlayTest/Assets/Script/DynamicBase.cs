/*
 * Base class for networked scene objects, which keeps the object's transform, destruction and
 * animator state in step between server and clients over TCP. Each frame, Update calls
 * ServerUpdate. On a client with clientSync set, it writes the pose to the server. On the server
 * with clientSync clear, it broadcasts the pose to every client. Both are throttled to
 * syncGapRate. Incoming poses and states are applied by ClientRec and StateRec, while only the
 * server changes state through ChangeState, which broadcasts through StateSend. destroySelf
 * broadcasts the destroy from the server, returns the object to the pool and removes its netId
 * from NetWorkManager.dynamicBase.
 */
using System.Collections.Generic;
using UnityEngine;
using org.ace;

public class DynamicBase : MonoBehaviour
{
    public int netId;
    public int dynamicType;
    public int specificType;
    [SerializeField]
    public float multiple = 1;
    /// <summary>
    /// Minimum seconds between two pose sends, 1/30 s (about 0.033 s).
    /// </summary>
    float syncGapRate = 1 / 30.0f;
    float toSyncTime;
    /// <summary>
    /// Reused for every send instead of building a new message each time.
    /// </summary>
    protected TransformData td=new TransformData();

    public Animator animator;
    public State state;
    public bool clientSync = false;
    TwoIntStringData tsd = new TwoIntStringData();

    public virtual void Update()
    {
        ServerUpdate();

    }
    public virtual void ServerUpdate()
    {
        if (clientSync&&NetWorkManager.Instance.curNetType == NetType.CLIENT)
        {
            if (TCPClientNetManager.self == null)
                return;
            toSyncTime += Time.deltaTime;
            // toSyncTime is reset to 0 rather than reduced by the interval, so leftover time is
            // dropped. With 0.02 s frames it reaches 0.04 on the second frame, sends, and
            // restarts, giving one send every two frames.
            if (toSyncTime >= syncGapRate)
            {
                td.id = netId;
                td.pos = SimpleVector3Data.ToSimple(transform.position);
                td.rot = SimpleVector3Data.ToSimple(transform.eulerAngles);
                TCPClientNetManager.self.Write(NetProtocol.SYNC, GameProtocol.SYNC_TRASFORM, td);
                toSyncTime = 0;
            }
        }
        if (!clientSync&&(NetWorkManager.Instance != null) && (NetWorkManager.Instance.curNetType == NetType.SERVER))
        {
            if (TCPServerNetManager.self == null)
                return;
            toSyncTime += Time.deltaTime;
            if (toSyncTime >= syncGapRate)
            {
                td.id = netId;
                td.pos = SimpleVector3Data.ToSimple(transform.position);
                td.rot = SimpleVector3Data.ToSimple(transform.eulerAngles);
                TCPServerNetManager.self.Brocast(NetProtocol.SYNC, GameProtocol.SYNC_TRASFORM, td);
                toSyncTime = 0;
            }
        }
    }
    
    public virtual void ClientRec(TransformData td)
    {
        transform.position = new Vector3(td.pos.x, td.pos.y, td.pos.z);
        transform.eulerAngles = new Vector3(td.rot.x, td.rot.y, td.rot.z);
    }
    public virtual void clientRequestDestroySelf()
    {
        if (NetWorkManager.Instance.curNetType == NetType.CLIENT)
            TCPClientNetManager.self.Write(NetProtocol.SYNC, GameProtocol.SYNC_DESTROY,netId);
    }
    public virtual void destroySelf()
    {
        if (NetWorkManager.Instance.curNetType == NetType.SERVER)
        {
            TCPServerNetManager.self.Brocast(NetProtocol.SYNC, GameProtocol.SYNC_DESTROY, netId);
        }

        // The pool key is dynamicType followed by specificType as text, because int plus string
        // concatenates: 1 and 12 give "112".
        Factory.poolManager.Destory(dynamicType + specificType.ToString(), gameObject);

        // Removing a netId that was never registered only logs a message.
        if (NetWorkManager.Instance.dynamicBase.ContainsKey(netId))
            NetWorkManager.Instance.dynamicBase.Remove(netId);
        else
        {
            print("移除不存在的DynamicBase, ID ： " + netId);
        }
    }

    public virtual void ChangeState(State state, string stateName = "State", EndCall endCall = null)
    {
        //客户端强制改自己 特效影响导致玩家失误 不允许
        if (NetWorkManager.Instance.curNetType == NetType.SERVER)
        {
            if (stateName == "State")
            {
                // For the "State" parameter, the animator and field change only when the value
                // differs, but the broadcast and endCall below still run.
                if (this.state != state)
                {
                    if (animator != null)
                    {
                        animator.SetInteger("State", (int)state);
                    }
                    this.state = state;
                }
            }
            else
            {
                if (animator != null)
                {
                    // Any other parameter name goes only to the animator; the state field keeps
                    // its value.
                    animator.SetInteger(stateName, (int)state);
                }
            }
            // Clients reach neither the broadcast nor the callback, since this block runs only on
            // the server.
            if (TcpNetManager.Instance.curNetType == NetType.SERVER && TCPServerNetManager.self != null)
                StateSend(state, stateName);
            if (endCall != null)
                endCall();
        }
        
    }
    void StateSend(State state, string stateName)
    {
        tsd.oneInt = netId;
        tsd.twoInt = (int)state;
        tsd.oneString = stateName;

        TCPServerNetManager.self.Brocast(NetProtocol.SYNC, GameProtocol.SYNC_DYNAMICSTATE,tsd);//广播动画
    }
    public virtual void StateRec(TwoIntStringData hsd, EndCall endCall = null)
    {
        // A state addressed to another netId is ignored.
        if (hsd.oneInt != netId) return; 
        // As in ChangeState, only the "State" parameter updates the state field; every name is
        // still applied to the animator.
        if(hsd.oneString=="State")
        {
            state = (State)hsd.twoInt;
            print("State : " + hsd.twoInt);
        }
        if (animator)
        {
            animator.SetInteger(hsd.oneString, hsd.twoInt);
            print("AnimatorSet : " + hsd.twoInt);
        }
        if (endCall != null)
            endCall();
    }
}
