/*
 * Picks at Awake between normal and Christmas artwork by server date: from 23 to 31 December only
 * the Christmas object is active.
 */
using UnityEngine;

public class Decoration : MonoBehaviour {
    public GameObject normalImage;
    public GameObject xmasImage;

    void Awake()
    {
        int day = BackendController.GetServerTime().Day;
        int month = BackendController.GetServerTime().Month;
        normalImage.SetActive(true);
        xmasImage.SetActive(false);
        if (month == 12 && day > 22)
        {
            normalImage.SetActive(false);
            xmasImage.SetActive(true);
        }

    }
}
