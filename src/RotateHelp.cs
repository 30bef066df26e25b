/*
 * Shows one help object at a time. All objects start hidden, and SetActive hides them all, moves
 * this object to the button stored in StaticData, and shows the one at helpIndexCode.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateHelp : MonoBehaviour
{
    [SerializeField] List<GameObject> objList = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        DisableAllObj();
    }

    void DisableAllObj()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].SetActive(false);
        }
    }

    public void SetActive()
    {
        DisableAllObj();
        transform.position = StaticData.currentButtonTransform.position;
        // helpIndexCode must be a valid index into objList, such as the 1 or 3 that the info
        // buttons set.
        objList[StaticData.helpIndexCode].SetActive(true);
    }

    public void SetDisable()
    {
        DisableAllObj();
    }
}
