/*
 * LogRare has an empty body, so calling it does nothing.
 */
using UnityEngine;

public static class DebugExtensions
{
    public static void LogRare(this Debug debug, string formatStr, params object[] args)
    {
    }

}
