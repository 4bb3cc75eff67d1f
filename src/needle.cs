/*
 * Reads which wheel segment the needle rests on once the spinner stops, then shows a matching
 * message and image and reports the result to the server. OnTriggerStay2D fires on every physics
 * step while the needle overlaps a segment, so isGetScore keeps only the first reading.
 * DisplaySpinResult sets DataManager.Instance.spinCheck, and that value decides both whether the
 * result is sent and how OnClickOkButton closes the screens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SocketIO;
using UnityEngine.Networking;

public class needle : MonoBehaviour {
    public spinner _spinner;
    [NonSerialized]
    public bool isGetScore=false;

 public GameObject SpinResultScreen;

 public Text titleText,resultText;
  public RawImage image;

  public SocketIOComponent socketIO;
   public GameObject StartButton;
   
   public GameObject DailySpin;

    /// <summary>
    /// Each enable resets the result texts and shows the start button; the socket component is
    /// found through the object named SocketIO.
    /// </summary>
    void OnEnable()
    {
     socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        titleText.text = "Congratulations !";
        resultText.text = "";
        StartButton.SetActive(true);
    }

	// Update is called once per frame
	void Update () {
	
	}

 

    void OnTriggerStay2D(Collider2D col)
    {
       
        // Nothing is read while the wheel is still turning or after a result has been taken.
        if (_spinner.isStoped==false)
        {
            return;
        }
        if (isGetScore==true)
        {
            return;
        }
        // The segment is identified by the overlapping object's name; spinCheck is read after
        // DisplaySpinResult sets it, so a SpinAgain result (0) is not sent.
        DisplaySpinResult(col.gameObject.name);
        SpinResultScreen.SetActive(true);
        if (DataManager.Instance.spinCheck==1)
        {
            SendSpinInfo(col.gameObject.name);
        }
        isGetScore = true;

    }

     void DisplaySpinResult(string coliderName)
     {
         titleText.text = "Congratulations !";
         // An unlisted name changes no text or image; every listed outcome except SpinAgain sets
         // spinCheck to 1, while SpinAgain sets 0 and shows the start button.
         switch (coliderName)
         {
             case "1Coin":
                 resultText.text = "You got 1 Coin.";
                 image.texture=(Texture2D)Resources.Load("1");
                 DataManager.Instance.spinCheck = 1;
                 break;
             case "2Coins":
                 resultText.text = "You got 2 Coins.";
                  image.texture=(Texture2D)Resources.Load("2");
                DataManager.Instance.spinCheck = 1;
                 break;
            case "NoLucky":
                 resultText.text = "Sorry, You Unlucky.";
                  image.texture=(Texture2D)Resources.Load("UnLucky");
                    DataManager.Instance.spinCheck = 1;
                 break;
            case "3Coins":
                 resultText.text = "You got 3 Coins.";
                  image.texture=(Texture2D)Resources.Load("10");
                    DataManager.Instance.spinCheck = 1;
                 break;
             case "4Coins":
                 resultText.text = "You got 4 Coins.";
                  image.texture=(Texture2D)Resources.Load("15");
                    DataManager.Instance.spinCheck = 1;
                 break;
             case "NoLucky1":
                // These two unlucky segments also clear the title.
                titleText.text = "";
                resultText.text = "Sorry, You Unlucky.";
                    DataManager.Instance.spinCheck = 1;
                      image.texture=(Texture2D)Resources.Load("UnLucky");
                 break;
             case "NoLucky2":
                titleText.text = "";
                 resultText.text = "Sorry, You Unlucky.";
                     DataManager.Instance.spinCheck = 1;
                    image.texture=(Texture2D)Resources.Load("UnLucky");
                 break;


             case "SpinAgain":
                 resultText.text = "You can play Spin again.";
                  image.texture=(Texture2D)Resources.Load("Spinner");
                StartButton.SetActive(true);
                 DataManager.Instance.spinCheck = 0;
                 break;
         }
     }
 

     /// <summary>
     /// Builds a request tagged USER_SPIN_INFO with the phone number and segment name and passes it
     /// to APIManager with no callback.
     /// </summary>
     void SendSpinInfo(string segmentName)
    {
         Dictionary<string,string> pData = new Dictionary<string,string>();
		  pData.Add("phone",DataManager.Instance.PhoneNumber);
        pData.Add("spin", segmentName);
		pData.Add("TAG", "USER_SPIN_INFO");	
		JSONObject jdata = new JSONObject(pData);
        APIManager.getInstance.startRequest(jdata, null);
        print("spin checked ---------");
    }


    /// <summary>
    /// With spinCheck 0 only the result screen closes, leaving the daily spin open for another
    /// turn; with 1 the daily spin panel closes too.
    /// </summary>
    public void OnClickOkButton()
     {
         if (DataManager.Instance.spinCheck==0)
         {
            SpinResultScreen.SetActive(false);
         }
         if (DataManager.Instance.spinCheck==1)
         {
            SpinResultScreen.SetActive(false);
           DailySpin.SetActive(false);
         }
     }
}
