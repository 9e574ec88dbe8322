/*
 * Drives a sword that attacks the nearest enemy within 20 units. It sets a rigidbody velocity
 * toward that enemy, stops once it has passed the enemy, and then flies a cubic Bézier turn
 * through the route's four children before it shoots again. With no target it bobs in place.
 * Pressing C starts gather: the sword aims at a point beside the player, dashes there, spins,
 * darts to a random nearby spot and then resumes its turn. The flags isShot, isTurn, isGather and
 * coroutineAllowed tie Update to these coroutines, and all the coroutines share the counter t.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FlyingSword : MonoBehaviour
{
    public Rigidbody2D rb;
    private GameObject player;
    private PlayerAction playerScript;
    public TrailRenderer tr;
    public ParticleSystem burstPS;
    public ParticleSystem spinPS;
    private GameObject[] enemies;
    public float swordSpeed;
    public float floatSpeed;
    public float amplitude;
    public float aggroRange;
    private bool isShot;
    private float timeElapsed;
    private GameObject enemy;
    private Vector3 startPos;
    /// <summary>
    /// Distance to the target at launch. The sword must travel farther than this before it may
    /// stop.
    /// </summary>
    private float startDistToTarg;
    private bool isTurn;
    private float rotationZ;
    public float turnSpeed;
    /// <summary>
    /// Holds 5 or 6, because the integer Random.Range excludes its maximum.
    /// </summary>
    private float turnDist;
    private bool clockwise;
    public Transform route;
    /// <summary>
    /// False while turnSword runs, so that Update never starts a second copy of it.
    /// </summary>
    private bool coroutineAllowed;
    /// <summary>
    /// Shared progress counter that gather, performSpin and turnSword each reset when they start.
    /// </summary>
    private float t;
    private bool isGather;
    public float spinTime;

    void Start()
    {
        // Collected only once, so enemies tagged later are never searched.
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        t = 0;
        timeElapsed = 0;
        coroutineAllowed = true;
        player = GameObject.Find("Animated Player");
        playerScript = player.GetComponent<PlayerAction>();
        enemy = findClosestEnemy();
        isShot = false;
        isGather = false;
    }

    // Update is called once per frame
    void Update()
    {
        timeElapsed += Time.deltaTime;
        crouchInvisibility();
        // While gathering, Update skips both targeting and the C key, so gather cannot restart
        // until performSpin clears isGather.
        if (!isGather)
        {
            if (enemy == null)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                // Adds this frame's share of a sine bob of height amplitude, so the bob does not
                // depend on frame rate.
                transform.position = new Vector2(transform.position.x, transform.position.y + amplitude * floatSpeed * Mathf.Cos(floatSpeed * Time.time) * Time.deltaTime);
                // Clearing these flags makes the next enemy found get a fresh shootSword.
                isShot = false;
                isTurn = false;
                enemy = findClosestEnemy();
            }
            else
            {
                if (!isShot)
                {
                    shootSword(enemy.transform.position);
                }
                else
                {

                    // checkStopSword runs first each frame and may set isTurn. coroutineAllowed
                    // then admits only one turnSword at a time.
                    if (checkStopSword() && coroutineAllowed && isTurn)
                    {
                        StartCoroutine(turnSword());
                    }
                }
            }
            if(Input.GetKeyDown(KeyCode.C)){
                StartCoroutine(gather());
            }
        }
    }

    void FixedUpdate(){
        
    }

    IEnumerator gather(){
        isGather = true;
        isShot = false;
        // Drops the launch velocity so that it does not add to the scripted moves below.
        rb.velocity = new Vector3(0f,0f,0f);
        Vector3 targetPos;
        // Targets a point 4 units out on the side the player faces.
        if(playerScript.faceRight){
            targetPos = player.transform.position + new Vector3(4f, 0f, 0f);
        } else {
            targetPos = player.transform.position + new Vector3(-4f, 0f, 0f);
        }
        Vector3 difference = targetPos - transform.position;
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        // Subtracting 90 turns local +y, rather than +x, toward the target.
        transform.rotation = Quaternion.Euler(0, 0, rotationZ-90);
        yield return new WaitForSeconds(0.4f);
        burstPS.Play();
        t = 0;
        // Dashes for about 0.5 s. MoveTowards never overshoots, so the sword stays at the target
        // once it arrives.
        while(t<0.5f){
            t += Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, targetPos, swordSpeed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
        // Chained, not awaited. performSpin is what clears isGather at the end.
        StartCoroutine(performSpin(spinTime));
    }

    IEnumerator performSpin(float spinTime){
        bool clockwise = Random.value > 0.5f;
        t = 0f;
        while(t < spinTime){
            t += Time.deltaTime;
            spinPS.Play();
            if(clockwise){
                // Turns 2000 degrees per second, so a 0.02 s step turns the sword 40 degrees.
                transform.rotation = Quaternion.Euler(0f, 0f, transform.eulerAngles.z - 2000f * Time.deltaTime);
            } else {
                transform.rotation = Quaternion.Euler(0f, 0f, transform.eulerAngles.z + 2000f * Time.deltaTime);
            }
            yield return new WaitForFixedUpdate();
        }
        t = 0;
        burstPS.Play();
        // The integer Random.Range gives offsets from -10 to 9 units on each axis.
        Vector3 randomPos = new Vector3(transform.position.x + Random.Range(-10, 10), transform.position.y + Random.Range(-10, 10), transform.position.z);
        Vector3 difference = randomPos - transform.position;
        rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, rotationZ - 90);
        while(t < 0.3){
            t += Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, randomPos, swordSpeed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        // With isShot, isTurn and coroutineAllowed all set, the next Update starts turnSword
        // directly, without a new shootSword.
        enemy = findClosestEnemy();
        isShot = true;
        isTurn = true;
        coroutineAllowed = true;
        isGather = false;
    }

    void shootSword(Vector3 targetPos)
    {
        Vector3 difference = targetPos - transform.position;
        Vector2 direction = difference / difference.magnitude;
        direction.Normalize();
        rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, rotationZ - 90);
        turnDist = Random.Range(5, 7);
        clockwise = Random.value > 0.5f;
        burstPS.Play();
        rb.velocity = direction * swordSpeed;
        isShot = true;
        // Launch distance and launch position, which checkStopSword reads.
        startDistToTarg = difference.magnitude;
        startPos = transform.position;
    }

    bool checkStopSword()
    {
        if (isShot)
        {
            float distCur = (startPos - transform.position).magnitude;
            float distEnemy = (transform.position - enemy.transform.position).magnitude;
            // With a start distance of 8 and a turnDist of 6, the sword keeps flying until it has
            // covered more than 8 units and is more than 6 units from the enemy.
            if (distCur > startDistToTarg && distEnemy > turnDist)
            {
                rb.velocity = new Vector3(0f, 0f, 0f);
                isTurn = true;
            }

        }
        // Returns isTurn even when isShot is false. isTurn stays true until turnSword finishes.
        return isTurn;
    }

    void updateRoute()
    {
        float curAngle = transform.rotation.z;
        // Moves the route to the sword. Only children 2 and 3 are rewritten, and the turn
        // direction picks their layout.
        route.position = transform.position;
        if (clockwise)
        {
            route.GetChild(2).localPosition = new Vector3(-3.86f, -2.53f, 0f);
            route.GetChild(3).localPosition = new Vector3(-2.17f, 0.99f, 0f);
        }
        else
        {
            route.GetChild(2).localPosition = new Vector3(1.44f, -3.84f, 0f);
            route.GetChild(3).localPosition = new Vector3(2.57f, -0.39f, 0f);
        }
        if (curAngle < 0.7 && curAngle > -0.7)
        {
            // The route is rotated from rotationZ, the angle of the last launch.
            route.rotation = Quaternion.Euler(0f, 0f, rotationZ - 250f);
        }
        else
        {
            route.rotation = Quaternion.Euler(0f, 0f, rotationZ + 110f);
        }
    }

    IEnumerator turnSword(){
        coroutineAllowed = false;
        updateRoute();
        // The control points are read once, so the curve stays fixed for the whole turn.
        Vector2 p0 = route.GetChild(0).position;
        Vector2 p1 = route.GetChild(1).position;
        Vector2 p2 = route.GetChild(2).position;
        Vector2 p3 = route.GetChild(3).position;
        t = 0.0f;
        while (t < 1)
        {
            if(isGather){
                coroutineAllowed = true;
                isTurn = false;
                yield break;
            }
            // t advances by turnSpeed per second, so a turnSpeed of 2 finishes the curve in about
            // 0.5 s.
            t += Time.deltaTime * turnSpeed;
            // Cubic Bézier in Bernstein form: t = 0 gives p0 and t = 1 gives p3.
            Vector3 swordPos = (Mathf.Pow(1 - t, 3) * p0 +
                    3 * Mathf.Pow(1 - t, 2) * t * p1 +
                    3 * (1 - t) * Mathf.Pow(t, 2) * p2 +
                    Mathf.Pow(t, 3) * p3);
            transform.position = swordPos;
            if(clockwise){
                // Rotates 3.8 degrees per fixed step, not scaled by time.
                transform.rotation = Quaternion.Euler(0f, 0f, transform.eulerAngles.z - 3.8f);
            } else {
                transform.rotation = Quaternion.Euler(0f, 0f, transform.eulerAngles.z + 3.8f);
            }
            yield return new WaitForFixedUpdate();
        }
        
        isTurn = false;
        // Clearing isShot makes Update launch again at the held enemy on the next frame.
        isShot = false;
        coroutineAllowed = true;
        yield break;
    }

    GameObject findClosestEnemy()
    {
        float distance = Mathf.Infinity;
        GameObject closestEnemy = null;
        for(int i=0; i<enemies.Length; i++){
            // A destroyed enemy stays in the array as null and is skipped.
            if (enemies[i] == null)
                continue;
            Vector3 diff = (enemies[i].transform.position - transform.position);
            if (diff.magnitude < distance)
            {
                distance = diff.magnitude;
                closestEnemy = enemies[i];
            }
        }
        // Also returns null when the array is empty or every entry is null, because distance then
        // stays at infinity.
        if (distance > 20f)
            return null;
        return closestEnemy;
    }

    void crouchInvisibility()
    {
        Color c = this.GetComponent<SpriteRenderer>().color;
        // The sword's alpha follows the player's crouch: 0.4 while crouching, 1 otherwise.
        if(playerScript.crouch){
            c.a = 0.4f;
            this.GetComponent<SpriteRenderer>().color = c;
        } else {
            c.a = 1f;
            this.GetComponent<SpriteRenderer>().color = c;
        }
    }   
}
