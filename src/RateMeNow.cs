using UnityEngine;

public class RateMeNow : MonoBehaviour
{
    // Child 0 is the rate panel; its button calls SceneController.RateUs.
    public void ActiveRate()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }
}
