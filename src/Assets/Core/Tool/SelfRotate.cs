/*
 * Spins the object about one axis at rotateSpeed degrees per second, in self or world space
 * depending on local. Every Update rebuilds the axis from curRotateDirection, so changing that
 * enum at runtime takes effect on the next frame.
 */
using UnityEngine;
/// <summary>
/// 物体随着 自最开始生成以来 的rotateSpeed进行自转
/// </summary>
public class SelfRotate : MonoBehaviour
{
    public RotateDirection curRotateDirection;//旋转方向
    public enum RotateDirection
    {
        x,y,z
    }
    public float rotateSpeed;
    public bool positive;
    private Vector3 direction;
    public bool local;

    private void Update()
    {
        switch (curRotateDirection)
        {
            case RotateDirection.x:
                direction = Vector3.right;
                break;
            case RotateDirection.y:
                direction = Vector3.up;
                break;
            case RotateDirection.z:
                direction = Vector3.forward;
                break;
        }
        if (local)
        {
            if (positive)
            {
                transform.Rotate(direction, rotateSpeed * Time.deltaTime, Space.Self);
            }
            else
            {
                // Negating the axis rather than the angle gives the same reverse spin, e.g.
                // rotateSpeed 90 turns the object 90 degrees per second the other way.
                transform.Rotate(direction*(-1), rotateSpeed * Time.deltaTime,Space.Self);
            }
            
        }
        else
        {
            if (positive)
            {
                transform.Rotate(direction, rotateSpeed * Time.deltaTime, Space.World);
            }
            else
            {
                transform.Rotate(direction * (-1), rotateSpeed * Time.deltaTime, Space.World);
            }
        }

    }
}
