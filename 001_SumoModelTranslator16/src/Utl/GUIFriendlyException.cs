using System;
using System.Collections.Generic;
using System.Linq;

namespace Utl
{
    /// <summary>
    /// Carries a technical message plus a language entry for the GUI. The entry's parameters are
    /// read from Data under ExDataKey keys.
    /// </summary>
    public class GUIFriendlyException : Exception
    {
        public string LangEntry { get; set; }

        // Exception data
        public ExceptionSource ProcessCodeError { get; set; }

        public GUIFriendlyException(string normalmessage, string guimessage, ExceptionSource pcError, Exception innerEx) :
            base(normalmessage, innerEx)
        {
            ProcessCodeError = pcError;
            LangEntry = guimessage;
        }

        public GUIFriendlyException(string normalmessage, string guimessage, ExceptionSource pcError)
            : base(normalmessage)
        {
            ProcessCodeError = pcError;
            LangEntry = guimessage;
        }

        string GetData(ExDataKey key)
        {
            //  hvis noen kilder til elementet (eks. metafilen) ikke kjenner alle feltene bare la dem være tomme
            return Data.Contains(key) && Data[key] != null ? Data[key].ToString() : "[N/A]";
        }

        /// <summary>
        /// Slot i holds the value of the ExDataKey whose numeric value is i, for keys from File up
        /// to the last key before Max. Absent values read "[N/A]", and slots below File stay null.
        /// </summary>
        public string[] GetLangParams()
        {
            string[] retval = new string[(int)ExDataKey.Max];
            for (ExDataKey i = ExDataKey.File; i < ExDataKey.Max; i++)
                retval[(int)i] = GetData(i);

            return retval;
        }

        public string DataToString()
        {
            IEnumerable<ExDataKey> keys = Data.Keys.OfType<ExDataKey>();
            // Lists only Data entries keyed by ExDataKey, and a null value prints as empty.
            return string.Join(", ", keys.Select(k => k.ToString() + ": " + (Data[k] == null ? "" : Data[k].ToString())));
        }
    }
}
