/*
 * Static helpers for angles and distances in the XY plane (z is ignored), a coroutine that runs an
 * action after a delay, and a conversion of a DateTime to seconds since 1970.
 */
using System;
using System.Collections;
using UnityEngine;

public class MyFunction
{
    //用于旋转图片
    public static float Angle180(Vector3 direction)
    {

        // Gives a signed angle from +X in degrees, from -180 to 180. For example, (0, -1) gives
        // -90, and y equal to 0 counts as positive.
        direction.z = 0;
        float angle = Vector3.Angle(direction, Vector3.right);
        if (direction.y >= 0)
        {
            return Vector3.Angle(direction, Vector3.right);
        }
        else
        {
            return Vector3.Angle(direction, Vector3.right) * (-1f);
        }

    }

    public static float Angle360(Vector3 direction)
    {
        // Same as Angle180, but folded into 0 to 360. For example, (0, -1) gives 270 and (-1, 0)
        // gives 180.
        direction.z = 0;
        float angle = Vector3.Angle(direction, Vector3.right);
        if (direction.y >= 0)
        {
            return Vector3.Angle(direction, Vector3.right);
        }
        else
        {
            return 360f - Vector3.Angle(direction, Vector3.right);
        }
    }

    public static float Distance(Vector3 pos1, Vector3 pos2)
    {
        pos1.z = 0;
        pos2.z = 0;
        return (pos1 - pos2).magnitude;
    }

    /// <summary>
    /// Does nothing unless passed to StartCoroutine. The action runs once, after DelayTime seconds
    /// of scaled game time.
    /// </summary>
    public static IEnumerator DelayDo(Action action, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        action();
    }

    public static int ConvertDateTimeInt(DateTime time)    // 从1970年1月1日至今的秒数
    {
        // The 1970 start is converted to local time before subtracting. The int cast drops any
        // fractional second.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }
}
