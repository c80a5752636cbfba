/*
 * A goal marker at a flat cell index that spins 120 degrees per second.
 */
using UnityEngine;

public class Vortex : MonoBehaviour
{
    public int pos;
    public int num;
    void Update()
    {
        transform.Rotate(0, -120 * Time.deltaTime, 0);
    }
}
