using UnityEngine;

/// <summary>
/// Sets the PlayerAction flag on the same object when it touches or leaves a Ground-tagged
/// collider.
/// </summary>
public class Grounded : MonoBehaviour
{
    private GameObject Player;
    // Start is called before the first frame update
    void Start()
    {
        Player = gameObject;
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {   
        if(collision.collider.tag == "Ground"){
            this.Player.GetComponent<PlayerAction>().isGrounded = true;
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        // Leaving any one Ground collider clears the flag even if another is still touched.
        if(collision.collider.tag == "Ground"){
            this.Player.GetComponent<PlayerAction>().isGrounded = false;
        }
    }
}
