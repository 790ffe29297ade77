/*
 * Switches the active camera angle when an object tagged Player enters this trigger, then turns
 * the component off.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    public CameraController.CameraAngle cameraAngle;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            CameraController.instance.SwitchCamera(cameraAngle);
            enabled = false;
        }
    }
}
