/*
 * Each frame after movement has run, sets this object's x and y to the Player-tagged object's
 * position plus the two offsets, leaving z unchanged.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private Transform playerTransform;
    public float offsetX;
    public float offsetY;

    private void Start()
    {
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void LateUpdate()
    {
        Vector3 newPos = transform.position;
        newPos.x = playerTransform.position.x + offsetX;
        newPos.y = playerTransform.position.y + offsetY;
        transform.position = newPos;
    }
}
