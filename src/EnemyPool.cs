/*
 * Preallocates a fixed set of enemy objects and moves them between a free list and an in-use list
 * instead of instantiating and destroying them during play. Free enemies are inactive, kinematic,
 * parked at one fixed position and parented to the pool; handing one out reverses this.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyPool : MonoBehaviour
{
    [SerializeField]
    private GameObject enemyPrefab;

    public List<GameObject> listEnemy = new List<GameObject>();

    /// <summary>
    /// Number of enemies created up front; the pool never grows.
    /// </summary>
    private int limit = 20;

    public List<GameObject> listUsed = new List<GameObject>();

    /// <summary>
    /// Parking position for inactive enemies.
    /// </summary>
    Vector3 originPos = new Vector3(-100, -100, -100);
    // Use this for initialization
    void Awake()
    {
        GenarateEnemy();
    }

    void GenarateEnemy()
    {
        for (int i = 0; i < limit; i++)
        {
            GameObject newObj = GameObject.Instantiate(enemyPrefab);
            newObj.GetComponent<Rigidbody>().isKinematic = true;
            newObj.transform.localPosition = originPos;

            listEnemy.Add(newObj);
            newObj.transform.SetParent(transform);
            newObj.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the first free enemy; the free list must not be empty, since indexing an empty list
    /// throws. Activating it runs its OnEnable resets.
    /// </summary>
    public GameObject getEnemy()
    {
        GameObject enemy = listEnemy[0];
        enemy.GetComponent<Rigidbody>().isKinematic = false;
        listUsed.Add(enemy);
        listEnemy.Remove(enemy);
        enemy.SetActive(true);
        return enemy;
    }
    public void KillEnemy(GameObject enemy)
    {
        listUsed.Remove(enemy);
        listEnemy.Add(enemy);
        enemy.SetActive(false);
        enemy.transform.localScale = new Vector3(1, 1, 1);
        enemy.transform.localPosition = originPos;
        enemy.GetComponent<Rigidbody>().isKinematic = true;
        enemy.transform.SetParent(transform);
    }

    /// <summary>
    /// Walks the list without removing entries inside the loop, so indices stay valid, then empties
    /// it once at the end.
    /// </summary>
    public void KillAllEnemy()
    {
        for (int i = 0; i < listUsed.Count; i++)
        {
            GameObject n = listUsed[i];
            n.transform.localScale = new Vector3(1, 1, 1);
            listEnemy.Add(n);
            n.SetActive(false);

            n.transform.localPosition = originPos;
            n.GetComponent<Rigidbody>().isKinematic = true;
            n.transform.SetParent(transform);
        }
        listUsed.Clear();
    }
}
