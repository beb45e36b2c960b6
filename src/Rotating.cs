/*
 * Rotates the transform by AxisPower degrees per second on each physics step.
 */
using UnityEngine;

public class Rotating : MonoBehaviour
{
    public Vector3 AxisPower;
    void FixedUpdate()
    {
        transform.Rotate(AxisPower * Time.fixedDeltaTime);
    }
}
