/*
 * Passes log messages unchanged to Debug.Log; CommLib is empty.
 */
using UnityEngine;

public class DortanorLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}

namespace CommLib { }
