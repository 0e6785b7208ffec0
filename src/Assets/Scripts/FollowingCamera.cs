using UnityEngine;

// The game camera: sets its size from Values.InitialCameraSize (the bots see as far as the player does) and keeps the
// player character in the middle of the view while it lives. It leaves the camera alone while PatrollingCamera or
// CameraShake move it.
[RequireComponent(typeof(Camera))]
public class FollowingCamera : MonoBehaviour
{
    private static FollowingCamera instance;

    public static FollowingCamera Instance
    {
        get { return instance; }
    }

    private Camera camera;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        camera = GetComponent<Camera>();
        camera.orthographicSize = Values.Instance.InitialCameraSize;
    }

    private void LateUpdate()
    {
        if (PatrollingCamera.Instance.isPatrolling || CameraShake.Instance.isShaking)
        {
            return;
        }

        PlayerCharacter player = GameManager.Instance.playerCharacter;

        if (player.IsAlive)
        {
            Vector2 target = player.position;
            transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
    }

    // Whether the world point is inside what the camera shows.
    public bool IsInsideOfLOD(Vector3 position)
    {
        Vector3 viewportPoint = camera.WorldToViewportPoint(position);

        return viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
    }
}
