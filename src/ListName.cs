/*
 * Hands out random enemy names from a fixed list, never repeating one until ClearName is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListName : MonoBehaviour {

    string[] NameArray = new string[]
    {

                "Sheilah", "Shonda", "Kandy", "Jacqueline", "Cruz", "Lahoma", "Magdalen", "Davida", "Herb",
                 "Tabatha","Shan","Josephina","Maria","Emerson","Chadwick",
		"Cedrick","Bryce","Devona","Melodi","Cleta","Kaley","Kathi","Ophelia","Felipe","Veronica","Jerrold",
		"Margurite","Kenton","Tinisha","Marline",	"Raylene","Migdalia","Norman","Krista","Jacelyn",	"Antonetta",
		"Terrie","Loma",	"Olene",	"Agustina",	"Jennefer",
		"Sybil",	"Fredric",	"Elsie",	"Kyung",	"Gary",	"Nam",	"Jamee",	"Clair",	"Georgianna"
    };

    // list name for enemy
    List<string> Names = new List<string>();
    List<string> listNameUsed = new List<string>();

    private void Awake()
    {
        // add array name to list
        for (int i = 0; i < NameArray.Length; i++)
        {
            Names.Add(NameArray[i]);
        }
    }

    /// <summary>
    /// Draws at random until it finds a name not yet used. The loop ends only on an unused name, so
    /// between ClearName calls no more names may be requested than the list holds, and draws need
    /// more retries as the used list fills.
    /// </summary>
    public string GenarateName()
    {
        string randomName = string.Empty;
        do
        {
            int index = Random.Range(0, Names.Count);
            randomName = Names[index];
        }
        while (listNameUsed.Contains(randomName));
        listNameUsed.Add(randomName);
        return randomName;
    }

    /// <summary>
    /// GameManager.getEnemy calls this before each spawn.
    /// </summary>
    public void ClearName()
    {
        listNameUsed.Clear();
    }
}
