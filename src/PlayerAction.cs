/*
 * Runs the player character. Update reads keys into flags and sets the collider and animator.
 * FixedUpdate turns those flags into movement, an extra fall force and the jump impulse. Contact
 * with Enemy-tagged objects costs health and blocks jumping, and contact with Platform-tagged
 * objects stops running. X spawns a sword near the player. isGrounded is written from outside this
 * class.
 */
using UnityEngine;

public class PlayerAction : MonoBehaviour
{
    public Animator ani;
    public Rigidbody2D rb;
    public BoxCollider2D bc;
    public bool isGrounded = false;
    private bool attack = false;
    public bool crouch = false;
    public bool canRun = true;
    /// <summary>
    /// False while touching an enemy.
    /// </summary>
    private bool canJump = true;
    private bool jump = false;
    /// <summary>
    /// Ensures the jump impulse is applied once per jump, even though jump stays true while
    /// airborne.
    /// </summary>
    private bool jumped = false;
    private bool swordJump = false;
    public bool faceRight = true; //false is left, true is right

    public float speed;
    public float crouchSpeed;
    public float jumpSpeed;
    public float swordJumpSpeed;
    public float fallSpeed;
    public float hp;
    private float horizontalMove;
    public Transform sword;


    // Start is called before the first frame update
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        horizontalMove = Input.GetAxisRaw("Horizontal");
        ApplyInput();
        Animations();
    }

    void FixedUpdate()
    {
        PhysicsMovement();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Enemy")
        {
            // Each new enemy contact costs 3 hp.
            hp -= 3;
            canJump = false;
            Debug.Log("Enemy Collision Enter");

        }
        if(col.gameObject.tag == "Platform"){
            canRun = false;
            Debug.Log("Platform Collision Enter");

        }
    }
    private void OnCollisionExit2D(Collision2D col)
    {
        if (col.gameObject.tag == "Enemy")
        {
            canJump = true;
            Debug.Log("Enemy Collision Exit");
        }
        if(col.gameObject.tag == "Platform")
        {
            canRun = true;
            Debug.Log("Platform Collision Exit");
        }
    }

    void Animations()
    {

        ani.SetFloat("Speed", Mathf.Abs(horizontalMove));
        ani.SetBool("Attacking", attack);
        ani.SetBool("Jump", jump);
        if(rb.velocity.y < 0){
            ani.SetBool("Sword Jump", false);
        }
        else{
            ani.SetBool("Sword Jump", swordJump);
        }
        ani.SetBool("Crouch", crouch);
    }

    void PhysicsMovement()
    {
        if(!crouch && !attack && canRun){
            Vector3 temp = new Vector3(horizontalMove * speed * Time.deltaTime, 0, 0);
            transform.Translate(temp);
        }
        
        // Adds downward acceleration whenever the body moves vertically. With fallSpeed 20 and a
        // 0.02 s step, vy drops by 0.4 each step.
        if(rb.velocity.y > 0 || rb.velocity.y < 0){
            Vector3 tempVelocity = rb.velocity;
            tempVelocity.y -= fallSpeed * Time.deltaTime;
            rb.velocity = tempVelocity;
        }
        // jump is set in Update, and the impulse is applied at the next physics step.
        if(jump && !jumped){
            rb.AddForce(new Vector2(0, jumpSpeed), ForceMode2D.Impulse);
            jumped = true;
        }


        // && binds tighter than ||, so this resets on zero vertical speed, or when grounded and
        // not rising by more than 0.0001.
        if(rb.velocity.y == 0 || isGrounded && rb.velocity.y < 0.0001){
            jump = false;
            jumped = false;
            swordJump = false;
        } 

        // The normal-speed Translate above is skipped while crouching, so crouchSpeed applies
        // instead.
        if(crouch){
            Vector3 temp = new Vector3(horizontalMove * crouchSpeed * Time.deltaTime, 0, 0);
            transform.Translate(temp);

            Color c = this.GetComponent<SpriteRenderer>().color;
            c.a = 0.4f;
            this.GetComponent<SpriteRenderer>().color = c;
        } else {
            Color c = this.GetComponent<SpriteRenderer>().color;
            c.a = 1;
            this.GetComponent<SpriteRenderer>().color = c;
        }
    }

    void ApplyInput()
    {       


        if (Input.GetKey(KeyCode.A))
        {
            faceRight = false;
        }
        if (Input.GetKey(KeyCode.D))
        {
            faceRight = true;
        }
        Flip();

        // Checked before the normal jump below, so the press that starts a jump cannot also
        // trigger a sword jump in the same frame. The impulse is 3.5 times larger when the player
        // is falling or still.
        if(Input.GetKeyDown(KeyCode.W) && jump && !swordJump){
            swordJump = true;
            if(rb.velocity.y > 0){
                rb.AddForce(new Vector2(0, swordJumpSpeed), ForceMode2D.Impulse);
            } else {
                rb.AddForce(new Vector2(0, swordJumpSpeed*3.5f), ForceMode2D.Impulse);
            }
        }


        if(Input.GetKeyDown(KeyCode.W) && !jump && canJump && (rb.velocity.y == 0 || isGrounded)){
            jump = true;
        }


        // attack here is the previous frame's value, because it is updated below.
        if(Input.GetKey(KeyCode.LeftControl) && (rb.velocity.y == 0 || isGrounded) && !attack)
        {   
            crouch = true;
            // Crouching swaps in a smaller collider, and the else branch restores the standing
            // size.
            bc.size = new Vector2(0.17f, 0.15f);
            bc.offset = new Vector2(0.01f, -0.08f);
        }
        else
        {   
            crouch = false;
            bc.size = new Vector2(0.129f, 0.2461f);
            bc.offset = new Vector2(-0.01029f, -0.0322f);
        }

        // Uses this frame's crouch, so attacking is blocked while crouched.
        if(Input.GetKey(KeyCode.Mouse0) && !crouch)
        {
            attack = true;
        }
        else{
            attack = false;
        }

        if(Input.GetKeyDown(KeyCode.X)){
            // Integer offsets run from -8 to 7 on each axis.
            Instantiate(sword, transform.position + new Vector3(Random.Range(-8, 8), Random.Range(-8, 8), 0), Quaternion.identity);
        }
    }           

    void Flip()
    {
        Vector3 temp = transform.localScale;
        if ((faceRight && temp.x < 0) || (!faceRight && temp.x > 0))
        {
            temp.x *= -1;
        }
        transform.localScale = temp;
    }
}
