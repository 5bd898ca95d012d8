/*
 * Holds shared scene references and spawns a round: getEnemy pulls enemies from the pool, places
 * them on random target points, binds each to a name label and starts its movement. It also picks
 * random materials for balls and maps and replays pooled particle effects at given positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    private SceneController sceneController;

    public EnemyPool enemyPool;
    public GameObject enemyParent;

    public int numOfEnemy;

    public GameObject Player;

    public GameObject TargetController;

    public TargetPoint targetPoint;

    // ballEnemy material
    public Material[] enemyMat;

    public Material[] playerMat;
    Material[] mate;

    // name list
    public GameObject enemyName;

    [Header("Effect")]
    // effect
    public GameObject hitEffect;

    public GameObject speedUpEffect;

    public GameObject deadEffect;

    // random map
    public Material[] MatMap;

    List<int> listPointMat = new List<int>();

    // Use this for initialization
    void Awake()
    {
        InitVariable();
    }

    /// <summary>
    /// enemyPool is found among the children, replacing any value set in the inspector.
    /// </summary>
    void InitVariable()
    {
        sceneController = gameObject.GetComponentInParent<SceneController>();
        enemyPool = gameObject.GetComponentInChildren<EnemyPool>();
    }

    /// <summary>
    /// Picks a random child particle system of the hit effect, moves it to pos and plays it; no new
    /// objects are created.
    /// </summary>
    public void HitEffect(Vector3 pos)
    {
        int index = Random.Range(0, hitEffect.transform.childCount);
        GameObject hitParticle = hitEffect.transform.GetChild(index).gameObject;
        hitParticle.transform.localPosition = pos;
        hitParticle.GetComponent<ParticleSystem>().Play();
    }
	
	public void SpeedUp(Vector3 pos)
	{
		int index = Random.Range(0, speedUpEffect.transform.childCount);
        GameObject hitParticle = speedUpEffect.transform.GetChild(index).gameObject;
        hitParticle.transform.localPosition = pos;
        hitParticle.GetComponent<ParticleSystem>().Play();
    }

    // active dead for Enemy
    public void DeadEffect(Vector3 pos)
    {
        GameObject CoinObj = deadEffect.transform.GetChild(0).gameObject;
        for (int i = 0; i < CoinObj.transform.childCount; i++)
        {
            GameObject coin = CoinObj.transform.GetChild(i).gameObject;
            if (!coin.activeSelf)
            {
                coin.transform.position = pos;
                coin.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// Clears the point list, the material record and the used names so a new round can reuse them.
    /// Each enemy is positioned while still under the pool, reparented with its world position kept
    /// and bound to name label i, so there must be at least numOfEnemy labels and free pool
    /// entries. OnStartPlay is called only after all of this.
    /// </summary>
    public void getEnemy()
    {
        targetPoint.listPoint.Clear();
        listPointMat.Clear();
        gameObject.GetComponentInParent<ListName>().ClearName();
        for (int i = 0; i < numOfEnemy; i++)
        {
            GameObject enemi = enemyPool.getEnemy();
            enemi.transform.localPosition = targetPoint.getRandomTarget();
            enemi.transform.SetParent(enemyParent.transform);
            // enemy name for each enemy
            enemyName.transform.GetChild(i).GetComponent<EnemyName>().UpdateNameAndEnemyTarget(enemi.transform.GetChild(2));
            enemi.GetComponent<EnemyMovement>().OnStartPlay();
        }
    }

    public void KillAllEnemy()
    {
        enemyPool.KillAllEnemy();
    }

    /// <summary>
    /// Draws from the player materials half the time and from the enemy materials otherwise, then
    /// takes a random entry of the chosen array.
    /// </summary>
    public Material getRandomMaterialEnemy()
    {
        // random matrial 
        int matIndex = Random.Range(0, 2);
        if (matIndex == 1)
        {
            mate = playerMat;
        }
        else
        {
            mate = enemyMat;
        }
        // lay index cua mate do
        int MatConProb = Random.Range(0, mate.Length);
        
            return mate[MatConProb];
    }

    public Material RandomPlayerMaterial()
    {
        // random player material
        int playerProb = Random.Range(0, playerMat.Length);
        Material playerMaterial = playerMat[playerProb];
        return playerMaterial;
    }

    public Material RandomMapMaterial()
    {
        return MatMap[Random.Range(0, MatMap.Length)];
    }
}
