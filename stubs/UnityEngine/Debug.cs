// Stand-in for Unity's Debug (the Unity engine is not here): each log is one line on the console and an Application.logMessageReceived event.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        /// <summary>
        /// The context is ignored here. Unity uses it to link the console entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        /// <summary>
        /// Draws nothing in this stub. Unity draws the ray in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message) => Emit(type, message == null ? "Null" : message.ToString(), "");

        static void Emit(LogType type, string condition, string stackTrace)
        {
            string prefix = type switch
            {
                LogType.Warning => "[Warning] ",
                LogType.Error => "[Error] ",
                LogType.Assert => "[Assert] ",
                LogType.Exception => "[Exception] ",
                _ => ""
            };
            Console.Out.WriteLine(prefix + condition);
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
