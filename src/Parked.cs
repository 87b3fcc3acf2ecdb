/*
 * LetterByLetter reveals a string one more character every Delay seconds and plays a sound at each
 * step. ParkedText feeds a park result to four of them and blanks all four once five seconds have
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LetterByLetter : MonoBehaviour {

    public string fullText;
    public Text MyText;
    public float Delay = 0.05f;
    private AudioSource typeSound;
    private void Start() {
        MyText = GetComponent<Text>();
        typeSound = GetComponent<AudioSource>();
    }

    public void StartTyping(string ft) {
        MyText.text = "";
        fullText = ft;
        StartCoroutine(TypeLetters());
    }

    IEnumerator TypeLetters() {
        // Runs Length + 1 times, from the empty string up to the full text.
        for (int i = 0; i <= fullText.Length; i++) {
            MyText.text = fullText.Substring(0, i);
            typeSound.Play();
            yield return new WaitForSeconds(Delay);
        }
    }
}
public class ParkedText : MonoBehaviour {

    public LetterByLetter ParkText;
    public LetterByLetter PointsText;
    public LetterByLetter PowerText;
    public LetterByLetter AccuracyText;

    private string parkString;
    private string pointString;
    private string powerString;
    private string accuraString;

    private float timer;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The timer starts at zero, so the texts are blanked from the first frame until ShowText
        // sets five seconds.
        timer -= Time.deltaTime;
        if (timer < 0f) {
            ParkText.MyText.text = "";
            PointsText.MyText.text = "";
            PowerText.MyText.text = "";
            AccuracyText.MyText.text = "";
        }
    }

    public void ShowText(float points, float power, float accuracy) {
        timer = 5f;
        ParkText.StartTyping("PERFECT PARK");
        PointsText.StartTyping(points.ToString("F0"));
        float po = power;
        // Power is shown as a percentage of 8000, so 6000 shows 75%.
        po /= 8000f;
        po *= 100f;
        PowerText.StartTyping("POWER: " + po.ToString("F0") + "%");
        // An accuracy of 2.25 shows 100% and each unit above it costs 3.5%, so 12.25 shows 65%;
        // values below 2.25 show more than 100%.
        float ac = 100f - (accuracy - 2.25f) * 3.5f;
        AccuracyText.StartTyping("ACCURACY: " + ac.ToString("F0") + "%");
    }
}
