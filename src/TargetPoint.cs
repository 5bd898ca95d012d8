/*
 * Collects the waypoints for the current map. SetDefaultTargetAndGoTarget copies the children of
 * the indexMap-th child of TargetObj and of GotargetObj into two lists, and the random getters
 * then sample those lists. It must run after the map index is chosen and before either getter;
 * SceneController calls it right after GetRandomMap.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetPoint : MonoBehaviour
{

    [SerializeField] private SceneController sceneController;

    [Header("Target")]
    public Transform[] targetLevel1;
    public Transform[] targetLevel2;
    public Transform[] targetLevel3;
    public Transform[] targetLevel4;
    public Transform[] targetLevel5;
    public Transform[] targetLevel6;

    [Header("Go Target")]
    public Transform[] goTargetLevel1;
    public Transform[] goTargetLevel2;
    public Transform[] goTargetLevel3;
    public Transform[] goTargetLevel4;
    public Transform[] goTargetLevel5;
    public Transform[] goTargetLevel6;

    public GameObject TargetObj;
    public GameObject GotargetObj;


    public List<Transform> targetPos = new List<Transform>();
    public List<Transform> goTargetPos = new List<Transform>();
    /// <summary>
    /// Indices into targetPos already handed out by getRandomTarget.
    /// </summary>
    public List<int> listPoint = new List<int>();

    public void SetDefaultTargetAndGoTarget()
    {
        targetPos.Clear();
        goTargetPos.Clear();

        // Uses the map index held by SceneController, not a random value.
        int random = sceneController.indexMap;

        for (int i = 0; i < TargetObj.transform.GetChild(random).childCount; i++)
        {
            Transform child = TargetObj.transform.GetChild(random).GetChild(i);
            targetPos.Add(child);
        }
        

        for(int i = 0; i < GotargetObj.transform.GetChild(random).childCount; i++)
        {
            Transform childGo = GotargetObj.transform.GetChild(random).GetChild(i);
            goTargetPos.Add(childGo);
        }
    }

    public Vector3 getRandomTarget()
    {
        // Random.Range with ints excludes the upper bound, so indices run from 0 to Count - 1.
        int random = Random.Range(0, targetPos.Count);
        // Redraws until it finds an index not yet in listPoint, so each target is handed out at
        // most once.
        do
        {
            random = Random.Range(0, targetPos.Count);
        } while (listPoint.Contains(random));
        listPoint.Add(random);
        // Returns localPosition, relative to the point's parent, whereas getRandomGotarget returns
        // the world position.
        return targetPos[random].localPosition;
    }

    public Vector3 getRandomGotarget()
    {
        // Repeats are allowed here, since nothing is recorded.
        int random = Random.Range(0,  goTargetPos.Count);
        return goTargetPos[random].position;
    }
}
