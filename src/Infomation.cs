/*
 * Holds one ball's size, movement and combat stats for both the player and enemies. OnEnable
 * resets them for each pooled reuse, and UpdateInformation grows them when the ball absorbs
 * another. SkillActive swaps in fixed boosted values, which ReturnToNormalStatus restores after a
 * short time.
 */
using UnityEngine;

public class Infomation : MonoBehaviour
{
    [Header("Body Component")]
    public float size;

    // kill count
    public int countKill;

	float maxTime = 0.4f;
	/// <summary>
	/// Knockback length in seconds, read by EnemyMovement.
	/// </summary>
	public float timeDown;
	public float normalSpeed;

	float saveSpeed;

	/// <summary>
	/// Knockback strength dealt to others; the hit ball's own inertiaPower is subtracted from it
	/// unless the hitter's skill is active.
	/// </summary>
	public float atackPower = 5f;
	public float inertiaPower = 3f;

	float saveHitPower;
	public float timeActiveSkill = 0.2f;

	// game state
	private Transform myTransform;
	public bool isDead;
	public bool activeSkill;

	/// <summary>
	/// Stats saved while a skill is active and restored when it ends.
	/// </summary>
	public float saveAtackPower;
	public float saveIneriaPower;

    // game manager
    public GameManager gameManager;

	public bool isDebug;

    // effect
    public GameObject funnyEffect;

    private UIManager uIManager;

    /// <summary>
    /// Size 0.25 counts as level 1 in the growth formulas.
    /// </summary>
    private void OnEnable()
    {
        size = 0.25f;
        atackPower = 5f;
        inertiaPower = 3f;
        countKill = 0;
        timeDown = maxTime;
        normalSpeed = 1.5f;
        saveSpeed = normalSpeed;
        isDead = false;
        saveAtackPower = atackPower;
        saveIneriaPower = inertiaPower;
    }
    // Use this for initialization
    void Start () {
		myTransform = gameObject.GetComponent<Transform>();
        gameManager = gameObject.GetComponentInParent<GameManager>();
        // only player
        uIManager = gameObject.GetComponentInParent<UIManager>();
    }
	
	// debug
	void Debug()
	{
		// Sets the values of level 12 (size 3), which match what UpdateInformation gives for that
		// size: scale 4, speed 2.6, attack 7 and inertia 4.5.
		if (isDebug)
		{
			Vector3 scaleZoom = new Vector3(1 * 4, 1 * 4, 1 * 4);
			iTween.ScaleTo(gameObject, scaleZoom, 0.5f);
			size = 3f;
			normalSpeed = 2.6f;
			atackPower = 7f;
			inertiaPower = 4.5f;
			isDebug = false;
		}
	}
		
	// Update is called once per frame
	void Update () {
		ReturnToNormalStatus();
	}
    
    // update again information for new size
    public void UpdateInformation(float newsize)
    {

		// Scale grows by 0.25 per level: size 0.5 is level 2, giving scale 1.5, speed 1.5 + 2 ×
		// 0.0917 ≈ 1.683, attack ≈ 5.333 and inertia 3.25.
		Vector3 scaleUpdate = new Vector3(1, 1, 1) * (1 + (newsize/0.25f) * 3f/12);
		iTween.ScaleTo(gameObject, scaleUpdate, 0.5f);
		
        // count kill
        countKill++;
		if (gameObject.CompareTag("ballPlayer"))
		{
            uIManager.UpdateCoundKill(countKill);
		}

		// 1/ 0.25f = 4(level)
		/**
		* 0.25 - 1.5
		* level = size cur / 0.25
		*/
		float level = newsize / 0.25f;
		// While a skill is running the live values are boosted, so the growth goes into the saved
		// values that are restored when the skill ends.
		if (activeSkill)
		{
			saveSpeed = 1.5f + ((newsize/0.25f) * 0.09166667f);

			saveAtackPower = 5f + (level * 2f/12);
			saveIneriaPower = 3f + (level * 1.5f/12);
		}
		else
		{
			normalSpeed = 1.5f + ((newsize / 0.25f) * 0.09166667f);

			atackPower = 5f + (level * 2f/12);
			inertiaPower = 3f + (level * 1.5f/12);
		}
		ActiveFunnyEffect();
    }

    public float getMinSize()
    {
        return 1;
    }

	/// <summary>
	/// Counts down the skill time; once it drops below zero, the saved stats come back and a
	/// speed-up effect plays at the ball's position.
	/// </summary>
	void ReturnToNormalStatus()
	{
		if (activeSkill)
		{
			timeActiveSkill -= Time.deltaTime;
			if (timeActiveSkill < 0f)
			{
				normalSpeed = saveSpeed;
				atackPower = saveAtackPower;
				inertiaPower = saveIneriaPower;

				activeSkill = false;

				// spawn effect
				gameManager.SpeedUp(myTransform.localPosition);


			}
		}
	}

	/// <summary>
	/// Current stats are saved first so ReturnToNormalStatus can restore them after 0.5 s.
	/// </summary>
	public void SkillActive()
	{
		saveSpeed = normalSpeed;
		saveAtackPower = atackPower;
		saveIneriaPower = inertiaPower;
		

		activeSkill = true;
		timeActiveSkill = 0.5f;
		normalSpeed =  8f;
		atackPower = 10f;
		inertiaPower = 3f;
	}

    /// <summary>
    /// Activates one random child; with no children, nothing happens.
    /// </summary>
    public void ActiveFunnyEffect()
    {
        int index = Random.Range(0, funnyEffect.transform.childCount);
        for (int i = 0; i < funnyEffect.transform.childCount; i++)
        {
            GameObject effect = funnyEffect.transform.GetChild(i).gameObject;
            if (index == i)
            {
                effect.SetActive(true);
                return;
            }
        }
    }
}
