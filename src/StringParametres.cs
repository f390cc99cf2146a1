/*
 * Serializable record of one text line, its start time and its following pause.
 */
using System;
using UnityEngine;

[Serializable]
public class StringParametres
{
    public string stringText;
    public float stringStartTime;
    public float pauseAfterString;
}
