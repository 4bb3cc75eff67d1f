/*
 * Runs a match-report dialog. Each checkbox calls OnclickCheckBox, which shows only the chosen
 * marker and sets the report text for choices 0 to 2. OnClickSubmit sends that text with the
 * player's details, opponent ID, room ID and a local timestamp through APIManager, then hides the
 * panel. OnEnable clears the markers and text on every opening.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using SocketIO;

public class ReportManager : MonoBehaviour
{
    /// <summary>
    /// One selection marker per choice, indexed like the argument of OnclickCheckBox.
    /// </summary>
    public GameObject[] OnOnjects;
    public string strReport;

    public SocketIOComponent socketIO;
    void Awake()
    {
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
    }
    
    void OnEnable()
    {
        for (int i = 0; i < OnOnjects.Length; i++)
        {
            OnOnjects[i].SetActive(false);
        }

        strReport = "";
    }
    public void OnClickSubmit()
    {
        // With nothing chosen, Submit just closes the dialog and sends nothing.
        if(strReport == "")
        {
            this.gameObject.SetActive(false);
            return;
        }

        
        
        Dictionary<string, string> data = new Dictionary<string, string>();
        
        data.Add("report", strReport);
        data.Add("myPhone", DataManager.Instance.PhoneNumber);
        data.Add("myName", DataManager.Instance.UserName);
        data.Add("oppID", DataManager.Instance.OpponentID);
        data.Add("email", DataManager.Instance.myEmail);
        data.Add("matchID", DataManager.Instance.GameRoomID);
        data.Add("date", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        data.Add("TAG", "SUBMIT_REPORT");
        JSONObject jsonData = new JSONObject(data);
        // No callback is passed, so any reply is not handled here.
        APIManager.getInstance.startRequest(jsonData, null);
        // Clearing the text means a second tap within the half-second delay only closes the panel.
        strReport = "";
        print("already send it------ : " + DataManager.Instance.myRoomID);
        Invoke("DisActive", 0.5f);
    }

    void DisActive()
    {
        this.gameObject.SetActive(false);
    }

    public void OnclickCheckBox(int index)
    {
        for (int i = 0; i < OnOnjects.Length; i++)
        {
            if(i == index)
            {
                OnOnjects[i].SetActive(true);
            }
            else
            {
                OnOnjects[i].SetActive(false);
            }
        }

        // An index other than 0, 1 or 2 lights its marker but leaves the previous report text.
        switch (index)
        {
            case 0:
                strReport = "Opponent is not playing his turn.";
                break;
            case 1:
                strReport = "Opponent is playing even though it is my turn.";
                break;
            case 2:
                strReport = "Game automatically declared opponent winner";
                break;
        }
    }
}
