/*
 * Supplies random player names drawn from a fixed word list. Awake builds the list. Start then
 * writes one pick into GameControl.control.playerName only when that shared name equals the empty
 * string, and prints the pick to the console. GetAName gives further picks to any caller without
 * touching the shared name. Both pickers index the array that Awake fills, so they rely on Unity
 * calling Awake before Start on the same component.
 */
using UnityEngine;

public class Braven : MonoBehaviour
{
    /// <summary>
    /// Filled only in Awake; until then it is null, so a GetAName call that arrives earlier throws.
    /// </summary>
    string[] names;
    // Use this for initialization
    private void Start()
    {
        // A null playerName does not equal the empty string, so only an empty name is replaced and
        // any other stored name is kept as it is.
        if (GameControl.control.playerName == "")
        {
            // Generate random name
            int i = Random.Range(0, names.Length);
            string rando = names[i];
            GameControl.control.playerName = rando;
            print(rando);
        }
    }
    /// <summary>
    /// Returns a fresh pick on each call, independent of Start, so two calls can return the same
    /// word.
    /// </summary>
    public string GetAName()
    {
        // Generate random name
        int i = Random.Range(0, names.Length);
        string rando = names[i];
        return rando;
    }

    private void Awake()
    {
        // Several words appear twice (sunflower, sunny, sunrise, sunshine), so each of those is
        // picked twice as often as a single entry. An empty array would make both pickers index
        // out of range, since Random.Range(0, 0) returns 0.
        names = new string[]
            {
            "monday",
            "tuesday",
            "wednesday",
            "thursday",
            "friday",
            "saturday",
            "sunday",
            "january",
            "february",
            "march",
            "april",
            "may",
            "june",
            "july",
            "august",
            "september",
            "october",
            "november",
            "december",
            "sunrise",
            "sunny",
            "sunshine",
            "flower",
            "sunflower",
            "moonshine",
            "xXx_sephiroth_xXx",
            "cloudy",
            "stormy",
            "rain",
            "mist",
            "kyle",
            "knees",
            "water",
            "swing",
            "swung",
            "shorts",
            "sax",
            "spaceband",
            "spaceborne",
            "spacecraft",
            "spaced",
            "spacelab",
            "spaceless",
            "spaceman",
            "spaceport",
            "spacer",
            "spaceship",
            "spaceshot",
            "spacewalk",
            "spacey",
            "sparkie",
            "sparking",
            "sparkle",
            "sparkler",
            "sparklet",
            "sparkling",
            "sparkly",
            "sparkover",
            "sparkplug",
            "sparks",
            "sparky",
            "sparling",
            "sparoid",
            "sparred",
            "sparrow",
            "starcross",
            "starfruit",
            "starshaped",
            "starstud",
            "starboard",
            "starburst",
            "starchy",
            "stardom",
            "stardust",
            "stare",
            "starfish",
            "starflower",
            "stargaze",
            "staring",
            "stark",
            "starkest",
            "starkey",
            "starkly",
            "starless",
            "starlet",
            "starlight",
            "starlike",
            "starling",
            "starlit",
            "starquake",
            "starr",
            "starred",
            "starring",
            "starry",
            "stars",
            "starship",
            "starstruck",
            "sun-god",
            "sun",
            "sunback",
            "sunbake",
            "sunbaked",
            "sunbath",
            "sunbeam",
            "sunbed",
            "sunbelt",
            "sunberry",
            "sunbird",
            "sunblock",
            "sunbow",
            "sunbreak",
            "sunburn",
            "sunburst",
            "sunbury",
            "sunchoke",
            "sund",
            "sundae",
            "sunder",
            "sundew",
            "sundial",
            "sundog",
            "sundown",
            "sundress",
            "sundries",
            "sundrops",
            "sundry",
            "sunfast",
            "sunfish",
            "sunflower",
            "sung",
            "sunglass",
            "sunglow",
            "sunhat",
            "sunk",
            "sunken",
            "sunket",
            "sunlamp",
            "sunless",
            "sunlight",
            "sunlike",
            "sunlit",
            "sunny",
            "sunside",
            "sunproof",
            "sunray",
            "sunrise",
            "sunroof",
            "sunscale",
            "sunscreen",
            "sunset",
            "sunshade",
            "sunshine",
            "sunsick",
            "sunspace",
            "sunspot",
            "sunstar",
            "sunstone",
            "sunstroke",
            "sunstruck",
            "sunsuit",
            "suntan",
            "suntans",
            "suntrap",
            "sunward",
            "sunwise"
        };
    }
}
