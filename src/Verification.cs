/*
 * Shows a small multiplication quiz, or a plain gate, and reports the outcome through callbacks.
 * When chick is set, OnEnable builds a new question with three ordered choices. The result then
 * goes to correctAction or uncorrectAction, called with correctFunction. Otherwise correct or
 * uncorrect is invoked with no argument. Either outcome hides the object and OnDisable drops every
 * callback, so the caller must set them again before each showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Verification : MonoBehaviour
{

    public Text q_1;
    public Text q_2;

    public Text a_1;
    public Text a_2;
    public Text a_3;

    public bool chick = false;

    [HideInInspector] public string correctFunction = "";


    [HideInInspector] public Action<string> correctAction;
    [HideInInspector] public Action<string> uncorrectAction;
    public Action correct;
    public Action uncorrect;

    public Image bg;

    private int correctAnswer;

    private void OnEnable()
    {
        if (chick)
        {
            MakeAnswer(MakeQuestion());
        }
        // Pops in from zero scale, while the backdrop starts clear and fades to 30% alpha after
        // half a second.
        transform.DOScale(Vector3.zero, 0.2f).From();
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0);
        bg.DOColor(new Color(bg.color.r, bg.color.g, bg.color.b, 0.3f), 0.5f).SetDelay(0.5f);
    }

    /// <summary>
    /// make the quetion
    /// </summary>
    /// <returns>the answer</returns>
    private int MakeQuestion()
    {
        // Range's upper bound is exclusive for ints, so each factor is 2 to 9 and the product is 4
        // to 81.
        int q1 = UnityEngine.Random.Range(2, 10);
        int q2 = UnityEngine.Random.Range(2, 10);

        q_1.text = q1.ToString();
        q_2.text = q2.ToString();
        return q1 * q2;
    }

    /// <summary>
    /// make the answer
    /// </summary>
    /// <param name="n">The correct answer</param>
    private void MakeAnswer(int n)
    {
        correctAnswer = n;

        int[] answers = new int[3];
        answers[0] = n;

        // Decoys are drawn from 9 to 80 and redrawn until they differ from the answer and from
        // each other, so the three choices are distinct.
        answers[1] = UnityEngine.Random.Range(9, 81);
        while (answers[1] == n)
        {
            answers[1] = UnityEngine.Random.Range(9, 81);
        }

        answers[2] = UnityEngine.Random.Range(9, 81);
        while (answers[2] == n || answers[2] == answers[1])
        {
            answers[2] = UnityEngine.Random.Range(9, 81);
        }

        int smallest = 100;
        int largest = 0;
        for(int i = 0; i < answers.Length; i++)
        {
            if (answers[i] < smallest) smallest = answers[i];
            if (answers[i] > largest) largest = answers[i];
        }

        // With three distinct values, exactly one lies strictly between the smallest and the
        // largest. For example, 24, 63 and 17 give a_1 = 17, a_2 = 24 and a_3 = 63.
        for (int i = 0; i < answers.Length; i++)
        {
            if(smallest < answers[i] && answers[i] < largest)
            {
                a_2.text = answers[i].ToString();
            }
        }

        a_1.text = smallest.ToString();
        a_3.text = largest.ToString();
    }


    /// <summary>
    /// Compares the tapped choice's text with correctAnswer; the text must parse as an integer.
    /// </summary>
    public void PlayerAuswer(Text text)
    {
        if (int.Parse(text.text) == correctAnswer)
        {
            Correct();
        }
        else
        {
            UnCorrect();
        }
    }

    public void Correct()
    {
        if (chick)
        {
            if (correctFunction != "") correctAction(correctFunction);
        }
        else
        {
            if (correct != null) correct();
        }

        gameObject.SetActive(false);
        Debug.LogError("correct !!!!!!!!!!!");
    }

    public void UnCorrect()
    {
        if (chick)
        {
            if (correctFunction != "") uncorrectAction(correctFunction);
        }
        else
        {
            if (uncorrect != null) uncorrect();
        }
        gameObject.SetActive(false);
        Debug.LogError("uncorrect !!!!!!!!!!!");
    }

    // Close the verification
    public void Close()
    {
        transform.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDisable()
    {
        correctAction = null;
        uncorrectAction = null;
        correct = null;
        uncorrect = null;
        correctFunction = "";
    }
}
