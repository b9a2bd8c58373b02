using UnityEngine;

/// <summary>
/// Swipe recognition: a finger that has moved far enough from where it touched
/// down makes a swipe, read as one of eight directions.
/// </summary>
public class Gesture
{
    public struct GestureData
    {
        public CombatEnums.Direction direction;
        // Degrees clockwise from screen-up, in (-180, 180]: Right = 90, Left = -90, Down = 180
        public float angle;
    }

    /// <summary>
    /// Reads the finger's move from 'start' to 'current' (screen points, y up).
    /// True, with the swipe's data, once the move is at least 'minimumAmplitude' long.
    /// </summary>
    public static bool Recognize(Vector3 start, Vector2 current, float minimumAmplitude, out GestureData data)
    {
        data = new GestureData();
        data.direction = CombatEnums.Direction.None;

        float dx = current.x - start.x;
        float dy = current.y - start.y;
        if (dx * dx + dy * dy < minimumAmplitude * minimumAmplitude || (dx == 0.0f && dy == 0.0f))
        {
            return false;
        }

        data.angle = GetAngle(dx, dy);
        data.direction = GetDirection(data.angle);
        return true;
    }

    /// <summary>
    /// Angle of a screen move in degrees clockwise from up, in (-180, 180].
    /// </summary>
    public static float GetAngle(float dx, float dy)
    {
        float angle = Mathf.Atan2(dx, dy) * Mathf.Rad2Deg;
        if (angle <= -180.0f)
        {
            angle += 360.0f;
        }
        return angle;
    }

    /// <summary>
    /// The direction whose 45 degree sector holds the angle (Up is -22.5 to 22.5).
    /// </summary>
    public static CombatEnums.Direction GetDirection(float angle)
    {
        int sector = Mathf.FloorToInt(angle / 45.0f + 0.5f);
        sector = ((sector % 8) + 8) % 8;
        return (CombatEnums.Direction)sector;
    }
}
