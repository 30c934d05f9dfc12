using System.Diagnostics;
using ni.utils.log;
using Events;
using UnityEngine;

namespace EditorFactories {
    public static class Logger {

        /// <summary>
        /// Runs on first use of any Logger member. A missing directory or config only logs a
        /// warning. Any other exception escapes the static constructor, and every later access to
        /// Logger then throws TypeInitializationException.
        /// </summary>
        static Logger() {
            try {
                LoadLoggerConfig();
            } catch(System.IO.DirectoryNotFoundException) {
                // Both warnings print the configs directory, not the resource path that was
                // loaded.
                LogWarningToChannel("red", "core", "Directory for configs not found: " + AssetPaths.GetConfigsDirectory());
            } catch (System.IO.FileNotFoundException) {
                LogWarningToChannel("red", "core", "Logger config file not found: " + AssetPaths.GetConfigsDirectory());
            }
        }
        #region FLAGS
        /// <summary>
        /// Tells to the Logger to log message.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void Log(Object obj, string channel, params System.Object[] par) {
            // This overload passes the string named channel as the message, with an empty channel.
            NILogger.log(null, string.Empty, obj, LogSeverity.Message, channel, par);
        }
        /// <summary>
        /// Tells to the Logger to log message.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void Log(string channel, params System.Object[] par) {
            // Here too, the first string is the message. A call whose second argument is a string,
            // such as Log("ui", "text"), binds to the channel overload instead, because string is
            // the better match.
            NILogger.log(null, string.Empty, null, LogSeverity.Message, channel, par);
        }
        /// <summary>
        /// Tells to the Logger to log message.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void Log(Object obj, string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, obj, LogSeverity.Message, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log message.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void Log(string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, null, LogSeverity.Message, message, par);

        }

        /// <summary>
        /// Tells to the Logger to log warning.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogWarning(Object obj, object message, params System.Object[] par) {
            // LogWarning(obj, "a", "b") binds to the channel overload, not this one.
            NILogger.log(null, string.Empty, obj, LogSeverity.Warning, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log warning.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogWarning(object message, params System.Object[] par) {
            // LogWarning("a", "b") binds to the channel overload, so "a" becomes the channel.
            NILogger.log(null, string.Empty, null, LogSeverity.Warning, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log warning.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogWarning(Object obj, string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, obj, LogSeverity.Warning, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log warning.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogWarning(string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, null, LogSeverity.Warning, message, par);
        }

        /// <summary>
        /// Tells to the Logger to log error.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogError(Object obj, object message, params System.Object[] par) {
            NILogger.log(null, string.Empty, obj, LogSeverity.Error, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log error.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogError(object message, params System.Object[] par) {
            NILogger.log(null, string.Empty, null, LogSeverity.Error, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log error.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogError(Object obj, string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, obj, LogSeverity.Error, message, par);
        }
        /// <summary>
        /// Tells to the Logger to log error.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogError(string channel, string message, params System.Object[] par) {
            NILogger.log(null, channel, null, LogSeverity.Error, message, par);
        }
        #endregion

        #region CHANNELS
        /// <summary>
        /// Tells to the Logger to log message.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogToChannel(string logger, string channel, string message, params System.Object[] par) {
            // par is not spread out. The formatter receives message as its first argument and the
            // whole par array as its second.
            NILogger.log(logger, channel, null, LogSeverity.Message, message, new object[] {message, par});
        }

        /// <summary>
        /// Tells to the Logger to log warning.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogWarningToChannel(string logger, string channel, string message, params System.Object[] par) {
            NILogger.log(logger, channel, null, LogSeverity.Warning, message, new object[] { message, par });
        }

        /// <summary>
        /// Tells to the Logger to log error.
        /// </summary>
        /// <param name="par">Message parameters</param>
        [StackTraceIgnore]
        public static void LogErrorToChannel(string logger, string channel, string message, params System.Object[] par) {
            NILogger.log(logger, channel, null, LogSeverity.Error, message, new object[] { message, par });
        }
        #endregion

        #region UNITY_LOGGING
        [LogUnityOnly]
        public static void LogUnity(object msg) {
            // Writes straight to Unity's console, bypassing NILogger and its config.
            UnityEngine.Debug.Log(msg);
        }

        [LogUnityOnly]
        public static void LogUnityWarning(object msg) {
            UnityEngine.Debug.LogWarning(msg);
        }

        [LogUnityOnly]
        public static void LogUnityError(object msg) {
            UnityEngine.Debug.LogError(msg);
        }

        #endregion

        /// <summary>
        /// Initialize Logger
        /// </summary>
        public static void LoadLoggerConfig() {
            // The path is relative to a Resources folder and has no extension. A missing asset
            // throws FileNotFoundException, which the static constructor catches.
            TextAsset file = Resources.Load<TextAsset>("Common/Config/loggerConfig");
            if (file == null) throw new System.IO.FileNotFoundException("Common/Config/loggerConfig");
            ni.serialization.JsonSerializer serializer = new ni.serialization.JsonSerializer();
            serializer.unSerialize(file.text);
            LoggerConfig settings = new LoggerConfig();
            settings.unSerialize(serializer);
            // Calling this again re-reads the asset and hands a new config to NILogger.
            NILogger.setConfig(settings);
        }
    }
}
