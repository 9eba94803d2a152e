using System;
using System.Linq;
using Sumo.Logic.Plants;
using Sumo.Logic.Models;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.Plugins.PRITAVIK
{
    /// <summary>
    /// A pending change to one static parameter, tied either to a process unit or to a model, and
    /// kept in the project file together with its old value.
    /// </summary>
    class StaticInputModificationEntry
    {
        /// <summary>
        /// The process unit owning the parameter to be changed. This is
        /// for the unit operation parameter tables.
        /// </summary>
        public ProcUnit ProcessUnit { get; set; }

        /// <summary>
        /// The model owning the parameter.
        /// </summary>
        public Model Model { get; set; }

        /// <summary>
        /// The parameter that will be modified.
        /// </summary>
        public Parameter Parameter { get; set; }

        /// <summary>
        /// The value that it currently has.
        /// </summary>
        public string OldValue { get; set; }

        /// <summary>
        /// The value that will replace the current one.
        /// </summary>
        public string NewValue { get; set; }

        /// <summary>
        /// The maybe index for arrays in the parameter
        /// </summary>
        public int ArrayIndex { get; set; }

        /// <summary>
        /// The key from the table for table parameters
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Output the xml of this entry as state in a project file.
        /// </summary>
        /// <param name="sb">instance of String builder where the XML will be appended to</param>
        /// <param name="tab">indentation level</param>
        public void ObjectXML(IStringBuilder sb, string tab)
        {
            sb.Append(tab);
            ProjectXmlHelper.StartXmlTag(sb, "StaticInputModificationEntry");
            // "(none)" is the marker FromXml looks for, so the two methods have to use the same
            // text.
            ProjectXmlHelper.AddXmlParam(sb, "ProcessUnit", ProcessUnit == null ? "(none)" : ProcessUnit.Identifier.ToString());
            ProjectXmlHelper.AddXmlParam(sb, "Model", Model == null ? "(none)" : Model.Name);
            ProjectXmlHelper.AddXmlParam(sb, "Parameter", Parameter.Symbol);
            ProjectXmlHelper.AddXmlParam(sb, "NewValue", NewValue);
            ProjectXmlHelper.AddXmlParam(sb, "OldValue", OldValue);
            // -1 is written when there is no array index, and FromXml uses the same default.
            ProjectXmlHelper.AddXmlParam(sb, "ArrayIndex", ArrayIndex.ToString());
            ProjectXmlHelper.AddXmlParam(sb, "Key", Key);
            sb.Append("/>\n");
        }


        /// <summary>
        /// Read the Sumo file
        /// </summary>
        /// <param name="node"></param>
        /// <param name="table"></param>
        public void FromXml(System.Xml.XmlNode node, WorkingTable table, PRITAVIKMain parent)
        {
            // The unit is stored as an integer that is used directly as an index into table.Units.
            // A negative value means no unit.
            int pindex = ProjectXmlHelper.ReadParamInt(node, "ProcessUnit", -1);
            ProcessUnit = pindex >= 0 ? table.Units[pindex] : null;
            string modelname = ProjectXmlHelper.ReadParamString(node, "Model", "(none)");
            // The model is looked up in the palette by name. An unknown name gives null, just as
            // "(none)" does.
            Model = modelname != "(none)" ? ModelPalette.Instance().GetModel(modelname) : null;
            // At least one owner has to be resolved, otherwise the entry cannot refer to any
            // parameter.
            if (Model == null && ProcessUnit == null)
                throw new Exception("No model and no process unit");
            NewValue = ProjectXmlHelper.ReadParamString(node, "NewValue", "");
            OldValue = ProjectXmlHelper.ReadParamString(node, "OldValue", "");
            ArrayIndex = ProjectXmlHelper.ReadParamInt(node, "ArrayIndex", -1);
            Key=ProjectXmlHelper.ReadParamString(node, "Key", "");
            // The parameter is resolved last, because the parent may need ProcessUnit, Model,
            // ArrayIndex and Key to find it.
            parent.SetParameterForEntry(this,ProjectXmlHelper.ReadParamString(node, "Parameter", ""));
            if (Parameter == null)
                throw new Exception("Parameter not found");
        }
    }
}
