/*
 * Switches tabbed UI panels. Three item tabs for pucks, strikers and boards each show one scroll
 * view and hide the other two. Two history tabs toggle between SendHistory and ReceiveHistory.
 * Each click plays a sound if DataManager permits it, then swaps on and off visuals found by
 * ElementID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TapController : MonoBehaviour
{

    public AudioSource NormalBtnAudio;
    public AudioSource BottomBtnAudio;

    /// <summary>
    /// These on and off pairs are filled in the Inspector. Every ElementID used by a click handler
    /// needs an entry here, because the lookup result is used without a null check.
    /// </summary>
    [SerializeField] List<UIElement> elements;
    [SerializeField] GameObject Scroll_View_Pucks;
    [SerializeField] GameObject Scroll_View_Strikers;
    [SerializeField] GameObject Scroll_View_Boards;


    public GameObject SendHistory;
    public GameObject ReceiveHistory;
    /// <summary>
    /// Shows the selected visual and hides the unselected one for the first entry matching
    /// elementID. SetOff does the reverse, and any later duplicate entries are ignored.
    /// </summary>
    private void SetOn(ElementID elementID)
    {
        var element = elements.Find(x => x.elementID == elementID);
        element.on.SetActive(true);
        element.off.SetActive(false);
    }

    private void SetOff(ElementID elementID)
    {
        var element = elements.Find(x => x.elementID == elementID);
        element.on.SetActive(false);
        element.off.SetActive(true);
    }

    /// <summary>
    /// The sound plays before any state change. Then the tab visuals and the three scroll views are
    /// set so exactly one of each group is active.
    /// </summary>
    public void onClick_Pucks_Tap()
    {
        if (DataManager.Instance.SoundPermission)
            NormalBtnAudio.Play();
        SetOn(ElementID.Pucks_tap);
        SetOff(ElementID.Strikers_tap);
        SetOff(ElementID.Boards_tap);

        Scroll_View_Pucks.SetActive(true);
        Scroll_View_Strikers.SetActive(false);
        Scroll_View_Boards.SetActive(false);
    }

    public void onClick_Strikers_Tap()
    {
        if (DataManager.Instance.SoundPermission)
            NormalBtnAudio.Play();
        SetOn(ElementID.Strikers_tap);
        SetOff(ElementID.Pucks_tap);
        SetOff(ElementID.Boards_tap);

        Scroll_View_Strikers.SetActive(true);
        Scroll_View_Pucks.SetActive(false);
        Scroll_View_Boards.SetActive(false);
    }
    public void onClick_Boards_Tap()
    {
        if (DataManager.Instance.SoundPermission)
            NormalBtnAudio.Play();
        SetOn(ElementID.Boards_tap);
        SetOff(ElementID.Pucks_tap);
        SetOff(ElementID.Strikers_tap);

        Scroll_View_Boards.SetActive(true);
        Scroll_View_Pucks.SetActive(false);
        Scroll_View_Strikers.SetActive(false);
    }
    /// <summary>
    /// Unread activates SendHistory and AlreadyRead activates ReceiveHistory. Neither handler
    /// touches the item scroll views.
    /// </summary>
    public void onClick_Unread_Tap()
    {
        if (DataManager.Instance.SoundPermission)
            NormalBtnAudio.Play();
        SetOn(ElementID.Unread);
        SetOff(ElementID.AlreadyRead);
        SendHistory.SetActive(true);
        ReceiveHistory.SetActive(false);
    }

    public void onClick_Already_read_Tap()
    {
        if (DataManager.Instance.SoundPermission)
            NormalBtnAudio.Play();
        SetOn(ElementID.AlreadyRead);
        SetOff(ElementID.Unread);
        SendHistory.SetActive(false);
        ReceiveHistory.SetActive(true);
    }

    public enum ElementID
    {
        Pucks_tap,
        Strikers_tap,
        Boards_tap,
        Unread,
        AlreadyRead
    }

    /// <summary>
    /// Serializable so that Unity shows and saves the list entries in the Inspector.
    /// </summary>
    [System.Serializable]
    public class UIElement
    {
        public ElementID elementID;
        public GameObject on;
        public GameObject off;
    }


}
