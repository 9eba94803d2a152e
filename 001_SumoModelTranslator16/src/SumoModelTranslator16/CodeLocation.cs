/*
 * Names where generated code goes: a code block and a section within it, with "1" as the default
 * section. Equality compares both strings and the hash combines them, so locations can serve as
 * dictionary keys.
 */
using System;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class CodeLocation
    {
        private string _section = "1";

        public string CodeBlockName { get; set; }
        public string Section
        {
            get { return _section; }
            set { _section = value; }
        }

        public CodeLocation(string codeBlockName)
        {
            CodeBlockName = codeBlockName;
            Section = "1";
        }

        public CodeLocation(string codeBlockName, string section)
        {
            CodeBlockName = codeBlockName;
            Section = section;
            // An empty section becomes "1". Only the constructors do this; the setter stores any
            // value.
            if (Section.Equals(string.Empty))
            {
                Section = "1";
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            CodeLocation that = (CodeLocation)obj;
            // A null CodeBlockName is never equal, not even to a copy of itself.
            return (this.CodeBlockName != null && this.CodeBlockName.Equals(that.CodeBlockName)
                && that.Section.Equals(this.Section));
        }

        public override int GetHashCode()
        {
            return this.CodeBlockName.GetHashCode() ^ this.Section.GetHashCode();
        }
    }
}
