// Stand-in for the iTween plug-in: ScaleTo scales an object to a scale over seconds of game time.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    float duration, elapsed;
    bool running;

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        tween.from = target.transform.localScale;
        tween.to = scale;
        tween.duration = time;
        tween.elapsed = 0;
        tween.running = true;
    }

    void Update()
    {
        if (!running)
            return;
        elapsed += Time.deltaTime;
        transform.localScale = Vector3.Lerp(from, to, duration > 0 ? elapsed / duration : 1);
        running = elapsed < duration;
    }

    void OnDisable()
    {
        running = false;
    }
}
