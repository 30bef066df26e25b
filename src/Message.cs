/*
 * Holds one message string in a form that JsonUtility can read and write.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Message
{
    public string message;
}
