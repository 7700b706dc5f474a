/*
 * Keeps a unit trailing its owner, killing it after a second inside a wall, beyond 20 units from
 * the owner, or off-screen while the game runs. Init must run first, because every frame reads
 * owner. Trigger callbacks set inWall, and Update counts wall time down and sets the warning
 * colour and effect. Kill hides the body at once and the whole object one second later.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class SwarmMember : MonoBehaviour
{
    BasePlayerController owner;

    public GameObject memberBody;
    public GameObject explosionEffect;


    float collisionTimeRemaining;

    float speed = 10f; 
    float maxDistanceFromOwner = 20f;
    float maxCollisionTime = 1f;

    public bool inWall;
    public bool isDead;

    public void Init(BasePlayerController owner)
    {
        this.owner = owner;
        // Random.value lies in 0 to 1, so the offset is 0 to 5 units on x and y, never left of or
        // below the owner.
        transform.position = owner.transform.position + new Vector3(Random.value, Random.value) * 5f;

        collisionTimeRemaining = maxCollisionTime;

        inWall = false;
        isDead = false;

        gameObject.SetActive(true);
        memberBody.SetActive(true);

        explosionEffect.SetActive(false);
    }

    public void Kill()
    {
        // Update keeps calling Kill after death, so this guard stops Hide being scheduled again.
        if (isDead)
        {
            return;
        }

        // Zero here makes the colour ratio 0 while the unit is dead.
        collisionTimeRemaining = 0f;

        isDead = true;

        memberBody.SetActive(false);

        // The object stays active for one more second, so the explosion effect shown by Update
        // stays visible.
        Invoke("Hide", 1f);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        // To prevent jittering we need to use a Rigidbody move which is combined with Time.fixedDeltaTime

        Vector2 ownerPosition = new Vector2(owner.transform.position.x, owner.transform.position.y);

        GetComponent<Rigidbody2D>().MovePosition(Vector2.MoveTowards(GetComponent<Rigidbody2D>().position, ownerPosition, speed * Time.fixedDeltaTime));
    }

    void Update()
    {
        if (inWall)
        {
            // Time spent in walls is never refilled except by Init.
            collisionTimeRemaining -= Time.deltaTime;

            if (collisionTimeRemaining <= 0f)
            {
                Kill();
            }
        }

        // Die if too far away from owner

        // instead of distance,  compare Squared distance to squared distance (squared distance removes the sqrt from distance calc)

        float distanceSqrd = Vector3.SqrMagnitude(transform.position - owner.transform.position);

        // With the limit of 20 the threshold is 400, so a distance of 21 gives 441 and kills.
        if (distanceSqrd > maxDistanceFromOwner * maxDistanceFromOwner)
        {
            Kill();
        }

        // The ratio falls from 1 to 0 as wall time runs out, and is 0.5 with half a second left.
        memberBody.GetComponent<Renderer>().material.color = Colorx.Slerp(Color.red, Color.green, collisionTimeRemaining / maxCollisionTime);

        // Rotation

        Vector3 rotation = transform.localEulerAngles;
        // LerpAngle wraps around 360, so turning from 350 toward 10 moves to 352.
        rotation.z = Mathf.LerpAngle(transform.localEulerAngles.z, owner.transform.localEulerAngles.z, 0.1f);
        transform.localEulerAngles = rotation;

        explosionEffect.SetActive(inWall || isDead);
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("wall"))
        {
            inWall = true;
        }
        else
        {
            Pickup pickup = other.GetComponent<Pickup>();

            if (pickup)
            {
                pickup.Consume(owner);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("wall"))
        {
            inWall = false;
        }
    }

    void OnBecameInvisible()
    {
        // This ignores culling in other game states, so hiding units outside play does not kill
        // them.
        if (BasePlayerController.gameState == BasePlayerController.GameStateType.Running)
        {
            Kill();
        }
    }
}
