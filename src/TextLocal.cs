/*
 * Sends SMS messages by posting a form to TextLocal's send endpoint and logging the reply; callers
 * reach it through the static instance set in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextLocal : MonoBehaviour
{
    public static TextLocal instance;
    public const string TEXTLOCAL_API_KEY = "YOUR_TEXTLOCAL_API_KEY";

    void Awake()
    {
        // The last instance to awaken wins; the field is null until any Awake runs.
        instance = this;
    }

    public void SendSMS(string mobileNo, string smsText)
    {
        Debug.Log("TextLocal SendSMS");
        string url = "http://api.textlocal.in/send/";
        WWWForm form = new WWWForm();
        form.AddField("numbers", mobileNo);
        form.AddField("message", smsText);
        form.AddField("apiKey", TEXTLOCAL_API_KEY);
        form.AddField("sender", "CHONGG");
        // The POST runs asynchronously, so SendSMS returns before any reply.
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www));
    }

    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.text);
        }
        else {
            Debug.Log("WWW Error: " + www.error);
        }
        // Disposed after logging; errors are only logged, never passed back.
        www.Dispose();
    }
}
