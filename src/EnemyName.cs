/*
 * Keeps one floating name label over an enemy: GameManager gives it a target and a fresh unique
 * name, and every frame it follows the target's screen position and shows the skill cooldown as a
 * fill bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyName : MonoBehaviour
{
    // my Enemy target
    public Transform enemyTarget;

    public ListName listNameScr;

    [SerializeField]
    EnemyMovement enemyMovement;

    private void Awake()
    {
    }

    /// <summary>
    /// Child 0 holds the name text; the EnemyMovement is looked up from the target's parents so the
    /// cooldown bar can read it.
    /// </summary>
    public void UpdateNameAndEnemyTarget(Transform target)
    {
        transform.GetChild(0).GetComponent<Text>().text = listNameScr.GenarateName();
        enemyTarget = target;
        enemyMovement = target.GetComponentInParent<EnemyMovement>();
    }

    /// <summary>
    /// Runs in LateUpdate so the label uses positions after this frame's movement; the text hides
    /// while the target is inactive in the hierarchy.
    /// </summary>
    void LateUpdate()
    {
        if (enemyTarget == null)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        if (!enemyTarget.gameObject.activeInHierarchy)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            // link text with unity2d mapping
            transform.GetChild(0).gameObject.SetActive(true);
        }
        if (enemyTarget != null)
        {
            transform.position = Camera.main.WorldToScreenPoint(enemyTarget.position);
            UpdateTimeActiveSkill();
        }
    }

    /// <summary>
    /// Maps the 10 s cooldown onto a 0–1 fill: 4 s left gives 0.6, and negative values are clamped
    /// so the bar shows full.
    /// </summary>
    void UpdateTimeActiveSkill()
    {       
        float lastTimeActiveSkill = enemyMovement.lastTimeActiveSkill;
        if (lastTimeActiveSkill < 0f)
        {
            lastTimeActiveSkill = 0f;
        }
        transform.GetChild(1).GetComponent<Image>().fillAmount = 1 - (lastTimeActiveSkill / 10f);
    }

}
