/*
 * Drives one pooled AI ball: each frame it steers toward either a random map point or another ball
 * along a NavMesh path, moving the Rigidbody instead of letting the NavMeshAgent move the
 * transform. GameManager.getEnemy activates the object, so OnEnable grabs components and resets
 * counters, and then calls OnStartPlay, which has to run before the first Update because Update
 * reads the scene controller and stats it assigns. A coroutine rerolls the strategy every 0.5–2 s.
 * Hits from other balls start a timed knockback, and touching a 'destroyenemy' collider returns
 * the ball to the pool and grows the last ball that hit it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyMovement : MonoBehaviour
{
	/// <summary>
	/// World point the path is computed toward; StartStrategyPoint sets it, and under STRATEGY_OBJ
	/// it is copied from objTarget's position every frame.
	/// </summary>
	private Vector3 target;
    /// <summary>
    /// Ball being chased under STRATEGY_OBJ; cleared on each enable so a reused pooled object does
    /// not keep the previous round's target.
    /// </summary>
    public GameObject objTarget;

    /// <summary>
    /// Second corner of the latest complete path, the first waypoint after the current position;
    /// the ball turns toward it and the debug line ends at it.
    /// </summary>
    public Vector3 nextPoint;

    /// <summary>
    /// Path buffer reused by CalculatePath every frame instead of allocating a new one.
    /// </summary>
    public NavMeshPath path;
    public NavMeshAgent navMeshAgent;
	private GameManager gameManager;
	private Transform myTransform;
	private Rigidbody myRigidbody;
	private PlayerMovement playerMovement;

	/// <summary>
	/// Skill cooldown in seconds, counting down from 10; the skill can fire only once it reaches
	/// zero, and EnemyName reads it to fill the cooldown bar.
	/// </summary>
	[Header("Info Techinal")]
	public float lastTimeActiveSkill = 10f;
	// contansInfo
	private float lastHitPower;
	/// <summary>
	/// Seconds spent in the current knockback, compared against Infomation.timeDown.
	/// </summary>
	private float hittedTime;
	private float distanceToactiveSkill;
	/// <summary>
	/// Unit vector from this ball toward the ball that hit it; the knockback pushes along its
	/// negative.
	/// </summary>
	private Vector3 hitDirection;
	private Infomation myInfomation;

	public Strategy strategy;

	private EnemyState enemyState;
	

	/// <summary>
	/// Seconds the strategy coroutine waits before the next reroll; each RandomStrategy call sets a
	/// fresh value between 0.5 and 2.
	/// </summary>
	private float timeChangeDirecton = 5f;

	private float speedRotate = 5f;

	/// <summary>
	/// Most recent ball that collided with this one, credited with growth if this ball is
	/// destroyed; forgotten once deleteLashitObject runs out.
	/// </summary>
	private GameObject lastHitObject;

	private SceneController sceneController;

	[SerializeField]
	MeshRenderer enemyMesh;

	/// <summary>
	/// Countdown after which lastHitObject is forgotten: 2 s on enable and 2.5 s after each hit, so
	/// only a recent hitter gets credit.
	/// </summary>
	private float deleteLashitObject = 2f;

	/// <summary>
	/// Set to the instance id in OnStartPlay.
	/// </summary>
	public string test;

	/// <summary>
	/// Set when the skill conditions are met; ActiveSkill consumes and clears it in the same frame.
	/// </summary>
	public bool activeSkill;

	private AudioController audi;

	/// <summary>
	/// True when a NavMesh raycast to objTarget is interrupted, which sends the ball back to a
	/// random point.
	/// </summary>
	private bool blocked;

	private NavMeshHit navMeshHit;

	/// <summary>
	/// POINT wanders to random map points; OBJ chases another ball or the player.
	/// </summary>
	public enum Strategy 
	{ 
		STRATEGY_POINT,STRATEGY_OBJ
	}
	
	/// <summary>
	/// HITTED means a knockback is running and path steering is suspended.
	/// </summary>
	enum EnemyState
	{
		NORMAL,HITTED
	}

    /// <summary>
    /// Pooled objects are re-enabled between rounds, so per-round counters and references are reset
    /// here before OnStartPlay runs.
    /// </summary>
    private void OnEnable()
    {
        lastTimeActiveSkill = 10f;
		path = new NavMeshPath();
		navMeshAgent = gameObject.GetComponent<NavMeshAgent>();

		myRigidbody = gameObject.GetComponent<Rigidbody>();
		gameManager = gameObject.GetComponentInParent<GameManager>();
		audi = gameObject.GetComponentInParent<AudioController>();
		deleteLashitObject = 2f;
		objTarget = null;
		lastHitObject = null;

		timeChangeDirecton = 5f;
    }

    /// <summary>
    /// ResetPath is only valid while the agent sits on a NavMesh, hence the guard; the agent is
    /// then disabled so the inactive pooled object can be moved freely.
    /// </summary>
    private void OnDisable()
    {
		if (navMeshAgent.isOnNavMesh)
		{
			navMeshAgent.ResetPath();
			navMeshAgent.isStopped = true;
		}
        navMeshAgent.enabled = false;
		enemyState = EnemyState.NORMAL;
		strategy = Strategy.STRATEGY_POINT;
		path.ClearCorners();
    }

    /// <summary>
    /// updatePosition is turned off so the agent only computes paths while the Rigidbody does the
    /// moving; MoveDirection pushes the transform position back into the agent every frame.
    /// </summary>
    public void OnStartPlay()
	{
		navMeshAgent.enabled = true;
		navMeshAgent.updatePosition = false;
		myInfomation = gameObject.GetComponent<Infomation>();
		
		myTransform = gameObject.GetComponent<Transform>();
		enemyState = EnemyState.NORMAL;
		
        StartCoroutine(RandomStrategyCor(timeChangeDirecton));
		
		playerMovement = gameManager.Player.GetComponent<PlayerMovement>();
		
		sceneController = gameObject.GetComponentInParent<SceneController>();
		
		RandomMaterial();
		
		test = gameObject.GetInstanceID().ToString();
		
	}

	void RandomMaterial()
	{
		enemyMesh.sharedMaterial = gameManager.getRandomMaterialEnemy();
	}

	/// <summary>
	/// The ground check runs every frame; steering, the hitter timer and the skill run only while
	/// the scene is in play or demo mode.
	/// </summary>
	private void Update()
    {
		DetectOnNavMesh();
		if (sceneController.isPLay || sceneController.isDemo)
		{
			MoveDirection();
			DeleteLastHitObject();
			ActiveSkill();
		}  
	}

	/// <summary>
	/// After the 10 s cooldown, under STRATEGY_OBJ the skill is tried with a 1 in 150 chance per
	/// frame, or every frame when the target is tagged ballPlayer. It fires only if a forward ray
	/// hits layer 8 or 9 and the target is more than 1 and at most 3 units away, e.g. it fires at
	/// 2.5 units but not at 0.8.
	/// </summary>
	private void ActiveSkill()
	{
		lastTimeActiveSkill -= Time.deltaTime;
		if (lastTimeActiveSkill > 0f)
		{
			return;
		}
		if (strategy == Strategy.STRATEGY_OBJ) 
		{
			int randomActiveSkill = Random.Range(0, 150);

			if (objTarget.CompareTag("ballPlayer"))
			{
				randomActiveSkill = 0;
			}

			if (randomActiveSkill == 0 && DetectOnHit())
			{
				distanceToactiveSkill = (myTransform.localPosition - objTarget.transform.localPosition).magnitude;

				if (distanceToactiveSkill <= 3f && distanceToactiveSkill > 1f)
				{
					activeSkill = true;
				}

			}
		}
		// Firing boosts the stats in Infomation and disables the agent, so MoveDirection drives
		// the ball straight along its facing at the boosted speed; the agent is turned back on
		// only when a later knockback ends.
		if (activeSkill)
		{
			myInfomation.SkillActive();
			activeSkill = false;
			navMeshAgent.enabled = false;
			lastTimeActiveSkill = 10f;
		}
		
	}

    /// <summary>
    /// The timer keeps running below zero and is only restarted by a new hit.
    /// </summary>
    private void DeleteLastHitObject()
	{
		deleteLashitObject -= Time.deltaTime;
		if (deleteLashitObject < 0f)
		{
			lastHitObject = null;
		}
	}

	private void MoveDirection()
	{
		// When the ball is dead or has fallen below y = -1, the agent is switched off and steering
		// stops, leaving the ball to physics.
		if (myInfomation.isDead || myTransform.localPosition.y < -1f)
		{
			if (navMeshAgent.isActiveAndEnabled)
			{
				navMeshAgent.enabled = false;
			}
			
			return;
		}
		if (enemyState == EnemyState.HITTED)
		{
			
			ChangeVelocityByHitted();
			return;
		}
		// Coming within 2 units of a wander point rerolls the strategy at once instead of waiting
		// for the coroutine.
		if (strategy == Strategy.STRATEGY_POINT)
		{
			Vector3 myPos = myTransform.localPosition;
			float d = (myPos - target).magnitude;
			if (d < 2f)
			{
				RandomStrategy();
			}
		}

		if (strategy == Strategy.STRATEGY_OBJ)
		{
			// NavMesh.Raycast returns true when the straight line to the target is interrupted on
			// the walkable mesh, meaning no direct run is possible.
			blocked = objTarget != null && NavMesh.Raycast(transform.position, objTarget.transform.position, out navMeshHit, NavMesh.AllAreas);
			if (blocked && !myInfomation.isDead)
			{
				StartStrategyPoint();
				return;
			}

			// A missing or dead target drops back to a random point; a target that is only
			// inactive skips this frame, so the current velocity carries on until the next timed
			// reroll.
			if (objTarget == null || objTarget.GetComponent<Infomation>().isDead || !objTarget.activeSelf)
			{
				if (objTarget == null || objTarget.GetComponent<Infomation>().isDead || blocked)
				{
					StartStrategyPoint();
				}
				return;
			}
			target = objTarget.transform.position;
			
		}

		// With the agent active, the path is recalculated every frame and the agent's simulated
		// position is resynced to the transform, since updatePosition is off.
		if (navMeshAgent.isActiveAndEnabled)
		{
			navMeshAgent.CalculatePath(target, path);
			navMeshAgent.nextPosition = myTransform.localPosition;
			// corners[0] is the current position, so a usable path needs at least two corners. The
			// look point is flattened to the ball's own height so it only yaws, and a Lerp factor
			// of 1 sets the velocity to exactly forward times normalSpeed.
			if (path.status == NavMeshPathStatus.PathComplete && path.corners.Length > 1)
			{
				nextPoint = path.corners[1];
				Vector3 lookatTarget = new Vector3(nextPoint.x, myTransform.localPosition.y, nextPoint.z);

				Quaternion targetRotation = Quaternion.LookRotation(lookatTarget - myTransform.localPosition);
				myTransform.localRotation = Quaternion.Slerp(myTransform.localRotation, targetRotation, speedRotate * Time.deltaTime);
				myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, myTransform.forward * myInfomation.normalSpeed, 1f);
			}
		}
		else if (!navMeshAgent.isActiveAndEnabled)
		{
			// While the agent is off, as after a skill fires, the ball keeps driving along its
			// current facing with no path.
			myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, myTransform.forward * myInfomation.normalSpeed, 1f);
		}
        Debug.DrawLine(myTransform.localPosition, nextPoint, (strategy==Strategy.STRATEGY_POINT) ? Color.green : Color.red);
	}

	/// <summary>
	/// Moves the velocity halfway toward v on each call.
	/// </summary>
	void ChangeVelocitySmooth(Vector3 v)
	{
		myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, v, 0.5f);
	}

	/// <summary>
	/// Accumulates knockback time until Infomation.timeDown (0.4 s by default), then returns to
	/// NORMAL and re-enables the agent for a live ball. The push points away from the hitter, at
	/// full attack power if the hitter's skill is active and otherwise reduced by this ball's
	/// inertia, e.g. 5 - 3 = 2; vertical velocity is zeroed. With the default timeDown,
	/// lastHitObject is still set here because its 2.5 s forget timer outlasts the knockback.
	/// </summary>
	void ChangeVelocityByHitted()
	{
		if (enemyState == EnemyState.HITTED)
		{
			hittedTime += Time.deltaTime;
			if (hittedTime >= myInfomation.timeDown)
			{
				enemyState = EnemyState.NORMAL;
				if (!myInfomation.isDead)
				{
					navMeshAgent.enabled = true;
				}			
			}
			Vector3 veloc = Vector3.zero;
			if (lastHitObject.GetComponent<Infomation>().activeSkill)
			{
				veloc = -hitDirection * lastHitPower;
			}
			else
			{
				veloc = -hitDirection * (lastHitPower - myInfomation.inertiaPower);
			}
			myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, new Vector3(veloc.x, 0f, veloc.z), 1f);
		}
		
	}

	/// <summary>
	/// Rerolls the strategy, then waits the interval that reroll just chose, and repeats until the
	/// ball is dead.
	/// </summary>
	IEnumerator RandomStrategyCor(float time)
	{
		while(!myInfomation.isDead)
		{
			// lay ngau nhien 1 strategy
			RandomStrategy();

			// delay de doi strategy
			yield return new WaitForSeconds(timeChangeDirecton);
		}
	}

	/// <summary>
	/// Picks wander when a roll from 0 to 99 falls below 50 - (12 - enemies in use) × 20/11 and
	/// chase otherwise: 12 enemies give 50%, 6 give about 40% and 1 gives 30%. It then draws the
	/// next reroll interval of 0.5–2 s.
	/// </summary>
	void RandomStrategy()
	{
		if (myInfomation.isDead)
		{
			return;
		}
		int gamemodeRandom = Random.Range(0, 100);
		// lay so luong truyen vao
		int countEnemy = gameManager.enemyPool.listUsed.Count;

		float percentForStrategyPoint = 50f;
		if (countEnemy == 12)
		{
			percentForStrategyPoint = 50f;
		}
		else
		{
			percentForStrategyPoint = 50 - (12 - countEnemy) * 20 / 11f;
		}

		if (gamemodeRandom < percentForStrategyPoint)
		{
			StartStrategyPoint();
		}
		else
		{
			StartStrategyObj();
		}
		timeChangeDirecton = Random.Range(0.5f, 2f);
	}

	/// <summary>
	/// Takes a new wander point from the shared target points and also clears blocked.
	/// </summary>
	void StartStrategyPoint()
	{
		strategy = Strategy.STRATEGY_POINT;
		// lay random point random
		target = gameManager.targetPoint.getRandomGotarget();
		blocked = false;
	}

	/// <summary>
	/// Loops until it picks a ball other than this one: a random entry of the pool's used list, or
	/// the player when that entry is dead or this is the only enemy in use. A dead ball leaves the
	/// loop without choosing.
	/// </summary>
	void StartStrategyObj()
	{
		while (!myInfomation.isDead)
		{
			// random target
			int randomP = Random.Range(0, 10);
			randomP = 5;
			if (randomP < 3)
			{
				objTarget = gameManager.Player;
				break;
			}
			GameObject lastTarget = objTarget;
			if (gameManager.enemyPool.listUsed.Count > 1)
			{
				objTarget = gameManager.enemyPool.listUsed[Random.Range(0, gameManager.enemyPool.listUsed.Count)];
				// just target live entity
				if (objTarget.GetComponent<Infomation>().isDead)
				{
					objTarget = gameManager.Player;
				}
			}
			else
			{
				objTarget = gameManager.Player;
			}
			if (objTarget != gameObject)
			{
				break;
			}
		}
		
		strategy = Strategy.STRATEGY_OBJ;
	}

	/// <summary>
	/// Contact with another ball starts a knockback and plays a hit particle at the first contact
	/// point. A 'destroyenemy' collider returns this ball to the pool first and then credits the
	/// last hitter; this still works while inactive because lastHitObject is only cleared on the
	/// next enable.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		// if hit with player or enemy
		if (col.gameObject.CompareTag("ballPlayer")
			|| col.gameObject.CompareTag("Enemy") )
		{
			HandelOnCollision(col);
			// spawn enemy or hit effect
			Vector3 posHit = col.contacts[0].point;
			gameManager.HitEffect(posHit);
			return;
		}

		if (col.gameObject.CompareTag("destroyenemy"))
		{
			gameManager.enemyPool.KillEnemy(gameObject);
			IncreasingStrong();
		}

	}

	/// <summary>
	/// Entering a trigger tagged 'dead' spawns a coin at this ball's position.
	/// </summary>
	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("dead"))
		{
			gameManager.DeadEffect(myTransform.localPosition);
		}
	}

	/// <summary>
	/// True whenever a forward ray of unlimited length hits anything on layers 8 or 9; the black
	/// debug ray is drawn only on a miss.
	/// </summary>
	bool DetectOnHit()
	{
		Ray ray = new Ray(myTransform.position,myTransform.forward);
		RaycastHit hit;
		if (Physics.Raycast(ray,out hit,Mathf.Infinity,1 << 8 | 1 << 9))
		{
			if (hit.collider != null)
			{
				return true;
			}
			return true;
		}
		Debug.DrawRay(myTransform.position, myTransform.forward, Color.black);
		return false;
	}

	/// <summary>
	/// Casts straight down against layer 8 every frame; standing above a collider tagged 'dead'
	/// marks this ball dead, which stops steering and ends the strategy coroutine at its next
	/// check.
	/// </summary>
	void DetectOnNavMesh()
	{
		RaycastHit hit;
		if (Physics.Raycast(myTransform.localPosition, Vector3.down, out hit,Mathf.Infinity,1<<8))
		{
			if (hit.collider.CompareTag("dead"))
			{
				OnDeadCol(hit.collider);
			}
		}
	}

	/// <summary>
	/// hitDirection points from this ball to the one that hit it. The agent is turned off for the
	/// knockback, and the hitter's attack power is captured at the moment of the hit.
	/// </summary>
	void HandelOnCollision(Collision col)
	{
		// if hit player or enemy change state and direction
		hitDirection = col.transform.localPosition - gameObject.transform.localPosition;
		hitDirection = Vector3.Normalize(hitDirection);
		hittedTime = 0f;
		// assign last hit object
		lastHitObject = col.gameObject;
		deleteLashitObject = 2.5f;

		// neu hit, tat nav mesh
		navMeshAgent.enabled = false;

		enemyState = EnemyState.HITTED;
		lastHitPower = lastHitObject.GetComponent<Infomation>().atackPower;
	}

	/// <summary>
	/// Sets the dead flag; the message is printed only when no recent hitter is recorded.
	/// </summary>
	void OnDeadCol(Collider col)
	{
		// dead here
		myInfomation.isDead = true;
		
		if (lastHitObject == null)
		{
			print(gameObject.GetInstanceID() + " Enemy kill Itself");
		}
		
	}

	/// <summary>
	/// The last hitter absorbs this ball's size, e.g. 0.25 + 0.25 = 0.5, and UpdateInformation
	/// rescales it, raises its stats and counts a kill. Nothing happens if no hitter was recorded
	/// in the last 2–2.5 s. When the hitter is the player, the camera field of view is set and a
	/// hit sound plays.
	/// </summary>
	void IncreasingStrong()
	{
		if (lastHitObject == null)
		{
			return;
		}
		float changePlus;
		Infomation lastOjectInfo = lastHitObject.GetComponent<Infomation>();
		
		changePlus = lastOjectInfo.size;
		changePlus += gameObject.GetComponent<Infomation>().size;
		// update new size for the last hitter
		lastOjectInfo.size = changePlus;

		// update size for last hit object
		lastHitObject.GetComponent<Infomation>().UpdateInformation(changePlus);

		// khi thang bi dieu khien
		if (lastHitObject.CompareTag("ballPlayer"))
		{
			float indexNew = changePlus / 0.25f;
			// move camera
			float fieldOfView = 40f + 0f * indexNew;
			Camera.main.GetComponent<CameraController>().SetFieldOfView(fieldOfView);
			audi.PlayOneHit(3);
		}
		
	}

	/// <summary>
	/// Tries up to 30 random points within range of center and accepts the first one lying within 1
	/// unit of the NavMesh; after 30 misses it returns false with Vector3.zero.
	/// </summary>
	bool RandomPoint(Vector3 center, float range, out Vector3 result)
	{
		for (int i = 0; i < 30; i++)
		{
			Vector3 randomPoint = center + Random.insideUnitSphere * range;
			
			NavMeshHit hit;
			if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas))
			{
				result = hit.position;
				return true;
			}
		}
		result = Vector3.zero;
		return false;
	}
}
