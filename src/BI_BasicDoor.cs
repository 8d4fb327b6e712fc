/*
 * Adds a MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class BI_BasicDoor : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
