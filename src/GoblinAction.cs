/*
 * Runs an enemy that looks for the player with a horizontal linecast in the direction it faces.
 * When it sees the player, it turns toward them and attacks inside stopRange or chases outside it.
 * Otherwise it reverses direction every 3 seconds. Update decides the flags and facing,
 * FixedUpdate moves while chasing, and the Animator's Chase and Attack bools mirror the flags.
 */
using UnityEngine;

public class GoblinAction : MonoBehaviour
{
    public Animator ani;
    public bool faceRight = false; //false is left, true is right
    private float turnTimer = 0f;
    public Rigidbody2D rb;
    public Transform player;
    public Transform castPoint;

    public float speed;
    public float aggroRange;
    public float stopRange;
    public float hp;
    public bool attack;
    private bool chasePlayer;
    
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        float distFromPlayer = Vector2.Distance(transform.position, player.position);

        // The cast follows the current faceRight, so only a player ahead of the goblin can be
        // seen.
        if (CanSeePlayer(aggroRange))
        {
            if (distFromPlayer < stopRange)
            {

                attack = true;
                chasePlayer = false;
            }
            else
            {
                attack = false;
                chasePlayer = true;
            }

            // Turning toward the player here keeps the next frame's cast aimed at them.
            if (player.position.x > transform.position.x)
            {
                faceRight = true;
            }
            else
            {
                faceRight = false;
            }
        }
        else{
            // turnTimer is not reset on a sighting, so it resumes from its old value once the
            // player is lost.
            turnTimer += Time.deltaTime;
            if(turnTimer > 3f){
                turnTimer = 0f;
                faceRight = !faceRight;
            }
            chasePlayer = false;
            attack = false;

        }
        Flip();
        Animation();
    }
    private void FixedUpdate()
    {
        if (chasePlayer)
        {
            if (faceRight)
            {
                // Moves along local x; Translate ignores the scale that Flip negates, so a
                // positive offset moves right on screen.
                Vector3 temp = new Vector3(speed * Time.deltaTime, 0, 0);
                transform.Translate(temp);
            }
            else
            {
                Vector3 temp = new Vector3(-speed * Time.deltaTime, 0, 0);
                transform.Translate(temp);
            }
        }
    }

    void Animation(){
        if (chasePlayer){
            ani.SetBool("Chase", true);
        } else {
            ani.SetBool("Chase", false);
        }
        if (attack){
            ani.SetBool("Attack", true);
        } else {
            ani.SetBool("Attack", false);
        }
    }

    bool CanSeePlayer(float distance){
        float castDist;
        if(faceRight){
            castDist = distance;
        } else {
            castDist = -distance;
        }

        Vector2 endPos = castPoint.position + Vector3.right * castDist;
        // The mask limits hits to the Player layer, so colliders on other layers cannot block the
        // line. The tag check then confirms the hit.
        RaycastHit2D hit = Physics2D.Linecast(castPoint.position, endPos, 1 << LayerMask.NameToLayer("Player"));

        if(hit.collider != null){
            if(hit.collider.gameObject.CompareTag("Player")){
                return true;
            }
        }
        return false;
    }


    void Flip(){
        Vector3 temp = transform.localScale;
        // Negates x only when its sign disagrees with faceRight, which keeps the magnitude.
        if((faceRight && temp.x < 0) || (!faceRight && temp.x > 0)){
            temp.x *= -1;
        }
        transform.localScale = temp;
    }
}
