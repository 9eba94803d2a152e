/*
 * Keeps which project setup areas are locked, together with a password hash, and stores them as
 * one "status" XML element that carries a checksum. ObjectXml packs the five flags into a bitmask,
 * settles PasswordMD5, computes CheckMD5 and writes them as val1 to val3. FromXml only reads those
 * raw values back. Check must then be called with the same WorkingTable to unpack the flags and
 * recompute the checksum, and it calls Reset when the checksum does not match. The checksum covers
 * the unit identifiers, the bitmask and the password hash together.
 */
using System;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Logic.Plants;
using System.Xml;

namespace Sumo.Logic.Projects {
    class ProjectProtection {
        /// <summary>
        /// Set by Check to true when PasswordMD5 differs from the hash of the fixed no-password
        /// string, and forced to true by Reset.
        /// </summary>
        public Boolean Coded { get; set; }

        // Runtime properties
        public String Password { get; set; }
        public String PasswordMD5 { get; set; }
        // Status
        public Boolean Configure { get; set; }
        public Boolean ModelSetup { get; set; }
        public Boolean PlantwideSetup { get; set; }
        public Boolean InputSetup { get; set; }
        public Boolean OutputSetup { get; set; }
        // Values
        public String CheckMD5 { get; set; }            // used to check the protection properties
        /// <summary>
        /// Bitmask of the status flags with Configure=1, ModelSetup=2, PlantwideSetup=4,
        /// InputSetup=8 and OutputSetup=16; Configure plus InputSetup gives 9.
        /// </summary>
        public int ProtVal { get; set; }                // Int value representing the status values

        /// <summary>
        /// Writes the element and also updates ProtVal, PasswordMD5 and CheckMD5 on this object as
        /// side effects.
        /// </summary>
        public void ObjectXml(WorkingTable table, IStringBuilder sbuilder, String tab) {
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            int status = 0;
            int unitsMask = 0;
            if (Configure) status += 1;
            if (ModelSetup) status += 2;
            if (PlantwideSetup) status += 4;
            if (InputSetup) status += 8;
            if (OutputSetup) status += 16;
            ProtVal = status;
            // A plain Password wins and is rehashed on every write. Without one, a hash that is
            // already present (for example from FromXml) is kept. Only when both are empty is the
            // hash of the fixed string used, which Check later reads as not coded.
            if (!String.IsNullOrEmpty(Password))
                PasswordMD5 = DConv.MD5ofString(Password);
          // When no password, we don't have a password MD5
            else if (String.IsNullOrEmpty(PasswordMD5))
                PasswordMD5 = DConv.MD5ofString("somerandomstringfsefsefsefefsefsfsfsf");
            // A plain sum of Identifier values, so the order of the units does not affect the
            // result.
            foreach (var unit in table.Units.Values) {
                unitsMask += unit.Identifier;
            }

            // The parts are joined with no separator: unitsMask 12, status 3 and hash H become
            // "123H" before hashing.
            strb.Append(unitsMask.ToString());
            strb.Append(status.ToString());
            strb.Append(PasswordMD5);
            CheckMD5 = DConv.MD5ofString(strb.ToString());

            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "status");
            ProjectXmlHelper.AddXmlParam(sbuilder, "val1", status.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "val2", PasswordMD5);
            ProjectXmlHelper.AddXmlParam(sbuilder, "val3", CheckMD5);
            sbuilder.Append("/>\n");
        }

        /// <summary>
        /// A missing val1 reads as 0 and missing strings read as empty; the Boolean flags stay
        /// unchanged until Check unpacks ProtVal.
        /// </summary>
        public void FromXml(XmlNode node) {
            ProtVal = ProjectXmlHelper.ReadParamInt(node, "val1", 0);
            PasswordMD5 = ProjectXmlHelper.ReadParamString(node, "val2", "");
            CheckMD5 = ProjectXmlHelper.ReadParamString(node, "val3", "");
        }

        /// <summary>
        /// the MD5 can only be recalculated on the machine where the password enters the plant
        /// because we dont know the password on other machines.
        /// 
        /// so in the other machines one checks the MD5 which is given by the client machine
        /// that checks the password, by adding some unknown (for the user) numbers
        /// the user can still alter the project, since MD5 does not guarantee 
        /// checksum security.
        /// </summary>
        public Boolean Check(WorkingTable table) {
            // Rebuilds the checksum input exactly as ObjectXml does, but uses the ProtVal and
            // PasswordMD5 that were loaded.
            int unitsMask = 0;
            // Flags are unpacked before verification, so on a mismatch Reset overrides them all to
            // false.
            Configure = DConv.HasBits(ProtVal, 1);
            ModelSetup = DConv.HasBits(ProtVal, 2);
            PlantwideSetup = DConv.HasBits(ProtVal, 4);
            InputSetup = DConv.HasBits(ProtVal, 8);
            OutputSetup = DConv.HasBits(ProtVal, 16);
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            foreach (var unit in table.Units.Values) {
                unitsMask += unit.Identifier;
            }
            strb.Append(unitsMask.ToString());
            strb.Append(ProtVal.ToString());
            strb.Append(PasswordMD5);
            String myCheckMD5 = DConv.MD5ofString(strb.ToString());
            // Computed before the comparison; if the comparison fails, Reset then sets Coded to
            // true regardless.
            Coded = PasswordMD5 != DConv.MD5ofString("somerandomstringfsefsefsefefsefsfsfsf");
            if (myCheckMD5 != CheckMD5) {
                Reset();
                return false;
            }
            return true;
        }

        /// <summary>
        /// After Reset, a later ObjectXml has an empty Password and a non-empty PasswordMD5, so it
        /// writes this literal as val2.
        /// </summary>
        public void Reset() {
            Configure = ModelSetup = PlantwideSetup = InputSetup = OutputSetup = false;
            Coded = true;
            PasswordMD5 = "abcdefghijklmno";
            Password = "";
        }
    }
}
