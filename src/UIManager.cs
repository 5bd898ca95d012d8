/*
 * Updates the HUD: the skill button fill and its ready glow, the kill counter, and the rank and
 * kill texts on the end screen. It also handles the player-name input, saving it under
 * key_player_name in PlayerPrefs, where both PlayerName and this class read it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{

    public GameObject debugText;

    public GameObject btn_activeSkill;
    private Animator btnAnimator;
    
    public GameObject effectBtnSkill;

    public GameObject KillNumber;

    [SerializeField] private GameObject UIGameEnd;
    [SerializeField] private GameObject inputName;
    private InputField mainInputField;

    private Text topText;
    private Text killtext;

    public string key_player_name = "player_name";

    // Start is called before the first frame update
    void Start()
    {
        btnAnimator = btn_activeSkill.GetComponent<Animator>();
        mainInputField = inputName.GetComponent<InputField>();
        btnAnimator.enabled = false;
        // Expects the first child of UIGameEnd to hold the rank text at child 1 and the kill text
        // at child 2.
        topText = UIGameEnd.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        killtext = UIGameEnd.transform.GetChild(0).GetChild(2).GetComponent<Text>();


        // Loads the saved name into the field before the listener is added, so setting the text
        // does not trigger a save.
        GetPlayerName();
        mainInputField.onValueChange.AddListener(delegate {
            ValueChangeCheck();
        });
    }

    public void ValueChangeCheck()
    {
        string val = mainInputField.text;
        if (val.Equals(string.Empty) || val == null)
        {
            // Clearing the field removes the saved name instead of storing an empty string.
            PlayerPrefs.DeleteKey(key_player_name);
            return;
        } else
        {
            PlayerPrefs.SetString(key_player_name, val);
        }
    }

    public void UpdateCoundKill(int number)
    {
        KillNumber.GetComponent<Text>().text = number.ToString();
    }

    public void UpdateTimeActiveSkill(float time)
    {
        // time is on a 0 to 100 scale; at 100 the button animator and the glow turn on.
        if (time >= 100)
        {
            btnAnimator.enabled = true;
            effectBtnSkill.SetActive(true);
        }
        else
        {
            btnAnimator.enabled = false;
            effectBtnSkill.SetActive(false);
            // Resets the glow's scale to 1 while it is hidden.
            effectBtnSkill.transform.localScale = new Vector3(1, 1, 1);
        }


        // The fill runs from 0 to 1, so for example 40 gives 0.4.
        btn_activeSkill.transform.GetChild(0).GetComponent<Image>().fillAmount = time/100;

    }

    public void DebugText(Vector3 v)
    {
        debugText.GetComponent<Text>().text = "" + v;
    }

    public void UpdateUiGameEnd(int top,int kill)
    {
        topText.text = top.ToString();
        killtext.text = kill.ToString();
        // Hides the ready glow once the round has ended.
        effectBtnSkill.SetActive(false);
    }

  

    public void GetPlayerName()
    {
        if (PlayerPrefs.HasKey(key_player_name))
        {
            string theName = PlayerPrefs.GetString(key_player_name);
            inputName.GetComponent<InputField>().text = theName;
            return;
        }
        else
        {
            // With no saved name, whatever the field already holds is saved if it is not empty.
            string theName = inputName.GetComponent<InputField>().text;
            if (!(theName.Equals(string.Empty) || theName == null))
            {
                PlayerPrefs.SetString(key_player_name, theName);
                return;
            }
        }
    }

}
