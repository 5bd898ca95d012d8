/*
 * Creates 12 name labels under this object at startup, one for each index GameManager.getEnemy
 * uses, each linked to the shared ListName.
 */
using UnityEngine;

public class GenarateEnemyName : MonoBehaviour {

    private int limit = 12;

    [SerializeField]
    private GameObject EnemyNamePrefab;

    private void Awake()
    {
        Genarate();
    }

    void Genarate()
    {
        for (int i = 0; i < limit; i++)
        {
            GameObject newObj = GameObject.Instantiate(EnemyNamePrefab);
            newObj.transform.SetParent(transform);
            // Local scale is reset to 1 after parenting, since SetParent keeps world scale.
            newObj.transform.localScale = new Vector3(1, 1, 1);
            newObj.GetComponent<EnemyName>().listNameScr = gameObject.GetComponentInParent<ListName>();
        }
    }
}
