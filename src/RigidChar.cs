/*
 * Republishes a GameObject's 2D collision and trigger entries as events, so other scripts can
 * react without their own physics callbacks. Each event fires only when it has subscribers.
 */
using UnityEngine;

public delegate void CollisionDelegate(Collision2D c);
public delegate void TriggerDelegate(Collider2D c);

public class RigidChar : MonoBehaviour {
    public event CollisionDelegate OnCollide;
    public event TriggerDelegate OnTrigger;

    void OnCollisionEnter2D(Collision2D c) {
        if (OnCollide != null)
            OnCollide.Invoke(c);
    }
    void OnTriggerEnter2D(Collider2D c) {
        if (OnTrigger != null)
            OnTrigger.Invoke(c);
    }
}
