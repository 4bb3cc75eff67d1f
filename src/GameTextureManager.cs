/*
 * Sets up the match screen's images once on Awake from the shared DataManager singleton: avatars,
 * board, striker and both players' puck textures. It first makes sure the opponent's puck ID
 * differs from the player's and writes the adjusted ID back to DataManager. It then loads the
 * opponent's puck and striker from Resources and stores them there too. The room creator's row of
 * pucks shows the player's own puck and the other row the opponent's; on the joining side the two
 * are swapped.
 */
using Photon.Pun;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

using SocketIO;

public class GameTextureManager : MonoBehaviourPunCallbacks
{
    public RawImage myBoard,
                    myStriker,
                    myStriker_board,
                    myAvatar,
                    oppAvatar,

                    myPuckCountImage,
                    oppPuckCountImage;

    public RawImage[] myPucks = new RawImage[9];
    public RawImage[] oppPucks = new RawImage[9];

    void Awake()
    {
        // The player's avatar is replaced only when FBlogin is set; otherwise the image keeps
        // whatever texture it already has.
        if (DataManager.Instance.FBlogin)
        {
            myAvatar.texture = DataManager.Instance.MyAvatar;
        }

        oppAvatar.texture = DataManager.Instance.OpponentAvatar;
        myBoard.texture = DataManager.Instance.MyBoard;
        myStriker.texture = DataManager.Instance.MyStriker;
        myStriker_board.texture = DataManager.Instance.MyStriker;

        // When both players chose the same puck, player 0 gives the opponent 1, player 1 gives 0,
        // and any other ID, say 5, gives 1.
        if (DataManager.Instance.puckID == DataManager.Instance.oppPuckID)
        {
            if (DataManager.Instance.puckID == 0)
            {
                DataManager.Instance.oppPuckID = 1;
            }
            else if (DataManager.Instance.puckID == 1)
            {
                DataManager.Instance.oppPuckID = 0;
            }
            else
            {
                DataManager.Instance.oppPuckID = 1;
            }
        }
        
        string puckLoadPath = "pucks/" + DataManager.Instance.oppPuckID.ToString();
        string strikerLoadPath = "strikers/" + DataManager.Instance.oppStrikerID.ToString();

        // Resources.Load returns null when no texture exists at the path, so the opponent images
        // would then be left blank.
        DataManager.Instance.oppPuck = Resources.Load<Texture2D>(puckLoadPath);
        DataManager.Instance.oppStriker = Resources.Load <Texture2D> (strikerLoadPath);

        myPuckCountImage.texture = DataManager.Instance.MyPuck;
        oppPuckCountImage.texture = DataManager.Instance.oppPuck;

        if(DataManager.Instance.RoomCreater == true)
        {
            // Both arrays are walked with myPucks.Length, so oppPucks needs at least as many
            // entries.
            for(int i = 0;i < myPucks.Length; i ++)
            {
                myPucks[i].texture = DataManager.Instance.MyPuck;
                oppPucks[i].texture = DataManager.Instance.oppPuck;
            }
        }
        else
        {
            for (int i = 0; i < myPucks.Length; i++)
            {
                oppPucks[i].texture = DataManager.Instance.MyPuck;
                myPucks[i].texture = DataManager.Instance.oppPuck;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
