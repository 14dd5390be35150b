/*
 * Copies the selected parts of target's transform onto this object every frame. The options are
 * position, rotation, scale, or position and rotation together. isLocal picks parent-relative
 * values instead of world values.
 */
using UnityEngine;
/// <summary>
/// 物体的pos、rot、scale与target物体的pos、rot、scale保持一致
/// </summary>
public class SelfSyncOther : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Update runs, because every case reads it.
    /// </summary>
    public Transform target;
    public SyncType syncType;
    public bool isLocal;
    public enum SyncType
    {
        pos,
        rot,
        scale,
        posAndrot
    }

    // Update is called once per frame
    void Update()
    {
        switch (syncType)
        {
            case SyncType.pos:
                if(isLocal)
                transform.localPosition = target.transform.localPosition;
                else
                transform.position = target.transform.position;
                break;
            case SyncType.rot:
                if(isLocal)
                transform.localRotation = target.transform.localRotation;
                else
                transform.rotation = target.transform.rotation;

                break;
            // Scale is copied as localScale whatever isLocal says, so objects under differently
            // scaled parents end up with different world sizes.
            case SyncType.scale:
                transform.localScale = target.transform.localScale;
                break;
            case SyncType.posAndrot:
                // Copied local values line up in world space only when both objects sit under
                // parents with the same transform.
                if (isLocal)
                {
                    transform.localPosition = target.transform.localPosition;
                    transform.localRotation = target.transform.localRotation;
                }
                else
                {
                    transform.position = target.transform.position;
                    transform.rotation = target.transform.rotation;
                }
                break;
        }
    }
}
