/*
 * Extension methods that change one component of a Transform or Rigidbody vector, or a material's
 * alpha, while keeping the other components as read. Vector3 and Color are structs returned by
 * value, so writing a single field such as transform.position.x does not compile. Each method
 * therefore builds a new vector from the current values and assigns it back whole.
 */
using UnityEngine;

public static class DateSetting
{

    //BEGIN---------------------------Begin of Set LocalPosition X---------------------------
    public static void SetLocalPositionX(this Transform transform, float x)  //设置LocapPositionX的值
    {

        // Local position is relative to the parent, so with no parent it matches the world
        // position.
        Vector3 v = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        transform.localPosition = v;


    }
    public static void SetLocalPositionY(this Transform transform, float y)  //设置LocapPositionY的值
    {

        Vector3 v = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        transform.localPosition = v;

    }
    public static void SetLocalPositionZ(this Transform transform, float z)  //设置LocapPositionZ的值
    {

        Vector3 v = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        transform.localPosition = v;

    }
    //END---------------------------End of Set LocalPosition Z---------------------

    public static void SetPositionX(this Transform transform, float x)  //设置PositionX的值
    {

        // World-space version. When the Transform has a parent, Unity turns this into a new local
        // position, so the local values of all three axes can change.
        Vector3 v = new Vector3(x, transform.position.y, transform.position.z);
        transform.position = v;


    }
    public static void SetPositionY(this Transform transform, float y)  //设置PositionY的值
    {

        Vector3 v = new Vector3(transform.position.x, y, transform.position.z);
        transform.position = v;

    }
    public static void SetPositionZ(this Transform transform, float z)  //设置PositionZ的值
    {

        Vector3 v = new Vector3(transform.position.x, transform.position.y, z);
        transform.position = v;

    }
    //END---------------------------End of Set Position Z---------------------

    //BEGIN---------------------------Begin of Set LocalEulerAngles X---------------------------
    public static void SetLocalEulerAnglesX(this Transform transform, float x)  //设置localEulerAngles.x的值
    {

        // The other two angles are read back from the rotation, so they may come back as equal
        // angles in the 0 to 360 range rather than as written. For example, -30 can be read as
        // 330. The resulting rotation is the same.
        Vector3 v = new Vector3(x, transform.localEulerAngles.y, transform.localEulerAngles.z);
        transform.localEulerAngles = v;


    }
    public static void SetLocalEulerAnglesY(this Transform transform, float y)  //设置localEulerAngles.y的值
    {

        Vector3 v = new Vector3(transform.localEulerAngles.x, y, transform.localEulerAngles.z);
        transform.localEulerAngles = v;

    }
    public static void SetLocalEulerAnglesZ(this Transform transform, float z)  //设置localEulerAngles.z的值
    {

        Vector3 v = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, z);
        transform.localEulerAngles = v;

    }
    //END---------------------------End of Set LocalEulerAngles Z---------------------

    //BEGIN---------------------------Begin of Set EulerAngles X---------------------------
    public static void SetEulerAnglesX(this Transform transform, float x)  //设置eulerAngles.x的值
    {

        // World Euler angles include the parent's rotation. The same read-back rule applies: the
        // untouched axes are whatever Unity reports for the current rotation, not necessarily the
        // values last assigned.
        Vector3 v = new Vector3(x, transform.eulerAngles.y, transform.eulerAngles.z);
        transform.eulerAngles = v;


    }
    public static void SetEulerAnglesY(this Transform transform, float y)  //设置eulerAngles.y的值
    {

        Vector3 v = new Vector3(transform.eulerAngles.x, y, transform.eulerAngles.z);
        transform.eulerAngles = v;

    }
    public static void SetEulerAnglesZ(this Transform transform, float z)  //设置eulerAngles.z的值
    {

        Vector3 v = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, z);
        transform.eulerAngles = v;

    }
    //END---------------------------End of Set EulerAngles Z---------------------

    //BEGIN---------------------------Begin of Set LocalScale X---------------------------
    public static void SetLocalScaleX(this Transform transform, float x)  //设置localScale.x的值
    {

        // Only local scale is settable on a Transform, so there is no world-scale counterpart
        // here. The other two axes keep their current scale factors.
        Vector3 v = new Vector3(x, transform.localScale.y, transform.localScale.z);
        transform.localScale = v;


    }
    public static void SetLocalScaleY(this Transform transform, float y)  //设置localScale.y的值
    {

        Vector3 v = new Vector3(transform.localScale.x, y, transform.localScale.z);
        transform.localScale = v;

    }
    public static void SetLocalScaleZ(this Transform transform, float z)  //设置localScale.z的值
    {

        Vector3 v = new Vector3(transform.localScale.x, transform.localScale.y, z);
        transform.localScale = v;

    }
    //END---------------------------End of Set LocalScale Z---------------------


    //BEGIN---------------------------Begin of Set Rigidbody Velocity X---------------------------
    public static void SetVelocityX(this Rigidbody rigidbody, float x)  //设置rigidbody.velocity.x的值
    {

        // Replaces one velocity axis and keeps the other two. For example, velocity (2, 5, 0) with
        // SetVelocityX(7) becomes (7, 5, 0).
        Vector3 v = new Vector3(x, rigidbody.velocity.y, rigidbody.velocity.z);
        rigidbody.velocity = v;


    }
    public static void SetVelocityY(this Rigidbody rigidbody, float y)  //设置rigidbody.velocity.y的值
    {

        Vector3 v = new Vector3(rigidbody.velocity.x, y, rigidbody.velocity.z);
        rigidbody.velocity = v;

    }
    public static void SetVelocityZ(this Rigidbody rigidbody, float z)  //设置rigidbody.velocity.z的值
    {

        Vector3 v = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, z);
        rigidbody.velocity = v;

    }
    //END---------------------------End of Set Rigidbody Velocity Z---------------------


    //BEGIN---------------------------Begin of Add Rigidbody Velocity X---------------------------
    public static void AddVelocityX(this Rigidbody rigidbody, float x)  //增加rigidbody.velocity.x的值
    {

        // Adds a delta to one axis rather than replacing it. For example, velocity (2, 5, 0) with
        // AddVelocityY(-1) becomes (2, 4, 0), and the other two axes are unchanged.
        Vector3 v = new Vector3(rigidbody.velocity.x + x, rigidbody.velocity.y, rigidbody.velocity.z);
        rigidbody.velocity = v;


    }
    public static void AddVelocityY(this Rigidbody rigidbody, float y)  //增加rigidbody.velocity.y的值
    {

        Vector3 v = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y + y, rigidbody.velocity.z);
        rigidbody.velocity = v;

    }
    public static void AddVelocityZ(this Rigidbody rigidbody, float z)  //增加rigidbody.velocity.z的值
    {

        Vector3 v = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z + z);
        rigidbody.velocity = v;

    }
    //END---------------------------End of Add Rigidbody Velocity Z---------------------


    public static void SetColorA(this Material matrial, float a)
    {

        // Keeps the material's red, green and blue and replaces only alpha. For example, a = 0.5
        // gives half alpha on the same colour.
        Color col = new Color(matrial.color.r, matrial.color.g, matrial.color.b, a);
        matrial.color = col;

    }

}
