/*
 * Holds editor-side analytics settings. DTDCredentials stores a platform, key and secret as XML
 * attributes named platform, key and secret. XmlSerializer needs the parameterless constructor,
 * which defaults to Android with empty strings.
 */
using System;
using System.Xml.Serialization;

namespace DTDEditor
{
    [Serializable]
    public class DTDCredentials
    {
        [XmlAttribute("platform")]
        public DTDPlatform Platform;
        [XmlAttribute("key")]
        public string Key;
        [XmlAttribute("secret")]
        public string Secret;

        /// <summary>
        /// Empty strings rather than null keep both attributes present when serialised.
        /// </summary>
        public DTDCredentials()
        {
            Platform = DTDPlatform.Android;
            Key = string.Empty;
            Secret = string.Empty;
        }

        public DTDCredentials(DTDPlatform platform, string key, string secret)
        {
            Platform = platform;
            Key = key;
            Secret = secret;
        }
    }

    [Serializable]
    public enum DTDPlatform
    {
        Android,
        iOS,
        MacOS,
        Windows,
        WebGL,
        WinStore
    }

    [Serializable]
    public enum DTDEditorWindow
    {
        Choise,
        Analytics,
        Notifications
    }

}
