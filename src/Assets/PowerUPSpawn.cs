/*
 * Records the object's position in Awake, so it is set before any Start method runs.
 */
using UnityEngine;

public class PowerUPSpawn : MonoBehaviour {
    [HideInInspector]
    public Vector3 DefaultPosition;
    void Awake()
    {
        DefaultPosition = transform.position;
    }
    void Update()
    {
    }
}
