// Stand-in for Agilent's common library (resource strings and user messages), written from this project's callers only.
using System;
using System.Reflection;
using System.Resources;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Resource strings of an assembly
    /// </summary>
    public static class BaseUtilities
    {
        /// <summary>
        /// The string resource named key embedded in the assembly; else the key itself where keyIfMissing is true, else null.
        /// </summary>
        public static string GetResourceStringForAssembly(Assembly assembly, string key, bool keyIfMissing)
        {
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(".resources"))
                {
                    ResourceManager resources = new ResourceManager(resourceName.Substring(0, resourceName.Length - ".resources".Length), assembly);
                    string value = resources.GetString(key);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return keyIfMissing ? key : null;
        }
    }

    /// <summary>
    /// Kind of a user message
    /// </summary>
    public enum UserMessageType
    {
        Error
    }

    /// <summary>
    /// A message to the user
    /// </summary>
    public interface IUserMessage
    {
        string Text
        { get; }
    }

    /// <summary>
    /// A message to the user: the string of its resource key formatted with its parameters
    /// </summary>
    public class UserMessage : IUserMessage
    {
        private string m_text;

        public UserMessage(UserMessageType messageType, int messageID, string source, string resourceKey, object[] messageParameters)
        {
            m_text = BaseUtilities.GetResourceStringForAssembly(Assembly.GetCallingAssembly(), resourceKey, true);
            try
            {
                if (messageParameters != null)
                {
                    m_text = string.Format(m_text, messageParameters);
                }
            }
            catch (FormatException)
            {
            }
        }

        public string Text
        {
            get { return m_text; }
        }
    }

    /// <summary>
    /// Exception that carries a user message
    /// </summary>
    public class MSDAApplicationException : ApplicationException
    {
        public MSDAApplicationException(IUserMessage userMessage) : base(userMessage.Text)
        {
        }
    }
}
