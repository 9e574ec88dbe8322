using UnityEngine;

/// <summary>
/// Sets the PlayerAction flag on the same object when it touches or leaves a Ground-tagged
/// collider.
/// </summary>
public class Grounded : MonoBehaviour
{
    private GameObject Player;
    private int groundContacts;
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
            groundContacts++;
            this.Player.GetComponent<PlayerAction>().isGrounded = true;
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        // The flag clears only when the last Ground collider touched is left.
        if(collision.collider.tag == "Ground"){
            this.Player.GetComponent<PlayerAction>().isGrounded = --groundContacts > 0;
        }
    }
}
