/*
 * Static helpers for the data reader. One TraceSwitch named MassSpecDataReader gates the two error
 * trace methods through its TraceError level. The class also deep-copies range arrays, fills
 * resource format strings with parameters, and throws an application exception that wraps a user
 * message.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    static public class MSUF
    {
        /// <summary>
        /// Both trace methods write only when this switch's level includes errors; the level comes
        /// from application configuration under the switch name.
        /// </summary>
        public static TraceSwitch TS = new TraceSwitch("MassSpecDataReader", "Debugging");

        #region Public Functions
        /// <summary>
        /// A null exception writes nothing.
        /// </summary>
        public static void DumpTrace(Exception e)
        {
            if (e != null)
            {
                Trace.WriteLineIf(TS.TraceError, Tm.Caught);
                Trace.WriteLineIf(TS.TraceError, e);
            }
        }

        /// <summary>
        /// Same as DumpTrace plus the stack trace on its own line; GetTIC and GetBPC call it before
        /// rethrowing.
        /// </summary>
        public static void DumpTraceWithStack(Exception e)
        {
            if (e != null)
            {
                Trace.WriteLineIf(TS.TraceError, Tm.Caught);
                Trace.WriteLineIf(TS.TraceError, e);
                Trace.WriteLineIf(TS.TraceError, e.StackTrace);
            }
        }

        /// <summary>
        /// Returns null for null input and an empty array for an empty one. Each element is cloned,
        /// so changing the copy leaves the source ranges alone; a null element makes the Clone call
        /// throw.
        /// </summary>
        public static IRange[] RangeArrayClone(IRange[] value)
        {
            if (value == null)
            {
                return (null);
            }
            IRange[] ranges = new IRange[value.Length];
            for (int index = 0; index < value.Length; index++)
            {
                ranges[index] = value[index].Clone();
            }
            return (ranges);
        }

        /// <summary>
        /// Looks up the format string by key in this assembly's resources. Null parameters append
        /// it as is; otherwise it is filled with the parameters.
        /// </summary>
        public static string FormatMessageString(string formatStringKey, params object[] messageParameters)
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string formatString = BaseUtilities.GetResourceStringForAssembly(assembly,
                                                                    formatStringKey, true);
            string messageString = null;

            // Format the message using the user-provided parameters.
            StringBuilder messageStringBuilder = new StringBuilder();
            try
            {
                if (messageParameters != null)
                    messageStringBuilder.AppendFormat(formatString, messageParameters);
                else
                    messageStringBuilder.Append(formatString);

                messageString = messageStringBuilder.ToString();
            }
            catch (FormatException formatE)
            {
                // A format error, such as {2} with only two parameters, is traced, and the
                // unformatted string is returned instead of throwing.
                Trace.Write(formatE.Message);
                messageString = formatString;
            }
            return messageString;
        }


        public static void ThrowUserMessageError(UserMessageType msgType, string resourceStringKey,
                                            params object[] messageParameters)
        {
            // This method never returns normally; the message type, key and parameters are carried
            // in the UserMessage inside the thrown exception.
            IUserMessage userMessage = new UserMessage(msgType, 0, string.Empty, resourceStringKey, messageParameters);
            MSDAApplicationException ex = new MSDAApplicationException(userMessage);
            throw (ex);
        }

        #endregion

    }
}
