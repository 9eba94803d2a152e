using System.Drawing;

namespace Sumo.Logic.Plants {
    /// <summary>
    /// Get string from connectortype
    /// </summary>
    internal static class ConIOString {
        public static string ToStr(ConIO c) {
            switch (c) {
                case ConIO.Inp:
                    return "inp";
                case ConIO.Outp:
                    return "out";
                default:
                    return c.ToString();
            }
        }
    }

    /// <summary>
    /// A plug on a PU where pipes are connected.
    /// </summary>
    internal class Connector {
        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public ProcUnit Owner {
            get { return this._owner; }
            set { this._owner = value; }
        }
        
        /// <summary>
        /// Collection of pipes that is connected through this connector.
        /// </summary>
        public Support.DataManipulation.EventfulList<Pipe> Pipes {
            get { return this._pipes; }
        }

        /// <summary>
        /// Gets or sets the type of the A.
        /// </summary>
        /// <value>The type of the A.</value>
        public string AType {
            get { return this._atype; }
            set { this._atype = value; }
        }

        /// <summary>
        /// Gets or sets the type of the C.
        /// </summary>
        /// <value>The type of the C.</value>
        public ConIO CType {
            get { return this._ctype; }
            set { this._ctype = value; }
        }

        /// <summary>
        /// Gets the translated name.
        /// </summary>
        /// <value>The translated name.</value>
        public string TranslatedName {
            get {
                string rval = Support.Conversion.LanguageSupport.Instance().Translate("@TR_PROCUNIT_PORT_" + this.OriginalName.ToUpperInvariant());
                // A result still starting with "@" is taken as a missing translation, and the raw
                // port name is shown instead.
                if (rval.StartsWith("@")) {
                    return this.OriginalName;
                }
                return rval;
            }
        }
        /// <summary>
        /// Gets the translated name if from the pipe.
        /// </summary>
        /// <value>The translated name if from the pipe.</value>
        public string TranslatedPipedName {
            get {
                // Only with exactly one pipe is the pipe's name used; with none or several the
                // connector's own name is used.
                if (this.Pipes.Count == 1) {
                    if (this.Pipes[0].Label.Visible && !string.IsNullOrEmpty(this.Pipes[0].Label.Text)) {
                        return this.Pipes[0].Label.Text;
                    }
                    return this.Pipes[0].Name;
                }
                return this.TranslatedName;
            }
        }

        /// <summary>
        /// Gets or sets the GUI position.
        /// </summary>
        /// <value>The GUI position.</value>
        public PointF GUIPos {
            get { return this._guipos; }
            set { this._guipos = value; }
        }

        /// <summary>
        /// Gets the piped name.
        /// </summary>
        /// <value>The piped name.</value>
        public string PipedName {
            get {
                if (this.Pipes.Count == 1) {
                    return this.Pipes[0].CalculatedSumoName;
                }
                return this.Owner.CalculatedSumoName + this._name;
            }
        }

        /// <summary>
        /// Gets the name of the original.
        /// </summary>
        /// <value>The name of the original.</value>
        public string OriginalName { get; private set; }

        /// <summary>
        /// Gets or sets the width of this connector's coloured rectangle
        /// </summary>
        /// <value>Original: 1</value>
        public float Width {
            get { return this._width; }
            set { this._width = value; }
        }

        /// <summary>
        /// Gets or sets the absolute position
        /// </summary>
        /// <value>The absolute position. Null if owner doesn't exist</value>
        public Support.DataManipulation.Vector2D AbsPos { get; set; }

        /// <summary>
        /// A plug on a PU where pipes are connected.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="name">The name.</param>
        /// <param name="atype">The atype.</param>
        /// <param name="ctype">The ctype.</param>
        /// <param name="guipos">The guipos.</param>
        public Connector(ProcUnit owner, string name, string atype, ConIO ctype, PointF guipos) {
            this._owner = owner;
            this._atype = atype;
            this._ctype = ctype;
            this._guipos = guipos;
            this._name = name;
            this.OriginalName = this._name;
        }

        /// <summary>
        /// Sets the position of the connector relative to owner (0-100).
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void SetGUIPos(float x, float y) {
            this._guipos.X = x;
            this._guipos.Y = y;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            return this._name;
        }

        /// <summary>
        /// Gets the absolute position.
        /// </summary>
        /// <param name="cx">The cx.</param>
        /// <param name="cy">The cy.</param>
        /// <param name="w">The w.</param>
        /// <param name="h">The h.</param>
        /// <param name="rotates">The rotates.</param>
        /// <param name="mirrorH">if set to <c>true</c> [mirror H].</param>
        /// <param name="mirrorV">if set to <c>true</c> [mirror V].</param>
        /// <returns></returns>
        public PointF GetAbsolutePosition(float cx, float cy, float w, float h, int rotates, bool mirrorH, bool mirrorV) {
            PointF abspos = new PointF();

            // Corner of the unit's box, given its centre (cx, cy); on odd rotations the box is
            // turned by 90 degrees, so width and height swap.
            float cbx = cx - w / 2;
            float cby = cy - h / 2;


            if (rotates % 2 == 1) {
                cbx = cx - h / 2;
                cby = cy - w / 2;
            }

            // Mirroring moves the start corner to the opposite edge and negates the extent, so
            // positions are then measured backwards.
            if (mirrorH) {
                if (rotates % 2 == 0) {
                    cbx += w;
                } else {
                    cby += w;
                }
                w = -w;
            }
            if (mirrorV) {
                if (rotates % 2 == 0) {
                    cby += h;
                } else {
                    cbx += h;
                }
                h = -h;
            }

            // GUIPos is in percent of the unrotated box. For rotation 0, w 40, h 20, centre
            // (100,100) and GUIPos (50,0): (100 - 20 + 20, 100 - 10 + 0) = (100, 90).
            switch (rotates) {
                case 3:
                    abspos.X = cbx + h * this.GUIPos.Y / 100;
                    abspos.Y = cby + w - (w * this.GUIPos.X / 100);
                    break;
                case 2:
                    abspos.X = cbx + w - (w * this.GUIPos.X / 100);
                    abspos.Y = cby + h - (h * this.GUIPos.Y / 100);
                    break;
                case 1:
                    abspos.X = cbx + h - (h * this.GUIPos.Y / 100);
                    abspos.Y = cby + w * this.GUIPos.X / 100;
                    break;
                case 0:
                    abspos.X = cbx + w * this.GUIPos.X / 100;
                    abspos.Y = cby + h * this.GUIPos.Y / 100;
                    break;
                // Rotations outside 0 to 3 return the point (0, 0).
                default:
                    return abspos;
            }
            return abspos;
        }

        Support.DataManipulation.EventfulList<Pipe> _pipes = new Support.DataManipulation.EventfulList<Pipe>();

        ProcUnit _owner;
        string _atype = "";
        ConIO _ctype;
        PointF _guipos = new PointF(0, 0);
        string _name = "";
        float _width = 1;
    }
}
