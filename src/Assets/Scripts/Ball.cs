/*
 * Stores per-ball data and passes each drag on the ball, with its horizontal and vertical mouse
 * deltas, to MainGame on the main camera.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public float[] xy;
    public float[] uv;
    public float[] xy0;
    public float[] target;
    public int num;
    public int id;

    private void OnMouseDrag()
    {
        Camera.main.GetComponent<MainGame>().GetBallMessage(this, new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")));
    }
}
