/*
 * Moves the object each frame along one axis at moveSpeed units per second, but only while isStart
 * is set. Start turns curMoveDirection into a unit vector and may scale the speed by a random
 * factor. It may also launch a coroutine that reverses that vector every loopTime seconds. Update
 * then translates along the vector, negated when positive is false, in self or world space
 * depending on local.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 物体随着 自最开始生成以来 的time自动移动
/// </summary>
public class SelfMove : MonoBehaviour
{
    public bool isStart;
    /// <summary>
    /// 是否是本地移动
    /// </summary>
    public bool local;
    public MoveDirection curMoveDirection;//移动方向
    public enum MoveDirection
    {
        x, y, z
    }
    public float moveSpeed;
    /// <summary>
    /// Set once in Start, so later changes to curMoveDirection have no effect; the Loop coroutine
    /// negates it in place.
    /// </summary>
    private Vector3 direction;
    /// <summary>
    /// 是否是正向移动
    /// </summary>
    public bool positive;
    public bool isLoop;
    public bool isRandom;
    public float loopTime;

    // Start is called before the first frame update
    void Start()
    {
        switch (curMoveDirection)
        {
            case MoveDirection.x:
                direction = Vector3.right;
                break;
            case MoveDirection.y:
                direction = Vector3.up;
                break;
            case MoveDirection.z:
                direction = Vector3.forward;
                break;
        }

        // The loop starts whether or not isStart is set, so the direction keeps flipping even
        // while the object stands still.
        if (isLoop)
        {
            StartCoroutine(Loop());
        }

        // The factor is drawn once per Start, e.g. moveSpeed 2 becomes some value between 1 and 3.
        if (isRandom)
        moveSpeed *= Random.Range(0.5f, 1.5f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isStart) return;
        if (local)
        {
            if (positive)
            {
                transform.Translate(direction * moveSpeed * Time.deltaTime, Space.Self);
            }
            else
            {
                transform.Translate(direction * (-1) * moveSpeed * Time.deltaTime, Space.Self);
            }
        }
        else
        {
            if (positive)
            {
                transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);
            }
            else
            {
                transform.Translate(direction * (-1) * moveSpeed * Time.deltaTime, Space.World);
            }
        }
    }
    /// <summary>
    /// Each pass waits loopTime seconds, reverses the direction and starts a fresh copy of itself,
    /// so the flips repeat until this component's coroutines stop.
    /// </summary>
    IEnumerator Loop()
    {
        yield return new WaitForSeconds(loopTime);
        direction = -direction;
        StartCoroutine(Loop());
    }


}
