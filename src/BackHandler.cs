/*
 * Runs one assigned back action when Escape is pressed or Back is called, through a static
 * Instance. AssignBackEvent replaces any earlier action instead of adding to it, and with no
 * action assigned Back does nothing.
 */
using UnityEngine;

public class BackHandler : MonoBehaviour
{
    public static BackHandler Instance { get; private set; }

    event System.Action BackEvent;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    public void AssignBackEvent(System.Action backEvent)
    {
        BackEvent = backEvent;
    }

    public void Back()
    {
        if (BackEvent != null) BackEvent();
    }
}
