/*
 * When started, loads its map through MapBuilder's MapSaveLoad and types the returned name with
 * EventLetters. The text is cleared once between 3 and 5 s later; after 5 s, Update leaves it
 * alone.
 */
using UnityEngine;

public class WareEvent : MonoBehaviour
{
    public LetterByLetter EventLetters;
    private float timer;
    public TextAsset EventMap;
    public MapBuilder MapBuilder;

    private void Update()
    {

        timer += Time.deltaTime;
        if(timer > 3f && EventLetters.MyText.text != "" && timer < 5f)
        {
            EventLetters.MyText.text = "";
        }
    }

    public void StartEvent()
    {
        timer = 0f;
        var name = MapBuilder.MapSaveLoad.LoadMapFromTextAsset(EventMap);
        EventLetters.StartTyping(name);
    }
}
