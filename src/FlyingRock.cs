/*
 * Moves toward the target given by SetTarget at MoveSpeed units per second. Within 15 units it
 * calls Show on the target's Dragon and destroys itself; without a target it stays where it is.
 */
using UnityEngine;

public class FlyingRock : MonoBehaviour
{
    private Transform _target;
    public float MoveSpeed = 1000f;

    void Update()
    {
        if (_target != null)
        {
            transform.LookAt(_target);
            transform.position += transform.forward * MoveSpeed * Time.deltaTime;

            if (Vector3.Distance(transform.position, _target.transform.position) < 15)
            {
                _target.GetComponent<Dragon>().Show();
                Destroy(gameObject);
            }
        }
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }
}
