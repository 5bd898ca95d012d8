/*
 * Sets up and shrinks the play area. GetRandomMap shows one random map, gives it a random material
 * and bakes the NavMesh. ActiveScale then starts shrinking that map in FixedUpdate, while Update
 * refreshes the NavMesh data every 50 frames until the map reaches its final size.
 */
using UnityEngine;
using UnityEngine.AI;

public class GroundController : MonoBehaviour
{
    public NavMeshSurface navMeshSurface;

    int count = 100;

    public GameObject MapGround;
    public Transform[] Map;

    [SerializeField]
    private Transform MapPlay;

    public GameObject AllPoint;

    private Vector3 finalSize;
    /// <summary>
    /// Shrink per physics step on x and z; going from 10 down to 4 takes 4000 steps, or 80 s at a
    /// 0.02 s fixed step.
    /// </summary>
    private Vector3 reduceSize = new Vector3(0.0015f, 0f, 0.0015f);

    private bool needScale;

    [SerializeField]
    private SceneController sceneController;
    public GameObject point;

    /// <summary>
    /// Index of the previous map, so the next draw can differ from it.
    /// </summary>
    int lastMap = -1;

    // Use this for initialization
    void Start()
    {
    }

    public void GetRandomMap()
    {
        AllPoint.transform.SetParent(point.transform);
        AllPoint.transform.localPosition = new Vector3(0, 0, 0);
        AllPoint.transform.localScale = new Vector3(10, 1, 10);
        int mapIndex = Random.Range(0, Map.Length);
        // Redraws until the index differs from the last map, but only when more than one map
        // exists; the MapGround child with the same index is shown and all others are hidden.
        while (mapIndex == lastMap && Map.Length > 1)
        {
            mapIndex = Random.Range(0, Map.Length);
        }
        lastMap = mapIndex;
        for (int i = 0; i < MapGround.transform.childCount; i++)
        {
            if (i == mapIndex)
            {
                MapGround.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                MapGround.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        MapPlay = Map[mapIndex];
        sceneController.indexMap = mapIndex;

        MapPlay.transform.localScale = new Vector3(10, MapPlay.transform.localScale.y, 10);
        MapPlay.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = gameObject.GetComponent<GameManager>().RandomMapMaterial();
        finalSize = new Vector3(4, MapPlay.transform.localScale.y, 4);
        // The NavMesh is rebuilt after the chosen map is scaled and shown, so paths match it.
        navMeshSurface.BuildNavMesh();
    }
    /// <summary>
    /// Reparents AllPoint under the map so the points shrink along with it, and shows only the
    /// point set for the current map index.
    /// </summary>
    public void ActiveScale()
    {
        AllPoint.transform.SetParent(MapPlay.transform);
        
        for (int i = 0; i < AllPoint.transform.GetChild(1).childCount; i++)
        {
            if (i == sceneController.indexMap)
            {
                AllPoint.transform.GetChild(1).GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                AllPoint.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
        }
        needScale = true;
    }

    /// <summary>
    /// Shrinking pauses while the round is won; once x reaches 4, the scale snaps to finalSize and
    /// shrinking ends.
    /// </summary>
    private void FixedUpdate()
    {
        if (!needScale || sceneController.isWin )
        {
            return;
        }
        MapPlay.localScale -= reduceSize;
        if (MapPlay.localScale.x <= 4)
        {
            MapPlay.localScale = finalSize;
            needScale = false;
        }
        gameObject.GetComponentInParent<UIManager>().DebugText(MapPlay.localScale);
    }

    /// <summary>
    /// count starts at 100, so the first frame of shrinking updates the NavMesh at once; after that
    /// it updates every 50 frames.
    /// </summary>
    private void Update()
    {
        if (needScale)
        {
            if (count >= 50)
            {
                count = 0;
                navMeshSurface.UpdateNavMesh(navMeshSurface.navMeshData);
            }
            count++;
        }
    }
}
