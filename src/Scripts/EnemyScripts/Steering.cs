using UnityEngine;

// Steering behaviours for the bots' perceptions. Each returns a steering force: the wanted velocity (speed long)
// minus the current one (moveDirection * speed). The perceptions add the forces up, scale the sum and add it to
// the unit move direction of the character.
public static class Steering
{
    // How far from the closing border a character starts to turn back.
    private const float BorderMargin = 3f;
    // Obstacles farther than this (from their nearest point) do not push.
    private const float AvoidDistance = 4f;

    public static Vector2 Seek(Vector2 moveDirection, Vector2 target, Vector2 position, float speed)
    {
        Vector2 desiredVelocity = (target - position).normalized * speed;
        return desiredVelocity - moveDirection * speed;
    }

    private static Vector2 Flee(Vector2 moveDirection, Vector2 threat, Vector2 position, float speed)
    {
        Vector2 desiredVelocity = (position - threat).normalized * speed;
        return desiredVelocity - moveDirection * speed;
    }

    // Flees from where the enemy will be when it could reach us, not from where it is.
    public static Vector2 Evade(Vector2 moveDirection, Vector2 position, float speed, Vector2 enemyPosition, Vector2 enemyMoveDirection, float enemySpeed)
    {
        float closingSpeed = speed + enemySpeed;
        float lookAheadTime = closingSpeed > 0f ? Vector2.Distance(position, enemyPosition) / closingSpeed : 0f;
        Vector2 futurePosition = enemyPosition + enemyMoveDirection * enemySpeed * lookAheadTime;

        return Flee(moveDirection, futurePosition, position, speed);
    }

    // Zero while the character is well inside the living area; otherwise a force back towards its centre.
    public static Vector2 RunAwayFromBorder(Vector2 moveDirection, Vector2 position, float speed)
    {
        float limit = GameManager.Instance.CurrentAreaSize / 2f - BorderMargin;

        if (Mathf.Abs(position.x) < limit && Mathf.Abs(position.y) < limit)
        {
            return Utilities.v2_zero;
        }

        return Seek(moveDirection, Utilities.v2_zero, position, speed);
    }

    // Pushes away from the nearest point of the obstacle and round it, the harder the closer it is.
    // Nothing when the character is already moving away from it.
    public static Vector2 AvoidCollision(Collider2D obstacle, Vector2 moveDirection, Vector2 position, float speed)
    {
        Bounds bounds = obstacle.bounds;
        Vector2 nearestPoint = new Vector2(Mathf.Clamp(position.x, bounds.min.x, bounds.max.x), Mathf.Clamp(position.y, bounds.min.y, bounds.max.y));
        Vector2 away = position - nearestPoint;

        if (away == Utilities.v2_zero)
        {
            away = position - (Vector2)bounds.center;
        }

        if (Vector2.Dot(moveDirection, away) >= 0f)
        {
            return Utilities.v2_zero;
        }

        // Pass on the side the character is already on: turn right when the obstacle is on the left, else left.
        Vector2 toCenter = (Vector2)bounds.center - position;
        Vector2 side = moveDirection.x * toCenter.y - moveDirection.y * toCenter.x > 0f
            ? new Vector2(moveDirection.y, -moveDirection.x)
            : new Vector2(-moveDirection.y, moveDirection.x);

        float weight = Mathf.Clamp01(1f - away.magnitude / AvoidDistance);
        Vector2 desiredVelocity = (away.normalized + side.normalized).normalized * speed;

        return (desiredVelocity - moveDirection * speed) * weight;
    }

    // Reynolds' wander: a point on a circle ahead of the character, moved a little around the circle on every call.
    // displacement keeps that point between calls. angleChange is the most it turns in one call, in degrees.
    public static Vector2 Wander(Vector2 moveDirection, float circleDistance, float circleRadius, float angleChange, ref Vector2 displacement)
    {
        if (displacement == Utilities.v2_zero)
        {
            displacement = Random.insideUnitCircle.normalized * circleRadius;
        }

        float turn = Random.Range(-angleChange, angleChange) * 0.5f * Mathf.Deg2Rad;
        float cos = Mathf.Cos(turn);
        float sin = Mathf.Sin(turn);
        displacement = new Vector2(displacement.x * cos - displacement.y * sin, displacement.x * sin + displacement.y * cos).normalized * circleRadius;

        Vector2 circleCenter = moveDirection.normalized * circleDistance;

        return circleCenter + displacement;
    }
}
