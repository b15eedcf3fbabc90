/*
 * Holds the mass that GravityBody reads when weighing this hook's pull.
 */
using UnityEngine;

public class GravityHook : MonoBehaviour
{
    public float mass = 1000f;
}
