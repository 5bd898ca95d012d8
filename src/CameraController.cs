/*
 * Places the main camera: either a fixed demo view looking at the origin, or, during play, a fixed
 * offset from the player, set after each frame's updates.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Vector3 demoPosition = new Vector3(0, 14, -12);
    public Vector3 followOffset = new Vector3(0, 10, -8);

    private Camera cam;
    private SceneController sceneController;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        sceneController = GetComponentInParent<SceneController>();
    }

    public void ChangeDemoTarget()
    {
        transform.position = demoPosition;
        // Looking along -demoPosition points the camera from (0, 14, -12) at the origin.
        transform.rotation = Quaternion.LookRotation(-demoPosition);
    }

    // During play the camera follows the player.
    private void LateUpdate()
    {
        if (sceneController.isDemo || !sceneController.Player.activeInHierarchy)
        {
            return;
        }
        transform.position = sceneController.Player.transform.position + followOffset;
        transform.rotation = Quaternion.LookRotation(-followOffset);
    }

    public void SetFieldOfView(float fieldOfView)
    {
        cam.fieldOfView = fieldOfView;
    }
}
