/*
 * Dragging the background with fewer than two touches orbits the main camera around the world's
 * vertical axis.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    private void OnMouseDrag()
    {
        if (Input.touches.Length < 2)
        {
            Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, Input.GetAxis("Mouse X") * 3f);
        }
    }
}
