/*
 * Start and Update are empty, so attaching this component adds no per-frame behaviour.
 */
using UnityEngine;

public class PowerUPsManager : MonoBehaviour {
    void Start()
    {
    }
    void Update()
    {
    }
}
