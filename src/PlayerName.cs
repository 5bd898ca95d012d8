/*
 * Keeps a screen-space name label over the player. Each LateUpdate shows child 0 at the player's
 * projected position half a unit above it, or hides it while the player is inactive, and
 * UpdateName fills it from PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerName : MonoBehaviour
{
    public GameObject Player;
    private UIManager uiManager;

    private void Awake()
    {
        uiManager = GetComponentInParent<UIManager>();
    }

    public void UpdateName()
    {

        string name = string.Empty;
        
        if(!PlayerPrefs.HasKey(uiManager.key_player_name))
        {
            // Shown when no name is saved, since UIManager deletes the key whenever the input
            // field is emptied.
            name = "No Name";
        } else
        {
            name = PlayerPrefs.GetString(uiManager.key_player_name);
        }

        transform.GetChild(0).GetComponent<Text>().text = name;
    }

    void LateUpdate()
    {
        if(!Player.activeInHierarchy)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        } else
        {
            transform.GetChild(0).gameObject.SetActive(true);
             transform.GetChild(0).position = Camera.main.WorldToScreenPoint(Player.transform.position + new Vector3(0,0.5f,0));
        }
        
    }
}
