/*
 * Tracks enabled popups in a static list: OnEnable adds, OnDisable removes, so IsThereAny reports
 * whether any popup is showing.
 */
using UnityEngine;

using System.Collections.Generic;

public class N5UIPopup : MonoBehaviour
{
    static List<N5UIPopup> listActivae = new List<N5UIPopup>();

    // static function
    public static void Register(N5UIPopup inPopup)
    {
        if (listActivae.Contains(inPopup) == false)
        {
            listActivae.Add(inPopup);
        }
    }

    public static void Unregister(N5UIPopup inPopup)
    {
        if (listActivae.Contains(inPopup) == true)
        {
            listActivae.Remove(inPopup);
        }
    }

    public static bool IsThereAny()
    {
        return listActivae.Count > 0;
    }

    public static void ClearAll()
    {
        // Iterates over a copy because deactivating a popup runs OnDisable, which removes it from
        // the live list.
        foreach (N5UIPopup popup in listActivae.ToArray())
        {
            popup.Deactive();
        }

        listActivae.Clear();
    }

    // function
    protected void Deactive()
    {
        gameObject.SetActive(false);
    }

    // callback
    protected void OnEnable()
    {
        Register(this);
    }

    protected void OnDisable()
    {
        Unregister(this);
    }
}
