/*
 * Shows daily, weekly and monthly leaderboards received over Socket.IO. OnClickLeaderBoardButton
 * emits LEADERBOARD. The LEADERBOARD_RESULT reply, subscribed in Start and released in OnDestroy,
 * fills up to 50 rows per list, the weekly and monthly top-three panels, and a footer row with the
 * local player's rank. Rows with an http avatar start LoadAvatarFromUrl, which keeps each
 * downloaded texture in DataManager's per-list arrays. The three lists are cached so the tab
 * buttons can redraw the footer and prize texts without a new request.
 */
using SocketIO;
using System.Collections;            
using System.Collections.Generic;            
using UnityEngine;
using UnityEngine.UI;
public class LeaderBoardManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable from the scene object named SocketIO, so any value assigned in the Inspector
    /// is replaced.
    /// </summary>
    public SocketIOComponent socketIO;

    /// <summary>
    /// Null until the first LEADERBOARD_RESULT arrives; the tab handlers return early while their
    /// list is still null.
    /// </summary>
    JSONObject dateData;
    JSONObject weekData;
    JSONObject monthData;

    /// <summary>
    /// Rows are reached by child index and then by the child names Coins/coins, UserName,
    /// UserName/phone, No/text and Avatar, so renaming those children breaks the lookups.
    /// </summary>
    public GameObject dailyScroll;          
    public GameObject weeklyScroll;     
    public GameObject monthlyScroll;     
    
    /// <summary>
    /// Indexed 0 to 2 only, matching the top three ranks.
    /// </summary>
    public RawImage[] weekly_TopAvatars;
    public RawImage[] monthly_TopAvatars;

    public Text[] weekly_TopName; 
    public Text[] monthly_TopName; 

    public Text[] weekly_TopEmail; 
    public Text[] monthly_TopEmail; 

    public Text[] weekly_TopPlayerCoins; 
    public Text[] monthly_TopPlayerCoins; 


    /// <summary>
    /// Children 0 to 2 are the podium slots, switched on only for ranks the list actually contains.
    /// </summary>
    public Transform weekly_Trans; 
    public Transform monthly_Trans; 
 
    public Text first_Price; 
    public Text second_price; 
    public Text third_price; 
 
    public RawImage myLB_Avatar; 
    public Text myLB_no; 
    public Text myLB_name; 
    public Text myLB_phone; 
    public Text myLB_coins; 

    private void OnEnable()
    {
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();

        // Keeps the width at 1080 and scales the height to the screen's aspect in integer math; a
        // 720 by 1280 screen gives 1280 * 1080 / 720 = 1920.
        this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, Screen.height * 1080 / Screen.width);
    }
    // Start is called before the first frame update
    void Start()
    {
        // OnEnable runs before Start, so socketIO is already found when the handler is registered.
        socketIO.On("LEADERBOARD_RESULT", OnLeaderBoardResult);
    }

    private void OnDestroy()
    {
        // Removes the same handler so the socket no longer calls into this destroyed component.
        socketIO.Off("LEADERBOARD_RESULT", OnLeaderBoardResult);
    }

    void OnLeaderBoardResult(SocketIOEvent evt)
    {
        // Each list is an array of objects whose string fields winner, winnerPhone, winnerCoin and
        // avatar are read below; a missing key makes the dictionary lookup throw.
        dateData = evt.data["datelist"];
        weekData = evt.data["weeklist"];
        monthData = evt.data["monthlist"];

        Debug.Log(dateData.Count + " " + weekData.Count + " " + monthData.Count);

        Dictionary<string, string> day = new Dictionary<string, string>();
        // Looks for the local player by phone in the daily list; if no row matches, the footer
        // shows the place after the list's last row with zero coins.
        for (int i=0;i<dateData.Count;i++)
        {
            day = dateData[i].ToDictionary();
            if (DataManager.Instance.PhoneNumber == day["winnerPhone"])
            {
                myLB_no.text = (i+1).ToString();
                myLB_name.text = day["winner"];
                myLB_phone.text = day["winnerPhone"];
                myLB_coins.text = day["winnerCoin"];
                break;
            }
            else
            {
                myLB_no.text = (dateData.Count + 1).ToString();
                myLB_name.text = DataManager.Instance.UserName;
                myLB_phone.text = DataManager.Instance.PhoneNumber;
                myLB_coins.text = "0";
            }
        }


        // Each scroll is expected to have 50 row children; rows past the list length are hidden.
        for (int i=0;i<50;i++)
        {
            // Rows past the list length are hidden and earlier ones shown again, so a shorter list
            // after a longer one leaves no stale rows visible.
            if(i >= dateData.Count)
            {
                dailyScroll.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                dailyScroll.transform.GetChild(i).gameObject.SetActive(true);
                Dictionary<string, string> dateListInfo = dateData[i].ToDictionary();
                if (dateListInfo["avatar"].Contains("http://"))
                {
                    // The last argument picks the list: 1 daily, 2 weekly, 3 monthly, which
                    // LoadAvatarFromUrl uses to choose the texture array and scroll.
                    StartCoroutine(LoadAvatarFromUrl(dateListInfo["avatar"],i,1));
                }

                string dayPhone = dateListInfo["winnerPhone"];
                // Masks the phone by inserting four stars after the third character and removing
                // the four digits that follow; for example "9876543210" becomes "987****210".
                // Strings shorter than seven characters throw here.
                dayPhone = dayPhone.Insert(3, "****");
                dayPhone = dayPhone.Remove(7, 4);

                dailyScroll.transform.GetChild(i).Find("Coins").Find("coins").GetComponent<Text>().text = dateListInfo["winnerCoin"];
                dailyScroll.transform.GetChild(i).Find("UserName").GetComponent<Text>().text = dateListInfo["winner"];
                dailyScroll.transform.GetChild(i).Find("UserName").Find("phone").GetComponent<Text>().text = dayPhone;
                // Rank is the 1-based position, so row index 0 shows 1.
                dailyScroll.transform.GetChild(i).Find("No").Find("text").GetComponent<Text>().text = (i+1).ToString();
            }
            
        }
        
        

        for (int i=0;i<50;i++)
        {
            if(i >= weekData.Count)
            {
                weeklyScroll.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                weeklyScroll.transform.GetChild(i).gameObject.SetActive(true);
                // Weekly rows use the same phone masking as the daily rows and pass 2 for their
                // avatars.
                Dictionary<string, string> weekListInfo = weekData[i].ToDictionary();

                if (weekListInfo["avatar"].Contains("http://"))
                {
                    StartCoroutine(LoadAvatarFromUrl(weekListInfo["avatar"], i, 2));
                }

                string weekPhone = weekListInfo["winnerPhone"];
                weekPhone = weekPhone.Insert(3, "****");
                weekPhone = weekPhone.Remove(7, 4);

                weeklyScroll.transform.GetChild(i).Find("Coins").Find("coins").GetComponent<Text>().text = weekListInfo["winnerCoin"];
                weeklyScroll.transform.GetChild(i).Find("UserName").GetComponent<Text>().text = weekListInfo["winner"];
                weeklyScroll.transform.GetChild(i).Find("UserName").Find("phone").GetComponent<Text>().text = weekPhone;
                weeklyScroll.transform.GetChild(i).Find("No").Find("text").GetComponent<Text>().text = (i+1).ToString();

                // The first three weekly rows also fill the podium with the same name, masked
                // phone and coins.
                if (i == 0 || i == 1 || i == 2)
                {
                    weekly_TopName[i].text = weekListInfo["winner"];
                    weekly_TopEmail[i].text = weekPhone;
                    weekly_TopPlayerCoins[i].text = weekListInfo["winnerCoin"];
                    weekly_Trans.GetChild(i).gameObject.SetActive(true);
                }
            }
            
        }

        for (int i=0;i<50;i++)
        {
            if(i >= monthData.Count)
            {
                monthlyScroll.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                monthlyScroll.transform.GetChild(i).gameObject.SetActive(true);
                Dictionary<string, string> monthListInfo = monthData[i].ToDictionary();

                if (monthListInfo["avatar"].Contains("http://"))
                {
                    StartCoroutine(LoadAvatarFromUrl(monthListInfo["avatar"], i, 3));
                }

                string monthPhone = monthListInfo["winnerPhone"];
                monthPhone = monthPhone.Insert(3, "****");
                monthPhone = monthPhone.Remove(7, 4);

                monthlyScroll.transform.GetChild(i).Find("Coins").Find("coins").GetComponent<Text>().text = monthListInfo["winnerCoin"];
                monthlyScroll.transform.GetChild(i).Find("UserName").GetComponent<Text>().text = monthListInfo["winner"];
                monthlyScroll.transform.GetChild(i).Find("UserName").Find("phone").GetComponent<Text>().text = monthPhone;
                monthlyScroll.transform.GetChild(i).Find("No").Find("text").GetComponent<Text>().text = (i+1).ToString();

                if (i == 0 || i == 1 || i == 2)
                {
                    monthly_TopName[i].text = monthListInfo["winner"];
                    monthly_TopEmail[i].text = monthPhone;
                    monthly_TopPlayerCoins[i].text = monthListInfo["winnerCoin"];
                    monthly_Trans.GetChild(i).gameObject.SetActive(true);
                }
            }
            
        }

        // With an empty daily list the footer shows rank 1 with zero coins, and only in this case
        // does the handler set the footer avatar.
        if(dateData.Count == 0 )
        {
            myLB_no.text = "1";
            myLB_name.text = DataManager.Instance.UserName;
            myLB_phone.text = DataManager.Instance.PhoneNumber;
            myLB_coins.text = "0";
            myLB_Avatar.texture = DataManager.Instance.MyAvatar;
        }
        
    }

    /// <summary>
    /// Downloads one avatar and places it in the daily, weekly or monthly row given by index and
    /// dateCheck; any other dateCheck still downloads but places nothing.
    /// </summary>
    IEnumerator LoadAvatarFromUrl(string paramURL,int index,int dateCheck)
    {
        Debug.Log("URL --- " + paramURL);
        WWW www = new WWW(paramURL);

        // A placeholder texture; LoadImageIntoTexture later replaces its size and format with the
        // downloaded image's.
        Texture2D avatarTexture = new Texture2D(128, 128, TextureFormat.DXT1, false);
        yield return www;
        if (dateCheck == 1)
        {
            // The texture previously stored for this slot is destroyed before the new one takes
            // its place, so repeated refreshes do not pile up textures.
            Destroy(DataManager.Instance.leaderBoardAvatar1[index]);
            DataManager.Instance.leaderBoardAvatar1[index] = avatarTexture;
            dailyScroll.transform.GetChild(index).Find("Avatar").GetComponent<RawImage>().texture = DataManager.Instance.leaderBoardAvatar1[index];
        }

        if (dateCheck == 2)
        {
            Destroy(DataManager.Instance.leaderBoardAvatar2[index]);
            DataManager.Instance.leaderBoardAvatar2[index] = avatarTexture;
            weeklyScroll.transform.GetChild(index).Find("Avatar").GetComponent<RawImage>().texture = DataManager.Instance.leaderBoardAvatar2[index];
            // Ranks 1 to 3 also show the avatar on the weekly podium.
            if (index == 0 || index == 1 || index == 2)
            {
                weekly_TopAvatars[index].texture = DataManager.Instance.leaderBoardAvatar2[index];
            }
            
        }

        if (dateCheck == 3)
        {
            // Monthly slots use leaderBoardAvatar3 and the monthly podium in the same way.
            Destroy(DataManager.Instance.leaderBoardAvatar3[index]);
            DataManager.Instance.leaderBoardAvatar3[index] = avatarTexture;
            monthlyScroll.transform.GetChild(index).Find("Avatar").GetComponent<RawImage>().texture = DataManager.Instance.leaderBoardAvatar3[index];
            if (index == 0 || index == 1 || index == 2)
            {
                monthly_TopAvatars[index].texture = DataManager.Instance.leaderBoardAvatar3[index];
            }
        }

        // The texture is filled only after it has been assigned; the RawImages hold the same
        // Texture2D object, so they show the image once it is loaded.
        www.LoadImageIntoTexture(avatarTexture);
        www.Dispose();
    }

    public void OnClickLeaderBoardButton()
    {
        // Results come back through the LEADERBOARD_RESULT handler registered in Start, not as a
        // return value.
        socketIO.Emit("LEADERBOARD");
    }

    /// <summary>
    /// Daily and weekly prize shares are 10, 5 and 2 percent; monthly shares are 20, 10 and 5.
    /// </summary>
    public void OnClick_Daily()
    {
        first_Price.text = "10% of Earned Coins";
        second_price.text = "5% of Earned Coins";
        third_price.text = "2% of Earned Coins";
        Dictionary<string, string> day = new Dictionary<string, string>();
        // dateData is only set by the socket event, so before any result arrives the footer is
        // left as it is.
        if (dateData == null)
            return;
        // Starts the footer one place below the last row with zero coins, then overwrites it if
        // the player's phone is found; with 12 rows and no match it reads 13, and with the match
        // at index 4 it reads 5.
        myLB_no.text = (dateData.Count + 1).ToString();
        myLB_name.text = DataManager.Instance.UserName;
        myLB_phone.text = DataManager.Instance.PhoneNumber;
        myLB_coins.text = "0";
        for (int i = 0; i < dateData.Count; i++)
        {
            day = dateData[i].ToDictionary();
            if (DataManager.Instance.PhoneNumber == day["winnerPhone"])
            {
                myLB_no.text = (i+1).ToString();
                myLB_name.text = day["winner"];
                myLB_phone.text = day["winnerPhone"];
                myLB_coins.text = day["winnerCoin"];
                break;
            }
        }

        if (dateData.Count == 0)
        {
            myLB_no.text = "1";
            myLB_name.text = DataManager.Instance.UserName;
            myLB_phone.text = DataManager.Instance.PhoneNumber;
            myLB_coins.text = "0";
        }
        // The footer avatar is always the player's own texture, whether or not a row matched.
        myLB_Avatar.texture = DataManager.Instance.MyAvatar;
    }

    public void OnClick_Weekly()
    {
        // Weekly uses the same prize shares as daily.
        first_Price.text = "10% of Earned Coins";
        second_price.text = "5% of Earned Coins";
        third_price.text = "2% of Earned Coins";
        Dictionary<string, string> week = new Dictionary<string, string>();
        if (weekData == null)
            return;
        // Same footer rule as the daily tab, applied to the cached weekly list.
        myLB_no.text = (weekData.Count + 1).ToString();
        myLB_name.text = DataManager.Instance.UserName;
        myLB_phone.text = DataManager.Instance.PhoneNumber;
        myLB_coins.text = "0";
        for (int i = 0; i < weekData.Count; i++)
        {
            week = weekData[i].ToDictionary();
            if (DataManager.Instance.PhoneNumber == week["winnerPhone"])
            {
                myLB_no.text = (i+1).ToString();
                myLB_name.text = week["winner"];
                myLB_phone.text = week["winnerPhone"];
                myLB_coins.text = week["winnerCoin"];
                break;
            }
        }

        if (weekData.Count == 0)
        {
            myLB_no.text = "1";
            myLB_name.text = DataManager.Instance.UserName;
            myLB_phone.text = DataManager.Instance.PhoneNumber;
            myLB_coins.text = "0";
        }
        myLB_Avatar.texture = DataManager.Instance.MyAvatar;
    }

    public void OnClick_Monthly()
    {
        // Monthly shows larger prize shares than the daily and weekly tabs.
        first_Price.text = "20% of Earned Coins";
        second_price.text = "10% of Earned Coins";
        third_price.text = "5% of Earned Coins";
        Dictionary<string, string> month = new Dictionary<string, string>();
        if (monthData == null)
            return;
        // Same footer rule, applied to the cached monthly list.
        myLB_no.text = (monthData.Count + 1).ToString();
        myLB_name.text = DataManager.Instance.UserName;
        myLB_phone.text = DataManager.Instance.PhoneNumber;
        myLB_coins.text = "0";
        for (int i = 0; i < monthData.Count; i++)
        {
            month = monthData[i].ToDictionary();
            if (DataManager.Instance.PhoneNumber == month["winnerPhone"])
            {
                myLB_no.text = (i+1).ToString();
                myLB_name.text = month["winner"];
                myLB_phone.text = month["winnerPhone"];
                myLB_coins.text = month["winnerCoin"];
                break;
            }
        }

        if (monthData.Count == 0)
        {
            myLB_no.text = "1";
            myLB_name.text = DataManager.Instance.UserName;
            myLB_phone.text = DataManager.Instance.PhoneNumber;
            myLB_coins.text = "0";
        }
        myLB_Avatar.texture = DataManager.Instance.MyAvatar;
    }
}
