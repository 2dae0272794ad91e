/*
 * Pairs a UI Button with its Text and forwards a stored payload through one of two callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAndText : MonoBehaviour
{
    public Button button;
    public Text text;
    public object someData;
    public Action<object> onSendData;
    public Action noArgsSendData;

    public void SendData()
    {
        // onSendData wins when both are set, so noArgsSendData runs only if onSendData is null;
        // with neither set the call does nothing.
        if (onSendData != null)
        {
            onSendData(someData);
        }
        else if (noArgsSendData != null)
        {
            noArgsSendData();
        }
    }

    [ContextMenu("get button and text")]
    public void GetButtonAndText()
    {
        button = GetComponent<Button>();
        text = GetComponentInChildren<Text>();
    }
}
