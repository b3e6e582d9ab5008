/*
 * Moves the object along its own forward and right axes from the Vertical and Horizontal inputs,
 * at _speed units per second.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
class WASDControl : MonoBehaviour
{
    private Vector3 moveDirection;
    public float _speed;
    
    void Start()
    {
        moveDirection = Vector3.zero;
    }
    
    void Update()
    {
        moveDirection = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
        moveDirection *= _speed;
        transform.position += moveDirection * Time.deltaTime;
    }
}
