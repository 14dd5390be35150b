/*
 * On the server, each time this effect is enabled it waits aliveTime seconds and then destroys
 * itself through DynamicBase.destroySelf.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using org.ace;

public class EffectObj : DynamicBase
{
    public float aliveTime;
    private void OnEnable()
    {
        if (NetWorkManager.Instance.curNetType == NetType.SERVER)
            StartCoroutine(DestroySelf());
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(aliveTime);
        destroySelf();
    }
}
