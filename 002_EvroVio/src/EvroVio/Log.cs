/*
 * Writes messages to Unity's console at three severities: Debug and Info both go to Debug.Log,
 * Warning to LogWarning and Error to LogError.
 */
using UnityEngine;

namespace EvroVio
{
    public static class Log
    {
        public static void Debug(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Info(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Warning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
