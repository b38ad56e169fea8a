/*
 * Sends single SMS messages through YunPian's JSON endpoint with a form POST and logs the reply;
 * callers reach it through the static instance set in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class YunPian : MonoBehaviour {
    public static YunPian instance;
    private const string YUNPIAN_API_KEY = "YOUR_YUNPIAN_API_KEY";

    void Awake()
    {
        // The last instance to awaken replaces any earlier one.
        instance = this;
    }

    public void SendSMS(string mobileNo, string smsText)
    {
        Debug.Log("YunPian SendSMS");
        string url = "https://sms.yunpian.com/v2/sms/single_send.json";
        WWWForm form = new WWWForm();
        form.AddField("mobile", mobileNo);
        form.AddField("text", smsText);
        form.AddField("apikey", YUNPIAN_API_KEY);
        // The caller gets no result; the reply is handled by WaitForRequest.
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
        // Disposed after logging, whether the request succeeded or failed.
        www.Dispose();
    }
}
