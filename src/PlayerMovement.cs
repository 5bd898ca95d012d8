/*
 * Drives the player's ball each frame. A touch drag sets its heading relative to the camera,
 * Update pushes it forward at a constant speed, and a collision with an Enemy switches it into a
 * timed knockback state before it returns to normal. It reads shared round state (isPLay,
 * isGameOver, isWin) from the parent SceneController and its stats from its own Infomation
 * component. A fall over a destroyenemy surface is reported back through SceneController.GameOver.
 * Hit and death effects, sounds and the random skin come from parent GameManager and
 * AudioController components.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{

    /// <summary>
    /// NORMAL drives forward under drag control; HITTED applies knockback until timeDown seconds
    /// have passed.
    /// </summary>
    private enum PlayerState { NORMAL, HITTED };

    private Rigidbody rig;
    public Transform ballModel;
    
    private PlayerState playerState;
    private Vector3 hitDirection;
    /// <summary>
    /// Seconds spent in the current HITTED state; reset to 0 on each enemy hit.
    /// </summary>
    private float hittedTime;

    private SceneController sceneController;
    private Infomation myInformation;
    private GameObject lastEnemy;
    /// <summary>
    /// Copied from the enemy's atackPower at collision and used as the knockback strength.
    /// </summary>
    private float enemyPower;

    private GameManager gameManager;
    private AudioController audioController;

    [SerializeField] private MeshRenderer catMesh;
    [SerializeField] private GameObject crown;

    private void Awake()
    {
        InitVarible();
    }

    private void InitVarible()
    {
        rig = GetComponent<Rigidbody>();
        playerState = PlayerState.NORMAL;
        // These use GetComponentInParent, so the player must sit under the objects carrying
        // SceneController, GameManager and AudioController.
        sceneController = GetComponentInParent<SceneController>();
        myInformation = GetComponent<Infomation>();
        gameManager = GetComponentInParent<GameManager>();
        audioController = GetComponentInParent<AudioController>();
    }

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDestroy, so the static EasyTouch event stops calling
        // into a destroyed player.
        HedgehogTeam.EasyTouch.EasyTouch.On_Drag += On_Drag;
    }

    public void On_Drag(HedgehogTeam.EasyTouch.Gesture gesture)
    {
        Vector2 offsetPosition = gesture.position - gesture.startPosition;
        // Atan2(x, y) measures the drag angle clockwise from screen up, and adding the camera yaw
        // makes the heading camera-relative. Example: dragging straight right, offset (10, 0),
        // gives 90 degrees, so with camera yaw 0 the ball faces world +X. Dragging up, offset (0,
        // 10), gives 0 and faces the camera's forward.
        float roY = Mathf.Atan2(offsetPosition.x, offsetPosition.y) * Mathf.Rad2Deg + Camera.main.transform.eulerAngles.y;
        transform.rotation = Quaternion.Euler(Vector3.up * roY);
    }

    private void OnDestroy()
    {
        HedgehogTeam.EasyTouch.EasyTouch.On_Drag -= On_Drag;
    }

    private void Start()
    {
        RandomMaterial();
    }

    private void RandomMaterial()
    {
        catMesh.sharedMaterial = gameManager.RandomPlayerMaterial();
    }

    private void Update()
    {
        MoveOnDirection();
        DetectGameOver();
        // Spins the crown 2 degrees around its local Z axis each frame while it is shown.
        if(crown.activeSelf)
        {
            crown.transform.Rotate(new Vector3(0, 0, 2));
        }
    }

    private void MoveOnDirection()
    {
        if (!sceneController.isPLay || sceneController.isGameOver)
        {
            // Stops horizontal motion but keeps the Y velocity, so gravity still acts before play
            // starts and after a loss.
            rig.velocity = new Vector3(0, rig.velocity.y, 0);
            return;
        }
            
        if (playerState == PlayerState.NORMAL)
        {
            Vector3 velocity = transform.TransformDirection(Vector3.forward) * myInformation.normalSpeed;
            rig.velocity = new Vector3(velocity.x, rig.velocity.y, velocity.z);
        }
        else
        {
            // With the skill active the ball ignores knockback and keeps driving forward.
            // hittedTime does not advance meanwhile, so the knockback resumes where it left off
            // once the skill ends.
            if(myInformation.activeSkill)
            {
                Vector3 velocity = transform.TransformDirection(Vector3.forward) * myInformation.normalSpeed;
                rig.velocity = new Vector3(velocity.x, rig.velocity.y, velocity.z);
            }
            else
                OnHittedTime(); 
        }
            
    }
    //--------------------------------------------- Detect Game Over-----------------------------------
    private void Gameover()
    {
        myInformation.isDead = true;
    }

    private void DetectGameOver()
    {
        RaycastHit hit;
        
        // Casts 20 units straight down from the ball. Being over a destroyenemy-tagged collider
        // ends the game unless the level is already won.
        if (Physics.Raycast(transform.localPosition, Vector3.down, out hit, 20) && hit.collider.tag == "destroyenemy" && !sceneController.isWin)
        {
            Gameover();
            sceneController.GameOver();
        }
    }

    // ---------------------------- Keep Hitted Move ------------------------------
    private void OnHittedTime()
    {
        hittedTime += Time.deltaTime;

        // The state returns to NORMAL here, but the knockback below still applies for this last
        // frame.
        if (hittedTime >= myInformation.timeDown)
        {
            playerState = PlayerState.NORMAL;
        }

        // Pushes away from the enemy with strength enemyPower minus inertiaPower. For example,
        // power 10 and inertia 4 give speed 6 away from it, and an inertia above the power turns
        // the push toward the enemy.
        Vector3 velocity = -hitDirection * (enemyPower - myInformation.inertiaPower);
        // Moves halfway from the current velocity to the knockback velocity each frame, keeping Y
        // for gravity.
        rig.velocity = Vector3.Lerp(rig.velocity, new Vector3(velocity.x, rig.velocity.y, velocity.z), 0.5f);
    }

    // ---------------------------- Detect Collider-----------------------------------
    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Enemy")
        {
            lastEnemy = col.gameObject;
            // Points from the player to the enemy; OnHittedTime negates it so the push goes away
            // from the enemy.
            hitDirection = col.transform.position - transform.position;
            hitDirection = Vector3.Normalize(hitDirection);
            playerState = PlayerState.HITTED;
            hittedTime = 0;
            enemyPower = lastEnemy.GetComponent<Infomation>().atackPower;
            // Clears the Infomation timeActiveSkill counter on every enemy hit.
            myInformation.timeActiveSkill = 0;

            // The effect spawns at the first contact point of the collision.
            Vector3 effectPos = col.contacts[0].point;
            gameManager.HitEffect(effectPos);
            audioController.PlayOneHit(0);
        } else if (col.gameObject.tag == "destroyenemy")
        {
            // Touching a destroyenemy collider deactivates the player, which also stops its Update
            // and therefore its raycast checks.
            this.gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.tag == "dead")
        {
            // Only plays the death effect at the player's local position; no game state changes
            // here.
            gameManager.DeadEffect(this.transform.localPosition);
        }
    }

}
